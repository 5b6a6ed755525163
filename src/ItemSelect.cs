/*
 * Builds the list of battle items the player can put in one slot, with one button per owned item
 * whose count is not zero. Items set in other slots are shown as unpickable, and the slot's
 * current item is marked. During the battle-item tutorial only the tutorial item can be pressed.
 * Picking an item closes this page and opens the number page. Remove clears the slot at the pushed
 * index and returns to the manage page.
 */
using DinosaurLib;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemSelect : MonoBehaviour {

    UIScrollView _view;
    UIGrid _itemGrid;

    const string GRID_PATH = "ScrollView/Grid";

    public void Initalize(int itemId)
    {
        Debug.Log("SelectPage init:" + itemId);
        // The grid is looked up again on each Initalize, which also re-activates the page.
        GameObject itemGridObj = gameObject.transform.Find(GRID_PATH).gameObject;
        _itemGrid = itemGridObj.GetComponent<UIGrid>();

        gameObject.SetActive(true);

        SetItemButton(itemId);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// アイテムボタンをセットするぜ
    /// </summary>
    void SetItemButton(int itemId)
    {
        DelItemObject();

        // count is the button index. It also advances for items with a zero count, so indexes
        // follow the owned-item order with gaps.
        int count = 0;

        //バトルで持っていけなくするアイテムのリストを取得する
        int[] disablieIdList = GetDisablieIdList(itemId);

        foreach (HavingItem item in DApiReceiverData.playerData.itemData.having)
        {
            int id = item.id;
            string name = Battle.Item.GetMasterBattleItem(id).name;
            if (item.value == 0)
            {
                ++count;
                continue;
            }

            GameObject ItemButtonObj = Instantiate(Resources.Load("Prefab/Item/ItemButton")) as GameObject;
            // DelItemObject finds these buttons for removal by the "item" in their name.
            ItemButtonObj.name = string.Format("item{0}", id);
            ItemButtonObj.transform.parent = _itemGrid.transform;
            ItemButtonObj.transform.localPosition = new Vector3(0, 0, 0);
            ItemButtonObj.transform.localRotation = Quaternion.identity;
            ItemButtonObj.transform.localScale = new Vector3(1, 1, 1);
            string iconName = string.Format("Icon_Battle_Battle_Item{0:d2}", id);

            int isMatch = Array.BinarySearch(disablieIdList, id);

            //チュートリアルが戦闘アイテム設定ではないとき
            if (TutorialController.InTutorialBattleItemSetPhaseNow() == false)
            {
                //持って行けないアイテムだったら
                if (isMatch >= 0)
                {
                    ItemButtonObj.gameObject.GetComponent<ItemButton>().Initalize(count, gameObject, id, name, item.value, iconName, false, true, false);
                }
                //現在設定しているアイテムだったら
                else if (id == itemId)
                {
                    ItemButtonObj.gameObject.GetComponent<ItemButton>().Initalize(count, gameObject, id, name, item.value, iconName, false, true, true);
                }
                //該当しないアイテムだったら
                else
                {
                    ItemButtonObj.gameObject.GetComponent<ItemButton>().Initalize(count, gameObject, id, name, item.value, iconName, false, false, true);
                }
            }

            //チュートリアル戦闘アイテム設定
            else
            {
                //持って行けないアイテムだったら
                if (isMatch >= 0)
                {
                    ItemButtonObj.gameObject.GetComponent<ItemButton>().Initalize(count, gameObject, id, name, item.value, iconName, false, true, false);
                }

                //押下を許可するアイテムかどうか判断する
                else
                {
                    // In the tutorial, the last two flags are true only for the tutorial item id.
                    bool isSelectable = (id == TutorialController.BATTLE_ITEM_TUTORIAL_ITEM_ID) ? true : false;

                    //現在設定しているアイテムだったら
                    if (id == itemId)
                    {
                        ItemButtonObj.gameObject.GetComponent<ItemButton>().Initalize(count, gameObject, id, name, item.value, iconName, false, true, isSelectable, isSelectable);
                    }
                    //該当しないアイテムだったら
                    else
                    {
                        ItemButtonObj.gameObject.GetComponent<ItemButton>().Initalize(count, gameObject, id, name, item.value, iconName, false, false, isSelectable, isSelectable);
                    }
                }
            }

            ++count;
        }

        // Repositioning waits a frame, because objects passed to Destroy in DelItemObject stay
        // until the frame ends.
        StartCoroutine(scrollReset());
    }

    IEnumerator scrollReset()
    {
        yield return null;
        _itemGrid.Reposition();
        UIScrollView bar = _itemGrid.transform.parent.gameObject.GetComponent<UIScrollView>();
        bar.ResetPosition();
    }

    void DelItemObject()
    {
        // Destroy removes children only later, so the child indexes stay stable during this loop.
        for (int i = 0; i < _itemGrid.transform.childCount; i++)
        {
            GameObject obj = _itemGrid.transform.GetChild(i).gameObject;
            if (obj.name.Contains("item"))
            {
                Destroy(obj);
            }
        }
    }

    int[] GetDisablieIdList(int itemId)
    {
        List<int> disablieIdList = new List<int>();
        foreach (SettingItem itemSetting in DApiReceiverData.playerData.itemData.setting)
        {
            // Empty slots (id 0) and this slot's own item are left out, so the current item stays
            // pickable. Settings 3, 0 and 5 with itemId 5 give just 3.
            if (itemSetting.id == 0 || itemSetting.id == itemId)
            {
                continue;
            }

            disablieIdList.Add(itemSetting.id);
        }
        disablieIdList.Sort();

        return disablieIdList.ToArray();
    }

    public void ButtonMessageReceiver(string buttonName)
    {
        switch (buttonName)
        {
            // Remove is refused during the battle-item tutorial.
            case "0remove":
                if (TutorialController.InTutorialBattleItemSetPhaseNow() == true)
                {
                    return;
                }

                Remove();
                break;
            default:
                break;
        }
    }

    public void SelectItem(ItemButton.ItemButtonInfo itemButtonInfo)
    {
        if (TutorialController.InTutorialBattleItemSetPhaseNow() == true)
        {
            // Selecting an item in phase 3 advances the tutorial to phase 4.
            if (TutorialController.GetTutorialBattleItemSetPhase() == TutorialController.TutorialBattleItemSetPhase.PHASE_3_ITEM_FRAME_SELECT)
            {
                TutorialController.SetTutorialBattleItemSetPhase(TutorialController.TutorialBattleItemSetPhase.PHASE_4_ITEM_SELECT);
            }
        }

        Close();
        ItemPage.SetNumberPage(itemButtonInfo.id);
    }

    public void Remove()
    {
        Close();
        // The slot comes from ItemManage.GetPushIndex, not from the id this page was opened with.
        Battle.Item.ResetSettingItem(ItemManage.GetPushIndex());
        ItemPage.SetManagePage();
    }
}

/*
 * Draws one row of the collection reward list and reports taps to a root object. Initalize stores
 * the root and reward and calls SetParame. SetParame counts the met requirements and shows one of
 * three condition panels according to the reward flag. It then picks at most one New badge, in
 * priority order: reward New, then a required dinosaur still New, then a met count above crc. The
 * getters and the SetNew methods let the list owner read the row back and switch badges later.
 */
using UnityEngine;

public class CollectionRewardItem : MonoBehaviour
{
    public const string PREFAB_PATH = "Prefab/Collection/CollectionRewardItem";

    /// <summary>
    /// Format strings filled with master.iconNo to build sprite names.
    /// </summary>
    private string ICON_SILHOUETTE = "Icon_Sim_Cll_ListSilhouette{0}";
    private string ICON_CHARACTER = "Icon_Sim_Cll_ListCharacter{0}";

    public UILabel title;
    public UILabel state;
    public GameObject condition1;
    public GameObject condition2;
    public GameObject condition3;
    public UISprite c1Chara;
    public UISprite c2Chara;
    public UISprite c3Chara;

    public GameObject noneItem;
    public UISprite noneBtn;
    public UISprite newImage;
    public UISprite newDragonImage;
    public UISprite newCompImage;
    public UILabel noneRewardJewel;

    /// <summary>
    /// Kept from cr so the list owner can read it through getCollectionReward.
    /// </summary>
    private int _collectionReward;
    private GameObject _root;
    private DinosaurLib.MasterCollectionReward _master;

    /// <summary>
    /// dc holds collection levels indexed by dragon id - 1, cr is the reward flag, crvm is the
    /// reward's New state, rvnd holds the per-dinosaur view states, and crc is compared with the
    /// met count.
    /// </summary>
    public void Initalize(DinosaurLib.MasterCollectionReward master, int[] dc, int cr, int crvm, DinosaurLib.RewardViewNeedDragon rvnd, int crc, GameObject root)
    {
        _root = root;
        _master = master;
        SetParame(master, dc, cr, crvm, rvnd, crc);
    }

    public DinosaurLib.MasterCollectionReward getMasterCollectionReward() {
        return _master;
    }

    public int getCollectionReward() {
        return _collectionReward;
    }

    public void SetNewImage(bool isNew)
    {
        newImage.gameObject.SetActive(isNew);
    }

    public void SetNewDragonImage(bool isNew)
    {
        newDragonImage.gameObject.SetActive(isNew);
    }

    public void SetNewCompImage(bool isNew)
    {
        newCompImage.gameObject.SetActive(isNew);
    }

    private void SetParame(DinosaurLib.MasterCollectionReward master, int[] dc, int cr, int crvm, DinosaurLib.RewardViewNeedDragon rvnd, int crc)
    {
        // All panels start hidden, so only the one matching cr ends up visible; an unmatched flag
        // leaves none.
        condition1.SetActive(false);
        condition2.SetActive(false);
        condition3.SetActive(false);

        title.text = master.title;

        int max = master.needDragons.Length;
        int have = 0;
        int dragonLvl = 0;
        for (int i = 0; i < master.needDragons.Length; ++i)
        {
            // A requirement counts only when the dinosaur is owned and its level reaches the
            // required level.
            dragonLvl = dc[master.needDragons[i].dragonId - 1];
            if (0 < dragonLvl && master.needDragons[i].level <= dragonLvl)
            {
                have++;
            }
        }
        SetState(have, max);

        _collectionReward = cr;
        if (cr == (int)CollectionRewardRewardFlag.NONE) {
            // NONE shows the silhouette icon and the jewel amount; NOT_GET and GOT show the
            // character icon in their own panels.
            c1Chara.spriteName = string.Format(ICON_SILHOUETTE, master.iconNo);

            noneRewardJewel.text = master.rewardJewel.ToString();
            // Same centring as in the dialogs: half of the button width left after the label's
            // right edge.
            float offset = (noneBtn.width - (noneRewardJewel.transform.localPosition.x + noneRewardJewel.localSize.x)) / 2f;
            noneItem.transform.localPosition = new Vector3(offset, noneItem.transform.localPosition.y, noneItem.transform.localPosition.z);

            condition1.SetActive(true);
        } else if (cr == (int)CollectionRewardRewardFlag.NOT_GET) {
            c2Chara.spriteName = string.Format(ICON_CHARACTER, master.iconNo);
            condition2.SetActive(true);
        } else if (cr == (int)CollectionRewardRewardFlag.GOT) {
            c3Chara.spriteName = string.Format(ICON_CHARACTER, master.iconNo);
            condition3.SetActive(true);
        }

        bool newImageActiveFlag = false;
        newImage.gameObject.SetActive(false);
        newDragonImage.gameObject.SetActive(false);
        newCompImage.gameObject.SetActive(false);

        // The reward's own New state comes first; when it is shown, both later badges stay off.
        newImageActiveFlag = crvm == (int)NewState.New ? true : false;
        newImage.gameObject.SetActive(newImageActiveFlag);

        // The dinosaur badge is checked only when the reward badge is off, and it stops at the
        // first New entry.
        if (!newImageActiveFlag)
        {
            newImageActiveFlag = false;
            for (int i = 0; i < rvnd.needDragon.Length; i++)
            {
                if (rvnd.needDragon[i].state == (int)NewState.New)
                {
                    newImageActiveFlag = true;
                    break;
                }
            }
            newDragonImage.gameObject.SetActive(newImageActiveFlag);
        }

        if (!newImageActiveFlag)
        {
            newImageActiveFlag = false;
            // The completion badge shows when more requirements are met now than crc, e.g. crc 2
            // and have 3.
            if (crc < have)
            {
                newImageActiveFlag = true;
            }
            newCompImage.gameObject.SetActive(newImageActiveFlag);
        }
    }

    private void SetState(int haveNumber, int maxNumber)
    {
        state.text = haveNumber + "/" + maxNumber;
    }
    
    void OnClick()
    {
        // Sends TapReward with this row to the root; by default SendMessage logs an error if no
        // receiver has that method.
        _root.SendMessage("TapReward", this);
    }
}

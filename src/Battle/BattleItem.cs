/*
 * Rolls item drops for defeated characters, spawns them and tracks them so they can be faded out
 * together. DropItem asks ItemSelect for a kind, instantiates the lazily cached prefab beside the
 * character, records the drop with the base DropItem class and adds the item to ItemList.
 * MoveAllItem later fades each tracked item out and empties the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle {
public class BattleItem : DropItem
{
	static private BattleItem prefab;
	private const string PREFAB_PATH = "Prefab/Battle/Item";
	static private List<BattleItem> ItemList = new List<BattleItem>();
	static private int limitItem;
	static private int nowStageItem;
	
	const float FeedTime = 0.3f;
    
    int value;
	
	/* アイテムをドロップする */
	public static void DropItem(Character chara)
	{
		/* apiがdropのitemを渡してくれないのでここで判定する 判定クラスを呼ぶ*/
		int itemKind = ItemSelect(chara);
		// Kind 0 means no drop, whether from the area cap or from failed rolls.
		if(itemKind == 0){
			return;
		}
        if (prefab == null)
        {
            prefab = Resources.Load<BattleItem>(PREFAB_PATH);
        }
        BattleItem item = Instantiate(prefab);
        item.transform.parent = Manager.instance.GetDropItemArea().transform;
        item.transform.localPosition = new Vector3(chara.transform.localPosition.x + AdventCorrectionItemPos.x, chara.transform.localPosition.y + AdventCorrectionItemPos.y, chara.transform.localPosition.z);
        item.transform.localScale = Vector3.one;
        UISprite sprite = item.gameObject.GetComponent<UISprite>();
        // The d2 format pads to two digits, so kind 3 selects sprite
        // Icon_Battle_Battle_DropItem03.
        sprite.spriteName = string.Format("Icon_Battle_Battle_DropItem{0:d2}", itemKind);
        sprite.MakePixelPerfect();
        item.StartCoroutine(item.DropAnimation(false));
		// Qualified with the namespace because inside this class the simple name DropItem resolves
		// to this method, not to the base type.
		Battle.DropItem.SetBattleItem(itemKind);
		ItemList.Add (item);
	}
	
	/* ドロップするアイテムの種類を判定する 無ければ0を返す*/
	public static int ItemSelect(Character chara)
	{
		Battle.BattleInfo battleInfo = Battle.Manager.instance.GetBattleInfo();
		// Once the drop count kept by DropItem reaches the area's itemMaxCount, nothing more
		// drops.
		if(battleInfo.masterBattleAreaInfo.itemMaxCount <= Battle.DropItem.GetBattleItemCount()){
			return 0;
		}
		// The enemy's own drop takes precedence; the area table is rolled only when that roll
		// fails or the enemy's itemDropID is 0.
		int specJudget = enemyJudgment(chara);
		if(specJudget > 0){
			return specJudget;
		}
		int areaJudget = areaJudgment();
		return areaJudget;
	}
	
	private static int enemyJudgment(Character chara) {
        return DinosaurLib.Util.JudgmentProbability(chara.status.enemyCharaStatus.itemDropRate) ? chara.status.enemyCharaStatus.itemDropID : 0;
	}
	
	private static int areaJudgment(){
		Battle.BattleInfo battleInfo = Battle.Manager.instance.GetBattleInfo();
        if (!DinosaurLib.Util.JudgmentProbability(battleInfo.masterBattleAreaInfo.itemDropRate))
        {
            return 0;
        }
        int itemDropID = DinosaurLib.Util.MultipleJudgmentProbability(battleInfo.masterBattleAreaInfo.itemDropIDs, battleInfo.masterBattleAreaInfo.itemDropRates);
        return itemDropID;
	}
	
	/* アイテムを削除する */
	public IEnumerator ReMoveItem()
	{
		Color color = gameObject.GetComponent<UISprite>().color;
		color = new Color(color.r,color.g,color.b,0f);
		iTween.ColorTo( gameObject, color, FeedTime);
		yield return new WaitForSeconds(FeedTime);
		GameObject.Destroy(gameObject);
	}
	
	/* 全部のアイテムを削除する */
	public static void MoveAllItem()
	{
		// Each item fades over FeedTime and then destroys itself; the list can be cleared at once
		// because each coroutine runs on its own item.
		foreach(BattleItem item in ItemList){
			item.StartCoroutine(item.ReMoveItem());
		}
		ItemList.Clear();
	}

	public static void ClearBattleItem()
	{
		ItemList.Clear();
	}
}
}

/*
 * Starts an item exchange when a press is released with no drag since it began, handing the item's
 * stored ids and stones to the manager.
 */
using UnityEngine;

public class MelranorMansionButtonEvent : MonoBehaviour {
	[SerializeField]
	public int      MelranorMantionItemId;  //アランの館アイテムID
	public int      itemKind;             //アイテムの種類
	public int      itemId;             //アイテムの実体ID
	public int[]    nesStoneIDs;		//交換に使う石．
	
	//ドラック中かどうかのフラグ
	private bool    isDrag	=	false;

	/// <summary>
	/// 動かした時
	/// </summary>
	public void OnDrag(Vector2 delta) {
		isDrag = true;
	}

	/// <summary>
	/// 押したかどうか
	/// </summary>
	public void OnPress (bool isDown) {
		// Each new press clears the flag, so only a release with no OnDrag in between counts as a
		// tap.
		if(isDown) {
			isDrag = false;
		}else if (isDrag == false) {
			SingletonMonoBehaviour<MelranorMansionManager>.Instance.ExchangeItem(MelranorMantionItemId, itemKind, itemId, nesStoneIDs);
		}
	}
}

/*
 * Demo of a growing chat list in an NGUI scroll view. Start adds initMessageCount messages in one
 * batch, then one spacer named OffsetMessage, then scrolls; AddBtn adds a single message that
 * appears after a short scroll. Each added message destroys the current spacer so that a fresh one
 * follows it. ResetPosition measures how far the table overflows the clip region and springs the
 * view there.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class TestScript : MonoBehaviour
{
	public UIScrollView	scrollView;
	public UIPanel		scrollPanel;
	public UITable		table;

	public int			initMessageCount;

	// 現在の枠の数
	private int			_itemCont = 0;

	private const string OFFSET_NAME			= "OffsetMessage";
	private const float OFFSET_HEIGHT			= 110f;
	private const float INIT_REPOSITION_STRENGTH= 1000f; // SpringPanel.Beginに渡すspeedの値をこれにする
	private const float ADD_REPOSITION_STRENGTH	= 8f;


	// Use this for initialization
	void Start ()
	{
		// メッセージを一つも追加していない場合は何もしない
		if (0 < this.initMessageCount) {
			// メッセージを一つずつ増やして行く
			for (int i = 0; i < this.initMessageCount; i++) {
				this._itemCont++;
				// With isBatchInsert true AddItem never yields, so each call runs to completion
				// inside StartCoroutine.
				StartCoroutine(AddItem(this._itemCont, true));
			}

			this.CreateOffsetMessage();

			StartCoroutine(this.ResetPosition(INIT_REPOSITION_STRENGTH, false));
		}
	}

	/// <summary>
	/// メッセージ追加ボタンが押された時に呼ばれる
	/// </summary>
	private void AddBtn()
	{
		this._itemCont++;
		StartCoroutine(this.AddItem(this._itemCont, false));
		Debug.Log("[Debug]メッセージ追加");
	}

	/// <summary>
	/// 項目を追加していくメソッド
	/// </summary>
	private IEnumerator AddItem(int index, bool isBatchInsert = false)
	{
		var	obj			= this.table.gameObject;
		var	offsetObj	= obj.transform.Find(OFFSET_NAME);
		if( offsetObj != null ) {
			Debug.Log("[Debug]オフセットオブジェクトあり");
			// Destroy takes effect at the end of the frame, so the old spacer still sits in the
			// table during this frame.
			Destroy(offsetObj.gameObject);
		}

		// 表示するテキストを作成する。テキストは長さをランダムにする
		var sb = new StringBuilder();
		sb.Append("項目:" + index);
		// The upper bound is exclusive, so 0 to 4 extra lines follow the first.
		int lineCount = Random.Range(0, 5);
		for ( int i = 0; i < lineCount; i++ ) {
			sb.Append("\n" + (i + 2) + "行目のテキスト");
		}
		
		// ダミーのToggleメッセージを作成
		var	item		= this.CreateGuildChatMessage(sb.ToString(), OFFSET_HEIGHT, this.table.padding.y * 2f);

		// 一括追加であれば、スクロール位置の計算をincludeInRepositionのタイミングで行うので
		// ここでは何もしない
		if (isBatchInsert == false) {
			// The message stays hidden for 0.2 seconds while the table repositions and the view
			// scrolls.
			item.HideMessage();
			this.CreateOffsetMessage();

			// スクロール位置を修正する処理をコール
			StartCoroutine(this.ResetPosition(ADD_REPOSITION_STRENGTH, true));

			yield return new WaitForSeconds(0.2f);

			item.ShowMessage();
		}
	}

	private IEnumerator ResetPosition(float strength, bool isRepositionNow)
	{
		// With true, the table is flagged to reposition itself; with false, Reposition is called
		// directly after one frame.
		if(isRepositionNow) {
			table.repositionNow = true;
		}
		yield return null;
		
		if(!isRepositionNow) {
			table.Reposition();
		}

		// テーブルの大きさを撮ってそこからスクロールビューの大きさを引く。
		float	scroll		= NGUIMath.CalculateRelativeWidgetBounds(this.table.gameObject.transform).size.y - this.scrollPanel.baseClipRegion.w;

		// スクロールする必要があればスクロールさせる
		if (0f < scroll) {
			SpringPanel.Begin(this.scrollView.gameObject, new Vector3(0f, scroll + this.table.padding.y * 2f, 0f), strength);
		}

		yield return null;
	}

	private GuildChatMessage CreateGuildChatMessage(string message, float offset, float tableOffset)
	{
		// ToggleのGameObjectを作る。
		var	toggleObj		= Instantiate(Resources.Load("Prefab/Guild/GuildChatMessageOther")) as GameObject;
		toggleObj.transform.parent			= this.table.gameObject.transform;
		toggleObj.transform.localPosition	= Vector3.zero;
		toggleObj.transform.localScale		= Vector3.one;
		toggleObj.transform.localRotation	= Quaternion.identity;

		GuildChatMessage item	= toggleObj.GetComponent<GuildChatMessage>();
		item.Initialize(message, string.Empty, string.Empty, DinoDateTime.GetDinosaurPstTime(false), GuildChatMessage.MessageType.OTHER, offset, tableOffset);

	    return item;
	}

	private void CreateOffsetMessage ()
	{
		// ダミーdを作成
		var	obj		= Instantiate(Resources.Load("Prefab/Guild/DummyMessage")) as GameObject;
		// This name is what AddItem looks up to remove the spacer.
		obj.name			= OFFSET_NAME;
		obj.transform.parent		= this.table.gameObject.transform;
		obj.transform.localPosition	= Vector3.zero;
		obj.transform.localScale	= Vector3.one;
		obj.transform.localRotation	= Quaternion.identity;
	}
}

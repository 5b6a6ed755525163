/*
 * Debug script that appends chat-message prefabs to an NGUI table and scrolls the view down to
 * them. AddBtn numbers each message and starts AddItem. AddItem removes a placeholder, builds
 * three lines of text and briefly makes the sprite nearly transparent. After the layout pass it
 * springs the scroll view so the bottom of the table is visible.
 */
using UnityEngine;
using System.Collections;
using System;

public class TestScript2 : MonoBehaviour {
	public UILabel label;
	public UIScrollView scrollView;
	public UITable table;
	UIPanel panel;
	const int MAX_ITEM_COUNT = 1;
	/// <summary>
	/// Counts added messages; the count becomes the "項目:" number in each message.
	/// </summary>
	int _itemCont = 0; 
	void Start () {
		panel = scrollView.GetComponent<UIPanel> ();
	}
	void TestBtn () {
		label.text = "test1"+"\n"+"test2";
	}
	void AddBtn () {
		_itemCont++;
		StartCoroutine(AddItem(_itemCont));
		Debug.Log ("[Debug]メッセージ追加");
	}
	IEnumerator AddItem(int index)
	{
		// Removes the placeholder child named DummyMessage, if present, before a real message goes
		// in.
		Transform dummy = table.gameObject.transform.Find ("DummyMessage");
		if (dummy != null) {
			Debug.Log ("[Debug]ダミーあり");
			Destroy (dummy.gameObject);
		}
		GameObject message = Instantiate (Resources.Load("Prefab/Guild/GuildChatMessageOther")) as GameObject;
		message.transform.parent = table.gameObject.transform;
		message.transform.localPosition = Vector3.zero;
		message.transform.localScale = Vector3.one;
		message.transform.localRotation = Quaternion.identity;
		GuildChatMessage item = message.GetComponent<GuildChatMessage>();
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append("項目:"+index);
		int lineCount = 2;
		// With lineCount 2, the message text is "項目:1", then "2行目のテキスト" and "3行目のテキスト".
		for(int len = 0;len < lineCount;len++)
		{
			sb.Append("\n"+(len+2)+"行目のテキスト");
		}
		item.Initialize (sb.ToString(), string.Empty,string.Empty,new DateTime(),GuildChatMessage.MessageType.OTHER,0,0);
	
		UISprite sprite=message.GetComponent<UISprite>();
		Color originalCol=sprite.color;
		// An alpha of 1/255 makes the sprite almost invisible. The original color comes back after
		// 0.2 seconds.
		Color newCol=new Color32(255,255, 255, 1);
		sprite.color=newCol;
		// The yield that follows lets the table lay out the new item before its bounds are
		// measured.
		table.repositionNow = true;
	yield return null;
		Debug.Log("[Debug]panel.baseClipRegion.w:"+panel.baseClipRegion.w);
		Debug.Log("[Debug]panel.finalClipRegion.w:"+panel.finalClipRegion.w);
		Debug.Log ("[Debug]table:"+NGUIMath.CalculateRelativeWidgetBounds(table.gameObject.transform).size.y);
		// For example, a table 900 units high in a clip 600 high gives 300. The panel then springs
		// to y 308, an extra 8 units, at strength 8.
		float scroll =  (NGUIMath.CalculateRelativeWidgetBounds(table.gameObject.transform).size.y - panel.baseClipRegion.w);
		if(0.0f < scroll)
		{
			SpringPanel.Begin(scrollView.gameObject,new Vector3(0,scroll+8f,0),8f); 
		}
		yield return new WaitForSeconds(0.2f);
		sprite.color=originalCol;
	}
}

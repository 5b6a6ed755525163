/*
 * Shows one guild search result and reports taps back. GuildSearch creates it from the prefab at
 * PB_PATH, calls Initalize to store the index, root, guild and callback, then calls setData to
 * fill in the display. A tap message runs the callback with the stored guild unless a dialog is
 * busy. _root and _index are stored but not read here.
 */
using UnityEngine;
using System;

public class GuildSearchCard : MonoBehaviour
{
	public const string	PB_PATH	= "Prefab/Guild/GuildSearchCard";
	
	private GameObject _root	= null;	// ルート取得用
	private int _index			= 0;	// 表示順

	// GUI
	[SerializeField]
	private UISprite _markIcon;
	[SerializeField]
	private UISprite _titleMark;
	[SerializeField]
	private UILabel _labelPointCardValue;
	[SerializeField]
	private UILabel _labelNameCardValue;
	[SerializeField]
	private UILabel _labelMemberValue;

	// カードがタッチされたときの戻り処理
	private Action<DinosaurLib.GuildBaseInfo> _callback;
	
	// ギルド情報
	private DinosaurLib.GuildBaseInfo _guildInfo;
	
	// 初期化
	// 表示順、ルート、ギルド情報、タッチされたときの戻り処理
	public void Initalize(int index, GameObject root, DinosaurLib.GuildBaseInfo guildInfo, Action<DinosaurLib.GuildBaseInfo> callback)
	{
		// 親
		_root = root;
		
		// 順序
		_index = index;
		_guildInfo = guildInfo;	// タッチ時の通知用
		_callback = callback;
		
	}
	
	// ボタンタッチ時
	private void ButtonMessageReceiver( string val )
	{
		DebugPlayMode.Log("ButtonMessageReceiver val:" + val);
		
		// ダイアログ表示中はタッチ不可にする
		if(Dialog.BusyDialog() == true) return;
		
		// A card tapped before Initalize has no callback, so the tap does nothing.
		if (_callback != null)
		{
			_callback(_guildInfo);
		}
	}
	
	// 表示データのセット
	public void setData(int coatArms, string labelPointCardValue, string labelNameCardValue, string labelMemberValue, int titleMark)
	{
		// The badge number is zero-padded to three digits; for example, 7 gives
		// "Icon_Clan_Clan_Badge007". Title marks 1 to 3 show their icon and shift the name label
		// 48 units right from its current x. Other values hide the icon.
		_markIcon.spriteName = string.Format("Icon_Clan_Clan_Badge{0:d3}", coatArms);
		_labelPointCardValue.text = labelPointCardValue;
		_labelNameCardValue.text = labelNameCardValue;
		_labelMemberValue.text = labelMemberValue;
		_titleMark.gameObject.SetActive(false);
		if (titleMark >= 1 && titleMark <= 3) {
			_titleMark.gameObject.SetActive(true);
			_titleMark.spriteName = string.Format("Icon_Clan_Clan_TitleClan{0}", titleMark);
			var pos = _labelNameCardValue.transform.localPosition;
			pos.x += 48;
			_labelNameCardValue.transform.localPosition = pos;
		}
	}
	
	/// <summary>
	/// Renames this card's GameObject.
	/// </summary>
	public void setName(string nameObject)
	{
		name = nameObject;
	}
}

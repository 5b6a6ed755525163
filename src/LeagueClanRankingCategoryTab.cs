/*
 * Switches between the league and clan tabs of the ranking screen. The chosen tab is kept in the
 * static selectTab, which LeagueClanRankingDialog reads to decide which ranking to show. Initalize
 * groups the widgets for each tab, turns on the starting toggle and styles the tabs. ChangeTab
 * waits one frame, reads which toggle is on, runs the owner's callback and then restyles every
 * tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// ランキングのタブ
/// </summary>
public class LeagueClanRankingCategoryTab : TabBase
{
	/// <summary>
	/// 現在選択しているタブ
	/// </summary>
	public static TAB selectTab = TAB.League;
	/// <summary>
	/// リーグのウィジェットリスト
	/// </summary>
	public UIWidget[] leagueWidget;
	/// <summary>
	/// クランのウィジェットリスト
	/// </summary>
	public UIWidget[] clanWidget;
    /// <summary>
    /// タブの名前list
    /// </summary>
	public static string[] TABName = {"LeagueTab","ClanTab"};
	
	/// <summary>
	/// タブの名前の種類
	/// </summary>
	public enum TAB
	{
		/// <summary>
		/// The enum order is used as an index into tabToggle, widgetsGroup and TABName, so all four
		/// must keep the same order: League 0, Clan 1.
		/// </summary>
		League,
		Clan,
	}
	/// <summary>
	/// チェック確認
	/// </summary>
	private bool check = false;
	
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="tab">リーグかクランのタブ</param>
	/// <param name="action">ダイアログシステムアクション</param>
	public void Initalize(TAB tab, Action action)
	{
		InitWidgetsGroup();
		tabAction = action;
		selectTab = tab;
		// Turns on the toggle for the starting tab and styles the tabs. The callback is not run
		// here; it runs only from Check.
		tabToggle[(int)selectTab].value = true;
		SetTab();
	}
	
    /// <summary>
    /// タブの変更
    /// </summary>
	public void ChangeTab()
	{
		StartCoroutine(Check());
	}
	
    /// <summary>
    /// タブの選択チェック
    /// </summary>
	protected IEnumerator Check()
	{
		// The flag makes overlapping calls drop out, so several toggle events in one frame lead to
		// a single tab update.
		if (check)
		{
			yield break;
		}
		check = true;
		
		// Waits one frame so the toggles have settled before the code looks for the one that is
		// on.
		yield return 0;
		
		// The first toggle with value true becomes the selected tab. The sound plays only if that
		// tab differs from the previous one, but the callback and restyling run in every case.
		int index = Array.FindIndex(tabToggle, x => x.value == true);
		if ((int)selectTab != index)
		{
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
		}
		selectTab = (TAB)index;
		if (tabAction != null)
		{
			tabAction();
		}
		check = false;
		
		SetTab();
	}
	/// <summary>
	/// ウィジェットのグループ処理
	/// </summary>
	private void	InitWidgetsGroup()
	{
		// Built once, with league widgets at index 0 and clan widgets at index 1 to match the TAB
		// values.
		if( widgetsGroup == null )
		{
			widgetsGroup	= 
				new UIWidget[][]
				{
					leagueWidget,
					clanWidget,
				};
		}
	}
	/// <summary>
	/// タブ処理
	/// </summary>
	private void SetTab()
	{
		for (int i = 0; i < tabToggle.Length; i++)
		{
			if (i == (int)selectTab)
			{
				EnableTabWidget(widgetsGroup[i]);
			}
			else
			{
				DisableTabWidget(widgetsGroup[i]);
			}
		}
	}
	/// <summary>
	/// タブ準備
	/// </summary>
	/// <param name="widget">ウィジェット</param>
	private void EnableTabWidget(UIWidget[] widget)
	{
		foreach (UIWidget w in widget)
		{
			// The exact type is compared, so subclasses of UISprite or UILabel keep their style.
			// Selected tabs use sprite Tab1 with black text.
			if (w.GetType() == typeof(UISprite))
			{
				(w as UISprite).spriteName = "Btn_Battle_Mlt_Tab1";
			}
			else if (w.GetType() == typeof(UILabel))
			{
				(w as UILabel).color = new Color32(0, 0, 0, 255);
			}
		}
	}
	/// <summary>
	/// 解除
	/// </summary>
	/// <param name="widget">ウィジェット</param>
	private void DisableTabWidget(UIWidget[] widget)
	{
		foreach (UIWidget w in widget)
		{
			// Tabs that are not selected use sprite Tab2 with light grey text.
			if (w.GetType() == typeof(UISprite))
			{
				(w as UISprite).spriteName = "Btn_Battle_Mlt_Tab2";
			}
			else if (w.GetType() == typeof(UILabel))
			{
				(w as UILabel).color = new Color32(228, 228, 228, 255);
			}
		}
	}
	
    /// <summary>
    /// タブの名前
    /// </summary>
    /// <returns>タブの名前</returns>
	public string GetTabName()
	{
		// Looks up the localized name of the current tab, "LeagueTab" or "ClanTab".
		return Localization.Get(TABName[(int)selectTab]);
	}
}

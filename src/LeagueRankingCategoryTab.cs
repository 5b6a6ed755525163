/*
 * Switches the ranking screen between the My League and Top Players tabs, using TabBase's toggles,
 * widget groups and action. Initalize pairs each tab with its widget array, turns on the chosen
 * toggle and restyles the widgets. ChangeTab reads the active toggle one frame later and plays a
 * sound if the tab changed. It then stores the tab in the static selectTab, invokes the action and
 * restyles.
 */
using UnityEngine;
using System.Collections;

public class LeagueRankingCategoryTab : TabBase {
	public enum TAB
	{
		MY_LEAGUE     = 0,
		TOP_PLAYERS   = 1,
	}

	//"ダイアログループ用の変数（一時的に保存）
	public static TAB		selectTab;
	/// <summary>
	/// Indexed by TAB value; the entries are localization keys read by GetTabName.
	/// </summary>
	public static string[] TABName = new string[] {
			"MyLeagueTab",
			"TopPlayersTab",
	};
	
	public UIWidget[] myLeagueWidget;
	public UIWidget[] topPlayersWidget;
	
	/// <summary>
	/// While a Check is pending, further ChangeTab calls exit at once instead of stacking.
	/// </summary>
	private bool check = false;
	
	public void Initalize(TAB tab, System.Action action) {
		InitWidgetsGroup();
		tabAction = action;
		selectTab = tab;
		tabToggle[(int)selectTab].value = true;
		SetTab();
	}
	
	public void ChangeTab() {
		StartCoroutine(Check());
	}
	
	// チェック処理
	protected IEnumerator Check() {
		if (check) {
			yield break;
		}
		check = true;
		yield return 0;
		// If no toggle is on, FindIndex gives -1, which is stored in selectTab, so SetTab disables
		// every group.
		int index = System.Array.FindIndex(tabToggle, x => x.value == true);
		if ((int)selectTab != index) {
			//　タブ切り替え効果音
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
		}
		selectTab = (TAB)index;
		if(tabAction != null)
		{
			tabAction();}
		check = false;
		SetTab();
	}
	
	private void InitWidgetsGroup()
	{
		// Built only once; the order must match the TAB values, because SetTab indexes groups by
		// toggle index.
		if(widgetsGroup == null)
		{
			widgetsGroup = new UIWidget[][]{
				myLeagueWidget,
				topPlayersWidget
			};
		}
	}
	
	private void SetTab(){
		for(int i = 0 ; i < tabToggle.Length; i++)
		{
			if(i == (int)selectTab)
			{
				EnableTabWidget(widgetsGroup[i]);
			}
			else
			{
				DisableTabWidget(widgetsGroup[i]);
			}
		}
	}
	
	private void EnableTabWidget(UIWidget[] widget)
	{
		foreach(UIWidget w in widget)
		{
			// Exact type comparison, so subclasses of UISprite or UILabel are left unchanged;
			// labels get the same colour whether the tab is selected or not.
			if(w.GetType() == typeof(UISprite))
			{
				if(selectTab == TAB.MY_LEAGUE)
				{
					((UISprite)w).spriteName = "Btn_Battle_Mlt_League2";
				}
				else if(selectTab == TAB.TOP_PLAYERS)
				{
					((UISprite)w).spriteName = "Btn_Battle_Mlt_League3";
				}
			}
			else if(w.GetType() == typeof(UILabel))
			{
				((UILabel)w).color = new Color32(228, 228, 228, 255);
			}
		}
	}
	
	private void DisableTabWidget(UIWidget[] widget)
	{
		foreach(UIWidget w in widget)
		{
			if(w.GetType() == typeof(UISprite))
			{
				((UISprite)w).spriteName = "Btn_Battle_Mlt_League1";
			}
			else if(w.GetType() == typeof(UILabel))
			{
				((UILabel)w).color = new Color32(228, 228, 228, 255);
			}
		}
	}
	
	
	/// <summary>
	/// 現在、選択しているタブ名を取得
	/// </summary>
	public string GetTabName()
	{
		return Localization.Get(TABName[(int)selectTab]);
	}
};

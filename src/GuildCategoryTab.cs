/*
 * Drives a three-tab guild screen built on TabBase, keeping the selected tab in a static field.
 * SetTab restyles each tab's widget group and brings the selected one's sprites forward. Initalize
 * must run first, since it builds widgetsGroup and applies the starting tab. ChangeTab then reads
 * the toggles one frame later and calls the registered action.
 */
using UnityEngine;
using System.Collections;

public class GuildCategoryTab : TabBase
{
	// TAB
	public static TAB selectTab = TAB.CHAT;

	// DEPTH
	public UIWidget[] chatWidget;
	public UIWidget[] infoWidget;
	public UIWidget[] searchWidget;

	/// <summary>
	/// Localization keys indexed by TAB, so their order must follow the enum.
	/// </summary>
	public static string[] TABName = {"Chat",
		"Search",
		"ClanRanking"
	};

	public enum TAB
	{
		CHAT,
		SEARCH,
		RANKING
	}

	private bool check = false;

	// *********************************************************************************
	// 初期化
	// *********************************************************************************
	public void Initalize(TAB tab, System.Action action)
	{
		// 各カテゴリブロックを初期化
		InitWidgetsGroup();
		tabAction = action;

		// 選択したタブに切り替え
		selectTab = tab;
		// Turning this toggle on keeps the toggle state in step with selectTab before SetTab
		// restyles the tabs.
		tabToggle[(int)selectTab].value = true;
		SetTab();
	}

	// *********************************************************************************
	// タブがクリックされた時の処理
	// *********************************************************************************
	public void ChangeTab()
	{
		StartCoroutine(Check());
	}

	protected IEnumerator Check()
	{
		// The check flag ignores clicks while one is pending. The one-frame wait lets toggle
		// values settle before the active one is read.
		if(check) yield break;
		check = true;
		yield return 0;

		// The index of the first toggle that is on serves as both the TAB value and the
		// widgetsGroup index.
		int index = System.Array.FindIndex(tabToggle, x => x.value);
		
		// The select sound plays only when the tab actually changes.
		if((int)selectTab != index)
		{
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
		}
		
		selectTab = (TAB)index;
		
		if(tabAction != null)
			tabAction();
		
		check = false;
		
		SetTab();
	}

	// *********************************************************************************
	// 各タブのデータを初期化
	// *********************************************************************************
	private void InitWidgetsGroup()
	{
		if(widgetsGroup == null)
		{
			// Groups are indexed by tab position (0 chat, 1 info, 2 search widgets) and are built
			// only once.
			widgetsGroup = new UIWidget[][]
			{
				chatWidget,
				infoWidget,
				searchWidget
			};
		}
	}

	// *********************************************************************************
	// Tabの色変えなど
	// *********************************************************************************
	void SetTab()
	{
		// タブ指定以外の色変え
		for(int i = 0; i < tabToggle.Length; ++i)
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

	void EnableTabWidget(UIWidget[] widget)
	{
		foreach(UIWidget idg in widget)
		{
			// Exact type checks mean subclasses of UISprite or UILabel are left unchanged.
			// Selected sprites get depth 21 against 19 for the others, so they draw on top.
			if(idg.GetType() == typeof(UISprite))
			{
				((UISprite)idg).spriteName = "Btn_Clan_Clan_Tab1";
				((UISprite)idg).depth = 21;
			}
			else if(idg.GetType() == typeof(UILabel))
			{
				((UILabel)idg).color = new Color32(255, 255, 255, 255);
			}
		}
	}

	void DisableTabWidget(UIWidget[] widget)
	{
		foreach(UIWidget idg in widget)
		{
			if(idg.GetType() == typeof(UISprite))
			{
				((UISprite)idg).spriteName = "Btn_Clan_Clan_Tab2";
				((UISprite)idg).depth = 19;
			}
			else if(idg.GetType() == typeof(UILabel))
			{
				((UILabel)idg).color = new Color32(181, 167, 161, 255);
			}
		}
	}

	public string GetTabName()
	{
		return Localization.Get(TABName[(int) selectTab]);
	}
}

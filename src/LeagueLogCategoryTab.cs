/*
 * Keeps which of two log tabs, defense or attack, is chosen in the static selectTab, and restyles
 * each tab's widgets to match. Initalize selects a tab and stores a callback. ChangeTab reads the
 * toggled index one frame later, plays a sound if the tab changed, runs the callback and then
 * restyles.
 */
using System;
using System.Collections;
using UnityEngine;

public class LeagueLogCategoryTab : TabBase
{
	/// <summary>
	/// These values index tabToggle, TABName and widgetsGroup alike, so all three must stay in
	/// DEFENSE-then-ATTACK order.
	/// </summary>
	public enum TAB
	{
		DEFENSE,
		ATTACK
	}

	public static LeagueLogCategoryTab.TAB selectTab;

	public static string[] TABName = new string[]
	{
		"DefenseLogTab",
		"AttackLogTab"
	};

	private bool check;

	public UIWidget[] defenseWidget;

	public UIWidget[] attackWidget;

	public void Initalize(LeagueLogCategoryTab.TAB tab, Action action)
	{
		InitWidgetsGroup();
		tabAction = action;
		selectTab = tab;
		tabToggle[(int)selectTab].value = true;
		SetTab();
	}

	public void ChangeTab()
	{
		base.StartCoroutine(Check());
	}

	protected IEnumerator Check()
	{
		// The check flag drops any call that arrives while an earlier one is still waiting out its
		// frame.
		if (check)
		{
			yield break;
		}
		check = true;
		// Waiting a frame lets the toggles finish updating before the active one is read.
		yield return 0;
		int index = Array.FindIndex(tabToggle, (UIToggle x) => x.value);
		if (selectTab != (LeagueLogCategoryTab.TAB)index)
		{
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT, false, 1f, false);
		}
		selectTab = (LeagueLogCategoryTab.TAB)index;
		if (tabAction != null)
		{
			tabAction();
		}
		check = false;
		SetTab();
		yield break;
	}

	private void InitWidgetsGroup()
	{
		if (widgetsGroup == null)
		{
			widgetsGroup = new UIWidget[][]
			{
				defenseWidget,
				attackWidget
			};
		}
	}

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

	private void EnableTabWidget(UIWidget[] widget)
	{
		for (int i = 0; i < widget.Length; i++)
		{
			// Types are matched exactly, so a subclass of UISprite or UILabel is left unstyled.
			if (widget[i].GetType() == typeof(UISprite))
			{
				((UISprite)widget[i]).spriteName = "Bg_Battle_Mlt_Tab1";
			}
			else if (widget[i].GetType() == typeof(UILabel))
			{
				((UILabel)widget[i]).color = new Color32(0, 0, 0, byte.MaxValue);
			}
		}
	}

	private void DisableTabWidget(UIWidget[] widget)
	{
		for (int i = 0; i < widget.Length; i++)
		{
			if (widget[i].GetType() == typeof(UISprite))
			{
				((UISprite)widget[i]).spriteName = "Bg_Battle_Mlt_Tab2";
			}
			else if (widget[i].GetType() == typeof(UILabel))
			{
				((UILabel)widget[i]).color = new Color32(228, 228, 228, byte.MaxValue);
			}
		}
	}

	public string GetTabName()
	{
		return Localization.Get(TABName[(int)selectTab]);
	}
}

/*
 * Styles tab widget groups as selected or unselected. Both change the first widget's depth and
 * tint every widget in the group, white when selected and REE_TAB_SELECTED_BG_COLOR or a given
 * color when not.
 */
using UnityEngine;
using System;


public class TabBase : MonoBehaviour
{
	protected UIWidget[][] widgetsGroup;
	protected System.Action tabAction;

	/// <summary>
	/// Each channel is divided by 255 to fit Unity's 0 to 1 color range.
	/// </summary>
	protected readonly Color REE_TAB_SELECTED_BG_COLOR = new Color(94f / 255f, 74f / 255f, 55f / 255f); 

	public static int NO_SETTING_DEPTH = -100;

	public UIToggle[] tabToggle;

	/// <summary>
	/// タブが選択されていない状態の見た目を設定します
	/// </summary>
	/// <param name="widget">Widget.</param>
	protected void DisableTabWidget(UIWidget[] widget)
	{
		widget[0].depth = 0;
		foreach(UIWidget w in widget)
		{
			w.color = REE_TAB_SELECTED_BG_COLOR;
		}
	}

	protected void DisableTabWidget(UIWidget[] widget, Color color)
	{
		widget[0].depth = 0;
		foreach(UIWidget w in widget)
		{
			w.color = color;
		}
	}

	/// <summary>
	/// タブが選択されている状態の見た目を設定します
	/// </summary>
	/// <param name="widget"></param>
	protected void EnableTabWidget(UIWidget[] widget, int depth = 2)
	{
		// Passing NO_SETTING_DEPTH leaves the first widget's depth unchanged. The disable methods
		// always write widget[0], so they need at least one widget.
		if(depth != NO_SETTING_DEPTH)
			widget[0].depth = depth;

		foreach(UIWidget w in widget)
		{
			w.color = Color.white;
		}
	}
}

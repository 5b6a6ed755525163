/*
 * Switches a guild info dialog between two tabs, styling the chosen tab's widgets as open and the
 * rest as closed. Initialize must run first, as it builds the widget groups that SetTab indexes.
 * ChangeTab starts Check, which reads the ticked toggle a frame later, plays a sound on change,
 * runs the callback and restyles.
 */
using UnityEngine;
using System.Collections;

public class GuildInfoDialogCategoryTab : TabBase 
{
	//	インスペクタで設定するUIWidget
	public UIWidget[] guildInfoWidget;
	public UIWidget[] guildChestInfoWidget;

	//	タブの種類
	public enum TAB
	{
		GuildInfoTab,
		GuildInfoChestTab,
	}

	/// <summary>
	/// Static, so it keeps the last choice across dialog instances until Initialize sets it.
	/// </summary>
	public static TAB selectTab = TAB.GuildInfoTab;

	public static string[] TABName = new string[]
	{
			"GuildInfoTab",
			"GuildInfoChestTab",
	};
	
	private bool check = false;

	//	タブダイアログの初期化
	public void Initialize(TAB tab, System.Action action)
	{
		InitWidgetsGroup ();

		tabAction = action;
		selectTab = tab;
		tabToggle[(int) selectTab].value = true;
		
		SetTab();
	}

	//	タブの切り替えの宣言
	public void ChangeTab()
	{
		StartCoroutine (Check());
	}

	//	タブの切り替え
	protected IEnumerator Check()
	{
		// Ignores calls while a switch is already pending, so repeated toggle events within one
		// frame run it once.
		if (check) {
			yield break;
		}

		check = true;
		// Waits a frame so the toggle values reflect the click before being read.
		yield return 0;
		//	選択されているタブを取得
		int index = System.Array.FindIndex(tabToggle, x => x.value);

		//	タブが変わった場合は効果音を鳴らす
		if (selectTab != (TAB)index)
		{
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
		}
		
		selectTab = (TAB)index;
		
		//	タブの切り替えアクションが記述されていたら
		if (tabAction != null)
		{
			tabAction();
		}
		
		check = false;
		
		SetTab();
	}

	void InitWidgetsGroup()
	{
		if (widgetsGroup == null)
		{
			// Order must match TAB and tabToggle, since SetTab pairs them by index.
			widgetsGroup = new UIWidget[][]
			{
				guildInfoWidget,
				guildChestInfoWidget,
			};
		}
	}
	
	//	現在のタブの状況を変える
	void SetTab()
	{
		for (int i = 0; i < tabToggle.Length; ++i)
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

	//	タブが開かれているときのスプライトとデプスの設定
	void EnableTabWidget(UIWidget[] widget)
	{
		foreach (UIWidget tmpWidget in widget)
		{
			// Compares the exact type, so subclasses of UISprite or UILabel are left unchanged.
			if (tmpWidget.GetType() == typeof(UISprite))
			{
				UISprite widgetTmp = (UISprite)tmpWidget;
				widgetTmp.spriteName = "Btn_Clan_Dlg_Tab1";
				widgetTmp.depth = 6;				
			}
			else if (tmpWidget.GetType() == typeof(UILabel))
			{
				UILabel labelTmp = (UILabel)tmpWidget;
				labelTmp.color = new Color32((byte)(228), (byte)(228), (byte)(228), (byte)(255));
			}
		}
	}
	
	//	タブが開かれていないときのスプライトとデプスの設定
	void DisableTabWidget(UIWidget[] widget)
	{
		foreach (UIWidget tmpWidget in widget)
		{
			if (tmpWidget.GetType() == typeof(UISprite))
			{
				UISprite widgetTmp = (UISprite)tmpWidget;
				widgetTmp.spriteName = "Btn_Clan_Dlg_Tab2";
				widgetTmp.depth = 4;
				
			}
			else if (tmpWidget.GetType() == typeof(UILabel))
			{
				UILabel labelTmp = (UILabel)tmpWidget;
				labelTmp.color = new Color32((byte)(181), (byte)(167), (byte)(161), (byte)(255));
			}
		}
	}

	//	現在開かれているタブの種類出力する
	public string GetTabName()
	{
		return Localization.Get(TABName[(int)selectTab]);
	}
}

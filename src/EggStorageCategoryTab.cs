using System;
using System.Collections;

using UnityEngine;

public class EggStorageCategoryTab : TabBase
{
	/// <summary>
	/// 選択中のタブ
	/// </summary>
	public static EggStorageCategoryTab.TAB selectTab;

	/// <summary>
	/// 卵を一覧表示するWidget
	/// </summary>
	public UIWidget[] eggsWidget;

	/// <summary>
	/// お宝を一覧表示するWidget
	/// </summary>
	public UIWidget[] treasureWidget;

	/// <summary>
	/// チケットを一覧表示するWidget
	/// </summary>
	public UIWidget[] ticketWidget;

	// ボタンクリックチェック
	private bool check = false;

	// タブの種類
	public enum TAB
	{
		EGGS,		// 卵図鑑
		TREASURE,	// 宝物図鑑
		TICKET		// チケット図鑑
	}

	// タブの名前
	public static string[] TABName =
	{
		"StorageEggs",
		"StorageTreasure",
		"StorageTicket"
	};

	/// <summary>
	/// 初期化します
	/// </summary>
    /// <param name="tab">タブ</param>
    /// <param name="action">タブ切り替え時のコールバック</param>
	public void Initalize(EggStorageCategoryTab.TAB tab, Action action)
	{
		InitWidgetsGroup();

		tabAction = action;
		selectTab = tab;
		// The toggle for the given tab must already exist in tabToggle, and the enum values index
		// it directly, so TAB order must match the toggle order and TABName.
		tabToggle[(int)selectTab].value = true;
		SetTab();
	}
	
	/// <summary>
	/// タブを変更する
	/// </summary>
	public void ChangeTab()
	{
		// Runs as a coroutine so the toggle group has settled one frame before the selected toggle
		// is read.
		StartCoroutine( Check() );
	}
	
	/// <summary>
	/// オブジェクトチェック
	/// </summary>
	protected IEnumerator Check()
	{
		// チェック中
		if( check == true )
			yield break;

		check = true;
		// Waits one frame so every toggle's value reflects the new press before the search below.
		yield return 0;

		// 選択しているタブ
		int index = Array.FindIndex( tabToggle, x => x.value );
		// The select sound plays only when the tab really changed, not when the current tab is
		// pressed again.
		if( (int)selectTab != index )
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
		// If no toggle is on, FindIndex returns -1, which would become an invalid TAB and break
		// SetTab's indexing.
		selectTab = (TAB)index;

		// タブ切り替え時のアクションを実行
		if( tabAction != null )
			tabAction();

		// チェック終了
		check = false;

		SetTab();
	}

	/// <summary>
	/// ウィジェットのリストを初期化します
	/// </summary>
	private void InitWidgetsGroup()
	{
		// Built only once, so the widget arrays are captured on the first Initalize; the group
		// order must follow the TAB enum.
		if( widgetsGroup == null )
			widgetsGroup =
				new UIWidget[][]
			{
					eggsWidget,
					treasureWidget,
					ticketWidget
			};
	}
	
	/// <summary>
	/// タブの状態を反映する
	/// </summary>
	private void SetTab()
	{
		//オブジェクトの表示非表示
		for( int i = 0; i < tabToggle.Length; i++ )
		{
			if( i == (int)selectTab )
				EnableTabWidget( widgetsGroup[i], 2 );
			else
				DisableTabWidget( widgetsGroup[i] );
		}
	}

	/// <summary>
	/// 選択しているタブ名を取得する
	/// </summary>
	public string GetTabName()
	{
		// TABName is indexed by the enum value, so its entries must stay in TAB order.
		return Localization.Get(TABName[(int)selectTab]);
	}
}

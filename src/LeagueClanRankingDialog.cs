/*
 * Holds the league and clan ranking panels under a shared tab bar and shows one at a time. Awake
 * hides both panels and clears their init flags. Initalize passes ChangeTab to the tab component
 * as its callback, and every tab change then runs SetActive. A panel is initialized only the first
 * time it is shown, and after that it is only hidden and shown.
 */
using System.Threading;
using UnityEngine;
using DinosaurLib;
/// <summary>
/// リーグ、クランの対戦状況
/// </summary>
public class LeagueClanRankingDialog : Dialog 
{
	/// <summary>
	/// 自身パス
	/// </summary>
	public const string PB_PATH = "Prefab/Dialog/LeagueClanRankingDialog";
	/// <summary>
	/// Created fresh by every Initalize call as a semaphore with one free slot and a maximum of
	/// one. Being static, it is shared by every instance of this dialog.
	/// </summary>
	public static Semaphore _pool;
	/// <summary>
	/// リーグのランキングダイアログ
	/// </summary>
	[SerializeField]
	private LeagueRankingDialog		_leagueRankingDialog;
	/// <summary>
	/// クランのランキングダイアログ
	/// </summary>
	[SerializeField]
	private ClanRanking				_clanRanking;
	/// <summary>
	/// リーグランキングの確認
	/// </summary>
	private bool _initLeagueRanking;
	/// <summary>
	/// クランランキングの確認
	/// </summary>
	private bool _initClanRanking;
    /// <summary>
    /// タブ
    /// </summary>
	public LeagueClanRankingCategoryTab tab;
	
    /// <summary>
    /// 非表示の処理
    /// </summary>
	private void Awake()
	{
		// Both panels start hidden so that neither shows before a tab is chosen.
		_leagueRankingDialog.gameObject.SetActive(false);
		_clanRanking.gameObject.SetActive(false);
		
		_initLeagueRanking	= false;
		_initClanRanking	= false;
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Initalize()
	{
		_pool = new Semaphore(1, 1);
		// 自身のページの基準カメラを使用できるようにする
		SetAnchorCamera(Page_Kind.MAIN, null, false);
		// Starts on the league tab, and ChangeTab runs whenever the tab changes.
		tab.Initalize(LeagueClanRankingCategoryTab.TAB.League, ChangeTab);
	}
	
    /// <summary>
    /// タブの変更処理
    /// </summary>
	private void ChangeTab()
	{
		SetActive();
	}
	/// <summary>
	/// タブによって処理を変える
	/// widgetの見え方も変動する
	/// </summary>
	private void SetActive()
	{
		// Reads the tab from the static selectTab set by the tab component. The panel that is
		// shown is initialized only once, so switching back keeps its earlier contents.
		if (LeagueClanRankingCategoryTab.selectTab == LeagueClanRankingCategoryTab.TAB.League)
		{
			_leagueRankingDialog.gameObject.SetActive(true);
			_clanRanking.gameObject.SetActive(false);
			
			if( ! _initLeagueRanking )
			{
				// The league panel always opens on its MY_LEAGUE sub-tab.
				_leagueRankingDialog.Initalize( gameObject, LeagueRankingCategoryTab.TAB.MY_LEAGUE );
				_initLeagueRanking = true;
			}
		}
		else if (LeagueClanRankingCategoryTab.selectTab == LeagueClanRankingCategoryTab.TAB.Clan)
		{
			_leagueRankingDialog.gameObject.SetActive(false);
			_clanRanking.gameObject.SetActive(true);
			
			if( ! _initClanRanking )
			{
				_clanRanking.Initalize(gameObject);
				_initClanRanking = true;
			}
		}
	}

    /// <summary>
    /// ダイアログたちのメッセージ
    /// </summary>
    /// <param name="val">名前</param>
    private void ButtonMessageReceiver(string val)
    {
		// Close is ignored while another dialog is busy.
		if (BusyDialog()) { return; }
		
		switch (val)
		{
		case "Close":
			CloseDialog(true, true);
			break;
		}
    }
	
    /// <summary>
    /// アンドロイドのバック
    /// </summary>
	protected override void AndroidBackButton()
	{
		// && binds tighter than ||, so the dialog closes on Escape on Android, or on Backspace in
		// the Windows player or editor. Unlike the Close button, this path does not check
		// BusyDialog.
		if (Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android
			|| (Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsPlayer)
			|| (Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor))
		{
			CloseDialog(true, true);
		}
	}

}

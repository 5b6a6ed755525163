/*
 * Shows the player's league class change: promoted, demoted or unchanged. InitalizeMain compares
 * the current class id in DApiReceiverData.leagueInfo with the previous one and picks the
 * background, wording and text style. It shows the previous class icon on the left, the current
 * one on the right and the previous ranking below. The OK button closes the dialog.
 */
using UnityEngine;
using DinosaurLib;
using ArenaBattle;
/// <summary>
/// リーグのクラスを表示させるダイアログ
/// </summary>
public class LeagueClassChangeDialog : Dialog
{
	/// <summary>
	/// リーグクラスダイアログのパス
	/// </summary>
	public const string PB_PATH = "Prefab/Dialog/LeagueClassChangeDialog";
    /// <summary>
    /// 内部背景
    /// </summary>
	public UISprite innerBg;
    /// <summary>
    /// リーグアイコン左
    /// </summary>
	public UISprite leagueIconLeft;
    /// <summary>
    /// リーグアイコン右
    /// </summary>
	public UISprite leagueIconRight;
    /// <summary>
    /// 情報
    /// </summary>
	public UILabel info;
    /// <summary>
    /// 概要
    /// </summary>
	public UILabel description;
    /// <summary>
    /// 順位
    /// </summary>
	public UILabel ranking;
    /// <summary>
    /// 背景への登録
    /// </summary>
	public const string BG_SPRITE_NAME_1 = "Bg_Sim_Dlg_LeagueResult1";
    /// <summary>
    /// 背景への登録2
    /// </summary>
	public const string BG_SPRITE_NAME_2 = "Bg_Sim_Dlg_LeagueResult2";
	/// <summary>
	/// リーグのアイコン登録
	/// </summary>
	public const string LEAGUE_ICON_SPRITE_NAME = "Icon_Battle_Mlt_LeagueIcon{0}";
    /// <summary>
    /// 初期化
    /// </summary>
	public void Initalize()
	{
		// The anchor camera is set before the contents are filled, and the contents are built only
		// when Initalize is called.
		SetAnchorCamera(Page_Kind.MAIN, null, false);
		InitalizeMain();
	}
	
	/// <summary>
	/// 初期化.
	/// </summary>
	private void InitalizeMain()
	{
		ArenaBattle.LeagueInfo info = DApiReceiverData.leagueInfo;
		int currentClass = info.infoBase.leagueClassId;
		int beforeClass = info.infoBase.beforeLeagueClassId;
		
		// The class name used in the description always comes from the current class.
		ArenaBattle.MasterLeagueClassInfo masterClassInfo = ArenaManager.GetLeagueInfo(info.infoBase.leagueClassId);
		
		// A higher class id counts as a promotion. With a previous class of 2 and a current class
		// of 3, the promoted text and background 1 are used.
		if (beforeClass < currentClass)
		{
			innerBg.spriteName = BG_SPRITE_NAME_1;
			this.info.text = Localization.Get("LeagueClassChangeDialogInfoPromoted");
			description.text = string.Format(Localization.Get("LeagueClassChangeDialogDescriptionChange"), masterClassInfo.name);
		}
		else if (currentClass < beforeClass)
		{
			// Demotion uses background 2. Both labels switch to white text with a black shadow 2
			// units below, presumably to stay readable on that background. These style changes are
			// made only in this branch.
			innerBg.spriteName = BG_SPRITE_NAME_2;
			this.info.text = Localization.Get("LeagueClassChangeDialogInfoDemoted");
			description.text = string.Format(Localization.Get("LeagueClassChangeDialogDescriptionChange"), masterClassInfo.name);
			this.info.color = Color.white;
			this.info.effectColor = Color.black;
			this.info.effectStyle = UILabel.Effect.Shadow;
			this.info.effectDistance = new Vector2(0, 2.0f);
			description.color = Color.white;
			description.effectColor = Color.black;
			description.effectStyle = UILabel.Effect.Shadow;
			description.effectDistance = new Vector2(0, 2.0f);
			
		}
		else
		{
			// Equal ids count as no change and use background 1 with the no-change wording.
			innerBg.spriteName = BG_SPRITE_NAME_1;
			this.info.text = Localization.Get("LeagueClassChangeDialogInfoNoChange");
			description.text = string.Format(Localization.Get("LeagueClassChangeDialogDescriptionNoChange"), masterClassInfo.name);
		}
		// The class ids fill the icon names, so a class of 3 gives "Icon_Battle_Mlt_LeagueIcon3".
		// The previous class goes on the left and the current one on the right.
		leagueIconLeft.spriteName = string.Format(LEAGUE_ICON_SPRITE_NAME, beforeClass);
		leagueIconRight.spriteName = string.Format(LEAGUE_ICON_SPRITE_NAME, currentClass);
		// The ranking shown is the one from the previous league period.
		ranking.text = string.Format(Localization.Get("LeagueClassChangeDialogRanking"), info.beforeLeagueRanking);
	}

    /// <summary>
    /// ダイアログのメッセージ
    /// </summary>
    /// <param name="val">名前</param>
    private void ButtonMessageReceiver(string val)
    {
		// OK is ignored while another dialog is busy.
		if (BusyDialog()) { return; }
		
		switch (val)
		{
		case "OKButton":
			CloseDialog(true, true);
			break;
		}
    }
}

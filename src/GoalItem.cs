/*
 * Fills in and maintains one row of a goals list. Initalize stores the master goal, the player's
 * progress record and the owning GoalGUI root, and picks one of three status paths (egg speed-up,
 * breeding speed-up or normal) to set the new badge and buttons. It then writes the reward slots,
 * texts, icon and progress. Update refreshes the remaining-time label every frame; once a goal
 * expires without being cleared, it flags the row as deleted and asks the root to reposition the
 * list. Button names received by ButtonMessageReceiver are forwarded to the root GameObject by
 * SendMessage, passing either this row or its master goal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoalItem : MonoBehaviour
{
	public const string PREFAB_PATH = "Prefab/Dialog/GoalItem";

	public UILabel coin;
	public UILabel food;
	public UILabel jewel;
	public UILabel info;//内容
	public UILabel title;//タイトル
	public UILabel termTime;
	public UISprite newImage;
	public UISprite icon;

	/// <summary>
	/// These NGUI color tags wrap the subject text: the prefix sets the info color and the suffix
	/// restores the previous color.
	/// </summary>
	private const string TEXT_COLOR_INFO_PRE = "[5b5e64]";
	private const string TEXT_COLOR_INFO_SUF = "[-]";

	private DinosaurLib.MasterGoal _masterGoal;
	private DinosaurLib.PlayerGoalInfo m_playerGoalInfo;

	/// <summary>
	/// These are three parallel slot arrays indexed 0 to 2 by SetRewardInfo, so each one needs at
	/// least three entries.
	/// </summary>
	[SerializeField]	private GameObject[] m_rewardRoot;
	[SerializeField]	private UISprite[] m_rewardIcon;
	[SerializeField]	private UILabel[] m_rewardLabel;
	[SerializeField]	private UILabel progress;
	private GameObject _root;

	[SerializeField]	private GameObject m_goButton;
	[SerializeField]	private GameObject m_rewardButton;
	[SerializeField]	private GameObject m_skipButton;
	[SerializeField]	private GameObject m_eggButton;

	//SpeedUpGoal
	[SerializeField]	private GameObject m_BreedGoButton;
	[SerializeField]	private GameObject m_BreedBackGround;
	[SerializeField]	private UISprite m_BreedEggId;

	private GoalGUI goalroot;

	/// <summary>
	/// Both flags are set once in Initalize and decide which status setup runs and which expiry
	/// rule Update and SetLimitedGoalText apply.
	/// </summary>
	private bool _eggGoal = false;
	private bool _brSpeedUpGoal = false;
	/// <summary>
	/// Once a row has expired this is set, so Update returns early and requests RepositionList only
	/// once.
	/// </summary>
	private bool itemDelete = false;
	public GameObject _arrow;

	public DinosaurLib.MasterGoal master
	{
		get { return _masterGoal; }
	}

	public DinosaurLib.PlayerGoalInfo playerGoalInfo
	{
		get { return m_playerGoalInfo; }
	}

	/// <summary>
	/// The prefix is joined with the master goal's icon number to form the sprite name, e.g. icon
	/// 12 gives Icon_Sim_Goals_Image12.
	/// </summary>
	private string ICON_PREFIXS = "Icon_Sim_Goals_Image";
	/// <summary>
	/// Goals whose icon number is in this list keep their term-time label; SetParame destroys the
	/// label for any other icon.
	/// </summary>
	private readonly int[] TermIcons = {	9,
	10,
	11,
	12,
	14,
	15,
	16,
	17,
	18,
	19,
	20,
	21,
	22,
	23,
	24,
	25,
	26,
	27,
	28,
	29,
	31 //9の★7を受け取ってない場合と、CS経由の9の達成
,32,34};

	void Awake()
	{
		// The tutorial arrow starts hidden; TutorialRewardCheck turns it on when the goal is
		// already cleared during a tutorial.
		_arrow.gameObject.SetActive(false);
		itemDelete = false;
		// For Japanese, the label shrinks its content to fit instead of using its default
		// overflow.
		if ((termTime != null) && DinosaurLib.Util.GetLanguage() == DinosaurLib.Util.Language.Japanese)
		{
			termTime.overflowMethod = UILabel.Overflow.ShrinkContent;
		}
	}

	public bool GetEggGoal()
	{
		return _eggGoal;
	}

	public bool GetBreedingSpeedUpGoal()
	{
		return _brSpeedUpGoal;
	}

	/// <summary>
	/// Call this once right after the row is created. Update does nothing while _masterGoal is
	/// null, and root must carry a GoalGUI component for later RepositionList calls.
	/// </summary>
	public void Initalize(
		DinosaurLib.MasterGoal mg,
		DinosaurLib.PlayerGoalInfo pg,
		GameObject root,
		bool eggSpeedUpGoal,
		bool breedingSpeedUpGoal
		)
	{
		_masterGoal = mg;
		_root = root;
		goalroot = _root.GetComponent<GoalGUI>();
		m_playerGoalInfo = pg;
		_eggGoal = eggSpeedUpGoal;
		_brSpeedUpGoal = breedingSpeedUpGoal;

		// The breeding-only widgets start hidden, so only SetPlayerBreedingSpeedUpStatus turns
		// them back on.
		m_BreedBackGround.SetActive(false);
		m_BreedGoButton.SetActive(false);

		//卵ゴールの場合
		if (_eggGoal)
		{
			SetPlayerEggSpeedUpStatus();
		}
		//Breeding
		else if (_brSpeedUpGoal)
		{
			SetPlayerBreedingSpeedUpStatus();
		}
		else
		{
			SetPlayerStatus();
		}
		
		// The egg button survives only for ACQ_EGG goals with a nonzero acqEgg; every other goal
		// destroys it.
		if (mg.type != (int)GoalsDirector.GOAL_TYPE.ACQ_EGG)
		{
			Destroy(m_eggButton);
		}
		else if (mg.acqEgg == 0)
		{
			Destroy(m_eggButton);
		}
		// This runs after the status setup and may destroy the progress and term-time labels.
		SetParame(mg);
		TutorialRewardCheck();
	}

	/// <summary>
	/// Normal goals use the limited-goal or the event-goal remaining time from GoalsDirector. Egg
	/// and breeding goals use limitGoalTime seconds minus the time elapsed since the player's
	/// viewTime. When time runs out, a cleared goal only blanks its label and stays listed; any
	/// other goal is removed through RepositionList.
	/// </summary>
	void Update()
	{
		if (itemDelete)
		{
			return;
		}
		// termTime is null once SetParame has destroyed it, which stops all timer work for rows
		// whose icon is not in TermIcons.
		if ((_masterGoal != null) && termTime)
		{
			if (!_eggGoal && !_brSpeedUpGoal) {
				if (GoalsDirector.CheckLimitedGoal (_masterGoal)) {
					if (GoalsDirector.GetGoalRemainingTime (_masterGoal).TotalSeconds > 0) {
						//限定ゴール
						SetLimitedGoalText();
					} else {
						if (m_playerGoalInfo.finish == (int)GoalsDirector.STATUS.CLEAR) {
							termTime.text = string.Empty;
						}
						else {
							itemDelete = true;
							goalroot.RepositionList (this, false);
						}
					}
				} else {
					if (GoalsDirector.GetEventGoalRemainingTime (_masterGoal).TotalSeconds > 0) {
						//イベントゴール
						SetLimitedGoalText();
					} else {
						if (m_playerGoalInfo.finish == (int)GoalsDirector.STATUS.CLEAR) {
							termTime.text = string.Empty;
						} else {
							itemDelete = true;
							goalroot.RepositionList (this, false);
						}
					}
				}
			}
			//envel speedUpGoal
			else if (_eggGoal) {
				// attribute is 1-based here, so attribute 1 reads index 0. An entry equal to 3
				// blanks the label instead of counting down.
				if (DinosaurLib.DApiReceiverData.playerData.hatchGoal [_masterGoal.attribute - 1] == 3) {
					termTime.text = string.Empty;
				} else if (_masterGoal.limitGoalTime - (DinoDateTime.GetDinosaurPstTime (false) - m_playerGoalInfo.viewTime).TotalSeconds > 0) {
					//限定ゴール
					SetLimitedGoalText ();
				} else {
					itemDelete = true;
					goalroot.RepositionList (this, false);
				}
			}
			//Breedng Speed up Goal
			else if (_brSpeedUpGoal) {
				// This follows the same rule as the egg branch, but reads the breeding speed-up
				// array.
				if (DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal [_masterGoal.attribute - 1] == 3) {
					termTime.text = string.Empty;
				} else if (_masterGoal.limitGoalTime - (DinoDateTime.GetDinosaurPstTime (false) - m_playerGoalInfo.viewTime).TotalSeconds > 0) {
					//限定ゴール
					SetLimitedGoalText ();
				} else {
					itemDelete = true;
					goalroot.RepositionList (this, false);
				}
			}
		}
	}



	/// <summary>
	/// The progress label is kept only when GoalsDirector counts this goal type and the target
	/// count exceeds 1. For example, player count 1 against target 3 shows "1/3"; otherwise the
	/// label is destroyed.
	/// </summary>
	private void SetParame(DinosaurLib.MasterGoal mg)
	{
		SetRewardInfo();
		info.text = TEXT_COLOR_INFO_PRE + mg.subject.ToString() + TEXT_COLOR_INFO_SUF;
		title.text = mg.title;
		icon.spriteName = ICON_PREFIXS + mg.icon;
		icon.MakePixelPerfect();
		if (GoalsDirector.CountIsAchievedNumber(_masterGoal.type) && _masterGoal.count > 1)
		{
			progress.text = string.Format("{0}/{1}", playerGoalInfo.count, _masterGoal.count);
		}
		else
		{
			Destroy(progress.gameObject);
		}

		//Display check according to ★ task

		if(System.Array.IndexOf(TermIcons,mg.icon) < 0)
		{
			// Goals without a term icon get no countdown, and setting the field to null also makes
			// Update skip them.
			Destroy(termTime.gameObject);
			termTime = null;
		}
	}

	/// <summary>
	/// At most three rewards are shown. With two rewards, slots 0 and 1 get an icon and an amount,
	/// and the loop exits with rewardCount 2, so the second loop hides only root 2. With none, all
	/// three roots are hidden.
	/// </summary>
	private void SetRewardInfo()
	{
		List<RewardManager.Reward> listReward = RewardManager.GetGoalReward(master);
		int rewardCount = 0;
	
		for (rewardCount = 0; rewardCount < listReward.Count; ++rewardCount)
		{
			if(rewardCount >= 3)
			{
				break;
			}
			// The reward type's enum value indexes GoalRewardDialog.ICON_NAME, so the reward types
			// must follow that array's order.
			m_rewardIcon[rewardCount].spriteName = GoalRewardDialog.ICON_NAME[(int)(listReward[rewardCount].type)];
			m_rewardLabel[rewardCount].text = listReward[rewardCount].value.ToString();
		}
		//余剰オブジェクトを削除
		for(; rewardCount < 3; ++rewardCount)
		{
			m_rewardRoot[rewardCount].SetActive(false);
		}
	}

	/// <summary>
	/// In the normal-goal setup, the new badge shows only while show is 0.
	/// </summary>
	private void SetPlayerStatus()
	{

		newImage.gameObject.SetActive(playerGoalInfo.show == 0);
		SetButton();
}

	/// <summary>
	/// Call this to re-apply the badge after show has changed, for example after ShowIncrement.
	/// </summary>
	public void SetUpdateNewIconStatus()
	{
		if (playerGoalInfo.show == 0) 
		{
			newImage.gameObject.SetActive(true);
		} 
		else 
		{
			newImage.gameObject.SetActive(false);
		}
	}

	public void ShowIncrement()
	{
		// This changes only the data; the badge stays as it is until SetUpdateNewIconStatus runs.
		playerGoalInfo.show = playerGoalInfo.show +1;
	}

	/// <summary>
	/// A NEW goal is reported to EggGoalManager as viewed, and any other state hides the badge.
	/// Unless the goal is REWARDED, the reward button is hidden and the go button is shown again.
	/// </summary>
	private void SetPlayerEggSpeedUpStatus()
	{
		newImage.gameObject.SetActive(playerGoalInfo.show == 0);

		m_goButton.SetActive(false);
		m_skipButton.SetActive(false);

		if (m_playerGoalInfo.finish == (int)GoalsDirector.STATUS.NEW)
		{
			EggGoalManager.SetViewGoal(_masterGoal.attribute);
		}
		else
		{
			newImage.gameObject.SetActive(false);
		}

		if (m_playerGoalInfo.finish != (int)GoalsDirector.STATUS.REWARDED)
		{
			m_rewardButton.SetActive(false);
			m_goButton.SetActive(true);
		}
	}

	/// <summary>
	/// This follows the same flow as the egg path. It also shows the breeding background with the
	/// egg sprite for attribute, reports to BreedingSpeedUpGoalManager and uses the breeding go
	/// button.
	/// </summary>
	private void SetPlayerBreedingSpeedUpStatus()
	{
		newImage.gameObject.SetActive(playerGoalInfo.show == 0);

		m_BreedBackGround.SetActive(true);
		m_BreedEggId.spriteName = string.Format(Dinosaur.GetEggName(_masterGoal.attribute));
		m_BreedEggId.MakePixelPerfect();
		m_goButton.SetActive(false);
		m_skipButton.SetActive(false);

		if (m_playerGoalInfo.finish == (int)GoalsDirector.STATUS.NEW)
		{
			BreedingSpeedUpGoalManager.SetViewGoal(_masterGoal.attribute);
		}
		else
		{
			newImage.gameObject.SetActive(false);
		}

		if (m_playerGoalInfo.finish != (int)GoalsDirector.STATUS.REWARDED)
		{
			m_rewardButton.SetActive(false);
			m_BreedGoButton.SetActive(true);
		}
	}

	/// <summary>
	/// Go appears only for a NORMAL goal with no skip cost and a go link. Skip appears for a NORMAL
	/// goal with a nonzero skipJewel, and reward appears only for CLEAR. During a tutorial, go and
	/// skip are forced off, while the reward button still follows its flag.
	/// </summary>
	private void SetButton()
	{
		bool goButtonFlag = m_playerGoalInfo.finish == (int)GoalsDirector.STATUS.NORMAL &&
				                     master.skipJewel == 0 &&
				                     GoalsDirector.GetGoLink(master.type) != GoalsDirector.GO_LINK.NONE;
		bool skipButtonFlag = m_playerGoalInfo.finish == (int)GoalsDirector.STATUS.NORMAL &&
		                                 master.skipJewel != 0;
		bool rewardButtonFlag = m_playerGoalInfo.finish == (int)GoalsDirector.STATUS.CLEAR;

		if (TutorialController.InTutorialNow())
		{
			m_goButton.SetActive(false);
			m_skipButton.SetActive(false);
		}
		else
		{
			m_goButton.SetActive(goButtonFlag);
			m_skipButton.SetActive(skipButtonFlag);
		}
		m_rewardButton.SetActive(rewardButtonFlag);

	}

	/// <summary>
	/// This marks the goal CLEAR locally and re-runs the normal setup, so go and skip are hidden
	/// and the reward button appears.
	/// </summary>
	public void Skip()
	{
		m_playerGoalInfo.finish = (int)GoalsDirector.STATUS.CLEAR;
		SetPlayerStatus();
	}

	/// <summary>
	/// Nothing happens while a dialog is busy. Otherwise each action hides the tutorial arrow and
	/// is forwarded to the root object.
	/// </summary>
	private void ButtonMessageReceiver(string val)
	{
		if (Dialog.BusyDialog())
		{
			return;
		}

		_arrow.gameObject.SetActive(false);

		switch (val)
		{
			case "rewardBtn":
				_root.SendMessage("GetReward", this);
				break;
			// goBtn has no body and falls through to BreedGo, so both send OnGoHint with the
			// master goal.
			case "goBtn": //breeding goの場合はgoalrootに投げる6-3

			case "BreedGo":
				_root.SendMessage("OnGoHint", _masterGoal);
				break;
			case "skipBtn":
				_root.SendMessage("OnSkipGoal", this);
				break;
			case "eggButton":
				_root.SendMessage("EggButtonAction", _masterGoal.acqEgg);
				break;
			default:break;
		}
	}

	/// <summary>
	/// Only the largest nonzero unit is shown. For an egg goal with limitGoalTime 3600 viewed 1000
	/// seconds ago, 2600 seconds remain; Days and Hours are 0, so the label shows 43 minutes.
	/// </summary>
	private void SetLimitedGoalText()
	{
		//残り時間が存在する場合
		TimeSpan dateTime;
		
		if(_eggGoal || _brSpeedUpGoal)
		{
			TimeSpan tmp = new TimeSpan(0, 0, _masterGoal.limitGoalTime);
			dateTime = tmp - (DinoDateTime.GetDinosaurPstTime(false) - m_playerGoalInfo.viewTime);
		}
		else if (GoalsDirector.CheckLimitedGoal(_masterGoal))
		{
			dateTime = GoalsDirector.GetGoalRemainingTime(_masterGoal);
		}
		else
		{
			dateTime = GoalsDirector.GetEventGoalRemainingTime(_masterGoal);
		}

		if (dateTime.Days > 0)
		{
			termTime.text = string.Format(Localization.Get("DayLeftText"), dateTime.Days);
		}
		else if (dateTime.Hours > 0)
		{
			termTime.text = string.Format(Localization.Get("HourLeftText"), dateTime.Hours);
		}
		else if (dateTime.Minutes > 0)
		{
			termTime.text = string.Format(Localization.Get("MinitueLeftText"), dateTime.Minutes);
		}
		else
		{
			termTime.text = string.Format(Localization.Get("SecoundLeftText"), dateTime.Seconds);
		}
	}

	/// <summary>
	/// While a tutorial runs, this points the arrow at a row whose goal is already CLEAR.
	/// </summary>
	private void TutorialRewardCheck()
	{
		if (TutorialController.InTutorialNow() && m_playerGoalInfo.finish == (int)GoalsDirector.STATUS.CLEAR)
		{
			_arrow.gameObject.SetActive(true);
		}
	}

	public void DisableArrow()
	{
		_arrow.gameObject.SetActive(false);
	}
}

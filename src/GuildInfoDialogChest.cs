/*
 * Drives the clan treasure chest panel in the clan info dialog. It shows the event countdown, the
 * clan's point progress and chest level, an open-chest button when a reward can be claimed, and a
 * member list sorted by treasure points. Initialize seeds the last known event state and calls
 * InitalizeMain. That hides every widget, rebuilds the member list and lets ChangeCurrentState
 * pick one view, based on whether the clan is the player's own and whether the player takes part
 * in the event. Once initFlag is set, Update refreshes the countdown labels and polls the event
 * state, redrawing the panel when the state changes. Pressing the open-chest button refetches the
 * clan info, and CallBackTreasureOpen either shows the reward dialog or marks the reward received
 * before FinishTreasureOpen redraws the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using DinosaurLib;

public class GuildInfoDialogChest : MonoBehaviour
{
	/// <summary>
	/// Keys passed to Localization.Get for the two countdown captions and for the bottom notice
	/// shown to players who are outside this clan's chest event.
	/// </summary>
	private static readonly string LOCALIZATION_KEY_EVENT_STATUS_STARTS_IN = "GuildChestInfoEventStatusStartsIn";
	private static readonly string LOCALIZATION_KEY_EVENT_STATUS_END_IN = "GuildChestInfoEventStatusEndIn";
	private static readonly string LOCALIZATION_KEY_NOT_PART_OF_THIS_CLAN_CHEST = "GuildChestInfoNotPartOfThisClanChest";

	/// <summary>
	/// The CONTAIN sprite is used for a joined player during the session, or outside it once the
	/// clan has at least one chest level; the EMPTY sprite is used otherwise.
	/// </summary>
	private static readonly string CHEST_SPRITE_NAME_EMPTY = "Icon_Clan_Clan_ClanChest0";
	private static readonly string CHEST_SPRITE_NAME_CONTAIN = "Icon_Clan_Clan_ClanChest1";


	/// <summary>
	/// Widgets wired in the inspector; HideUI turns the sections off, and each Set...View method
	/// turns on only the ones its layout needs.
	/// </summary>
	[SerializeField] private UISprite _infoBg;
	[SerializeField] private UILabel _topNextMessageLabel;
	[SerializeField] private UILabel _topCurrentMessageLabel;
	[SerializeField] private UILabel _titleLabel;
	[SerializeField] private UILabel _eventStatusStartLabel;
	[SerializeField] private UILabel _daysStartLabel;
	[SerializeField] private UILabel _eventStatusEndLabel;
	[SerializeField] private UILabel _daysEndLabel;
	[SerializeField] private UISprite _actPointIcon;
	[SerializeField] private UIProgressBar _actPointProgressBar;
	[SerializeField] private UILabel _actPointValue;
	[SerializeField] private UISprite _chestImage;
	[SerializeField] private UILabel _chestRank;
	[SerializeField] private UILabel _middleTotalPointLabel;
	[SerializeField] private UILabel _middleTotalPointValue;
	[SerializeField] private UILabel _bottomMessageLabel;
	[SerializeField] private GameObject _openChest;
	[SerializeField] private GameObject _infoButton;
	[SerializeField] private GameObject _infoButton2;
	[SerializeField] private UILabel _openChestTitle;
	[SerializeField] private UILabel _openChestRank;

	[SerializeField] private UILabel _bottomTotalPointLabel;
	[SerializeField] private UILabel _bottomTotalPointValue;

	[SerializeField] private UIScrollView _memberSearchViewScrollView;
	[SerializeField] private UIGrid _memberSearchViewScrollGrid;

	GameObject _root = null;
	GuildBaseInfo _guildBaseInfo = null;
	bool _isJoinGuild = false;			// 所属クラン参加有無
	bool _isUserGuild  = false;			// ユーザ保持クラン
	int _playerId = 0;
	int _guildId = 0;
	/// <summary>
	/// Cleared at the start of InitalizeMain and set at its end, so Update does not poll while the
	/// panel is being rebuilt.
	/// </summary>
	bool initFlag = false;				// 初期化完了

	const int UpdateTiming = 5;			// 定期更新チェック用
	int updateCounter = 0;
	/// <summary>
	/// Last event state seen; seeded by Initialize and overwritten on every poll, so
	/// UpdateTreasureState reacts only to a change between two consecutive polls.
	/// </summary>
	GuildSettingParam.GuildTreasureState _oldState;		// 状態管理用	

	/// <summary>
	/// Set when the open-chest button is pressed and cleared at the end of CallBackTreasureOpen;
	/// while it is set, ButtonMessageReceiver ignores every button.
	/// </summary>
	bool _treasureOpenFlag = false;

	/// <summary>
	/// Set when the first member outside this chest event is listed, so AddDivisionBar adds a
	/// divider only for that first member.
	/// </summary>
	private bool hasPlayerNotPartOfThisClanChest = false;



	private void Awake()
	{
		// Hiding everything on wake keeps the panel blank until Initialize chooses a view.
		HideUI();
		
	}

	private void Update()
	{
		if(initFlag)
		{
			// The check runs before the increment, so the first refresh happens on the sixth frame
			// after init, when the counter has reached 5. The counter then restarts at 1, so later
			// refreshes come every fifth frame.
			if( updateCounter >= UpdateTiming)
			{
				UpdateEventStatus();
				UpdateTreasureState();

				updateCounter = 0;
			}

			updateCounter++;
		}
	}

	/// <summary>
	/// UI初期化
	/// </summary>
	private void HideUI()
	{
		// Turns off every section, including the open-chest panel and both info buttons, so each
		// view starts from an empty panel. The member scroll view is left alone.
		_topNextMessageLabel.gameObject.SetActive(false);
		_topCurrentMessageLabel.gameObject.SetActive(false);
		_titleLabel.gameObject.SetActive(false);
		_eventStatusStartLabel.gameObject.SetActive(false);
		_daysStartLabel.gameObject.SetActive(false);
		_eventStatusEndLabel.gameObject.SetActive(false);
		_daysEndLabel.gameObject.SetActive(false);
		_actPointIcon.gameObject.SetActive(false);
		_actPointProgressBar.gameObject.SetActive(false);
		_actPointValue.gameObject.SetActive(false);
		_chestImage.gameObject.SetActive(false);
		_chestRank.gameObject.SetActive(false);
		_middleTotalPointLabel.gameObject.SetActive(false);
		_middleTotalPointValue.gameObject.SetActive(false);
		_bottomMessageLabel.gameObject.SetActive(false);
		_openChest.SetActive(false);
		_infoButton.SetActive(false);
		_infoButton2.SetActive(false);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="root"></param>
	/// <param name="isJoinGuild">所属クランのダイアログを開いているF/T</param>
	/// <param name="isUserGuild">自分の所属クランのダイアログを開いているF/T</param>
	/// <param name="guildBaseInfo"></param>
	/// <param name="state"></param>
	public void Initialize(GameObject root, bool isJoinGuild, bool isUserGuild, GuildBaseInfo guildBaseInfo, GuildSettingParam.GuildTreasureState state)
	{
		_root = root;
		// Seeding the state from the caller means the first poll redraws only if the event state
		// changed after the caller read it.
		_oldState = state;

		// 初期化
		InitalizeMain(isJoinGuild, isUserGuild, guildBaseInfo);
	}


	/// <summary>
	/// ダイアログの初期化
	/// </summary>
	/// <param name="isJoinGuild"></param>
	/// <param name="isUserGuild"></param>
	/// <param name="guildBaseInfo"></param>
	private void InitalizeMain(bool isJoinGuild, bool isUserGuild, GuildBaseInfo guildBaseInfo)
	{
		// Blocks Update's polling until the new view is fully built at the end of this method.
		initFlag = false;

		_isJoinGuild = isJoinGuild;
		_isUserGuild = isUserGuild;
		_guildBaseInfo = guildBaseInfo;
		_playerId = AccountManager.GetStoragePlayerId();
		_guildId = guildBaseInfo.id;
		_treasureOpenFlag = false;

		HideUI();

		if (_isUserGuild)
		{
			// During the season the stored oldTreasurePoint is only ever raised to the clan total,
			// never lowered. A stored 120 with a total of 150 becomes 150, while a stored 150 with
			// a total of 120 stays 150. GuildDialog then redraws its chest display from that
			// value.
			if (GuildManager.IsGuildTreasureSeason())
			{
				int totalTreasurePoint = GuildManager.GetTotalTreasurePoint(_guildBaseInfo);
				GuildData playerGuildData = DApiReceiverData.playerData.guildData;
				if (playerGuildData.oldTreasurePoint < totalTreasurePoint)
				{
					playerGuildData.oldTreasurePoint = totalTreasurePoint;
				}
			}

			GuildDialog.GetGuildDialog().UpdateTreasureChestDisp();
		}

		// The member list is rebuilt before the view is chosen; both read the _guildBaseInfo
		// assigned above.
		SetGuildMembersInfo();	// マスターデータが読み込み終わっている事が原則
		ChangeCurrentState();

		initFlag = true;
	}


	private void UpdateEventStatus()
	{
		// Only the visible countdown is refreshed: the start countdown in the out-of-event views
		// and the end countdown in the in-session views.
		if (_eventStatusStartLabel.gameObject.activeInHierarchy)
		{
			_daysStartLabel.text = CalcRemainTime(GuildManager.GetGuildTreasureBeginDate());
		}

		if (_eventStatusEndLabel.gameObject.activeInHierarchy)
		{
			_daysEndLabel.text = CalcRemainTime(GuildManager.GetGuildTreasureEndDate());
		}
	}


	private void UpdateTreasureState()
	{
		GuildSettingParam.GuildTreasureState newState = GuildManager.GetGuildTreasureSeason();

		// Nothing is redrawn unless the state differs from the previous poll; each branch rebuilds
		// the panel for the state just entered.
		if (_oldState != newState)
		{

			if (newState == GuildSettingParam.GuildTreasureState.BeforeEventCountDown)
			{
				// 開催開始前
				DebugPlayMode.Log("[ClanTreasure]状態変化あり@開催期間前のカウントダウンに移行");
				StartCoroutine(UpdateChestDisp());
			}
			else if (newState == GuildSettingParam.GuildTreasureState.InSession)
			{
				// 開催期間中
				DebugPlayMode.Log("[ClanTreasure]状態変化あり@開催期間中に移行");
				// The clan's stored treasure points are cleared before the redraw, so the
				// in-session view reads the cleared values.
				GuildManager.ClearTreasurePoint(_guildBaseInfo);
				StartCoroutine(UpdateChestDisp());
			}
			else if (newState == GuildSettingParam.GuildTreasureState.AfterEvent)
			{
				// 開催終了後
				DebugPlayMode.Log("[ClanTreasure]状態変化あり@開催終了後に移行");
				// A joined player in their own clan goes through the after-event check, which
				// decides between the claim view and the outside view; everyone else gets the
				// normal redraw.
				if (_isUserGuild && GuildManager.IsJoinGuildTreasure())
				{
					UpdateChestDispForAfterEvent();
				}
				else
				{
					StartCoroutine(UpdateChestDisp());
				}
			}
		}

		_oldState = newState;
	}

	private void UpdateChestDispForAfterEvent()
	{
		int myTreasurePoint = GuildManager.GetUserTreasurePoint(_guildBaseInfo);
		int userRecieveTreasureId = DApiReceiverData.playerData.guildData.recieveTreasureId;

		// The claim view needs points earned by the player and a received id below the current
		// event id; for example, received 7, current 8 and 30 points qualifies. In that branch a
		// view is started only while the chest level is below its max, so at max level no redraw
		// is started here.
		if ( (0 < myTreasurePoint) && (userRecieveTreasureId < GuildManager.GetGuildTreasureId() ) )
		{
			int totalTreasurePoint = GuildManager.GetTotalTreasurePoint(_guildBaseInfo);
			GuildTreasureResultData gtrData = GuildManager.GetGuildTreasureResultData(totalTreasurePoint);
			if (gtrData.currentLevel < gtrData.maxLevel)
			{
				StartCoroutine(UpdateChestDispForAfterEvent(SetTreasureOpenViewForAfterEvent));
			}
		}
		else
		{
			StartCoroutine(UpdateChestDispForAfterEvent(SetOutSideEventViewForAfterEvent));
		}
	}

	/// <summary>
	/// Hides every widget, then runs the given view builder. Both happen on the coroutine's first
	/// step, before its single yield.
	/// </summary>
	private IEnumerator UpdateChestDispForAfterEvent(Action changeView)
	{
		HideUI();
		changeView();
		yield return null;
	}

	private void ChangeCurrentState()
	{
		DebugPlayMode.Log("[ClanTreasure]ユーザの所属ギルド？:" + _isUserGuild);
		DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントの開催期間中？:" + GuildManager.IsGuildTreasureSeason());

		// Three cases. Own clan with the player in the event uses the joined views. Own clan
		// without the player adds a bottom notice. Another clan shows the plain non-joined views.
		if (_isUserGuild)
		{
			if (GuildManager.IsJoinGuildTreasure())
			{
				// ギルド参加中
				DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントに参加している");
				JoinGuildTreasure();
			}
			else
			{
				// ギルド未参加
				DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントに参加してない");
				NotJoinGuildTreasure();
			}
		}
		else
		{
			// 他クラン
			OtherGuild();
		}
	}

	/// <summary>
	/// クラン宝箱イベントの開催前/開催終了後の共通見た目
	/// </summary>
	/// <param name="isJoin"></param>
	/// <param name="totalTreasurePoint"></param>
	/// <param name="data"></param>
	private void SetOutSideEventView(bool isJoin, bool initFlag, int totalTreasurePoint = 0, GuildTreasureResultData data = null)
	{
		// Here initFlag is the parameter, not the field. When true, the totals are read fresh.
		// When false, the caller must pass data, because data.progress is read below without a
		// null check.
		if (initFlag)
		{
			totalTreasurePoint = GuildManager.GetTotalTreasurePoint(_guildBaseInfo);
			data = GuildManager.GetGuildTreasureResultData(totalTreasurePoint);
		}

		_topNextMessageLabel.gameObject.SetActive(true);
		_titleLabel.gameObject.SetActive(true);
		_eventStatusStartLabel.gameObject.SetActive(true);
		_daysStartLabel.gameObject.SetActive(true);
		_actPointIcon.gameObject.SetActive(true);
		_actPointProgressBar.gameObject.SetActive(true);
		_actPointValue.gameObject.SetActive(true);
		_chestImage.gameObject.SetActive(true);
		_chestRank.gameObject.SetActive(true);
		_middleTotalPointLabel.gameObject.SetActive(true);
		_middleTotalPointValue.gameObject.SetActive(true);

		if (_isUserGuild)
		{
			_infoButton2.SetActive(true);
		}

		_eventStatusStartLabel.text = Localization.Get(LOCALIZATION_KEY_EVENT_STATUS_STARTS_IN);
		_daysStartLabel.text = CalcRemainTime(GuildManager.GetGuildTreasureBeginDate());

		_middleTotalPointValue.text = totalTreasurePoint.ToString();
		// Re-centres the total caption after its value text changes width.
		SetTotalPointAlign(_infoBg, _middleTotalPointLabel, _middleTotalPointValue);

		_actPointProgressBar.value = data.progress;
		_actPointValue.text = string.Format("{0}/{1}", data.currentPoint, data.necPoint);
		_chestRank.text = string.Format("{0}/{1}", data.currentLevel, data.maxLevel);

		if (isJoin)
		{
			// The chest shows filled only for a joined player whose clan has reached level 1 or
			// above; level 0 shows it empty.
			_chestImage.spriteName = (0 < data.currentLevel) ? CHEST_SPRITE_NAME_CONTAIN : CHEST_SPRITE_NAME_EMPTY;
		}
		else
		{
			_chestImage.spriteName = CHEST_SPRITE_NAME_EMPTY;
		}
	}

	/// <summary>
	/// クラン宝箱イベントの開催期間中隅の見た目
	/// </summary>
	/// <param name="isJoin"></param>
	private void SetInSessionView(bool isJoin)
    {
        int totalTreasurePoint = GuildManager.GetTotalTreasurePoint(_guildBaseInfo);
        GuildTreasureResultData data = GuildManager.GetGuildTreasureResultData(totalTreasurePoint);

        _titleLabel.gameObject.SetActive(true);
        _eventStatusEndLabel.gameObject.SetActive(true);
        _daysEndLabel.gameObject.SetActive(true);
        _actPointIcon.gameObject.SetActive(true);
        _actPointProgressBar.gameObject.SetActive(true);
        _actPointValue.gameObject.SetActive(true);
        _chestImage.gameObject.SetActive(true);
        _chestRank.gameObject.SetActive(true);
        _middleTotalPointLabel.gameObject.SetActive(true);
        _middleTotalPointValue.gameObject.SetActive(true);

        if (_isUserGuild)
        {
            _infoButton.SetActive(true);
            _infoButton2.SetActive(true);
        }

        _eventStatusEndLabel.text = Localization.Get(LOCALIZATION_KEY_EVENT_STATUS_END_IN);
        _daysEndLabel.text = CalcRemainTime(GuildManager.GetGuildTreasureEndDate());

        _middleTotalPointValue.text = totalTreasurePoint.ToString();
        SetTotalPointAlign(_infoBg, _middleTotalPointLabel, _middleTotalPointValue);

        _actPointProgressBar.value = data.progress;
        _actPointValue.text = string.Format("{0}/{1}", data.currentPoint, data.necPoint);
        _chestRank.text = string.Format("{0}/{1}", data.currentLevel, data.maxLevel);

        if (isJoin)
        {
            // During the session a joined player always sees the filled chest, whatever the level.
            _chestImage.spriteName = CHEST_SPRITE_NAME_CONTAIN;
        }
        else
        {
            _chestImage.spriteName = CHEST_SPRITE_NAME_EMPTY;
        }
	}


	/// <summary>
	/// 宝箱を開く事のできる見た目
	/// </summary>
	private void SetTreasureOpenView()
	{
		int totalTreasurePoint = GuildManager.GetTotalTreasurePoint(_guildBaseInfo);
		GuildTreasureResultData data = GuildManager.GetGuildTreasureResultData(totalTreasurePoint);

		// Only the open-chest panel is turned on here; every caller runs after HideUI, so the
		// other sections stay hidden.
		_openChest.SetActive(true);
		_openChestTitle.text = Localization.Get("GuildChestOpenChestButtonLabel");
		_bottomTotalPointValue.text = totalTreasurePoint.ToString();
		SetTotalPointAlign(_infoBg, _bottomTotalPointLabel, _bottomTotalPointValue);
		_openChestRank.text = string.Format("{0}/{1}", data.currentLevel, data.maxLevel);
	}

	/// <summary>
	/// クラン宝箱イベントの開催期間中＆宝箱報酬受取済みの見た目
	/// </summary>
	private void SetInSessionCompleteView()
	{
		int totalTreasurePoint = GuildManager.GetTotalTreasurePoint(_guildBaseInfo);
		GuildTreasureResultData data = GuildManager.GetGuildTreasureResultData(totalTreasurePoint);

		_topCurrentMessageLabel.gameObject.SetActive(true);
		_titleLabel.gameObject.SetActive(true);
		_eventStatusEndLabel.gameObject.SetActive(true);
		_daysEndLabel.gameObject.SetActive(true);
		_actPointIcon.gameObject.SetActive(true);
		_actPointProgressBar.gameObject.SetActive(true);
		_actPointValue.gameObject.SetActive(true);
		_chestImage.gameObject.SetActive(true);
		_chestRank.gameObject.SetActive(true);
		_middleTotalPointLabel.gameObject.SetActive(true);
		_middleTotalPointValue.gameObject.SetActive(true);

		if (_isUserGuild)
		{
			_infoButton.SetActive(true);
			_infoButton2.SetActive(true);
		}

		_eventStatusEndLabel.text = Localization.Get(LOCALIZATION_KEY_EVENT_STATUS_END_IN);
		_daysEndLabel.text = CalcRemainTime(GuildManager.GetGuildTreasureEndDate());

		_middleTotalPointValue.text = totalTreasurePoint.ToString();
		SetTotalPointAlign(_infoBg, _middleTotalPointLabel, _middleTotalPointValue);

		_actPointProgressBar.value = data.progress;
		_actPointValue.text = string.Format("{0}/{1}", data.currentPoint, data.necPoint);
		_chestRank.text = string.Format("{0}/{1}", data.currentLevel, data.maxLevel);

		// The completed view always shows the filled chest, since the reward for this event is
		// already received.
		_chestImage.spriteName = CHEST_SPRITE_NAME_CONTAIN;
	}


	/// <summary>
	/// 報酬受取できる見た目
	/// </summary>
	private void SetTreasureOpenViewForAfterEvent()
	{
		int totalTreasurePoint = GuildManager.GetTotalTreasurePoint(_guildBaseInfo);
		GuildTreasureResultData data = GuildManager.GetGuildTreasureResultData(totalTreasurePoint);

		_openChest.SetActive(true);
		// Same layout as SetTreasureOpenView, with only the button caption key changed for the
		// after-event claim.
		_openChestTitle.text = Localization.Get("GuildChestOpenChestButtonResultLabel");
		_bottomTotalPointValue.text = totalTreasurePoint.ToString();
		SetTotalPointAlign(_infoBg, _bottomTotalPointLabel, _bottomTotalPointValue);
		_openChestRank.text = string.Format("{0}/{1}", data.currentLevel, data.maxLevel);
	}

	/// <summary>
	/// クラン宝箱イベントの開催期間終了後報酬受取できない見た目
	/// </summary>
	private void SetOutSideEventViewForAfterEvent()
	{
		// Shows the outside view as a joined player, with totals read fresh.
		SetOutSideEventView(true, true);
	}


	/// <summary>
	/// 「クラン宝箱イベントの期間中」を判定し、参加してるギルドの明細を表示する
	/// GuildDialogでタイトルのシーズン、参加済み、宝箱開封が判定済みであることが条件
	/// </summary>
	private void JoinGuildTreasure()
	{
		if (GuildManager.IsGuildTreasureSeason())
		{
			int totalTreasurePoint = GuildManager.GetTotalTreasurePoint(_guildBaseInfo);
			GuildTreasureResultData gtrData = GuildManager.GetGuildTreasureResultData(totalTreasurePoint);
			int userRecieveTreasureId = DApiReceiverData.playerData.guildData.recieveTreasureId;
			int userPoint = GuildManager.GetUserTreasurePoint(_guildBaseInfo);
			DebugPlayMode.Log("[ClanTreasure]currentLevel:" + gtrData.currentLevel + ", ユーザ自身のtreasurePoint:" + userPoint +
							  ", recieveTreasureId:" + userRecieveTreasureId + ", treasureId:" + GuildManager.GetGuildTreasureId());

			// Claimable in session only at max level. For example, maxLevel 5, currentLevel 5, 10
			// own points, received id 7 and current id 8 gives the open view. With received id 8
			// the completed view shows instead. At level 3 with received id 7, the normal session
			// view shows.
			if ( (gtrData.maxLevel <= gtrData.currentLevel) 
				&& ( 0 < userPoint ) 
				&& ( userRecieveTreasureId < GuildManager.GetGuildTreasureId() ) )
			{
				DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントの開催期間中@最大レベルに達しているかつ宝箱未受取");
				SetTreasureOpenView();	// 宝箱開けられる見た目
			}
			else if (GuildManager.GetGuildTreasureId() <= userRecieveTreasureId)
			{
				DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントの開催期間中@宝箱受取済");
				SetInSessionCompleteView();
			}
			else
			{
				DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントの開催期間中@通常の開催期間中表示");
				SetInSessionView(true);
			}
		}
		else
		{
			int totalTreasurePoint = GuildManager.GetTotalTreasurePoint(_guildBaseInfo);
			GuildTreasureResultData gtrData = GuildManager.GetGuildTreasureResultData(totalTreasurePoint);
			int userRecieveTreasureId = DApiReceiverData.playerData.guildData.recieveTreasureId;

			GuildSettingParam.GuildTreasureState state = GuildManager.GetGuildTreasureSeason();

			// This local flag only selects the view; it is separate from the _treasureOpenFlag
			// field that blocks buttons.
			bool treasureOpenFlag = false;

			if (state == GuildSettingParam.GuildTreasureState.BeforeEvent ||
				state == GuildSettingParam.GuildTreasureState.BeforeEventCountDown)
			{	// イベント前(次開催予定まで。次回大会のidを見ているので、イベント終了後が先に反映されてしまうが、終了後の条件に進むことはない)
				int userPoint = GuildManager.GetUserTreasurePoint(_guildBaseInfo);
				DebugPlayMode.Log("[ClanTreasure]currentLevel:" + gtrData.currentLevel + 
					", ユーザ自身のtreasurePoint:" + userPoint +
					", recieveTreasureId:" + userRecieveTreasureId + 
					", treasureId:" + GuildManager.GetGuildOldTreasureId());

				// Outside the session any level above zero qualifies, unlike the max level needed
				// in session. For example, level 1, 5 own points, received id 6 and old id 7
				// allows opening.
				if ( 0 < gtrData.currentLevel && (0 < userPoint) && (userRecieveTreasureId < GuildManager.GetGuildOldTreasureId() ))
				{
					DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントの開催開始前@宝箱開けられる");
					treasureOpenFlag = true;    // 開始前に宝箱を開ける事があるのはここだけ
				}
				else
				{
					DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントの開催開始前@宝箱開けられない");
					treasureOpenFlag = false;
				}
			}
			else if (state == GuildSettingParam.GuildTreasureState.AfterEvent)
			{	// イベント直後
				int userPoint = GuildManager.GetUserTreasurePoint(_guildBaseInfo);
				DebugPlayMode.Log("[ClanTreasure]currentLevel:" + gtrData.currentLevel +
					", ユーザ自身のtreasurePoint:" + userPoint +
					", recieveTreasureId:" + userRecieveTreasureId +
					", treasureId:" + GuildManager.GetGuildTreasureId());

				if ( 0 < gtrData.currentLevel && (0 < userPoint) && (userRecieveTreasureId < GuildManager.GetGuildTreasureId()))
				{
					DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントの開催終了後@宝箱開けられる");
					treasureOpenFlag = true;
				}
				else
				{
					DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントの開催終了後@宝箱開けられない");
					treasureOpenFlag = false;
				}
			}
			// Any state other than those checked above leaves the flag false and falls through to
			// the outside view. That view reuses the totals and result data already read here.
			if (treasureOpenFlag)
			{
				SetTreasureOpenView();
			}
            else
            {
				SetOutSideEventView(true, false, totalTreasurePoint, gtrData);
			}
		}
	}

	/// <summary>
	/// 「クラン宝箱イベント期間中の外」を表示
	/// </summary>
	private void NotJoinGuildTreasure()
	{
        // Not taking part uses the same views as a joined player, with isJoin false so the chest
        // stays empty, and then adds the bottom notice.
        if (GuildManager.IsGuildTreasureSeason())
        {
            SetInSessionView(false);
        }
        else
        {
            SetOutSideEventView(false, true);
        }

        _bottomMessageLabel.gameObject.SetActive(true);
        _bottomMessageLabel.text = Localization.Get(LOCALIZATION_KEY_NOT_PART_OF_THIS_CLAN_CHEST);
    }

    /// <summary>
    /// 他のクランの場合の「クラン宝箱イベント期間中の外」を表示
    /// </summary>
    private void OtherGuild()
    {
        // Same view choice as NotJoinGuildTreasure, but without the bottom notice.
        if(GuildManager.IsGuildTreasureSeason())
        {
            SetInSessionView(false);
        }
        else
        {
			SetOutSideEventView(false, true);
		}
    }

    /// <summary>
    /// クランメンバー情報表示
    /// </summary>
    public void SetGuildMembersInfo()
    {
        GuildBaseInfo baseInfo = _guildBaseInfo;
        
        // Clearing the grid first makes a repeat call rebuild the list rather than append to it.
        NGUITools.DestroyChildren(_memberSearchViewScrollGrid.transform);

        //----------- ギルド宝箱ポイント降順、加入日時昇順　にする
        var items = (from x in baseInfo.members orderby x.treasurePoint descending, x.approvalDateTime select x).Select( x => x);

        List<GuildMemberInfo> memberList = new List<GuildMemberInfo>();
        foreach (GuildMemberInfo item in items)
        {
            memberList.Add(item);
        }

		// memCnt counts only the cards actually added, so the displayed ranks stay consecutive
		// even when skipped members leave gaps in i.
		int memCnt = 0;
        for ( var i=0 ; i<memberList.Count  ; ++i )
        { 
			// A failure for one member is logged and that member is skipped; the loop carries on
			// with the rest.
			try
			{
				// Only members whose status is Join are listed.
				if (memberList[i].status != (int)GuildSettingParam.GuildStatus.Join)
				{
					continue;
				}
				string pointStr = memberList[i].treasurePoint.ToString();
				// A member the manager reports as outside this chest event shows "-" instead of
				// points. Because the divider is added before this member's card, it appears above
				// the first such member.
				if (!GuildManager.IsJoinGuildTreasure(true, memberList[i].approvalDateTime))
				{
					pointStr = "-";
					AddDivisionBar();
					hasPlayerNotPartOfThisClanChest = true;
				}
				string roleText = null;
				// Leader, SubLeader and Presbyterian get their own captions; any other role value
				// falls back to the plain member caption.
				if (memberList[i].role == (int)GuildSettingParam.GuildRole.Leader )
				{
					roleText = Localization.Get("GuildLeader");
				}
				else if (memberList[i].role == (int)GuildSettingParam.GuildRole.SubLeader )
				{
					roleText = Localization.Get("GuildSubLeader");
				}
				else if (memberList[i].role == (int)GuildSettingParam.GuildRole.Presbyterian )
				{
					roleText = Localization.Get("GuildPresbyterian");
				}
				else
				{
					roleText = Localization.Get("GuildMember");
				}

				// The card prefab is loaded and added as a child of the grid for each listed
				// member.
				GameObject go = NGUITools.AddChild(_memberSearchViewScrollGrid.gameObject, Resources.Load("Prefab/Guild/GuildInfoCard") as GameObject);
				GuildInfoCard guildInfoCard = go.GetComponent<GuildInfoCard>();

				// The card receives i, the position in the sorted list, while the displayed rank
				// is memCnt + 1.
				guildInfoCard.Initalize(i, base.gameObject, GuildInfoCard.CardType.TreasurePoint);
				guildInfoCard.setName(memberList[i].uid.ToString());
				guildInfoCard.setData(roleText, string.Empty + (memCnt + 1) + string.Empty, memberList[i].trophyPoint.ToString(), memberList[i].name.ToString(), memberList[i].playerLv, memberList[i].uid, memberList[i].titleMark, pointStr);
				guildInfoCard.SetDragonIcon(memberList[i].dragonMasId, memberList[i].dragonExp);
				memCnt++;
			}
			catch (Exception e)
			{
				DebugPlayMode.Log("SetGuildMembersInfo:" + e);
			}
		}
        // The grid is positioned at once, then again after a short delay by RepositionGrid, which
        // also scrolls back to the top.
        StartCoroutine(RepositionGrid());
        _memberSearchViewScrollGrid.Reposition();

    }

	/// <summary>
	/// メンバーリストの余白調整
	/// </summary>
	private void AddDivisionBar()
	{
		if (!hasPlayerNotPartOfThisClanChest)
		{
			// The divider reuses the member card prefab, switched into divider mode.
			GameObject go = NGUITools.AddChild(_memberSearchViewScrollGrid.gameObject, Resources.Load("Prefab/Guild/GuildInfoCard") as GameObject);
			GuildInfoCard guildInfoCard = go.GetComponent<GuildInfoCard>();
			guildInfoCard.InitAsDivider();
		}
	}

	/// <summary>
	/// グリッドポジションを再計算し、リストのスクロールエリア上で先頭に移動する（ドラッグエリア上の見た目調整）
	/// </summary>
	IEnumerator RepositionGrid()
    {
        // Waits 0.1 seconds, repositions, then waits one more frame before resetting the scroll
        // position, so the reset uses the rearranged grid.
        yield return new WaitForSeconds(0.1f);
        _memberSearchViewScrollGrid.Reposition();
        _memberSearchViewScrollGrid.repositionNow = true;
        yield return null;
        _memberSearchViewScrollView.ResetPosition();
    }

    /// <summary>
    /// クラン情報一覧のカードを押した時に呼び出される関数
    /// </summary>
    /// <param name="uid">プレイヤーのUID</param>
    void OnGuildInfoCard(int uid)
    {
        // The member detail dialog opens as from the Info view (5), so it refreshes the treasure
        // info dialog after a kick or promotion.
        GuildRoom.GetGUI().SetGuildUserInfoDetailDialog(GuildInfoTreasureDialog.GetGUI().gameObject, uid, _guildBaseInfo.id, (int)GuildSettingParam.GuildViewType.Info, true);
    }

    /// <summary>
    /// クラン情報の部分的な更新
    /// </summary>
    public void UpdateGuildDispInfo(GuildInfoDialog.GetGuildInfo_Kind getGuildInfoKind, GuildBaseInfo guildBaseInfo)
    {
        // Only a USER_INFO update rebuilds the panel, keeping the current flags and taking the new
        // guild info; other kinds are ignored.
        if (getGuildInfoKind == GuildInfoDialog.GetGuildInfo_Kind.USER_INFO )
        {
            InitalizeMain(_isJoinGuild, _isUserGuild, guildBaseInfo);
        }
    }


    // ButtonDelegate
    public void ButtonMessageReceiver(string buttonName)
    {
		// Presses are ignored while a chest opening is in progress.
		if(_treasureOpenFlag)
		{
			return;
		}

		// 他のダイアログが出ている場合は操作を無視（軽量の為関数化していない）
		if (Dialog.BusyDialog())
		{
			return;
		}

		switch (buttonName)
		{
			case ("ChestOpenBtn"):		// 宝箱開封！
				// The flag is set before the coroutine starts, so a second press before the server
				// reply is ignored.
				_treasureOpenFlag = true;
				StartCoroutine(TreasureOpen());
				break;
			case ("ChestInfoBtn"):		// クラン宝箱イベント情報
				OpenChestInfo();
				break;
			case ("ChestInfo2Btn"):		// クラン宝箱イベント情報
				OpenChestInfo2();
				break;
		}
	}

    public IEnumerator TreasureOpen()
    {
        // The loading indicator stays up until CallBackTreasureOpen hides it.
        NowLoading.SetLoadingDragon(true, true);

        // ネットワークアクセスコンポーネント
        yield return null;
        // A network component is added to this object and told to report its result to
        // CallBackTreasureOpen.
        DApiAccess act = gameObject.AddComponent<DApiAccess>();
        act.SetSendMsg(this.gameObject, "CallBackTreasureOpen");

        // ギルド情報を再取得
        yield return StartCoroutine(act.GetGuildInfo(DApiReceiverData.playerData.playerNo));
    }

    /// <summary>
    /// 宝箱開封直前の、最新送受信入りギルド情報受信のコールバック
    /// </summary>
    private void CallBackTreasureOpen(DApiAccessResult p)
	{
		// The result code and message are logged before any checks.
		string dbg_str = string.Format("CallBackTreasureOpen code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log(dbg_str);

		bool levelAvailable = false;
		// Defaults mean "nothing to open" unless every check below passes.
		GuildTreasureResultData gtrData = new GuildTreasureResultData();
		int currentLevel = 0;

		// HTTPで受信できた場合
		if (p.code == DApiAccessResult.EnumResult.RECEV_OK && p.apiObjData != null)
		{
			GuildBaseInfo guildBaseInfo = (GuildBaseInfo)p.apiObjData;
			// The fresh clan info is stored in the manager first, so the checks below and later
			// redraws read the latest points.
			GuildManager.SetGuildBaseInfo(guildBaseInfo);

			// ここから下はギルドマネージャで見たギルド情報
			if (guildBaseInfo.id > 0 && GuildManager.IsStatusJoin(DApiReceiverData.playerData.playerNo))
			{
				// Opening needs a clan id above zero, the player's status as joined, and both the
				// clan chest level and the player's own points above zero.
				int totalTreasurePoint = GuildManager.GetTotalTreasurePoint(guildBaseInfo);
				gtrData = GuildManager.GetGuildTreasureResultData(totalTreasurePoint);
				int myTreasurePoint = GuildManager.GetUserTreasurePoint(guildBaseInfo);

				if (0 < gtrData.currentLevel && 0 < myTreasurePoint)
				{
					levelAvailable = true;
					currentLevel = gtrData.currentLevel;
				}
			}
		}

		// The loading indicator is hidden before either branch, so the reward dialog or the redraw
		// is not covered by it.
		NowLoading.SetLoadingDragon(false, true);

		if (levelAvailable)
		{
			// ギルド宝箱オープン演出
			DinosaurLib.MasterGuildTreasureItem[] itemArray = GuildManager.JudgmentGuildTreasureItems(gtrData);
			// The reward items are chosen from the result data, and FinishTreasureOpen runs when
			// the reward dialog completes.
			GuildRoom.GetGUI().SetGuildTreasureOpenDialog(itemArray, currentLevel, gtrData, FinishTreasureOpen);
		}
		else
		{
            // When the fetch succeeded but nothing can be opened, the reward is still marked as
            // received. The view is refreshed in either case.
            if (p.code == DApiAccessResult.EnumResult.RECEV_OK && p.apiObjData != null)
            {
                GuildManager.SetRecieveTreasureId();
            }
            FinishTreasureOpen();
        }

		// Re-enables the buttons after either branch.
		_treasureOpenFlag = false;
	}

	public void FinishTreasureOpen()
	{
		// Rebuilds this panel from the current state and lets GuildDialog finish its side of the
		// opening.
		StartCoroutine(UpdateChestDisp());
		GuildDialog.GetGuildDialog().FinishTreasureOpen();
	}


	private IEnumerator UpdateChestDisp()
	{
		// The rebuild runs on the coroutine's first step, so it happens as soon as StartCoroutine
		// is called.
		HideUI();
		ChangeCurrentState();
		yield return null;
	}


    /// <summary>
    /// クラン宝箱イベント情報を表示
    /// </summary>
    private void OpenChestInfo()
    {
        DebugPlayMode.Log("[ClanTreasure]OpenChestInfo!!");
		// Requests the content for the event-info placement tag; OpenChestInfo2 does the same with
		// the second tag.
		TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ClanTreasureChestEventInfo);
	}

    /// <summary>
    /// 開催までの残り時間を表示したクラン宝物イベント情報を表示
    /// </summary>
    private void OpenChestInfo2()
    {
        DebugPlayMode.Log("[ClanTreasure]OpenChestInfo2!!");
		TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ClanTreasureChestEventInfo2);
    }

    private void SetTotalPointAlign(UISprite bg, UILabel label, UILabel val)
	{
		var orgPos = label.transform.localPosition;
		// Centres the caption and value pair inside the background. For example, a background of
		// 400, caption 100, value 80 at x 20 gives a margin of (400 - 200) / 2 = 100, so the
		// caption moves to x 200. Its y and z are kept.
		var margin = (bg.width - (label.width + val.width + val.transform.localPosition.x)) / 2.0f;
		label.transform.localPosition = new Vector3(label.width + margin, orgPos.y, orgPos.z);
	}


	/// <summary>
	/// 現在時刻から差分時間を文字列化して返す
	/// </summary>
	/// <param name="datetime"></param>
	/// <returns></returns>
	private string CalcRemainTime(DateTime datetime)
	{
		string str = string.Empty;
		// Measured against the game's PST clock. A target 90 seconds ahead passes 90 to
		// Util.StrRemainingTime, and fractional seconds are truncated, so 89.7 becomes 89. A
		// target already past returns an empty string.
		TimeSpan ts = datetime - DinoDateTime.GetDinosaurPstTime();
		int remainingTime = (int)ts.TotalSeconds;
		if (0 <= remainingTime)
		{
			str = Util.StrRemainingTime(remainingTime);
		}

		return str;
	}
}

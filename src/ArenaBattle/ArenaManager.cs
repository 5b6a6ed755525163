/*
 * Runs the arena lobby for both global and league battles. On start it shows the widgets for the
 * current mode. If PlayerPrefs still holds a battle that never finished, it reports that battle as
 * a withdrawal. It then fetches player and rival data from the server and fills the confirm panel.
 * Buttons arrive by name in ButtonMessageReceiver; the battle button runs a chain of checks and
 * dialog callbacks (orb confirm, server check, jewel recovery, shop) before startBattle spawns the
 * battle prefab. Orb regeneration and the season countdown are recomputed every frame from the
 * shared DApiReceiverData. Init is expected before Start: with the default mode value 0, every
 * Global check fails and the league branches run.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;
using LitJson;
using Battle;


namespace ArenaBattle
{
	/// <summary>
	/// Component on the arena UI root. Awake publishes it through the static instance and OnDestroy
	/// clears it again, so static helpers reach whichever manager is alive.
	/// </summary>
	public class ArenaManager : MonoBehaviour
	{
		/// <summary>
		/// Values start at 1, so an unset field of this type holds 0 and matches neither member.
		/// The mode is also sent to the server calls as-is.
		/// </summary>
		public enum Arena_Battle_Kind
		{
			Global = 1,
			League = 2
		}

		public enum Button_Kind
		{
			Menu = 0,
			Tutorial = 1,
			Action = 2,
			Target = 3,
			StageProgress = 4,
			Boss = 5,
			Reward = 6,
			SkillOk = 7
		}

		private float timerCoolDown;
		private bool PlayCoolDown = false;
		
		/// <summary>
		/// Static helpers such as OpenConfirmRival and the mode checks inside this class all go
		/// through this property, so they assume a single live manager.
		/// </summary>
		public static ArenaManager instance { get; private set; }
		
		//プレハブ組み込み予定GameObject--------------------------------
		private GameObject _rootObject;//rootオブジェクト

		public GameObject _confirm;//確認画面
		/// <summary>
		/// Holds the battle prefab instance created by startBattle; DestroyAndUnload destroys it
		/// together with the lobby.
		/// </summary>
		public GameObject _battle;
		public GameObject _finalText;//終了時テキスト
		public GameObject _endButton;//終了ボタン
		/// <summary>
		/// InitAtFirst overwrites this with the child found at CAMERA_PATH, so any Inspector value
		/// is replaced.
		/// </summary>
		public GameObject _camera;//カメラ
		public GameObject _coolDownLabel;//クールダウンテキスト
		
		//--------------------------------------------

		private UILabel coolDownUILabel;

		/// <summary>
		/// updateArenaOrbDisplay drives these labels and icons every frame. fullLabel shows only at
		/// exactly three orbs; otherwise moreInLabel and leftTimeLabel show. The first N orb icons
		/// are lit for N orbs.
		/// </summary>
		public UILabel leftTimeLabel;
		public UILabel moreInLabel;
		public UILabel fullLabel;
		public UISprite firstOrbIcon;
		public UISprite secondOrbIcon;
		public UISprite thirdOrbIcon;

		//path------------------
		private const string BATTLE_PREFAB = "Prefab/Arena/Battle";
		/// <summary>
		/// These paths are relative to this object's transform and are resolved with
		/// Transform.Find, so renaming a child in the prefab breaks the lookup.
		/// </summary>
		private const string CAMERA_PATH = "Camera";
		private const string JOININ_PATH = "Camera/Menu/join";
		private const string CONFIRM_PATH = "Camera/Menu/Confirm";
		private const string CHARABUTTON_PATH = "Camera/charaButton";//キャラボタンパス
		private const string RIVALINFO_PATH = "Camera/Menu/Confirm/Menu/Content/CharacDialog/rival/Rivalinfo";

		private const string DROP_ITEM_AREA_PATH = "Camera/charaImage/DropItemArea";//アイテムドロップエリアパス
		private const string CHARAIMAGE_PATH = "Camera/charaImage";
		private const string ATTACKEFFECT_PATH = "Camera/charaImage/AttackEffectArea";
		
		
		
		/// <summary>
		/// DisplayConfirmInfo resolves these icons. The player icon keeps a positive x scale, while
		/// the rival icon gets a negative x scale that mirrors it.
		/// </summary>
		private const string PlAYERICON_PATH = "Camera/Menu/Confirm/StatusDisplay/PlayerFrame/chara/charaIcon";
		private const string RIVALICON_PATH = "Camera/Menu/Confirm/StatusDisplay/RivalFrame/chara/charaIcon";
		private const string PLAYERFRAME_PATH = "Camera/Menu/Confirm/StatusDisplay/PlayerFrame";
		private const string RIVALFRAME_PATH = "Camera/Menu/Confirm/StatusDisplay/RivalFrame";
		
		private const string ARENALABLE_PATH = "Camera/BattleAlert/arenaLabel";
		private const string BATTLELABEL_PATH = "Camera/BattleAlert/battleLabel";
		private const string FIGHTLABEL_PATH = "Camera/BattleAlert/fightLabel";
		
		/// <summary>
		/// UIRefreshInstance finds these panels once and records their resting positions for the
		/// slide animations.
		/// </summary>
		private const string TOPBAR_PATH = "Camera/Menu/Confirm/top/topBar";//リーグの情報
		private const string CHARADISPLAY_PATH = "Camera/Menu/Confirm/StatusDisplay";
		private const string REFRESHBTN_PATH = "Camera/Menu/Confirm/RefreshButton";
		private const string BATTLEBTN_PATH = "Camera/Menu/Confirm/BattleButton";
		private const string LEAGUEBONUSBTN_PATH = "Camera/Menu/Confirm/LeagueBonusButton";
		private const string BONUS_2_PATH = "Camera/Menu/Confirm/BattleButton/Bonus_2";
		private const string CLANEVENTBTN_PATH = "Camera/Menu/Confirm/ClanEventButton";
		private const string RANKBTN_PATH = "Camera/Menu/Confirm/top/topRightBar";
		private const string VS_PATH = "Camera/Menu/Confirm/Vs";
		private const string BE_LONG_LEAGUE_PATH = "Camera/Menu/Confirm/BelongLeague";
		private const string SEASON_PATH = "Camera/Menu/Confirm/top/SeasonBg";
		private const string MANAGE_PATH = "Camera/Menu/Confirm/Manage";

		
		/// <summary>
		/// CallBackRecoveringByJewel compares the jewel balance against this amount, and
		/// CallBackSetOrbRecovery subtracts it locally after the server confirms.
		/// </summary>
		public const int NUM_JEWELS_FOR_GETTING_ARENA_ORB_FULL = 10;//アリーナオーブ全回復にかかるジュエル数
		/// <summary>
		/// ArenaOrbUp caps regeneration at this count. A battle started at this count also restarts
		/// the regeneration clock.
		/// </summary>
		public const int ARENA_ORB_MAX = 3;//アリーナオーブの最大数
		public const int ARENA_ORB_UPDATE_TIME = 14400;//[sec]アリーナオーブの更新時間（14400秒=4時間）
		
		private int _remainingArenaOrb;//残りアリーナオーブの数[個]
		
		public const int AllowLv = 8;

		/// <summary>
		/// CallBackGetArenaPlayerInfo builds this object. Null means it has not been fetched yet,
		/// so DisplayJoinInfo and DisplayConfirmInfo request it first.
		/// </summary>
		public DinoArenaBattleData myPlayer = null;
		/// <summary>
		/// The ReLoad coroutines reset this to null. CallBackArenaCompetitionPlayerInfo fills it,
		/// with an empty dragonInfo array when the request fails.
		/// </summary>
		public DinoArenaBattleData myRival = null;
		/// <summary>
		/// Speed in units per second for FocusOnVector3. On a purely horizontal slide the step is
		/// 4000 × deltaTime, so moving 1000 units takes about 0.25 s.
		/// </summary>
		private const float RefrashSpeed = 4000f;
		/// <summary>
		/// UIRefreshGetInAct keeps the panels out for at least this long after they slide out. If
		/// the server answers after 0.5 s, it waits another 1.5 s before sliding them back.
		/// </summary>
		private const float MinWaitRefrashTime = 2f;

		/// <summary>
		/// A league refresh costs the player level times this rate; for example, level 12 costs
		/// 1200 coins. InitAtFirst shows the same product on both coin labels.
		/// </summary>
		public const int LEAGUE_REFRESH_COIN_RATE = 100;//リーグ対戦の更新にかかるコインのレート

		public List<Rival> rivals; //対戦相手のリスト

		public List<Rival> temoRivals;

		private const float EnemyAttackInterval = 0.2f;

		private Battle.BattleInfo _battleInfo;
		
		private List<int> myListNumber = new List<int>();
		
		//--------------------------------------------
		public List<CharacterBoard> boardesOfPlayer;
		
		public List<CharacterBoard> boardesOfRival;
		
		public GameObject _charaImage;
		public GameObject _charaBoard;
		public GameObject _topbar;
		public GameObject _rivalInfo;
		public GameObject _attackEffectArea;
		private GameObject _vs;
		private GameObject _charaDisplay;
		private GameObject _battleButton;
		private GameObject _refreshButton;
		private GameObject _seasonDisplay;
		private GameObject _manageButton;
		private GameObject _longLeague;
		private GameObject _leagueBonusButton;
		private GameObject _clanEventButton;
		
		
		/// <summary>
		/// Counts seconds: Update adds Time.deltaTime each frame, and InitAtFirst and
		/// ResetPlayerAttackElapseTime set it back to zero.
		/// </summary>
		private double playerAttackElapsedTime;//プレイヤーの攻撃インターバル用経過時間
		
		public const float DropWaitTime = 0.35f;

		private bool resetTurnDone;
		
		private UILabel myPlayerName        = null;
		private UILabel myPlayerLevel       = null;
		private UILabel myPlayerLevelOnIcon = null;
		private UILabel myPlayerRecord      = null;
		private UILabel myRivalName         = null;
		private UILabel myRivalLevel        = null;
		private UILabel myRivalLevelOnIcon  = null;
		private UILabel myRivalRecord       = null;
		
		private GameObject playerTopInfoIcon = null;
		private GameObject rivalTopInfoIcon = null;

		private GameObject playerNameText = null;
		private GameObject rivalnameText = null;
		private GameObject playerLevelText = null;
		private GameObject rivalLevelTetx = null;
		private GameObject arenaLabel = null;
		private GameObject battleLabel = null;
		private GameObject fightLabel = null;

		private UILabel joinPlayerInfo;
		private UILabel confirmPlayerInfo;
		private UILabel confirmRivalInfo;//対戦相手情報

		[SerializeField]
		private UIAnchor[] _anchor;

		[SerializeField]
		private UILabel underText;

		[SerializeField]
		private UILabel titleText;

		[SerializeField]
		private UISprite _playerCharaFrame;

		[SerializeField]
		private UISprite _rivalCharaFrame;

		/// <summary>
		/// Set once the battle button passes all its checks. While it is set, the close, ranking,
		/// manage, refresh, info and season buttons do nothing. The decline and failure steps of
		/// the battle chain clear it, and so do Init and OpenConfirmRival.
		/// </summary>
		private bool _busyBattleOpen;
		/// <summary>
		/// SetseasonInfo calls SetSeasonOffDialog every frame once the season has ended; this flag
		/// limits that dialog to a single instance per Init.
		/// </summary>
		private bool _openedSeasonOffDialog;

		/// <summary>
		/// PlayerPrefs int with the rival uid of a global battle that was left unfinished. A value
		/// above 0 at start triggers a withdrawal report, and the key is set back to 0 once the
		/// server accepts it.
		/// </summary>
		public const string ARENA_BATTLE_KEY = "Arena_battle_key";

		/// <summary>
		/// PlayerPrefs string with a LeagueRival JSON for an unfinished league battle. A non-empty
		/// value at start triggers a withdrawal, and the key is emptied once the server accepts it.
		/// </summary>
		public const string ARENA_LEAGUE_BATTLE_KEY = "Arena_league_battle_key";

		/// <summary>
		/// DisplayConfirmInfo fills the placeholder with the current leagueClassId.
		/// </summary>
		public const string BELONG_LEAGUE_SPRITE_NAME = "Icon_Battle_Mlt_LeagueIcon{0}";

		/// <summary>
		/// Resting positions that UIRefreshInstance records when it first finds each panel.
		/// UIRefreshGetIn slides the panels back to them, and UIRefreshGetOut keeps their y and z
		/// while moving x off-screen.
		/// </summary>
		private Vector3 DefaultPosTopBar;
		private Vector3 DefaultPosTopRightBar;
		private Vector3 DefaultPosBatleBtn;
		private Vector3 DefaultPosRefreshBtn;
		private Vector3 DefaultPosCharaDisplay;
		private Vector3 DefaultPosVS;
		private Vector3 DefaultPosLongLeague;
		private Vector3 DefaultPosSeasonDisplay;
		private Vector3 DefaultPosManageBtn;
		private Vector3 DefaultPosLeagueBonusBtn;
		private Vector3 DefaultPosClanEventBtn;

		/// <summary>
		/// ReLoadRivalData stamps this right after the slide-out. UIRefreshGetInAct measures the
		/// minimum wait from it.
		/// </summary>
		private DateTime refreshGetOutTime;

		/// <summary>
		/// Uid of the last rival received. It is sent with the next rival request and starts at 0.
		/// </summary>
		private int exclusionUid;

		private Arena_Battle_Kind _arenaMode;

		/// <summary>
		/// One-shot rival target. GetArenaCompetitionPlayerInfo reads it and then zeroes it, so
		/// only the first rival request after Init aims at that uid.
		/// </summary>
		private int _opponentUid;

		[SerializeField]
		private GameObject _topRightBar;

		[SerializeField]
		private GameObject _leagueRefreshButton;

		[SerializeField]
		private GameObject _playerRecord;

		[SerializeField]
		private GameObject _playerVictoryOrDefeat;

		[SerializeField]
		private GameObject _rivalRecord;

		[SerializeField]
		private GameObject _rivalVictoryOrDefeat;

		[SerializeField]
		private GameObject _rivalFrame;

		[SerializeField]
		private GameObject _refreshFrame;

		[SerializeField]
		private UISprite _belongLeague;

		[SerializeField]
		private UISprite _playerTrophy;

		[SerializeField]
		private UISprite _rivalTrophy;

		[SerializeField]
		private UISprite _coinIcon;

		[SerializeField]
		private UILabel _refreshCoin;

		[SerializeField]
		private UILabel _refreshCoin2;

		[SerializeField]
		private UILabel _playerPoint;

		[SerializeField]
		private UILabel _rivalPoint;

		/// <summary>
		/// DisplayConfirmInfo captures these original trophy positions once, guarded by
		/// isInitTrophy. Each later offset is then measured from the original rather than added up.
		/// </summary>
		private Vector3 DefaultPlayerTrophy;

		private Vector3 DefaultRivalTrophy;

		private bool isInitTrophy;

		/// <summary>
		/// SetManagePage sets this flag. OnEnable sees it, refreshes through CallBackManageClose,
		/// then clears it.
		/// </summary>
		private bool manageFlag;

		/// <summary>
		/// Shown while a rival reload is running. It is hidden at the end of InitAtFirst and in
		/// UIRefreshGetInAct.
		/// </summary>
		[SerializeField]
		private GameObject loading;

		[SerializeField]
		private UILabel seasonInfo;

		[SerializeField]
		private GameObject plusAnimationPrefab;

		/// <summary>
		/// Hides every mode-specific widget here, and InitAtFirst turns on the set for the current
		/// mode. SetseasonInfo reads DApiReceiverData.leagueInfo.infoBase without a null check, so
		/// league info must already be loaded before this object wakes.
		/// </summary>
		private void Awake()
		{
			instance = this;
			_topRightBar.SetActive(false);
			_leagueRefreshButton.SetActive(false);
			_playerRecord.SetActive(false);
			_playerVictoryOrDefeat.SetActive(false);
			_rivalFrame.SetActive(false);
			_rivalRecord.SetActive(false);
			_rivalVictoryOrDefeat.SetActive(false);
			_playerTrophy.gameObject.SetActive(false);
			_rivalTrophy.gameObject.SetActive(false);
			_refreshFrame.SetActive(false);
			this._belongLeague.enabled = false;
			this.SetseasonInfo();
		}

		private void OnDestroy()
		{
			// Clearing the static reference stops static callers from reaching a destroyed
			// manager.
			ArenaManager.instance = null;
			AccountManager.SetCheckResume(true);
		}

		/// <summary>
		/// Waits two frames and then enables each UIAnchor in _anchor; InitAtFirst yields on this
		/// before it loads any data. A null array is skipped.
		/// </summary>
		private IEnumerator AnchorOn()
		{
			yield return null;
			yield return null;
			if (this._anchor != null)
			{
				UIAnchor[] anchor = this._anchor;
				for (int i = 0; i < anchor.Length; i++)
				{
					UIAnchor ui = anchor[i];
					ui.enabled = true;
				}
			}
		}

		private void Start()
		{
			base.StartCoroutine(this.InitAtFirst());
		}

		/// <summary>
		/// Startup sequence: camera setup, mode widgets, anchors, then either the withdrawal report
		/// or the lobby data. After that come panel caching, the first-visit info dialog, the
		/// placement requests, and finally hiding the loading overlay.
		/// </summary>
		private IEnumerator InitAtFirst()
		{
			CameraRevise.Revise(base.GetComponent<UIRoot>());
			_camera = base.gameObject.transform.Find(CAMERA_PATH).gameObject;
			
			_confirm.SetActive(true);

			// Marks the map portal as open when it exists; a null portal is skipped.
			GameObject mp = GameObjectList.mapPortal;
			if (mp != null)
				mp.GetComponentInChildren<MapPortal>().isOpen = true;

			if (instance.GetArenaMode() == Arena_Battle_Kind.Global)
			{
				_topRightBar.SetActive(true);
				_playerRecord.SetActive(true);
				_playerVictoryOrDefeat.SetActive(true);
				_rivalFrame.SetActive(true);
				_rivalRecord.SetActive(true);
				_rivalVictoryOrDefeat.SetActive(true);
				titleText.text = Localization.Get("ArenaBattle");
			}
			else
			{
				_topRightBar.SetActive(true);
				_playerTrophy.gameObject.SetActive(true);
				_rivalTrophy.gameObject.SetActive(true);
				_refreshFrame.SetActive(true);
				// Both coin labels show level × LEAGUE_REFRESH_COIN_RATE.
				_refreshCoin.text = (CalcPlayerLv.CalcLv() * LEAGUE_REFRESH_COIN_RATE).ToString();
				_refreshCoin2.text = (CalcPlayerLv.CalcLv() * LEAGUE_REFRESH_COIN_RATE).ToString();
				// Centres the second coin label against the coin icon. The offset is coinIconRight
				// − (labelWidth + coinIconRight)/2. For an icon 40 wide at x 10 (right edge 50)
				// and a label 80 wide, the offset is 50 − 65 = −15, so the label moves 15 to the
				// right.
				Vector3 pos = _refreshCoin2.transform.localPosition;
				float coinIconRight = _coinIcon.width + _coinIcon.transform.localPosition.x;
				float centreOffset = coinIconRight - (_refreshCoin2.width + coinIconRight) / 2f;
				_refreshCoin2.transform.localPosition = new Vector3(pos.x - centreOffset, pos.y, pos.z);
				titleText.text = Localization.Get("LeagueBattle");
			}

			playerAttackElapsedTime = 0;

			underText.text = Localization.Get("ArenaBeginUnderText");
			
			// The anchors are enabled before any data is loaded or displayed.
			yield return base.StartCoroutine(this.AnchorOn());
			if (instance.GetArenaMode() == Arena_Battle_Kind.Global)
			{
				// A stored uid means a global battle never finished. In that case the withdrawal
				// callback builds the lobby, so the lobby steps in the else branch are skipped
				// here.
				int ret = PlayerPrefs.GetInt(ARENA_BATTLE_KEY, 0);
				if (ret > 0)
					SetArenaBattleHistoryWithdrawal(ret);
				else
				{
					yield return base.StartCoroutine(this.DisplayJoinInfo());
					yield return base.StartCoroutine(this.DisplayConfirmInfo(true));
					yield return base.StartCoroutine(this.DisableNowLoading());
				}
			}
			else
			{
				// For league mode, the stored JSON is deserialised into LeagueRival and reported
				// as a withdrawal together with the current battle member master ids.
				string json = PlayerPrefs.GetString (ARENA_LEAGUE_BATTLE_KEY, string.Empty);
				if (json.Length > 0)
				{
					LeagueRival retC =  JsonMapper.ToObject<LeagueRival>(json);

					List<int> iBattleMemberDragonMasterIds = Dinosaur.GetBattleMembers();
					SetArenaBattleHistoryWithdrawal(retC.rivalUid,  retC.playerExp, retC.playerDragonId, retC.rivalExp, retC.rivalDragonId, retC.robPoint, iBattleMemberDragonMasterIds, retC.overlapCode);
				}
				else
				{
					yield return base.StartCoroutine(this.DisplayJoinInfo());
					yield return base.StartCoroutine(this.DisplayConfirmInfo(false));
					yield return base.StartCoroutine(this.DisableNowLoading());
				}
			}

			// Caches the panel objects and their resting positions, which the slide-out and
			// slide-in animations use later.
			UIRefreshInstance();

			// The info dialog opens only while the local view counter is still 0, and the counter
			// is raised on every visit, so the dialog appears on the first visit.
			if (instance.GetArenaMode() == Arena_Battle_Kind.Global)
			{
				if (DApiReceiverData.playerData.arenaViewCount == 0)
				{
					base.StartCoroutine(this.SetInfoDialog());
				}
				DApiReceiverData.playerData.arenaViewCount += 1;
			}
			else
			{
				if (DApiReceiverData.playerData.leagueViewCount == 0)
				{
					base.StartCoroutine(this.SetLeagueInfoDialog());
				}
				DApiReceiverData.playerData.leagueViewCount += 1;
			}

			// Requests placement content for league classes 1 to 6; any other class id falls back
			// to the class 1 tag. Nothing is requested when league info is null.
			if (DApiReceiverData.leagueInfo != null)
			{
				switch (DApiReceiverData.leagueInfo.infoBase.leagueClassId)
				{
				case 1:
					TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ArenaLeagueClass1, true, null);
					break;
				case 2:
					TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ArenaLeagueClass2, true, null);
					break;
				case 3:
					TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ArenaLeagueClass3, true, null);
					break;
				case 4:
					TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ArenaLeagueClass4, true, null);
					break;
				case 5:
					TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ArenaLeagueClass5, true, null);
					break;
				case 6:
					TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ArenaLeagueClass6, true, null);
					break;
				default:
					TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ArenaLeagueClass1, true, null);
					break;
				}
			}
			// The general arena placement is requested on every visit, and then the loading
			// overlay is hidden.
			TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.Arena, true, null);
			this.loading.SetActive(false);
		}

		/// <summary>
		/// Called by whoever opens the arena, before Start. It records the object to reactivate on
		/// close and the mode, and resets both dialog flags. An opponentUid of 0 means no specific
		/// rival is targeted.
		/// </summary>
		public void Init(GameObject rootObj, Arena_Battle_Kind arenaMode, int opponentUid = 0)
		{
			_rootObject = rootObj;
			_busyBattleOpen = false;
			_openedSeasonOffDialog = false;
			_arenaMode = arenaMode;
			_opponentUid = opponentUid;
		}

		public Arena_Battle_Kind GetArenaMode()
		{
			return _arenaMode;
		}

		private void MyRivalInstance()
		{
			// The level shown here is exp / 1000 with integer division, so 12500 exp shows as lv
			// 12.
			_rivalInfo.GetComponent<UILabel>().text = myRival.name + "\n lv " + myRival.exp / 1000 + " \nwin " + myRival.win + " \nlose " + myRival.lose;
		}

		/// <summary>
		/// Re-shows the confirm panel and clears the busy flag. Global mode loads a fresh rival.
		/// League mode hides the rival and reloads only the player, so a new league rival needs a
		/// paid refresh.
		/// </summary>
		public static void OpenConfirmRival()
		{
			instance._busyBattleOpen = false;
			if (instance.GetArenaMode() == Arena_Battle_Kind.Global)
			{
				instance.StartCoroutine(instance.confirmRival());
			}
			else
			{
				instance.StartCoroutine(instance.confirmNoRival());
			}
			instance.StartCoroutine(instance.DisableNowLoading());
		}

		/// <summary>
		/// Starts ReLoadRivalData without waiting for it; this coroutine itself ends after one
		/// frame.
		/// </summary>
		private IEnumerator confirmRival()
		{
			_confirm.SetActive(true);
			base.StartCoroutine(this.ReLoadRivalData());
			yield return null;
		}

		/// <summary>
		/// Puts the league panel into its no-rival state: rival frame hidden, refresh frame shown,
		/// paid refresh button hidden. It then reloads only the player data.
		/// </summary>
		private IEnumerator confirmNoRival()
		{
			_confirm.SetActive(true);
			_rivalFrame.SetActive(false);
			_refreshFrame.SetActive(true);
			_leagueRefreshButton.SetActive(false);
			base.StartCoroutine(this.ReLoadPlayerData());
			yield return null;
		}


		/// <summary>
		/// Each panel is found, and its position recorded, only while its field is still empty. A
		/// repeat call therefore never stores a half-animated position. The Unity bool check also
		/// treats destroyed objects as missing.
		/// </summary>
		private void UIRefreshInstance()
		{
			if (!_topbar)
			{
				_topbar = base.gameObject.transform.Find(TOPBAR_PATH).gameObject;
				DefaultPosTopBar = _topbar.transform.localPosition;
			}
			if (!_charaDisplay)
			{
				_charaDisplay = base.gameObject.transform.Find(CHARADISPLAY_PATH).gameObject;
				DefaultPosCharaDisplay = _charaDisplay.transform.localPosition;
			}
			if (instance.GetArenaMode() == Arena_Battle_Kind.Global)
			{
				if (!_refreshButton)
				{
					_refreshButton = base.gameObject.transform.Find(REFRESHBTN_PATH).gameObject;
					DefaultPosRefreshBtn = _refreshButton.transform.localPosition;
				}
			}
			else
			{
				// The league refresh button comes from the Inspector, and its position is re-read
				// on every call.
				DefaultPosRefreshBtn = _leagueRefreshButton.transform.localPosition;
			}
			if (!_battleButton)
			{
				_battleButton = base.gameObject.transform.Find(BATTLEBTN_PATH).gameObject;
				DefaultPosBatleBtn = _battleButton.transform.localPosition;
			}
			if (!_leagueBonusButton)
			{
				_leagueBonusButton = base.gameObject.transform.Find(LEAGUEBONUSBTN_PATH).gameObject;
				DefaultPosLeagueBonusBtn = _leagueBonusButton.transform.localPosition;
			}
			if (!_clanEventButton)
			{
				_clanEventButton = base.gameObject.transform.Find(CLANEVENTBTN_PATH).gameObject;
				DefaultPosClanEventBtn = _clanEventButton.transform.localPosition;
			}
			if (!this._seasonDisplay)
			{
				this._seasonDisplay = base.gameObject.transform.Find(SEASON_PATH).gameObject;
				this.DefaultPosSeasonDisplay = this._seasonDisplay.transform.localPosition;
			}
			if (!this._manageButton)
			{
				this._manageButton = base.gameObject.transform.Find(MANAGE_PATH).gameObject;
				this.DefaultPosManageBtn = this._manageButton.transform.localPosition;
			}
			if (!_vs)
			{
				_vs = base.gameObject.transform.Find(VS_PATH).gameObject;
				DefaultPosVS = _vs.transform.localPosition;
			}
			if (!this._longLeague)
			{
				this._longLeague = base.gameObject.transform.Find(BE_LONG_LEAGUE_PATH).gameObject;
				this.DefaultPosLongLeague = this._longLeague.transform.localPosition;
			}
		}

		/// <summary>
		/// Does nothing until UIRefreshInstance has run and _topbar is set. Otherwise it starts
		/// every slide at once without waiting for any of them, sending each panel to x −1000
		/// (left) or 400–700 (right) with y and z unchanged.
		/// </summary>
		private IEnumerator UIRefreshGetOut()
		{
			if (_topbar == null)
			{
				yield break;
			}
			base.StartCoroutine(this.FocusOnVector3(_topbar, new Vector3(-1000, DefaultPosTopBar.y, DefaultPosTopBar.z), RefrashSpeed));
			base.StartCoroutine(this.FocusOnVector3(_charaDisplay, new Vector3(700, DefaultPosCharaDisplay.y, DefaultPosCharaDisplay.z), RefrashSpeed));
			if (instance.GetArenaMode() == Arena_Battle_Kind.Global)
			{
				base.StartCoroutine(this.FocusOnVector3(_refreshButton, new Vector3(600, DefaultPosRefreshBtn.y, DefaultPosRefreshBtn.z), RefrashSpeed));
			}
			else
			{
				base.StartCoroutine(this.FocusOnVector3(_leagueRefreshButton, new Vector3(600, DefaultPosRefreshBtn.y, DefaultPosRefreshBtn.z), RefrashSpeed));
			}
			base.StartCoroutine(this.FocusOnVector3(_battleButton, new Vector3(600, DefaultPosBatleBtn.y, DefaultPosBatleBtn.z), RefrashSpeed));
			base.StartCoroutine(this.FocusOnVector3(_vs, new Vector3(500, DefaultPosVS.y, DefaultPosVS.z), RefrashSpeed));
			base.StartCoroutine(this.FocusOnVector3(_longLeague, new Vector3(500, DefaultPosLongLeague.y, DefaultPosLongLeague.z), RefrashSpeed));
			base.StartCoroutine(this.FocusOnVector3(_seasonDisplay, new Vector3(-1000, DefaultPosSeasonDisplay.y, DefaultPosSeasonDisplay.z), RefrashSpeed));
			base.StartCoroutine(this.FocusOnVector3(_manageButton, new Vector3(600, DefaultPosManageBtn.y, DefaultPosManageBtn.z), RefrashSpeed));
			base.StartCoroutine(this.FocusOnVector3(_leagueBonusButton, new Vector3(600, DefaultPosLeagueBonusBtn.y, DefaultPosLeagueBonusBtn.z), RefrashSpeed));
			base.StartCoroutine(this.FocusOnVector3(_clanEventButton, new Vector3(400, DefaultPosLeagueBonusBtn.y, DefaultPosLeagueBonusBtn.z), RefrashSpeed));
			yield return null;
		}

		/// <summary>
		/// Slides each panel back to the resting position recorded in UIRefreshInstance, again
		/// starting all slides at once.
		/// </summary>
		private IEnumerator UIRefreshGetIn()
		{
			if (_topbar == null)
			{
				yield break;
			}
			base.StartCoroutine(this.FocusOnVector3(_topbar, DefaultPosTopBar, RefrashSpeed));
			base.StartCoroutine(this.FocusOnVector3(_charaDisplay, DefaultPosCharaDisplay, RefrashSpeed));
			if (instance.GetArenaMode() == Arena_Battle_Kind.Global)
			{
				base.StartCoroutine(this.FocusOnVector3(_refreshButton, DefaultPosRefreshBtn, RefrashSpeed));
			}
			else
			{
				base.StartCoroutine(this.FocusOnVector3(_leagueRefreshButton, DefaultPosRefreshBtn, RefrashSpeed));
			}
			base.StartCoroutine(this.FocusOnVector3(_battleButton, DefaultPosBatleBtn, RefrashSpeed));
			base.StartCoroutine(this.FocusOnVector3(_vs, DefaultPosVS, RefrashSpeed));
			base.StartCoroutine(this.FocusOnVector3(_longLeague, DefaultPosLongLeague, RefrashSpeed));
			base.StartCoroutine(this.FocusOnVector3(_seasonDisplay, DefaultPosSeasonDisplay, RefrashSpeed));
			base.StartCoroutine(this.FocusOnVector3(_manageButton, DefaultPosManageBtn, RefrashSpeed));
			base.StartCoroutine(this.FocusOnVector3(_leagueBonusButton, DefaultPosLeagueBonusBtn, RefrashSpeed));
			base.StartCoroutine(this.FocusOnVector3(_clanEventButton, DefaultPosClanEventBtn, RefrashSpeed));
			yield return null;
		}

		/// <summary>
		/// Charges level × 100 coins for a new league rival. The deduction is local and happens
		/// right after the reload starts; for example, level 5 with 600 coins pays 500 and keeps
		/// 100. With too few coins, a shortage dialog shows the amount needed.
		/// </summary>
		private void LeagueRefresh()
		{
			int coin = CalcPlayerLv.CalcLv() * LEAGUE_REFRESH_COIN_RATE;
			if (DApiReceiverData.playerData.statusInfo.coins >= coin)
			{
				base.StartCoroutine(this.ReLoadRivalData());
				DApiReceiverData.playerData.statusInfo.coins -= coin;
			}
			else
			{
				this.CreateShortageDialog(ShortageDialog.Value.coin, coin);
			}
		}

		/// <summary>
		/// Clearing myRival makes DisplayConfirmInfo(true) request a new rival. The panels slide
		/// out before the request and the time is stamped; the rival callback later slides them
		/// back in through UIRefreshGetInAct.
		/// </summary>
		private IEnumerator ReLoadRivalData()
		{
			myRival = null;
			temoRivals = new List<Rival>();
			loading.SetActive(true);
			yield return StartCoroutine(UIRefreshGetOut());
			refreshGetOutTime = DinoDateTime.GetDinosaurPstTime(false);
			yield return StartCoroutine(DisplayConfirmInfo(true));
		}

		/// <summary>
		/// Same reset as ReLoadRivalData, but it loads only the player side and plays no slide
		/// animation.
		/// </summary>
		private IEnumerator ReLoadPlayerData()
		{
			myRival = null;
			temoRivals = new List<Rival>();
			yield return StartCoroutine(DisplayConfirmInfo(false));
		}


		/// <summary>
		/// MakePixelPerfect resizes the sprite to its native size, so callers set their own
		/// localScale afterwards.
		/// </summary>
		public void SetCharaIcon(string charaIconName, UISprite charaIcon)
		{
			charaIcon.spriteName = charaIconName;

			charaIcon.MakePixelPerfect();
		}

		/// <summary>
		/// Returns the master id of the first dragon marked leader. It returns 1 when none is
		/// marked, which includes the empty array left by a failed rival fetch.
		/// </summary>
		private int getLeaderRival()
		{
			foreach( DragonInfo dr in myRival.dragonInfo)
			{
				if (dr.leader)
					return dr.dragonMasId;
			}
			return 1;
		}

		/// <summary>
		/// Same rule for the player. Empty slots hold default DragonInfo objects that are not
		/// leaders, so a team with no leader also yields 1.
		/// </summary>
		private int getLeaderPlayer()
		{
			foreach( DragonInfo dr in myPlayer.dragonInfo)
			{
				if (dr.leader)
					return dr.dragonMasId;
			}
			return 1;
		}

		/// <summary>
		/// Removes the lobby and battle and brings back the main GUI root that OnEnable hid.
		/// Waiting for the end of the frame lets the deferred Destroy calls finish before unused
		/// assets are unloaded.
		/// </summary>
		private IEnumerator DestroyAndUnload()
		{
			UnityEngine.Object.Destroy(gameObject);
			UnityEngine.Object.Destroy(_battle);
			MainGUI.GetMainGUI().gameObject.transform.parent.parent.gameObject.SetActive(true);
			SoundManager.PlayBGM(SoundManager.MUSIC_TYPE.SIM_MAP);
			yield return new WaitForEndOfFrame();
			yield return Resources.UnloadUnusedAssets();
		}

		/// <summary>
		/// Moves x and y with MoveTowards, scaling each step by its share of the normalised
		/// direction so both axes arrive together. From (0,0) to (300,400) the direction is
		/// (0.6,0.8), so at speed 4000 both axes land after about 0.125 s. MoveTowards lands
		/// exactly on the target, which ends the loop.
		/// </summary>
		protected IEnumerator FocusOnVector3(GameObject go, Vector3 target, float moveSpeed)
		{
			Vector3 det = Vector3.zero;
			while (!(target.x == go.transform.localPosition.x && target.y == go.transform.localPosition.y))
			{
				det = target - go.transform.localPosition;
				det.Normalize();

				float posX = Mathf.MoveTowards(go.transform.localPosition.x, target.x, Mathf.Abs(moveSpeed * det.x * Time.deltaTime));
				float posY = Mathf.MoveTowards(go.transform.localPosition.y, target.y, Mathf.Abs(moveSpeed * det.y * Time.deltaTime));
				float posZ = go.transform.position.z;
				go.transform.localPosition = new Vector3(posX, posY, posZ);
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Hides the main GUI root while the arena is active. If SetManagePage set manageFlag, it
		/// refreshes the team and confirm panel once.
		/// </summary>
		private void OnEnable()
		{
			MainGUI.GetMainGUI().gameObject.transform.parent.parent.gameObject.SetActive(false);
			if (this.manageFlag)
			{
				this.CallBackManageClose();
				this.manageFlag = false;
			}
		}

		public IEnumerator DisableNowLoading()
		{
			yield return StartCoroutine(NowLoading.DisableNowLoading(0f));
		}

		/// <summary>
		/// Every frame, orbs that are due are added, the countdown is redrawn, and the season label
		/// is updated.
		/// </summary>
		private void Update()
		{
			playerAttackElapsedTime += Time.deltaTime;
			
			UpdateArenaOrb();
			this.SetseasonInfo();
		}

		private void GetDinosaurApiVersion()
		{
			DApiAccess access = new DApiAccess(base.gameObject, "MFailReceiver");
			base.StartCoroutine(access.GetDinosaurApiVersion());
		}
		
		public void resetCoolDownTImer()
		{
			timerCoolDown = 99f;
		}
		
		public void ResetPlayerAttackElapseTime()
		{
			playerAttackElapsedTime = 0;
		}
		
		public double GetPlayerAttackElapseTime()
		{
			return playerAttackElapsedTime;
		}

		/// <summary>
		/// Each call adds a new DApiAccess component, whose result is delivered to
		/// CallBackGetArenaPlayerInfo on this object. DisplayJoinInfo and DisplayConfirmInfo yield
		/// on this before they read myPlayer.
		/// </summary>
		private IEnumerator GetArenaPlayerInfo()
		{
			DApiAccess cAccess = base.gameObject.AddComponent<DApiAccess>();
			cAccess.SetSendMsg(base.gameObject, "CallBackGetArenaPlayerInfo");
			yield return StartCoroutine(cAccess.GetArenaPlayerInfo(getPlayerId(), instance.GetArenaMode()));
		}

		/// <summary>
		/// On success it copies the server stats into a fresh object, but rebuilds dragonInfo from
		/// the local battle members rather than from the server. On failure it builds a placeholder
		/// with an empty name and zero stats, so the lobby can still render.
		/// </summary>
		public void CallBackGetArenaPlayerInfo(DApiAccessResult result)
		{
			if (result.code == DApiAccessResult.EnumResult.RECEV_OK)
			{
				DinoArenaBattleData dinoArena =  (DinoArenaBattleData)result.apiObjData;
				myPlayer = new DinoArenaBattleData();
				myPlayer.uid = dinoArena.uid;
				myPlayer.name = dinoArena.name;
				myPlayer.exp = dinoArena.exp;
				myPlayer.win = dinoArena.win;
				myPlayer.lose = dinoArena.lose;
				myPlayer.withDrawal = dinoArena.withDrawal;
				myPlayer.globalRanking = dinoArena.globalRanking;
				myPlayer.leagueRanking = dinoArena.leagueRanking;
				myPlayer.leaguePoint = dinoArena.leaguePoint;
				myPlayer.dragonInfo = new DragonInfo[5];
				UpdatePlayerData();
				DebugPlayMode.Log("get player infor from server successful!");
			}
			else
			{
				myPlayer = new DinoArenaBattleData();
				myPlayer.name = string.Empty;
				myPlayer.dragonInfo = new DragonInfo[5];
				UpdatePlayerData();
				DebugPlayMode.Log("Cant get player infor from server! Pls check!");
			}

		}

		/// <summary>
		/// Every slot first gets an empty DragonInfo. If the dinosaur data cannot be found, the
		/// shared battle member is rewritten as empty (master id 0, dragonId 2000-01-01). Other
		/// code counts only dragonId years after 2000 as occupied, so that date keeps the slot out
		/// of the team lists.
		/// </summary>
		private void UpdatePlayerData()
		{
			for (int i = 0; i < BattleSettingParam.BATTLE_MEMBER_LIMIT; i++)
			{
				BattleMemberData battleMember = DApiReceiverData.playerData.battleMemberData[i];
				DragonInfo dragonInfo = new DragonInfo();
				myPlayer.dragonInfo[i] = new DragonInfo();
				DinosaurData dinoData = Dinosaur.GetDinosaurData(battleMember.dragonId);
				if (dinoData == null)
				{
					battleMember.masterId = 0;
					battleMember.dragonId = new DateTime(2000, 1, 1);
				}
				if (battleMember.masterId > 0)
				{
					dragonInfo.dragonMasId = dinoData.dinosaurMasId;
					dragonInfo.dragonStrength = dinoData.dinosaurBattleData.strength;
					dragonInfo.dragonAttack = dinoData.dinosaurBattleData.attack;
					dragonInfo.dragonDef = dinoData.dinosaurBattleData.def;
					dragonInfo.dragonHeal = dinoData.dinosaurBattleData.heal;
					dragonInfo.dragonName = dinoData.dinosaur_name;
					dragonInfo.dragonExp = dinoData.exp;
					dragonInfo.leader = battleMember.leader;
				myPlayer.dragonInfo[i] = dragonInfo;
				}
			}
		}

		/// <summary>
		/// Takes the one-shot opponent uid and builds the list of occupied-slot master ids that
		/// goes with the request.
		/// </summary>
		private IEnumerator GetArenaCompetitionPlayerInfo()
		{
			int opponentUid = _opponentUid;
			_opponentUid = 0;
			DApiAccess cAccess = base.gameObject.AddComponent<DApiAccess>();
			cAccess.SetSendMsg(base.gameObject, "CallBackArenaCompetitionPlayerInfo");
			List<int> battleMemberDragonMasterIds = new List<int>();
			
			for (int i = 0; i < BattleSettingParam.BATTLE_MEMBER_LIMIT; i++)
			{
				BattleMemberData battleMember = DApiReceiverData.playerData.battleMemberData[i];
				if (battleMember != null)
				{
					if (battleMember.dragonId.Year > 2000)
					{
						battleMemberDragonMasterIds.Add(battleMember.masterId);
					}
				}
			}

			// Outside production, DebugPlayMode.ArenaEnemyUserId can force the rival uid. If it
			// fails to parse, the previous uid is kept.
			if (!Setting.IsProd())
			{
				//今回はプロダクションでは実行させず、
				//規定のAPIサーバーに接続していないのに規定の敵データを使おうとしていた際の不整合を防ぐ。
				if(DebugPlayMode.ArenaEnemyUserId.Length > 0)
				{
					try
					{
						opponentUid = int.Parse(DebugPlayMode.ArenaEnemyUserId);
					}
					catch
					{
						Debug.Log("Horrible things happened!");
					}
				}
			}

			yield return StartCoroutine(cAccess.GetArenaCompetitionPlayerInfo(getPlayerId(), exclusionUid, _arenaMode, opponentUid, battleMemberDragonMasterIds));
		}

		/// <summary>
		/// A fresh empty rival is created first, so the failure path always has a non-null rival.
		/// Both paths slide the panels back in through UIRefreshGetInAct.
		/// </summary>
		public void CallBackArenaCompetitionPlayerInfo(DApiAccessResult result)
		{
			myRival = new DinoArenaBattleData();

			if (result.code == DApiAccessResult.EnumResult.RECEV_OK)
			{
				DinoArenaBattleData dinoArena =  (DinoArenaBattleData)result.apiObjData;
				myRival = dinoArena;
				// Remembering this uid lets the next request send it as exclusionUid.
				exclusionUid = myRival.uid;

				// In league mode the rival frame is shown here, which is what CheckBattleReady
				// later tests for.
				if (instance.GetArenaMode() == Arena_Battle_Kind.League)
				{
					_rivalFrame.SetActive(true);
					_refreshFrame.SetActive(false);
					_leagueRefreshButton.SetActive(true);
				}

				base.StartCoroutine(this.UIRefreshGetInAct());
			}
			else
			{
				// This runs only on failure. The empty rival is not shown, so it cannot be fought.
				myRival.dragonInfo = new DragonInfo[0];
				if (instance.GetArenaMode() == Arena_Battle_Kind.League)
				{
					_rivalFrame.SetActive(false);
					_refreshFrame.SetActive(true);
					_leagueRefreshButton.SetActive(false);
				}
				base.StartCoroutine(this.UIRefreshGetInAct());
				DebugPlayMode.Log("Cant get rival infor from server! Pls check!");
			}
		}

		/// <summary>
		/// Unlike the other requests, this one reuses an existing DApiAccess component when there
		/// is one.
		/// </summary>
		private IEnumerator GetLeagueInfo()
		{
			DinosaurLib.DApiAccess cAccess = base.gameObject.GetComponent<DinosaurLib.DApiAccess>() ?? base.gameObject.AddComponent<DinosaurLib.DApiAccess>();
			cAccess.SetSendMsg(base.gameObject, "GetLeagueInfoCallback");
			yield return base.StartCoroutine(cAccess.GetLeagueInfo(AccountManager.GetStoragePlayerId()));
		}

		/// <summary>
		/// The shared league info and match id are replaced only when data came back; the log is
		/// written either way.
		/// </summary>
		public void GetLeagueInfoCallback(DinosaurLib.DApiAccessResult p)
		{
			if (p.apiObjData != null)
			{
				LeagueInfo leagueInfo = (LeagueInfo)p.apiObjData;
				DinosaurLib.DApiReceiverData.leagueInfo = leagueInfo;
				DinosaurLib.DApiReceiverData.leagueData.leagueMatchId = leagueInfo.infoBase.id;
			}
			string log = string.Format("GetLeagueInfoCallback code:{0} p:{1}", p.code, p.msg);
			DebugPlayMode.Log(log);
		}

		/// <summary>
		/// Keeps the panels out for at least MinWaitRefrashTime after the slide-out. If the reply
		/// came after 0.7 s, it waits 1.3 s more. Only ReLoadRivalData stamps refreshGetOutTime, so
		/// on other paths the gap is usually large and there is no wait.
		/// </summary>
		private IEnumerator UIRefreshGetInAct()
		{
			yield return null;
			float diff = (float)(DinoDateTime.GetDinosaurPstTime(false) - this.refreshGetOutTime).TotalSeconds;
			if (MinWaitRefrashTime > diff)
			{
				float waitTime = MinWaitRefrashTime - diff;
				yield return new WaitForSeconds(waitTime);
			}
			base.StartCoroutine(this.UIRefreshGetIn());
			this.loading.SetActive(false);
		}

		/// <summary>
		/// Reports the given rival as a Withdrawal result for the current mode. Global mode passes
		/// only the uid, and every other argument keeps its default of 0, null or empty. The league
		/// values come from the stored LeagueRival.
		/// </summary>
		private void SetArenaBattleHistoryWithdrawal(int friendUid, int exp = 0, int dragonId = 0, int opponentExp = 0, int opponentDragonId = 0, int snatchLose = 0, List<int> iBattleMembers = null, string overlapCode = "")
		{
			DinosaurLib.DApiAccess cAccess = base.gameObject.AddComponent<DinosaurLib.DApiAccess>();
			cAccess.SetSendMsg(base.gameObject, "CallBackSetArenaBattleHistoryWithdrawaly");
			base.StartCoroutine(cAccess.SetArenaBattleHistory(getPlayerId(), friendUid, BattleResultKind.Withdrawal, _arenaMode, exp, dragonId, opponentExp, opponentDragonId, 0, snatchLose, iBattleMembers, 0, 0, overlapCode));
		}

		/// <summary>
		/// The stored unfinished-battle key for the mode is cleared only when the server accepts
		/// the report.
		/// </summary>
		private void CallBackSetArenaBattleHistoryWithdrawaly(DApiAccessResult p)
		{
			string log = string.Format("CallBackSetArenaBattleHistory code:{0} mgs:{1} data{2}:", p.code, p.msg, p.apiObjData);
			DebugPlayMode.Log(log);
			if (p.code == DApiAccessResult.EnumResult.RECEV_OK)
			{
				if (instance.GetArenaMode() == Arena_Battle_Kind.Global)
				{
					PlayerPrefs.SetInt(ARENA_BATTLE_KEY, 0);
				}
				else
				{
					PlayerPrefs.SetString(ARENA_LEAGUE_BATTLE_KEY, string.Empty);
				}
			}

			// The lobby is built once the request has answered, whether the withdrawal was
			// recorded or not.
			base.StartCoroutine(this.IEnumerableCallBackSetArenaBattleHistoryWithdrawaly());
		}
		/// <summary>
		/// Builds the lobby the same way InitAtFirst does when nothing was stored.
		/// </summary>
		private IEnumerator IEnumerableCallBackSetArenaBattleHistoryWithdrawaly()
		{
			yield return StartCoroutine(DisplayJoinInfo());
			if (instance.GetArenaMode() == Arena_Battle_Kind.Global)
				yield return StartCoroutine(DisplayConfirmInfo(true));
			else
				yield return StartCoroutine(DisplayConfirmInfo(false));
			yield return StartCoroutine(DisableNowLoading());
		}

		/// <summary>
		/// Returns 0 when the key is missing. Other calls in this class take the id from
		/// AccountManager.GetStoragePlayerId or playerNo instead.
		/// </summary>
		private int getPlayerId()
		{
			return PlayerPrefs.GetInt("SAVE_PLAYER_ID");
		}
		
		
		/// <summary>
		/// Any busy dialog blocks every button. Most cases also stop while _busyBattleOpen is set;
		/// the league bonus and clan event buttons ignore that flag, and "JoitBtn" does nothing.
		/// </summary>
		public void ButtonMessageReceiver(string buttonName)
		{
				if (Dialog.BusyDialog())
				{
					return;
				}
				switch (buttonName)
				{
				case "close":
					if (this._busyBattleOpen)
					{
						return;
					}
					base.StartCoroutine(this.Close());
					break;
				case "JoitBtn":
				{
					break;
				}
				// Checks run in this order: season open, team not busy (this check shows its own
				// dialog), rival ready. Only after all of them pass is the busy flag set and the
				// orb dialog opened.
				case "BattleButton":
						if (this._busyBattleOpen)
						{
							return;
						}
						if (!IsArenaSeason())
						{
							return;
						}
						if (CheckDragonBusy())
						{
							return;
						}
						if (!CheckBattleReady())
						{
							return;
						}
						this._busyBattleOpen = true;
						this.ShowUsingArenaOrbDialog();
						
						
						break;
				case "EndButton":
					StartCoroutine(DestroyAndUnload());
					break;

				case "topRightBar":
					if (this._busyBattleOpen)
					{
						return;
					}
					base.StartCoroutine(this.OpenRanking());
					break;
				case "Manage":
					if (this._busyBattleOpen)
					{
						return;
					}
					this.StartCoroutine(this.SetManagePage());
					break;
				case "RefreshButton":
					if (this._busyBattleOpen)
					{
						return;
					}
					base.StartCoroutine(this.ReLoadRivalData());
					break;
				case "LeagueRefreshButton":
					if (this._busyBattleOpen)
					{
						return;
					}
					this.LeagueRefresh();
					break;
				case "InfoButton":
					if (this._busyBattleOpen)
					{
						return;
					}
					if (instance.GetArenaMode() == Arena_Battle_Kind.Global)
						base.StartCoroutine(this.SetInfoDialog());
					else
						base.StartCoroutine(this.SetLeagueInfoDialog());
					break;
				case "SeasonBg":
					if (this._busyBattleOpen)
					{
						return;
					}
					// Seconds left until the season ends: 0 or more opens the prize info, a
					// negative value opens the season-off dialog.
					int tmp = (int)(DApiReceiverData.leagueInfo.infoBase.endDatetime - DinoDateTime.GetDinosaurPstTime(false)).TotalSeconds;
					if (tmp >= 0)
						this.OpenArenaRankingPrizeInfo();
					else
						this.SetSeasonOffDialog(string.Empty, string.Empty);
					break;
				case "LeagueBonusButton":
					TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ArenaLeagueBonusList, true, null);
					break;
				case "ClanEventButton":
					TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ClanEventInfo, true, null);
					break;
				}
		}

		/// <summary>
		/// Shows the loading overlay and opens the manage page on the team tab, passing this
		/// object. manageFlag lets OnEnable refresh the lobby later, and CallBackManageClose hides
		/// the overlay.
		/// </summary>
		public IEnumerator SetManagePage()
		{
			yield return base.StartCoroutine(NowLoading.EnableNowLoading(false, 0f));
			GameObject go = Resources.Load("Prefab/Manage/Manage") as GameObject;
			GameObject metamorphosisPage = UnityEngine.Object.Instantiate(go) as GameObject;
			metamorphosisPage.transform.localPosition = Vector3.zero;
			metamorphosisPage.transform.localRotation = Quaternion.identity;
			metamorphosisPage.transform.localScale = Vector3.one;
			metamorphosisPage.GetComponent<Manage>().Init(base.gameObject, new Action<object>(this.CallbackManagePage), ManageCategoryTab.TAB.EditTeam, true);
			this.manageFlag = true;
		}

		private void CallbackManagePage(object obj)
		{
		}

		/// <summary>
		/// Shows the loading overlay and reactivates the object the arena was opened from. In
		/// league mode it also marks the main GUI as loading and reloads league info. It then
		/// destroys the lobby and unloads unused assets after the frame ends.
		/// </summary>
		private IEnumerator Close()
		{
			yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0f));
			if (instance.GetArenaMode() == Arena_Battle_Kind.Global)
			{
				_rootObject.SetActive(true);
			}
			else
			{
				MainGUI.GetMainGUI().loading = true;
				_rootObject.SetActive(true);
				MainGUI.GetMainGUI().ReloadLeagueInfo();
			}
			UnityEngine.Object.Destroy(gameObject);

			yield return new WaitForEndOfFrame();
			yield return Resources.UnloadUnusedAssets();
		}

		/// <summary>
		/// Waits one frame, then parents the dialog under this object and resets its transform so
		/// it sits at the root's origin.
		/// </summary>
		public IEnumerator SetInfoDialog()
		{
			yield return null;
			GameObject dialog = Resources.Load("Prefab/Arena/ArenaInfoDialog") as GameObject;
			GameObject eventRankOpenDialogGo = UnityEngine.Object.Instantiate(dialog) as GameObject;
			eventRankOpenDialogGo.transform.parent = base.gameObject.transform;
			eventRankOpenDialogGo.transform.localScale = new Vector3(1f, 1f, 1f);
			eventRankOpenDialogGo.transform.localRotation = new Quaternion(0, 0, 0, 0);
			eventRankOpenDialogGo.transform.localPosition = new Vector3(0f, 0f, 0f);
			eventRankOpenDialogGo.GetComponent<ArenaInfoDialog>().Initalize();
		}
		
		public IEnumerator SetLeagueInfoDialog()
		{
			yield return null;
			GameObject dialog = Resources.Load("Prefab/Arena/LeagueInfoDialog") as GameObject;
			GameObject eventRankOpenDialogGo = UnityEngine.Object.Instantiate(dialog) as GameObject;
			eventRankOpenDialogGo.transform.parent = base.gameObject.transform;
			eventRankOpenDialogGo.transform.localScale = new Vector3(1f, 1f, 1f);
			eventRankOpenDialogGo.transform.localRotation = new Quaternion(0, 0, 0, 0);
			eventRankOpenDialogGo.transform.localPosition = new Vector3(0f, 0f, 0f);
			eventRankOpenDialogGo.GetComponent<LeagueInfoDialog>().Initalize();
		}

		/// <summary>
		/// The label is found by global object name and cached in a field. If the object is missing
		/// later, the previously cached label is reused.
		/// </summary>
		private IEnumerator DisplayJoinInfo()
		{
			if (myPlayer == null)
			{
				yield return StartCoroutine(GetArenaPlayerInfo());
			}
			GameObject tmpObj = GameObject.Find("JoinPlayerInfo");
			if (tmpObj)
			{
				joinPlayerInfo = tmpObj.GetComponent("UILabel") as UILabel;
			}
			if (joinPlayerInfo)
			{
				joinPlayerInfo.text = "Win:" + myPlayer.win + "\nLose:" + myPlayer.lose;
			}
		}

		/// <summary>
		/// Fetches the rival if requested and missing, then the player if missing, then league info
		/// if its rankings are empty. After that it fills names, levels, records, icons, attribute
		/// frames and, in league mode, points and trophies. With loadRival false, every rival
		/// widget is left untouched.
		/// </summary>
		private IEnumerator DisplayConfirmInfo(bool loadRival)
		{
			if (loadRival && myRival == null)
			{
				yield return StartCoroutine(GetArenaCompetitionPlayerInfo());
			}
			if (myPlayer == null)
			{
				yield return StartCoroutine(GetArenaPlayerInfo());
			}
			if (instance.GetArenaMode() == Arena_Battle_Kind.League)
			{
				if (DApiReceiverData.leagueInfo != null)
				{
					if (DApiReceiverData.leagueInfo.leagueRankings == null)
					{
						yield return StartCoroutine(GetLeagueInfo());
					}
				}
			}
			GameObject tmpObj = GameObject.Find("ConfirmPlayerInfo");
			if (tmpObj)
			{
				confirmPlayerInfo = tmpObj.GetComponent("UILabel") as UILabel;
			}
			if (confirmPlayerInfo)
			{
				confirmPlayerInfo.text = "Player\nName:" + myPlayer.name + "\nWin:" + myPlayer.win + "\nLose:" + myPlayer.lose;
			}
			
			// Icons default to the Sim1St stage and switch to Sim2nd at level 4 or above.
			Dinosaur.DinoStatus stBattle = Dinosaur.DinoStatus.Sim1St;
			Dinosaur.DinoStatus stBattle2 = Dinosaur.DinoStatus.Sim1St;
			
			myPlayerName        = this.gameObject.transform.Find("Camera/Menu/Confirm/StatusDisplay/PlayerFrame/NickName").gameObject.GetComponent<UILabel>();
			myPlayerLevel       = this.gameObject.transform.Find("Camera/Menu/Confirm/StatusDisplay/PlayerFrame/Level").gameObject.GetComponent<UILabel>();
			myPlayerLevelOnIcon = this.gameObject.transform.Find("Camera/Menu/Confirm/StatusDisplay/PlayerFrame/chara/OnIconLevel").gameObject.GetComponent<UILabel>();
			myPlayerRecord      = this.gameObject.transform.Find("Camera/Menu/Confirm/StatusDisplay/PlayerFrame/VictoryOrDefeat").gameObject.GetComponent<UILabel>();
			// Losses shown include withdrawals: 3 losses plus 2 withdrawals are shown as "L: 5".
			int totalLose = myPlayer.lose + myPlayer.withDrawal;
			if (myPlayerName)
			{
				myPlayerName.text = myPlayer.name;
			}
			if (myPlayerLevel)
			{
				myPlayerLevel.text = "Lv" + CalcPlayerLv.CalcLv(myPlayer.exp).ToString();
			}
			if (myPlayerLevelOnIcon)
			{
				myPlayerLevelOnIcon.text = string.Empty;
			}
			if(myPlayerRecord)
			{
				myPlayerRecord.text = "W: " + myPlayer.win + "   L: " + totalLose + string.Empty;
			}
			if (loadRival)
			{
				myRivalName       = this.gameObject.transform.Find("Camera/Menu/Confirm/StatusDisplay/RivalFrame/NickName").gameObject.GetComponent<UILabel>();
				myRivalLevel      = this.gameObject.transform.Find("Camera/Menu/Confirm/StatusDisplay/RivalFrame/Level").gameObject.GetComponent<UILabel>();
				myRivalLevelOnIcon= this.gameObject.transform.Find("Camera/Menu/Confirm/StatusDisplay/RivalFrame/chara/OnIconLevel").gameObject.GetComponent<UILabel>();
				myRivalRecord     = this.gameObject.transform.Find("Camera/Menu/Confirm/StatusDisplay/RivalFrame/VictoryOrDefeat").gameObject.GetComponent<UILabel>();
				totalLose = myRival.lose + myRival.withDrawal;
				if (myRivalName)
				{
					myRivalName.text = myRival.name;
				}
				if (myRivalLevel)
				{
					myRivalLevel.text = "Lv" + CalcPlayerLv.CalcLv(myRival.exp).ToString();
				}
				if (myRivalLevelOnIcon)
				{
					myRivalLevelOnIcon.text = string.Empty;
				}
				if(myRivalRecord)
				{
					myRivalRecord.text = "W: " + myRival.win + "   L: " + totalLose + string.Empty;
				}
			}

			GameObject playerIcon = this.gameObject.transform.Find(PlAYERICON_PATH).gameObject;
			if(CalcPlayerLv.CalcLv(myPlayer.exp) >= 4)
				stBattle = Dinosaur.DinoStatus.Sim2nd;
			if (playerIcon)
			{
				SetCharaIcon(Dinosaur.DinosaurIconName(getLeaderPlayer(), stBattle), playerIcon.GetComponent<UISprite>());
			}
			// Scale 0.87 is applied after MakePixelPerfect. The rival's negative x scale mirrors
			// its icon.
			playerIcon.transform.localScale = new Vector3(0.87f, 0.87f, 1f);

			if (loadRival)
			{
				GameObject rivalIcon = this.gameObject.transform.Find(RIVALICON_PATH).gameObject;

				tmpObj = GameObject.Find("ConfirmRivalInfo");
				if (tmpObj)
				{
					confirmRivalInfo = tmpObj.GetComponent("UILabel") as UILabel;
				}
				if (confirmRivalInfo)
				{
					confirmRivalInfo.text = "Rival\nName:" + myRival.name + "\nWin:" + myRival.win + "\nLose:" + myRival.lose;
				}

				if(CalcPlayerLv.CalcLv(myRival.exp) >= 4)
					stBattle2 = Dinosaur.DinoStatus.Sim2nd;
				if (rivalIcon)
				{
					SetCharaIcon(Dinosaur.DinosaurIconName(getLeaderRival(), stBattle2), rivalIcon.GetComponent<UISprite>());

				}
				rivalIcon.transform.localScale = new Vector3(-0.87f, 0.87f, 1f);
			}

			// Attribute frames come from the leader's master data; with no leader marked,
			// getLeader returns master id 1.
			MasterDinosaur dinoMst = Dinosaur.GetMasterData(getLeaderPlayer());
			this._playerCharaFrame.spriteName = Dinosaur.AttributeIconName(dinoMst.dinosaurAttributeId, Dinosaur.AttributeIconStatus.Thumbnail);

			if (loadRival)
			{
				dinoMst = Dinosaur.GetMasterData(getLeaderRival());
				this._rivalCharaFrame.spriteName = Dinosaur.AttributeIconName(dinoMst.dinosaurAttributeId, Dinosaur.AttributeIconStatus.Thumbnail);
			}
			// League points are clamped into 0 to leagueMaxPoint, or 0 to int.MaxValue without
			// league info, and written back. For example −20 becomes 0, and 1200 with a maximum of
			// 1000 becomes 1000.
			if (instance.GetArenaMode() == Arena_Battle_Kind.League)
			{
				int limitLeaguePoint = int.MaxValue;
				LeagueInfo info = DApiReceiverData.leagueInfo;
				if (info != null)
				{
					if (info.infoBase != null)
					{
						limitLeaguePoint = info.infoBase.leagueMaxPoint;
					}
				}
				int point = myPlayer.leaguePoint;
				point = Mathf.Max(point, 0);
				point = Mathf.Min(point, limitLeaguePoint);
				this._playerPoint.text = point.ToString();
				myPlayer.leaguePoint = point;

				if (loadRival)
				{
					point = myRival.leaguePoint;
					point = Mathf.Max(point, 0);
					point = Mathf.Min(point, limitLeaguePoint);
					this._rivalPoint.text = point.ToString();
					myRival.leaguePoint = point;
				}
				if (!isInitTrophy)
				{
					DefaultPlayerTrophy = this._playerTrophy.gameObject.transform.localPosition;
					DefaultRivalTrophy = this._rivalTrophy.gameObject.transform.localPosition;
					isInitTrophy = true;
				}
				// The trophy shifts from its original position by (labelWidth − labelX)/2. A label
				// 60 wide at x 20 moves the trophy 20 to the right.
				float plus = (this._playerPoint.width - this._playerPoint.gameObject.transform.localPosition.x) / 2f;
				this._playerTrophy.gameObject.transform.localPosition = new Vector3(DefaultPlayerTrophy.x + plus, DefaultPlayerTrophy.y, DefaultPlayerTrophy.z);
				plus = (this._rivalPoint.width - this._rivalPoint.gameObject.transform.localPosition.x) / 2f;
				this._rivalTrophy.gameObject.transform.localPosition = new Vector3(DefaultRivalTrophy.x + plus, DefaultRivalTrophy.y, DefaultRivalTrophy.z);
				if (info != null && info.infoBase != null)
				{
					this._belongLeague.spriteName = string.Format(BELONG_LEAGUE_SPRITE_NAME, info.infoBase.leagueClassId);
				}
			}

			yield return null;
		}

		/// <summary>
		/// The team may have changed on the manage page, so dragon info is rebuilt first. The rival
		/// is reloaded in global mode, or when a league rival is showing. The overlay from
		/// SetManagePage is then hidden.
		/// </summary>
		private void CallBackManageClose()
		{
			UpdatePlayerData();
			if (instance.GetArenaMode() == Arena_Battle_Kind.Global || this._rivalFrame.activeSelf)
			{
				base.StartCoroutine(this.DisplayConfirmInfo(true));
			}
			else
			{
				base.StartCoroutine(this.DisplayConfirmInfo(false));
			}
			base.StartCoroutine(NowLoading.DisableNowLoading(0f));
		}

		/// <summary>
		/// Adds two stones at every battle start and plays the plus animation under the confirm
		/// panel.
		/// </summary>
		private void GiveBonusStone()
		{
			int stoneNum = 2;
			StoneUtil.AddStone(stoneNum, 1);
			GameObject instantAnimation = UnityEngine.Object.Instantiate(this.plusAnimationPrefab) as GameObject;
			instantAnimation.transform.SetParent(_confirm.transform, false);
		}

		/// <summary>
		/// The orb has already been spent locally by CallBackCheckTryArenaLeague when this runs.
		/// After sound, bonus and a 1.5 s pause, the confirm panel closes and the overlay is shown.
		/// It waits until no Dialog remains under this object, then spawns the battle and hands it
		/// both fighters and this object.
		/// </summary>
		private IEnumerator startBattle()
		{
			SoundManager.StopBGM();
			SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_BEGIN, false, 1f, false);
			SoundManager.PlayBGM(SoundManager.MUSIC_TYPE.BATTLE_ARENA);

			this.GiveBonusStone();

			yield return new WaitForSeconds(1.5f);

			_confirm.SetActive(false);

			yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0f));

			while (true)
			{
				Dialog d = gameObject.GetComponentInChildren<Dialog>();
					if (d == null)
						break;
					else
						yield return null;
			}

			_battle = Instantiate(Resources.Load(BATTLE_PREFAB)) as GameObject;
			_battle.name = "BattleInArena";
			_battle.transform.localPosition = Vector3.zero;
			_battle.transform.localRotation = Quaternion.identity;
			_battle.transform.localScale = new Vector3(1, 1, 1);
			// If the rival is still missing, it is fetched here before the battle is initialised.
			if (myRival == null)
			{
				yield return StartCoroutine(GetArenaCompetitionPlayerInfo());
			}
			ArenaBattleMain.ArenaBattleInfo battleInfo = new ArenaBattleMain.ArenaBattleInfo();
			battleInfo.riva = myRival;
			battleInfo.myPlayer = myPlayer;
			ArenaBattleMain arenaBattleMain = _battle.GetComponent<ArenaBattleMain>();
			arenaBattleMain.Initalize(battleInfo, gameObject);

			DApiReceiverData.leagueData.battleCount++;

			yield return null;
		}

		/// <summary>
		/// The time left is the interval minus the seconds since arenaOrbUpdateTime. With a 14400 s
		/// interval and 3600 s elapsed, it shows 03:00:00.
		/// </summary>
		private void UpdateArenaOrb()
		{
			ArenaManager.ArenaOrbUp();
			int leftTime = DApiReceiverData.masterArenaOrbUpdateTime - (int)(DinoDateTime.GetDinosaurPstTime(false) - DApiReceiverData.playerData.arenaOrbUpdateTime).TotalSeconds;
			updateArenaOrbDisplay(leftTime);
		}


		/// <summary>
		/// Acts only once the elapsed time exceeds the interval. It adds whole intervals worth of
		/// orbs, caps the total at ARENA_ORB_MAX, and moves the timestamp to now minus the
		/// remainder so partial progress is kept. With a 14400 s interval, 30000 s elapsed gives +2
		/// orbs and a timestamp of now − 1200 s.
		/// </summary>
		public static void ArenaOrbUp()
		{
			float diff = (float)(DinoDateTime.GetDinosaurPstTime(false) - DApiReceiverData.playerData.arenaOrbUpdateTime).TotalSeconds;
			if (diff > DApiReceiverData.masterArenaOrbUpdateTime)
			{
				int recoveryArenaOrb = ArenaManager.CalcArenaOrb(diff);
				DApiReceiverData.playerData.nowArenaOrb += recoveryArenaOrb;
				DebugPlayMode.Log("回復するオーブ数:" + recoveryArenaOrb);
				DebugPlayMode.Log("回復後のオーブ数:" + DApiReceiverData.playerData.nowArenaOrb);

				if (DApiReceiverData.playerData.nowArenaOrb > ARENA_ORB_MAX)//回復後オーブがMAXを超えていたら最大数に抑える
				{
					DApiReceiverData.playerData.nowArenaOrb = ARENA_ORB_MAX;
					DebugPlayMode.Log("オーブが上限を超えたので最大数に制限:" + DApiReceiverData.playerData.nowArenaOrb);
				}
				int overTime = (int)diff % DApiReceiverData.masterArenaOrbUpdateTime;
				DApiReceiverData.playerData.arenaOrbUpdateTime = DinoDateTime.GetDinosaurPstTime(false).AddSeconds(-overTime);
			}
		}

		/// <summary>
		/// The cast truncates, so 30000 / 14400 = 2.08 gives 2 orbs.
		/// </summary>
		public static int CalcArenaOrb(float diff)
		{
			int recoveryArenaOrb = (int)(diff / DApiReceiverData.masterArenaOrbUpdateTime);//回復したオーブの数
			return recoveryArenaOrb;
		}

		/// <summary>
		/// The answer to this two-button confirm goes to CallBackConsumingJewel.
		/// </summary>
		private void ShowUsingArenaOrbDialog()
		{
			GameObject prefab = Resources.Load("Prefab/AlertDialog/AlertBt2Dialog") as GameObject;
			GameObject dialog = UnityEngine.Object.Instantiate(prefab) as GameObject;
			dialog.transform.parent = base.gameObject.transform;
			dialog.transform.localScale = new Vector3(1f, 1f, 1f);
			dialog.transform.localRotation = new Quaternion(0, 0, 0, 0);
			dialog.transform.localPosition = new Vector3(0f, 0f, 0f);
			dialog.GetComponent<AlertBt2Dialog>().Initalize(Dialog.ICON_TYPE.Orb, Localization.Get("Confirmation"), Localization.Get("ArenaBeginOrbConfirmation"), Dialog.Page_Kind.ARENA, null, new Action<bool>(CallBackConsumingJewel));

		}

		/// <summary>
		/// Orb counts outside 0 to 3 match no case, so the icons keep their previous state.
		/// </summary>
		private void updateArenaOrbDisplay(int leftTime)
		{
			if (DApiReceiverData.playerData.nowArenaOrb == 3)
			{
				moreInLabel.gameObject.SetActive(false);
				leftTimeLabel.gameObject.SetActive(false);
				fullLabel.gameObject.SetActive(true);
			}
			else
			{
				moreInLabel.gameObject.SetActive(true);
				leftTimeLabel.gameObject.SetActive(true);
				fullLabel.gameObject.SetActive(false);
			}

			switch (DApiReceiverData.playerData.nowArenaOrb)
			{
			case 0:
				firstOrbIcon.gameObject.SetActive(false);
				secondOrbIcon.gameObject.SetActive(false);
				thirdOrbIcon.gameObject.SetActive(false);
				break;
			case 1:
				firstOrbIcon.gameObject.SetActive(true);
				secondOrbIcon.gameObject.SetActive(false);
				thirdOrbIcon.gameObject.SetActive(false);
				break;
			case 2:
				firstOrbIcon.gameObject.SetActive(true);
				secondOrbIcon.gameObject.SetActive(true);
				thirdOrbIcon.gameObject.SetActive(false);
				break;
			case 3:
				firstOrbIcon.gameObject.SetActive(true);
				secondOrbIcon.gameObject.SetActive(true);
				thirdOrbIcon.gameObject.SetActive(true);
				break;
			}
			TimeSpan ts = TimeSpan.FromSeconds(leftTime);
			leftTimeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
		}

		/// <summary>
		/// Yes with orbs left sends the server check with the current orb count and occupied-slot
		/// master ids. Yes with no orbs offers a jewel recovery, showing its cost and the player's
		/// jewels. No clears the busy flag.
		/// </summary>
		private void CallBackConsumingJewel(bool button)
		{
			if (button)
			{
				if (DApiReceiverData.playerData.nowArenaOrb > 0)
				{
					DinosaurLib.DApiAccess cAccess = base.gameObject.GetComponent<DinosaurLib.DApiAccess>();
					if (cAccess == null)
					{
						cAccess = base.gameObject.AddComponent<DinosaurLib.DApiAccess>();
					}
					cAccess.SetSendMsg(base.gameObject, "CallBackCheckTryArenaLeague");
					//サーバーに戦闘メンバーリストを送信する
					List<int> battleMemberDragonMasterIds = new List<int>();
					for (int i = 0; i < BattleSettingParam.BATTLE_MEMBER_LIMIT; i++)
					{
						BattleMemberData battleMember = DApiReceiverData.playerData.battleMemberData[i];
						if (battleMember != null)
						{
							if (battleMember.dragonId.Year > 2000)
							{
								battleMemberDragonMasterIds.Add(battleMember.masterId);
							}
						}
					}
					StartCoroutine(cAccess.CheckTryArenaLeague(getPlayerId(), DApiReceiverData.playerData.nowArenaOrb, battleMemberDragonMasterIds));
					
				}
				else
				{
					if (Dialog.BusyDialog())
					{
						return;
					}
					GameObject prefab = Resources.Load("Prefab/AlertDialog/AlertBt2Dialog") as GameObject;
					GameObject dialog = UnityEngine.Object.Instantiate(prefab) as GameObject;
					dialog.transform.parent = base.gameObject.transform;
					dialog.transform.localScale = new Vector3(1f, 1f, 1f);
					dialog.transform.localRotation = new Quaternion(0, 0, 0, 0);
					dialog.transform.localPosition = new Vector3(0f, 0f, 0f);
					string tmp = string.Format(Localization.Get("ArenaBeginJewelConfirmation"), NUM_JEWELS_FOR_GETTING_ARENA_ORB_FULL, DApiReceiverData.playerData.statusInfo.jewels);
					dialog.GetComponent<AlertBt2Dialog>().Initalize(Dialog.ICON_TYPE.OrbExclamation, Localization.Get("Confirmation"), tmp, Dialog.Page_Kind.ARENA, null, new Action<bool>(CallBackRecoveringByJewel));
				}
			}
			else
			{
				this._busyBattleOpen = false;
			}
				
		}

		/// <summary>
		/// A result of 1 allows the battle. Anything else shows a rejection and clears the busy
		/// flag, and a failed request clears it without any dialog.
		/// </summary>
		private void CallBackCheckTryArenaLeague(DApiAccessResult p)
		{
			if (p.code == DApiAccessResult.EnumResult.RECEV_OK)
			{
				CheckTryArenaLeagueResult result = (CheckTryArenaLeagueResult)p.apiObjData;
				if (result.arenaLeageCheckResult == 1)
				{
					// While full, ArenaOrbUp keeps rebasing the timestamp, so it can be up to one
					// interval old. Resetting it to now makes the first orb after spending from
					// full take a whole interval.
					if (DApiReceiverData.playerData.nowArenaOrb == ARENA_ORB_MAX)
					{
						DApiReceiverData.playerData.arenaOrbUpdateTime = DinoDateTime.GetDinosaurPstTime(false);
					}
					this.myRival.snatchPoint.snatcBonus = result.snatcBonus;
					DApiReceiverData.playerData.nowArenaOrb--;
					base.StartCoroutine(this.startBattle());
				}
				else
				{
					GameObject prefab = Resources.Load("Prefab/AlertDialog/AlertBt1Dialog") as GameObject;
					GameObject dialog = UnityEngine.Object.Instantiate(prefab) as GameObject;
					dialog.transform.parent = base.gameObject.transform;
					dialog.transform.localScale = new Vector3(1f, 1f, 1f);
					dialog.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
					dialog.transform.localPosition = new Vector3(0f, 0f, 0f);
					dialog.GetComponent<AlertBt1Dialog>().SetCloseAnime(false);
					dialog.GetComponent<AlertBt1Dialog>().Initalize(Dialog.ICON_TYPE.Exclamation, Localization.Get("ArenaRejectTitle"), Localization.Get("ArenaRejectWord"), Dialog.Page_Kind.ARENA, null, true, "OK");
					this._busyBattleOpen = false;
				}
			}	
			else
			{
				this._busyBattleOpen = false;
			}				
		}

		/// <summary>
		/// With enough jewels it asks the server for a full recovery and shows the loading dragon.
		/// Otherwise the shortfall is 10 minus the jewels held (4 jewels gives 6), and the player
		/// is offered the shop.
		/// </summary>
		private void CallBackRecoveringByJewel(bool button)
		{
			if (button)
			{
				if (DApiReceiverData.playerData.statusInfo.jewels >= NUM_JEWELS_FOR_GETTING_ARENA_ORB_FULL)
				{
					//ジュエルが足りていればアリーナオーブ全回復させる
					NowLoading.SetLoadingDragon(true, true);
					DinosaurLib.DApiAccess cAccess = base.gameObject.GetComponent<DinosaurLib.DApiAccess>();
					if (cAccess == null)
					{
						cAccess = base.gameObject.AddComponent<DinosaurLib.DApiAccess>();
					}
					cAccess.SetSendMsg(base.gameObject, "CallBackSetOrbRecovery");
					StartCoroutine(cAccess.SetOrbRecovery(DinosaurLib.DApiReceiverData.playerData.playerNo, (int)BattleOrbRecoveryKind.Jewel, 3));
				}
				else
				{
					int cannotRecoveryOrb = NUM_JEWELS_FOR_GETTING_ARENA_ORB_FULL - (int)DApiReceiverData.playerData.statusInfo.jewels;
					//ジュエルが足りなければジュエルショップに行かせる
					GameObject prefab = Resources.Load("Prefab/AlertDialog/AlertBt2Dialog") as GameObject;
					GameObject dialog = UnityEngine.Object.Instantiate(prefab) as GameObject;
					dialog.transform.parent = base.gameObject.transform;
					dialog.transform.localScale = new Vector3(1f, 1f, 1f);
					dialog.transform.localRotation = new Quaternion(0, 0, 0, 0);
					dialog.transform.localPosition = new Vector3(0f, 0f, 0f);
					dialog.GetComponent<AlertBt2Dialog>().Initalize(Dialog.ICON_TYPE.JewelExclamation, Localization.Get("Sorry"), string.Format(Localization.Get("JewelShortageText"), cannotRecoveryOrb), Dialog.Page_Kind.ARENA, null, new Action<bool>(CallBackBuyingJewel));
				}
			}
			else
			{
				this._busyBattleOpen = false;
			}
		}

		/// <summary>
		/// On success, jewels and orbs are updated locally and the spend is recorded and sent.
		/// Either way the loading dragon is hidden and the busy flag cleared, so the player must
		/// press battle again.
		/// </summary>
		private void CallBackSetOrbRecovery(DApiAccessResult p)
		{
			DebugPlayMode.Log("[Debug]CallBackSetOrbRecovery:" + p.code);
			if (p.code == DApiAccessResult.EnumResult.RECEV_OK)
			{
				DApiReceiverData.playerData.statusInfo.jewels -= NUM_JEWELS_FOR_GETTING_ARENA_ORB_FULL;
				int recoveryOrb = ARENA_ORB_MAX - DApiReceiverData.playerData.nowArenaOrb;
				DApiReceiverData.playerData.nowArenaOrb = ARENA_ORB_MAX;
				EffectMeasureManager.AddUsedValueData(DinosaurLib.EnumEffectMeasureCategory1.ARENA_ORB_RECOVERY, DinosaurLib.EnumEffectMeasureCategory2.BUY, DinosaurLib.EnumMasterDataParam.DINO_KIND_MEAT, 0, NUM_JEWELS_FOR_GETTING_ARENA_ORB_FULL);
				AccountManager.SendEffectMeasureData(null);
				NowLoading.SetLoadingDragon(false, true);
			}
			else
			{
				NowLoading.SetLoadingDragon(false, true);
			}
			this._busyBattleOpen = false;
		}
		
		
		
		
		/// <summary>
		/// Switches the dialog's panel to an explicit render queue starting at 4500 instead of the
		/// automatically assigned one.
		/// </summary>
		public void CreateShortageDialog(ShortageDialog.Value type, int needValue)
		{
			GameObject prefab = Resources.Load("Prefab/AlertDialog/ShortageDialog") as GameObject;
			GameObject dialog = UnityEngine.Object.Instantiate(prefab) as GameObject;
			SetDialogPostion(dialog);
			UIPanel p = dialog.GetComponent<UIPanel>();
			p.renderQueue = UIPanel.RenderQueue.Explicit;
			p.startingRenderQueue = 4500;
			dialog.GetComponent<ShortageDialog>().Initalize(type, needValue, base.gameObject, Dialog.Page_Kind.ARENA);
		}

		/// <summary>
		/// Parents the object under this root and resets scale, rotation and position.
		/// </summary>
		private void SetDialogPostion(GameObject setObject)
		{
			setObject.transform.parent = base.gameObject.transform;
			setObject.transform.localScale = new Vector3(1f, 1f, 1f);
			setObject.transform.localRotation = new Quaternion(0, 0, 0, 0);
			setObject.transform.localPosition = new Vector3(0f, 0f, 0f);
		}

		private void CallBackBuyingJewel(bool button)
		{
			if(button)
				StartCoroutine(MakeShopPage(CategoryTab.TAB.VALUES, SortUI.VALUE_ATTRIBUTE.JEWEL));
			else
				_busyBattleOpen = false;
		}

		/// <summary>
		/// The shop returns to _rootObject. The arena object is destroyed here, so buying jewels
		/// leaves the arena altogether.
		/// </summary>
		public IEnumerator MakeShopPage(CategoryTab.TAB category = CategoryTab.TAB.VALUES, SortUI.VALUE_ATTRIBUTE sort = SortUI.VALUE_ATTRIBUTE.JEWEL)
		{
			yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0f));
			GameObject prefabObject = Resources.Load("Prefab/Shop/Shop") as GameObject;
			GameObject buyPageObject = UnityEngine.Object.Instantiate(prefabObject) as GameObject;
			buyPageObject.transform.localPosition = Vector3.zero;
			buyPageObject.transform.localRotation = Quaternion.identity;
			buyPageObject.transform.localScale = Vector3.one;
			buyPageObject.GetComponent<ShopGUI>().Init(category, sort, _rootObject.gameObject, false);
			UnityEngine.Object.Destroy(gameObject);
			yield return new WaitForEndOfFrame();
			yield return Resources.UnloadUnusedAssets();
		}


		private IEnumerator OpenRanking()
		{
			GameObject prefab = Resources.Load("Prefab/Dialog/LeagueClanRankingDialog") as GameObject;
			GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
			SetDialogPostion(go);
			go.GetComponent<LeagueClanRankingDialog>().Initalize();
			yield return null;
		}

		/// <summary>
		/// True only when begin ≤ now ≤ end, compared in whole seconds; false when no league info
		/// is loaded.
		/// </summary>
		public static bool IsArenaSeason()
		{
			bool result = false;
			if (DApiReceiverData.leagueInfo != null)
			{
				int end = (int)(DinoDateTime.GetDinosaurPstTime(false) - DApiReceiverData.leagueInfo.infoBase.endDatetime).TotalSeconds;
				int begin = (int)(DinoDateTime.GetDinosaurPstTime(false) - DApiReceiverData.leagueInfo.infoBase.beginDatetime).TotalSeconds;
				if (end <= 0 && begin >= 0)
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// A busy team blocks the battle with an alert whose OK opens the manage page, unless a
		/// battle flow is already open.
		/// </summary>
		private bool CheckDragonBusy()
		{
			bool result = Dinosaur.GetBattleMemberBusy();
			if (result)
			{
				GameObject prefab = Resources.Load("Prefab/AlertDialog/AlertBt1Dialog") as GameObject;
				GameObject dialog = UnityEngine.Object.Instantiate(prefab) as GameObject;
				dialog.transform.parent = base.gameObject.transform;
				dialog.transform.localScale = new Vector3(1f, 1f, 1f);
				dialog.transform.localRotation = new Quaternion(0, 0, 0, 0);
				dialog.transform.localPosition = new Vector3(0f, 0f, 0f);
				dialog.GetComponent<AlertBt1Dialog>().SetCloseAnime(false); 
				dialog.GetComponent<AlertBt1Dialog>().Initalize(Dialog.ICON_TYPE.Exclamation, Localization.Get("AdventureDragonBreedingEvoTitle"), Localization.Get("ArenaDragonBreedingEvoTitle"), Dialog.Page_Kind.ARENA, new Action(CallBackCheckDragonBusy), true, "OK");
			}
			return result;
		}

		private void CallBackCheckDragonBusy()
		{
			if (this._busyBattleOpen)
			{
				return;
			}
			this.StartCoroutine(this.SetManagePage());
		}

		/// <summary>
		/// Global mode is always ready. League mode is ready only while the rival frame is showing,
		/// which only a successful rival fetch turns on.
		/// </summary>
		private bool CheckBattleReady()
		{
			bool result = true;
			if (instance.GetArenaMode() == Arena_Battle_Kind.League)
			{
				result = this._rivalFrame.activeSelf;
			}
			if (!result)
			{
				GameObject prefab = Resources.Load("Prefab/AlertDialog/AlertBt1Dialog") as GameObject;
				GameObject dialog = UnityEngine.Object.Instantiate(prefab) as GameObject;
				dialog.transform.parent = base.gameObject.transform;
				dialog.transform.localScale = new Vector3(1f, 1f, 1f);
				dialog.transform.localRotation = new Quaternion(0, 0, 0, 0);
				dialog.transform.localPosition = new Vector3(0f, 0f, 0f);
				dialog.GetComponent<AlertBt1Dialog>().SetCloseAnime(false);
				dialog.GetComponent<AlertBt1Dialog>().Initalize(Dialog.ICON_TYPE.Exclamation, Localization.Get("ArenaNoRivalChoiceTitle"), Localization.Get("ArenaNoRivalChoiceWord"), Dialog.Page_Kind.ARENA, null, true, "OK");
			}
			return result;
		}

		/// <summary>
		/// Seconds left to the season end. With OneDaySec at 86400, 200000 s shows 2 days 7 hours,
		/// and 5025 s shows 01:23:45. At zero or past the end, the label is emptied and the
		/// season-off dialog opens once. The text is written only when it changes.
		/// </summary>
		private void SetseasonInfo()
		{
			string seasonInfo = string.Empty;
			int tmp = (int)(DApiReceiverData.leagueInfo.infoBase.endDatetime - DinoDateTime.GetDinosaurPstTime(false)).TotalSeconds;
			if (tmp > 0)
			{
				int days = tmp / DinoDateTime.OneDaySec;
				if (0 < days)
				{
					int hours = (tmp - days * DinoDateTime.OneDaySec) / 3600;
					if (hours < 0)
                        hours = 0;
					seasonInfo = string.Format(Localization.Get("ArenaBattleSeasonInfoDay"), days, hours);
				}
				else
				{
					int hours = tmp / 3600;
					int min = (tmp - 3600 * hours) / 60;
					int sec = tmp - 3600 * hours - min * 60;
					seasonInfo = string.Format(Localization.Get("ArenaBattleSeasonInfoHour"), hours.ToString("D2"), min.ToString("D2"), sec.ToString("D2"));
				}
			}
			else
			{
				this.SetSeasonOffDialog(string.Empty, string.Empty);
			}
			if (this.seasonInfo.text != seasonInfo)
				this.seasonInfo.text = seasonInfo;
		}

		private void OpenArenaRankingPrizeInfo()
		{
			GameObject prefab = Resources.Load("Prefab/Arena/ArenaRankingPrizeInfo") as GameObject;
			GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
			go.transform.parent = base.gameObject.transform;
			go.transform.localScale = new Vector3(1f, 1f, 1f);
			go.transform.localRotation = new Quaternion(0, 0, 0, 0);
			go.transform.localPosition = new Vector3(0f, 0f, 0f);
			go.GetComponent<ArenaRankingPrizeInfo>().Initalize();
		}

		/// <summary>
		/// Opens the season-off dialog at most once per Init; its callback closes the arena. Title
		/// and text are passed on unchanged.
		/// </summary>
		private void SetSeasonOffDialog(string title, string word)
		{
			if (!this._openedSeasonOffDialog)
			{
				this._openedSeasonOffDialog = true;
				GameObject prefab = Resources.Load("Prefab/Arena/ArenaBattleSeasonOff") as GameObject;
				GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
				this.SetDialogPostion(go);
				UIPanel p = go.GetComponent<UIPanel>();
				go.GetComponent<ArenaBattleSeasonOff>().Initalize(this._rootObject, base.gameObject, title, word, Dialog.Page_Kind.ARENA, new Action(this.CallbackSetSeasonOffDialog));
			}
		}

		private void CallbackSetSeasonOffDialog()
		{
			base.StartCoroutine(this.Close());
		}

		/// <summary>
		/// Scans every class entry and returns the last one with a matching id, or null when none
		/// matches.
		/// </summary>
		public static MasterLeagueClassInfo GetLeagueInfo(int leagueClassID)
		{
			MasterLeagueClassInfo result = null;
			LeagueInfo leagueInfo = DApiReceiverData.leagueInfo;
			foreach (MasterLeagueClassInfo info in leagueInfo.masterLeagueClassInfos)
			{
				if (info.id == leagueClassID)
				{
					result = info;
				}
			}
			return result;
		}

		/// <summary>
		/// Shape of the JSON saved under ARENA_LEAGUE_BATTLE_KEY. InitAtFirst reads it with
		/// LitJson, so the field names must match the stored keys. robPoint is sent as the
		/// snatchLose argument of the withdrawal report.
		/// </summary>
		public class LeagueRival
		{
			public int rivalUid;

			public int playerExp;

			public int playerDragonId;

			public int rivalExp;

			public int rivalDragonId;

			public int robPoint;

			public string overlapCode;
		}
	}
}

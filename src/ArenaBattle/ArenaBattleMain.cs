/*
 * Runs one arena or league battle between the player's team and a rival's team, each with five
 * slots, then reports the result to the server. Initalize caches scene nodes, builds characters
 * and status boards from two DinoArenaBattleData records, and starts the chain BattleInit,
 * BattleStart and the first player turn. After that, turns alternate through the static receivers
 * FinishPlayerActionReceiver and FinishRivalActionReceiver, which let drop items settle before the
 * other side attacks. Update runs a 60-second countdown. A wiped-out side or time up leads to
 * resultOfbattle, which decides the winner, resends the result until the server accepts it, and
 * shows the result screens.
 */
using UnityEngine;
using DinosaurLib;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ArenaBattle
{		
	/// <summary>
	/// Scene component for the battle screen. Every static member goes through instance, so if a
	/// second component of this type woke up, its Awake would replace the reference the receivers
	/// use.
	/// </summary>
	public class ArenaBattleMain : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake and cleared in OnDestroy. The static receivers, ResetTern, GetCharaZIndex
		/// and the other static helpers dereference it without a null check.
		/// </summary>
		public static ArenaBattleMain instance { get; private set; }

        /// <summary>タイマーの現在値</summary>
        float timerCoolDown = 0;
        /// <summary>タイマーのMAX値</summary>
        public const int TimerCoolDownMax = 60;
        /// <summary>勝利側のフォントサイズ</summary>
        private const int WinfontSize = 52;
        /// <summary>敗北側のフォントサイズ</summary>
        private const int LosefontSize = 40;

		/// <summary>
		/// Phase of the battle. Update counts the timer down only outside JoinIn, ConfirmRival and
		/// GameOver. The turn receivers switch it between PlayerAttacking and RivalAttacking. The
		/// dead receivers use RivalAllDead and PlayerAllDead as one-shot guards. resultOfbattle
		/// sets GameOver.
		/// </summary>
		public BattleStatus _battleStatus;
		
		private UnityEngine.GameObject _charaImage;
		private UnityEngine.GameObject _charaBoard;
        private UnityEngine.GameObject _topbar;

		private UnityEngine.GameObject _rivalInfo;
		public UnityEngine.GameObject _attackEffectArea;
		
		private UnityEngine.GameObject _joinIn;
		private UnityEngine.GameObject _confirm;
		
		private UnityEngine.GameObject _battle;
		private UnityEngine.GameObject _finalStatus;
        private UnityEngine.GameObject _finalStatusLabel;
		private UnityEngine.GameObject _camera;
        private UnityEngine.GameObject _coolDownLabel;
        // オブジェクト名称
		[SerializeField] private GameObject DebugObj;
		/// <summary>
		/// Debug toggles. Outside debug mode, Initalize disables their BoxColliders. Initalize also
		/// overwrites CoolDownTimer with the label object found under COOLDOWNLABEL_PATH.
		/// </summary>
		[SerializeField] private GameObject CounterImg;
		[SerializeField] private GameObject CoolDownTimer;

        //タイマーのUILabel
        private UILabel coolDownUILabel;
		
        private const string WinCap = "WIN!!";
        private const string LoseCap = "LOSE";
		
		/// <summary>
		/// Filled by PlayerInstance in team-slot order, skipping empty slots. Its indexes line up
		/// with boardesOfPlayer, and OnDropItem, ChangePlayerStatus and ResetTern rely on that.
		/// </summary>
		public List<Player> playeres;
		public List<Rival> rivals;
        /// <summary>
        /// Colour given to the larger damage total on the time-up result panel, while loseColor
        /// goes to the smaller one, together with WinfontSize and LosefontSize.
        /// </summary>
        private readonly UnityEngine.Color winColor = new UnityEngine.Color(1.0f, 0.9647059f, 0.5529412f, 1.0f);
        private readonly UnityEngine.Color loseColor = new UnityEngine.Color(0.6f, 0.59607846f, 0.7137255f, 1.0f);
        /// <summary>
        /// Stays false until StartLabelBattle has waited out the fight banner. Until then Update
        /// leaves the countdown at 60.
        /// </summary>
        private bool PlayCoolDown;

        /// <summary>結果表示画面のResult</summary>
        [SerializeField] private GameObject resultPanel;
        /// <summary>結果表示画面のPlayerのダメージ数</summary>
        [SerializeField] private UILabel playerTotalDamage;
        /// <summary>結果表示画面のRivalのダメージ数</summary>
        [SerializeField] private UILabel rivalTotalDamage;
        /// <summary>結果表示画面のPlayerの王冠</summary>
        [SerializeField] private UISprite crownRight;
        /// <summary>結果表示画面のRivalの王冠</summary>
        [SerializeField] private UISprite crownLeft;

		private UnityEngine.GameObject _dropItemArea;
		
		/// <summary>
		/// Written only by SetDebugLabel, and only while a DebugCommander object exists in the
		/// scene.
		/// </summary>
		public UILabel debugLabel;
		private bool debuglabel = true;
		/// <summary>
		/// Latches once the countdown reaches zero, so Update clears the Arena_battle_key
		/// preference only once.
		/// </summary>
		private bool timeCounterZero = false;
		
		/// <summary>
		/// Local positions of the five player characters, indexed by their original team slot.
		/// InitCharaZindex replaces each z with a depth derived from y before any character is
		/// placed.
		/// </summary>
		private Vector3[] PlayerCharaPos = new Vector3[]{
			new Vector3(75f, 164f, 0f),
			new Vector3(130f, 89f, 0f),
			new Vector3(108f, 6f, 0f),
			new Vector3(192f, 142f, 0f),
			new Vector3(223f, 25f, 0f)
		};
		
		/// <summary>
		/// Mirror of PlayerCharaPos with x negated. MakeRivalChara also flips the rival objects
		/// with a negative x scale.
		/// </summary>
		private Vector3[] RivalCharaPos = new Vector3[]{
			new Vector3(-75f, 164f, 0f),
			new Vector3(-130f, 89f, 0f),
			new Vector3(-108f, 6f, 0f),
			new Vector3(-192f, 142f, 0f),
			new Vector3(-223f, 25f, 0f)
		};
		
		/// <summary>
		/// Board positions for the five player status boards, stepping 80 units down per row.
		/// Boards are packed from the top, so row 0 holds the first filled slot, not slot 0.
		/// </summary>
		private Vector3[] PlayerInfomationPos = new Vector3[]{
			new Vector3(16f, -74f, 0f),
			new Vector3(16f, -154f, 0f),
			new Vector3(16f, -234f, 0f),
			new Vector3(16f, -314f, 0f),
			new Vector3(16f, -394f, 0f)
		};
		
		private Vector3[] RivalInfomationPos = new Vector3[]{
			new Vector3(-302f, -74f, 0f),
			new Vector3(-302f, -154f, 0f),
			new Vector3(-302f, -234f, 0f),
			new Vector3(-302f, -314f, 0f),
			new Vector3(-302f, -394f, 0f)
		};
		
        /// <summary>
        /// Returns the array itself, not a copy, so callers see the adjusted z values and any write
        /// changes this component's positions.
        /// </summary>
        public Vector3[] PlayerCharaPosValue {
            get { return PlayerCharaPos; }
        }
        public Vector3[] RivalCharaPosValue {
            get { return RivalCharaPos; }
        }
		
		public DinoArenaBattleData myPlayer;
		public DinoArenaBattleData myRival;
		
		/// <summary>
		/// Only boards for real characters are added, in the same order as playeres. Empty-slot
		/// boards are created but not stored.
		/// </summary>
		public List<CharacterBoard> boardesOfPlayer;
		public List<CharacterBoard> boardesOfRival;
		
		/// <summary>
		/// Index list rebuilt at the start of each attack coroutine and shuffled in place to give a
		/// random attack order.
		/// </summary>
		private List<int> myListNumber = new List<int>();

        /// <summary>
        /// Filled by PlayerInstance and RivalInstance from the team's leader-skill dragon. They are
        /// then passed to BattleUtil.IncreaseMaxHPForAll.
        /// </summary>
        public BattleUtil.LeaderSkillStatus leaderSkillStatusOfPlayer;
        public BattleUtil.LeaderSkillStatus leaderSkillStatusOfRival;
        
        ////////////
        // 効果再現
        ////////////
        bool nextBtn = false;
        /// <summary>
        /// Its collider is disabled in Initalize. The "tapScreen" button message handles taps on
        /// the result panel.
        /// </summary>
        [SerializeField] private GameObject _tapScreen;
        [SerializeField] private GameObject winArea;


		/// <summary>
		/// Result passed to the current send. NetErrorCallBackCoroutine reuses it when the send is
		/// retried.
		/// </summary>
		private bool _isWin;

        /// <summary>
        /// Static, so WaitForSendSuccess can read it without a reference. It is cleared before each
        /// result send and set only by a successful SetArenaBattleHistoryCallBack.
        /// </summary>
        private static bool _isSendSuccess = false;
        /// <summary>
        /// Counts result sends, including retries, for the debug log only.
        /// </summary>
        private int _sendCount = 0;

        /// <summary>
        /// Set to PLAYER when the first turn starts and to FINISH when resultOfbattle begins.
        /// </summary>
        public BATTLETURN _arenaTurn;

        /* 各種オブジェクトPath*/
		private const string CHARABUTTON_PATH = "Camera/UIPanel/charaButton";
		/// <summary>
		/// Transform.Find paths under this object. Initalize and GetGameObjectOfTop call
		/// .gameObject on the result without a check, so each path has to exist or initialisation
		/// throws.
		/// </summary>
		private const string RIVALINFO_PATH = "Camera/Menu/Confirm/Menu/Content/CharacDialog/rival/Rivalinfo";
		private const string DROP_ITEM_AREA_PATH = "Camera/MainPanel/charaImage/DropItemArea";
		private const string CHARAIMAGE_PATH = "Camera/MainPanel/charaImage";
		private const string ATTACKEFFECT_PATH = "Camera/MainPanel/charaImage/AttackEffectArea";
        private const string TOPBAR_PATH = "Camera/BarTop";
        private const string COOLDOWNLABEL_PATH = "Camera/UIPanel/bgTopPlayerInfor/CoolDownTimer";
        
        //左右のTopInfoに関するPath
        private const string RIGHTTOP_LEVEL_PATH = "Camera/UIPanel/bgTopPlayerInfor/RightUserInfo/level";
        private const string RIGHTTOP_NAME_PATH = "Camera/UIPanel/bgTopPlayerInfor/RightUserInfo/nickName";
        private const string RIGHTTOP_ICON_PATH = "Camera/UIPanel/bgTopPlayerInfor/RightUserInfo/charaFrame/icon";
        private const string LEFTTOP_LEVEL_PATH = "Camera/UIPanel/bgTopPlayerInfor/LeftUserInfo/level";
        private const string LEFTTOP_NAME_PATH = "Camera/UIPanel/bgTopPlayerInfor/LeftUserInfo/nickName";
        private const string LEFTTOP_ICON_PATH = "Camera/UIPanel/bgTopPlayerInfor/LeftUserInfo/charaFrame/icon";
        //TimeUPのアニメーションを行うもの
        private const string FINALSTATUS_PATH = "Camera/BattleTimeUp";
        private const string FINALSTATUSLABEL_PATH = "Camera/BattleTimeUp/Label";

        /// <summary>
        /// Playerの右情報を表示するアイコン
        /// </summary>
        private UnityEngine.GameObject playerTopInfoIcon;
        /// <summary>
        /// Rivalの左情報を表示するアイコン
        /// </summary>
        private UnityEngine.GameObject rivalTopInfoIcon;
        /// <summary>
        /// Playerの右情報のNameを表示するUI
        /// </summary>
        private UnityEngine.GameObject playerNameText;
        /// <summary>
        /// Rivalの左情報のNameを表示するUI
        /// </summary>
        private UnityEngine.GameObject rivalnameText;
        /// <summary>
        /// Playerの右情報のLVを表示するUI
        /// </summary>
        private UnityEngine.GameObject playerLevelText;
        /// <summary>
        /// Rivalの左情報のLVを表示するUI
        /// </summary>
        private UnityEngine.GameObject rivalLevelTetx;
        /// <summary>
        /// バトル開始ラベルが入っている場所
        /// </summary>
        private const string ARENALABLE_PATH = "Camera/MainPanel/BattleAlert/arenaLabel";
        private const string BATTLELABEL_PATH = "Camera/MainPanel/BattleAlert/battleLabel";
        private const string FIGHTLABEL_PATH = "Camera/MainPanel/BattleAlert/fightLabel";
        /// <summary>
        /// Playerの攻撃からの経過時間
        /// </summary>
        private double playerAttackElapsedTime;
        /// <summary>
        /// Spacing between attacks in both attack coroutines, after each turn, and before
        /// resultOfbattle acts.
        /// </summary>
        private const float EnemyAttackInterval = 0.2f;


        private UnityEngine.GameObject arenaLabel;
        private UnityEngine.GameObject battleLabel;
        private UnityEngine.GameObject fightLabel;

        
        /// <summary>
        /// False while ResetTern is running and true once it has finished.
        /// </summary>
        private bool resetTurnDone;

        /// <summary>
        /// Component that sends the battle-begin history record. Its reply arrives in
        /// SetArenaBattleHistoryBeginCallBack.
        /// </summary>
        private DApiAccess cAccessArenaBattleHistory;

        /// <summary>
        /// Category string for Tapjoy events: "LeagueBattle" in league mode and "Arena" otherwise.
        /// </summary>
        string _tapjoyArenaCate;

        /// <summary>
        /// Made once in Initalize. It is stored in the league resume preference and sent with the
        /// final result.
        /// </summary>
        string _overlapCode;

        /// <summary>
        /// Input to Initalize. riva becomes myRival and myPlayer becomes myPlayer.
        /// </summary>
        public class ArenaBattleInfo
        {
            public DinoArenaBattleData myPlayer;
            public DinoArenaBattleData riva;
        }

		/// <summary>
		/// Object hidden by BattleInit while the battle plays and shown again by CloseBattleMain.
		/// </summary>
		private GameObject _rootObject;
		ArenaBattleInfo _arenaBattleInfo;

        void Awake ()
        {
            // Set before Initalize, which itself calls instance.RivalInstance and
            // instance.PlayerInstance.
            instance = this;
            // Created empty here so the instance methods can fill the leader-skill fields while
            // the teams are built.
            leaderSkillStatusOfPlayer = new BattleUtil.LeaderSkillStatus();
            leaderSkillStatusOfRival = new BattleUtil.LeaderSkillStatus();
        }

		void OnDestroy()
		{
			instance = null;
            // Part of teardown. The flag is set again whenever this battle object is destroyed,
            // which includes the Destroy at the end of CloseBattleMain.
            AccountManager.SetCheckResume(true);
		}

		/// <summary>
		/// Entry point after the battle object is created. The order matters: the timer is reset
		/// before anything reads it, _topbar is found before InitCharaZindex uses it, z values are
		/// fixed before characters are placed, and rivals is created before RivalInstance adds to
		/// it.
		/// </summary>
		public void Initalize(ArenaBattleInfo battleInfo, GameObject rootObj)
        {
			// カメラの補正をかける
			CameraRevise.Revise(GetComponent<UIRoot>());
			
			// One code per battle. It ties the league resume record and the final result to this
			// run.
			_overlapCode = DinosaurLib.Util.MakeOverlapCode();
			
			_arenaBattleInfo = battleInfo;
			
			// 参照の保持
			_rootObject = rootObj;
			
			// InBattle lets Update count down once PlayCoolDown is set.
			_battleStatus = BattleStatus.InBattle;
			
            // Tapjoy用カテゴリ
            if (ArenaManager.instance.GetArenaMode() == ArenaManager.Arena_Battle_Kind.League) {
                _tapjoyArenaCate = "LeagueBattle";
            }else{
                _tapjoyArenaCate = "Arena";
            }

            // timerCoolDown starts at 0, which CheckTimeUP would treat as time up, so the reset
            // has to happen before any turn logic runs.
            resetCoolDownTImer();
            playerAttackElapsedTime = 0;
			
            #region 取得
            // Every lookup below is relative to this component's own transform.
            _battle              = gameObject;
            _coolDownLabel       = _battle.transform.Find(COOLDOWNLABEL_PATH).gameObject;
            CoolDownTimer        = _coolDownLabel;
            coolDownUILabel      = _coolDownLabel.GetComponent<UILabel>();
            // Shows the full 60 before the countdown starts. Update rewrites the label while it
            // counts down.
            coolDownUILabel.text = TimerCoolDownMax.ToString();
            
            _dropItemArea        = _battle.transform.Find(DROP_ITEM_AREA_PATH).gameObject;
            _charaBoard          =  _battle.transform.Find(CHARABUTTON_PATH).gameObject;
            _charaImage          =  _battle.transform.Find(CHARAIMAGE_PATH).gameObject;
            _attackEffectArea    =  _battle.transform.Find(ATTACKEFFECT_PATH).gameObject;
            _topbar              = _battle.transform.Find(TOPBAR_PATH).gameObject;
            arenaLabel           = _battle.transform.Find(ARENALABLE_PATH).gameObject;
            battleLabel          = _battle.transform.Find(BATTLELABEL_PATH).gameObject;
            fightLabel           = _battle.transform.Find(FIGHTLABEL_PATH).gameObject;

            //BattleTimeUpを行うオブジェクトの取得
            _finalStatus         = gameObject.transform.Find(FINALSTATUS_PATH).gameObject;
            // The time-up banner stays hidden until it is needed.
            _finalStatus.SetActive(false);
            _finalStatusLabel    = gameObject.transform.Find(FINALSTATUSLABEL_PATH).gameObject;
            #endregion
            
            
            myRival              = _arenaBattleInfo.riva;
            myPlayer             = _arenaBattleInfo.myPlayer;
            
            //デバッグ表示を消す
            DebugObj.SetActive(false);

            // デバッグモード以外ではカウンターとタイマーのタッチを無効にする
            if (!DebugPlayMode.IsDebugMode())
            {
                CounterImg.GetComponent<BoxCollider>().enabled = false;
                CoolDownTimer.GetComponent<BoxCollider>().enabled = false;
            }

            // -----------------------------------------

            rivals = new List<Rival>();
            
            // Static pools for hearts and battle crystals are emptied before new characters exist.
            HeartCrystal.ClearHeart();
            ButtleCrystal.ClearButtleCrystal();

            // Needs _topbar, found above. It changes the position arrays that MakePlayerChara and
            // MakeRivalChara read next.
            InitCharaZindex();
            
            // Rivals are built first. The player team and its boards follow.
            instance.RivalInstance();
            
            //PlayerInstance
            instance.PlayerInstance();
            resultPanel.SetActive(false);//アリーナ戦闘結果表示パネルを消す
            
            // Result-panel taps arrive through ButtonMessageReceiver, not through this collider.
            _tapScreen.GetComponent<BoxCollider>().enabled = false;
            
            leagueResultPanel.SetActive(false);
            winSprite.SetActive(false);
            loseSprite.SetActive(false);
            // The coroutine's first step is a 1.2 s wait, so the crown sprites below are disabled
            // before it continues.
            StartCoroutine(BattleInit());
            crownRight.enabled = false;
            crownLeft.enabled = false;
        }

        private IEnumerator BattleInit()
        {
            // Gives the new scene time before the previous root is hidden.
            yield return new WaitForSeconds( 1.2f );
            
            // Hides the screen the battle was opened from. CloseBattleMain reactivates it.
            _rootObject.SetActive(false);
            StartCoroutine(BattleStart());
        }

        private IEnumerator BattleStart()
        {
            // Loading overlay removal is awaited before the top info and fight banner appear.
            yield return StartCoroutine( NowLoading.DisableNowLoading(0));
            
            SetPlayerInfoOfTop();

            // Blocks for the 3.4 s banner. It returns after PlayCoolDown is set, so the countdown
            // and the first player turn start together.
            yield return StartCoroutine(StartLabelBattle());
            
            instance._arenaTurn = ArenaBattleMain.BATTLETURN.PLAYER;
            // Starts the first attack round. Every later round is started from the two action
            // receivers.
            PlayersAttack();

			//対戦履歴の開始をサーバに送信
			int dragonId = 0;
			int opponentDragonId = 0;
			List<int> battleMembers = null;
			// Only league battles send leader dragon ids and the member list. Global battles send
			// zeros and null.
			if(ArenaManager.instance.GetArenaMode() == ArenaManager.Arena_Battle_Kind.League)
			{
				dragonId = getLeaderPlayer();
				opponentDragonId = getLeaderRival();
				battleMembers = Dinosaur.GetBattleMembers();
			}
			
			// A separate DApiAccess component is added for the begin record. Its reply is routed
			// to SetArenaBattleHistoryBeginCallBack.
			cAccessArenaBattleHistory = gameObject.AddComponent<DinosaurLib.DApiAccess>();
			cAccessArenaBattleHistory.SetSendMsg( gameObject, "SetArenaBattleHistoryBeginCallBack" );
			// Sends a Begin record with zero snatch and treasure values. The real values go out
			// with the Win or Lose record from WinLoseResultSend.
			StartCoroutine( cAccessArenaBattleHistory.SetArenaBattleHistory(
				DApiReceiverData.playerData.playerNo,
				myRival.uid,
				BattleResultKind.Begin,
				ArenaManager.instance.GetArenaMode(),
				myPlayer.exp,
				dragonId,
				myRival.exp,
				opponentDragonId,
				0,
				0,
				battleMembers,
                0,
                0,
                string.Empty));
            TapjoyUnity.Tapjoy.TrackEvent(_tapjoyArenaCate, "Begin", String.Format("Area{0}", DApiReceiverData.playerData.clearAreaId), null, 1);
            // Stores a resume key while the battle runs. Global mode keeps only the rival uid.
            // League mode keeps a JSON snapshot with the points at stake. resultOfbattle clears
            // both, and Update clears the global one at time up.
            if(ArenaManager.instance.GetArenaMode() == ArenaManager.Arena_Battle_Kind.Global)
            {
                PlayerPrefs.SetInt("Arena_battle_key", myRival.uid);
            }
            else
            {
                // The snapshot records snatchLose as robPoint, the points lost on a defeat, with
                // the same overlap code as the final send.
                string json = LitJson.JsonMapper.ToJson(
                    new ArenaManager.LeagueRival()
                    {
                        rivalUid = myRival.uid,
                        playerExp = myPlayer.exp,
                        playerDragonId = dragonId,
                        rivalExp = myRival.exp,
                        rivalDragonId = opponentDragonId,
                        robPoint = myRival.snatchPoint.snatchLose,
                        overlapCode = _overlapCode
                    });
                PlayerPrefs.SetString("Arena_league_battle_key", json);
            }
		}
		
		/// <summary>
		/// Reply to the begin record. Only a RECEV_OK reply with data updates the treasure season
		/// and id. Otherwise both stay 0, and WinLoseResultSend sends those zeros.
		/// </summary>
		private void SetArenaBattleHistoryBeginCallBack( DApiAccessResult p )
		{
			string log = string.Format( "[Debug]SetArenaBattleHistoryBeginCallBack code:{0} p:{1}", p.code, p.msg );
            DebugPlayMode.Log(log);
			
			if( p.code == DApiAccessResult.EnumResult.RECEV_OK && p.apiObjData != null )
			{
				ArenaBattleHistoryResult data = (ArenaBattleHistoryResult)p.apiObjData;
				_treasureSeasonKind = data.treasureSeasonKind;
				_treasureId = data.treasureId;
				DebugPlayMode.Log(string.Format("[DD-1948]対戦開始送信後処理:treasureSeasonKind:{0}, treasureId:{1}, treasurePointGetKind:{2}, treasurePoint:{3}",
					data.treasureSeasonKind,
					data.treasureId,
					data.treasurePointGetKind,
					data.treasurePoint));
			}
		}
		
		/// <summary>
		/// Spawns the fight banner prefab 180 units above centre under this object, then waits for
		/// it before the turn logic starts.
		/// </summary>
		private IEnumerator StartLabelBattle(){
			
			GameObject obj = Instantiate( Resources.Load( "Prefab/Arena/Effect/ArenaBattleFight" ) ) as GameObject;
			obj.transform.parent = transform;
			obj.transform.localPosition = new Vector3( 0, 180f, 0 );
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = new Vector3( 1, 1, 1 );
			
			yield return new WaitForSeconds( 3.4f ); //3.4sec
			// The assignment sets PlayCoolDown to true and yields that bool, which Unity treats as
			// a plain one-frame wait.
			yield return PlayCoolDown = true;
		}
        /// <summary>
        /// Rewrites the z of every entry in both position arrays from its y through GetCharaZIndex.
        /// It needs _topbar, so it must run after that lookup in Initalize.
        /// </summary>
        void InitCharaZindex()
        {
            for (int i = 0; i < PlayerCharaPos.Length; ++i )
            {
                PlayerCharaPos[i] = GetCharaZIndex(PlayerCharaPos[i]);
            }
            for (int i = 0; i < RivalCharaPos.Length; ++i)
            {
                RivalCharaPos[i] = GetCharaZIndex(RivalCharaPos[i]);
            }
        }

        /// <summary>
        /// Shuffles the list in place and returns the same list. Each position i is swapped with a
        /// random position from i to the end. An empty list comes back unchanged. A new
        /// System.Random is made on every call.
        /// </summary>
        public static List<int> shufflePlayerList(List<int> aList){
			var rnd = new System.Random();
			int n =aList.Count;
			for(int i = 0; i < n; i++)
			{
				// NextDouble is below 1, so r lands between i and n-1. For example, n = 5, i = 2
				// and a draw of 0.7 give 2 + 2.1, truncated to 4.
				int r = (int)(i + (rnd.NextDouble() * (n - i)));
				int wk =aList[r];
				aList[r] =aList[i];
				aList[i] =wk;
			}
			return aList;
			
		}
		
		private void MyRivalInstance(){
			// The level shown is exp divided by 1000 using integer division, so exp 25400 is shown
			// as lv 25.
			_rivalInfo.GetComponent<UILabel>().text = myRival.name+"\n lv "+myRival.exp/1000+
			                                                        " \nwin "+myRival.win+
			                                                        " \nlose "+ myRival.lose;
		}
		
		/// <summary>
		/// プレイヤーの味方キャラの生成
		/// </summary>
		private void PlayerInstance()
		{
			playeres = null;
			playeres = new List<Player>();
			boardesOfPlayer = null;
			boardesOfPlayer = new List<CharacterBoard>();
            
			// Board rows are handed out in order, so filled slots are packed to the top and empty
			// rows follow.
			int startPos = 0;
			
			List<Battle.Character.CharaStatus> dragonStatuses = new List<Battle.Character.CharaStatus>();
            // Leader Skill
			for(int i=0; i < 5; i++)
			{
                // Reads slots 0 to 4 of dragonInfo directly, so that array needs at least five
                // entries. A slot with dragonMasId 0 or less converts to null and gets no
                // character.
                Battle.Character.CharaStatus dragonStatus = ConvertDinoArenaBattleDataToCharaStatus(myPlayer.dragonInfo[i]);
                if (dragonStatus != null) { MakePlayerChara(dragonStatus, i); }
                // Null entries are kept, so dragonStatuses stays aligned with the five team slots.
                dragonStatuses.Add(dragonStatus);

                // Each leader-skill dragon overwrites the team values, so if more than one
                // qualifies, the last slot wins.
                if(dragonStatus != null && BattleUtil.CheckLeaderSkill(dragonStatus)){
                    leaderSkillStatusOfPlayer.leaderSKillKindOfTeam = BattleUtil.GetLeaderSkillKind(dragonStatus);
                    leaderSkillStatusOfPlayer.leaderSkillCValueOfTeam = BattleUtil.GetLeaderSkillCValue(dragonStatus);
                    leaderSkillStatusOfPlayer.leaderSkillAttributeOfTeam = Dinosaur.GetAttributeId(dragonStatus.charaNo);
                }
            }
            // Runs after every player character exists and before the boards are made, so the
            // boards are built from statuses that have already been adjusted.
            BattleUtil.IncreaseMaxHPForAll(leaderSkillStatusOfPlayer, instance.playeres);
            // Example: dragons in slots 1 and 3 only. Their characters stand at PlayerCharaPos[1]
            // and [3], their boards take rows 0 and 1 labelled 1 and 2, and rows 2 to 4 become
            // empty boards.
            for(int i = 0; i < dragonStatuses.Count; ++i){
                if(dragonStatuses[i] != null){
                    MakePlayerBoard(dragonStatuses[i], startPos);
                    startPos += 1;
                }
            }
            // Fills the remaining rows up to five with empty boards, which SetNonePlayer marks
            // with their row number plus 1.
            for (int i = startPos; i < 5; ++i)
            {
                MakePlayerBoard(null, startPos);
                startPos += 1;
            }
		}
		
		private void MakePlayerChara(Battle.Character.CharaStatus status, int placeIndex)
		{
			// Null means an empty slot, which gets no character.
			if (status == null) { return; }
			GameObject charaPlayer = Instantiate(Resources.Load("Prefab/Arena/player1")) as GameObject;
			charaPlayer.name = string.Format("player{0}", placeIndex);
			charaPlayer.transform.parent = _charaImage.transform;
			// placeIndex is the team slot, so characters keep their slot position even when
			// earlier slots are empty.
			charaPlayer.transform.localPosition = this.PlayerCharaPos[placeIndex];
			charaPlayer.transform.localRotation = Quaternion.identity;
            charaPlayer.transform.localScale = new Vector3(1, 1, 1);
			
			//name
			Player player = charaPlayer.gameObject.GetComponent<Player>();
			player.Initalize( status, placeIndex );

            // Hands the character the depth function so it can recompute z when it moves.
            player.SetGetCharaZIndex(GetCharaZIndex);
			playeres.Add(player);
		}
		
		/// <summary>
		/// プレイヤーとのバトルのために、ライバルの生成
		/// </summary>
		private void RivalInstance()
		{
			// Mirror of PlayerInstance for the rival team. Characters go into rivals, which
			// Initalize has already created, and boards are packed into boardesOfRival.
			boardesOfRival = null;
			boardesOfRival = new List<CharacterBoard>();
            
			int startPos = 0;
			
            List<Battle.Character.CharaStatus> dragonStatuses = new List<Battle.Character.CharaStatus>();

            // Leader Skill
			for(int i=0; i < 5; i++)
			{
                Battle.Character.CharaStatus dragonStatus = ConvertDinoArenaBattleDataToCharaStatus(myRival.dragonInfo[i]);
                if (dragonStatus != null) { MakeRivalChara(dragonStatus, i); }
                dragonStatuses.Add(dragonStatus);
                if (dragonStatus != null && BattleUtil.CheckLeaderSkill(dragonStatus))
                {
                    leaderSkillStatusOfRival.leaderSKillKindOfTeam = BattleUtil.GetLeaderSkillKind(dragonStatus);
                    leaderSkillStatusOfRival.leaderSkillCValueOfTeam = BattleUtil.GetLeaderSkillCValue(dragonStatus);
                    leaderSkillStatusOfRival.leaderSkillAttributeOfTeam = Dinosaur.GetAttributeId(dragonStatus.charaNo);
                }
            }
            // As on the player side, this runs after all rival characters exist and before their
            // boards are built.
            BattleUtil.IncreaseMaxHPForAll(leaderSkillStatusOfRival, instance.rivals);
            for(int i = 0; i < dragonStatuses.Count; ++i){
                if (dragonStatuses[i] != null) { 
                    MakeRivalBoard(dragonStatuses[i], startPos);
                    startPos += 1;
                }
            }
            for (int i = startPos; i < 5; ++i) { 
                MakeRivalBoard(null, startPos);
                startPos += 1;
            }
        }
        
		/// <summary>
		/// Turns one slot of server data into a battle status, or returns null when dragonMasId is
		/// 0 or less, which marks an empty slot.
		/// </summary>
		private Battle.Character.CharaStatus ConvertDinoArenaBattleDataToCharaStatus( DragonInfo battleMember )
		{
			Battle.Character.CharaStatus charaStatus = new Battle.Character.CharaStatus();
            
			if(battleMember.dragonMasId > 0)
			{
                charaStatus.charaNo = battleMember.dragonMasId;
                // Full HP is the dragon's strength value, and the character starts at full HP.
                charaStatus.maxHp = battleMember.dragonStrength;
                charaStatus.hp = charaStatus.maxHp;
                charaStatus.attack = battleMember.dragonAttack;
                charaStatus.def = battleMember.dragonDef;
                // The skill gauge needs 10 and starts half full at 5.
                charaStatus.requestBb = 10;
                charaStatus.bb = charaStatus.requestBb / 2;
                charaStatus.heal = battleMember.dragonHeal;
                charaStatus.name = battleMember.dragonName;
                charaStatus.leader = battleMember.leader;
                charaStatus.exp = battleMember.dragonExp;
                // Generation comes from the level, and the level comes from the dragon's
                // experience.
                int level = Dinosaur.CalcDinosaurLv(battleMember.dragonExp);
                charaStatus.generation = Dinosaur.CalcGeneration(level);
                
                charaStatus.effects = new List<Battle.Effect.Status>();
                charaStatus.abnormalStatus = Battle.Character.AbnormalStatus.Normal;
                charaStatus.memberKind = DinosaurLib.BattleSettingParam.MemberKind.Member;
                
                // The crystal drop count comes from master data, not from the server record.
                DinosaurLib.MasterDinosaur basic = Dinosaur.GetMasterData(battleMember.dragonMasId);
                charaStatus.battleCrystalDropCount = basic.battleCrystalDropCount;
			}
			else
			{
				charaStatus = null;
			}
			
			return charaStatus;
		}

        /// <summary>
        /// 左右のUserの状態に関するアイコン、名称を取得する
        /// </summary>
        private void GetGameObjectOfTop()
        {
            // Finds the six top-bar nodes. The player's details are on the right and the rival's
            // on the left.
            playerTopInfoIcon = _battle.transform.Find(RIGHTTOP_ICON_PATH).gameObject;
            playerLevelText = _battle.transform.Find(RIGHTTOP_LEVEL_PATH).gameObject;
            playerNameText = _battle.transform.Find(RIGHTTOP_NAME_PATH).gameObject;
            rivalTopInfoIcon = _battle.transform.Find(LEFTTOP_ICON_PATH).gameObject;
            rivalLevelTetx = _battle.transform.Find(LEFTTOP_LEVEL_PATH).gameObject;
            rivalnameText = _battle.transform.Find(LEFTTOP_NAME_PATH).gameObject;
        }
		
		private void MakeRivalChara(Battle.Character.CharaStatus status, int placeIndex)
		{
			GameObject charaRival = Instantiate( Resources.Load( "Prefab/Arena/rival1" ) ) as GameObject;
			charaRival.name = string.Format("rival{0}", placeIndex);
			charaRival.transform.parent = _charaImage.transform;
			charaRival.transform.localPosition  = this.RivalCharaPos[placeIndex];
			charaRival.transform.localRotation  = Quaternion.identity;
			charaRival.transform.localScale = new Vector3(-1, 1, 1);
			
			//name
			Rival rival = charaRival.gameObject.GetComponent<Rival>();
            rival.Initalize( status, placeIndex);

            rival.SetGetCharaZIndex(GetCharaZIndex);
			rivals.Add(rival);
		}

        IEnumerator confirmRival()
        {
            // _confirm and _joinIn are not assigned anywhere in this class, so their values have
            // to come from elsewhere before this runs.
            _confirm.SetActive(true);
			_joinIn.SetActive(false);
            StartCoroutine("DisplayConfirmInfo");

            yield return null;
        }
        private void SetPlayerInfoOfTop()
        {
            // Looks the top-bar nodes up again on every call. The null checks below skip any node
            // whose GameObject evaluates false.
            GetGameObjectOfTop();
            Dinosaur.DinoStatus playerStatus = default(Dinosaur.DinoStatus);
            // Both the level and the icon variant come from the account experience. Level 4 or
            // higher uses the Battle2nd icon, and lower levels use Battle1St.
            int lv = CalcPlayerLv.CalcLv(this.myPlayer.exp);
            if (lv >= 4)
            {
                playerStatus = Dinosaur.DinoStatus.Battle2nd;
            }
            else
            {
                playerStatus = Dinosaur.DinoStatus.Battle1St;
            }
            // The icon shows the team's leader dragon, or id 1 when the team has no leader.
            if (playerTopInfoIcon) { SetCharaIcon(Dinosaur.DinosaurIconName(getLeaderPlayer(), playerStatus), playerTopInfoIcon.GetComponent<UISprite>()); }
            if (playerNameText) { playerNameText.GetComponent<UILabel>().text = this.myPlayer.name.ToString(); }
            if (playerLevelText) { playerLevelText.GetComponent<UILabel>().text = "Lv" + lv.ToString(); }

            Dinosaur.DinoStatus rivalstatus = default(Dinosaur.DinoStatus);
            int rivallv = CalcPlayerLv.CalcLv(this.myRival.exp);
            if (rivallv >= 4)
            {
                rivalstatus = Dinosaur.DinoStatus.Battle2nd;
            }
            else
            {
                rivalstatus = Dinosaur.DinoStatus.Battle1St;
            }
            if (rivalTopInfoIcon) { SetCharaIcon(Dinosaur.DinosaurIconName(getLeaderRival(), rivalstatus), rivalTopInfoIcon.GetComponent<UISprite>()); }
            if (rivalnameText) { rivalnameText.GetComponent<UILabel>().text = this.myRival.name.ToString(); }
            if (rivalLevelTetx) { rivalLevelTetx.GetComponent<UILabel>().text = "Lv" + rivallv.ToString(); }
        }
        public void SetCharaIcon(string charaIconName, UISprite charaIcon)
        {
            charaIcon.spriteName = charaIconName;
        }
		/// <summary>
		/// Returns the dragonMasId of the first slot flagged as leader, or 1 when none is flagged.
		/// The same fallback applies to getLeaderRival.
		/// </summary>
		private int getLeaderPlayer()
		{
			foreach(DragonInfo chara in myPlayer.dragonInfo)
			{
				if(chara.leader)
				{
					return chara.dragonMasId;
				}
			}
			return 1;
		}
		
		private int getLeaderRival()
		{
			foreach(DragonInfo chara in myRival.dragonInfo)
			{
				if(chara.leader)
				{
					return chara.dragonMasId;
				}
			}
			return 1;
		}
        /// <summary>
        /// True when no rival with a status is still Normal. Any other abnormal status counts as
        /// out, entries with a null status are skipped, and an empty list gives true.
        /// </summary>
        bool AllRivalDeadCheck()
        {
            var bResult = true;

            for (int i = 0; i < instance.rivals.Count; ++i )
            {
                if (rivals[i].status == null) { continue; }
                if (rivals[i].status.abnormalStatus == Battle.Character.AbnormalStatus.Normal) { bResult = false; }
            }

            DebugPlayMode.Log("AllRivalDeadCheck AllRivalDeadCheck b:" + bResult.ToString());
            return bResult;
        }
        /// <summary>
        /// Returns false while any living character has not finished. With wait=true, a character
        /// still in WAIT (not acted yet) counts as finished, but one in ATTACK still blocks.
        /// </summary>
        static bool TernCheck(Player[] charaes, bool wait = false)
        {
            foreach (var chara in charaes)
            {
                if (!chara.dead && chara.action != Battle.Character.ATTACK_STATE.FINISH)
                {
                    UnityEngine.Debug.Log("player wait: " + wait);
                    if (!wait)
                    {
                        UnityEngine.Debug.Log(" player - There are characters in action (or in Wait)");
                        return false;
                    }
                    if (chara.action== Battle.Character.ATTACK_STATE.WAIT)
                    {
                        UnityEngine.Debug.Log("player - 1行動が終わったとみなす");
                    }
                    else
                    {
                        UnityEngine.Debug.Log("player - 2行動が終わったとみなす");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Rival mirror of the player TernCheck above, with the same rules for wait.
        /// </summary>
        static bool TernCheck(Rival[] charaes, bool wait = false)
        {
            foreach (var chara in charaes)
            {
                if (!chara.dead && chara.action != Battle.Character.ATTACK_STATE.FINISH)
                {
                    UnityEngine.Debug.Log("rival wait: " + wait);
                    if (!wait)
                    {
                        return false;
                    }
                    if (chara.action== Battle.Character.ATTACK_STATE.WAIT)
                    {
                        UnityEngine.Debug.Log("rival - 2行動が終わったとみなす");
                    }
                    else
                    {
                        UnityEngine.Debug.Log("rival - 2行動が終わったとみなす");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Time is up when the countdown reaches zero or below. It is also true before
        /// resetCoolDownTImer has run, because the field starts at 0.
        /// </summary>
        bool CheckTimeUP()
        {
            var bResult = false;

            if ( this.timerCoolDown <= 0 )
            {
                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// TimeUpかどうか確認した後、resultOfbattleを実行する
        /// </summary>
        /// <returns></returns>
        bool CheckTimeUpDoResultOfbattle()
        {
            var bResult = false;

            // Starts the time-up result and reports true, so callers stop their own turn handling.
            // resultOfbattle ignores repeat calls.
            if ( CheckTimeUP() )
            {
                instance.StartCoroutine( instance.resultOfbattle( true, true ) );
                bResult = true;
            }

            return bResult;
        }

		// プレイヤーの行動終了の受け入れ口
		public static void FinishPlayerActionReceiver()
        {
            // Called after a player character ends an action. It is a no-op until every living
            // player has finished, and only then does it hand the turn over.
            DebugPlayMode.Log("FinishPlayerActionReceiver start");
            // Time up wins over every other outcome, and the call returns at once.
            if ( instance.CheckTimeUpDoResultOfbattle() ) { return; }

            // TernCheck with wait=true treats characters still in WAIT as done. A wipe-out ends the
            // battle once the last attack has finished.
            if ( instance.AllRivalDeadCheck() && TernCheck( instance.playeres.ToArray(), true ) )
            {
                DebugPlayMode.Log("FinishPlayerActionReceiver resultOfbattle start");
                // A wipe-out counts as a time-up result only if the clock has also reached zero.
                // Otherwise the player wins outright.
                instance.StartCoroutine( instance.resultOfbattle( true, ( instance.timerCoolDown  <= 0 ) ) );
            }
            else if ( TernCheck( instance.playeres.ToArray() ) )
            {
                //１ターンの攻撃終了
                instance._battleStatus = BattleStatus.RivalAttacking;
                
                // Ends the player turn: the rivals' BC-rate and critical buffs and the players'
                // attack and paralysis effects count down once.
                instance.FinishPlayerDecrementBuff();
                DebugPlayMode.Log("FinishPlayerActionReceiverのMoveDropItem前");
                // Pulls the dropped hearts and crystals to the player side. This runs alongside
                // the wait below, which holds the rival turn until the drop area is empty.
                instance.StartCoroutine( instance.MoveDropItem( isPlayer: true ));
                
                // RivalsAttack runs only after MoveDropItemTimer finishes, which takes at most
                // about 6.1 s.
                System.Action act = RivalsAttack;
                instance.StartCoroutine( instance.MoveDropItemTimer( act ) );
                
                instance.setActiveAllBoard();
                
            }
            else { UnityEngine.Debug.Log("None finish player turn"); }
        }

        /// <summary>
        /// Mirror of FinishPlayerActionReceiver for the rival side. The rival-to-player handover
        /// also resets every turn state.
        /// </summary>
        public static void FinishRivalActionReceiver()
        {
            if ( instance.CheckTimeUpDoResultOfbattle() ) { return; }

            // A wiped-out player team is a loss, and it counts as a time-up result only if the
            // clock has also run out.
            if ( instance.AllPlayerDeadCheck() && TernCheck( instance.rivals.ToArray(), true ) ) { instance.StartCoroutine( instance.resultOfbattle( false, instance.CheckTimeUP() ) ); }
            else
            {
                UnityEngine.Debug.Log("rivals: " + instance.rivals.Count);
                foreach (var r in instance.rivals)
                {
                    UnityEngine.Debug.Log("dragon id: " + r.status.charaNo + " state: " + r.action);
                }
                if (TernCheck(instance.rivals.ToArray()))
                {
                    // The player side's action states and action counts are reset here, before the
                    // next player turn, not when the rival turn begins.
                    instance._battleStatus = BattleStatus.PlayerAttacking;
                    // Resetすると挙動がおかしくなるので適所でResetする
                    ResetTern();
                    
                    instance.FinishRivalDecrementBuff();
                    DebugPlayMode.Log("FinishRivalActionReceiverのMoveDropItem前");
                    // Pulls drops to the rival side. The next player turn waits on
                    // MoveDropItemTimer the same way.
                    instance.StartCoroutine( instance.MoveDropItem( isPlayer: false ));
                    
                    System.Action act = PlayersAttack;
                    instance.StartCoroutine( instance.MoveDropItemTimer( act ) );
                    
                    instance.setActiveAllBoard();
                    
                }
                else { UnityEngine.Debug.Log("None finish rival turn"); }
            }
		}
		
        /// <summary>
        /// Set once resultOfbattle starts for real. Any later call ends right away.
        /// </summary>
        private bool _busyResultOfbattle = false;

		/// <summary>
		/// バトルペースの終了時の演出と勝敗処理
		/// </summary>
		/// <param name='win'>
		/// バトル終了時の試合結果
		/// </param>
		/// <param name='timeUp'>
		/// times up
		/// </param>
		private IEnumerator resultOfbattle( bool win, bool timeUp )
		{
            DebugPlayMode.Log(String.Format( "resultOfbattle win:{0} timeup:{1}", win, timeUp ));
            // The check and the set below have no yield between them, so two calls in the same
            // frame still run the result only once.
            if (_busyResultOfbattle) { yield break; }
            // Clears the resume key for the current mode, so an ended battle is not picked up
            // again.
            if (ArenaManager.instance.GetArenaMode() == ArenaManager.Arena_Battle_Kind.Global)
            {
                PlayerPrefs.SetInt("Arena_battle_key", 0);
            }
            else
            {
                PlayerPrefs.SetString("Arena_league_battle_key", string.Empty);
            }
            if (ArenaManager.instance.GetArenaMode() == ArenaManager.Arena_Battle_Kind.League)
            {
                GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_LEAGUE_BATTLE, 0, 1, false, true);
            }

            // GameOver also stops the countdown in Update.
            _busyResultOfbattle = true;
			_arenaTurn = ArenaBattleMain.BATTLETURN.FINISH;
			_battleStatus = BattleStatus.GameOver;

            // A short pause lets the last hit land before the result begins.
            yield return new WaitForSeconds(ArenaBattleMain.EnemyAttackInterval);
			// On time up, the argument win is replaced. The side with more living characters wins.
			// With equal counts, TimeUpResultShow compares damage instead.
			if( timeUp )
			{
                // Timeup
				StartBattleTimeUpAnimation();
				yield return new WaitForSeconds( 2.5f );

                // Get Result
                if (Player.AlivePlayerList().Length == Rival.AliveRivalList().Length)
                {
                    win = TimeUpResultShow();
                }
                else if (Player.AlivePlayerList().Length > Rival.AliveRivalList().Length)
                {
                    win = true;
                }
                else { win = false; }
			}
            // Pause before the win or lose sequence. It applies after time up and after a wipe-out
            // alike.
            yield return new WaitForSeconds(2.3f);

            // Get WinResult
            _arenaWin = win;

            if (win)
			{
                // Win
                yield return StartCoroutine(SoundManager.FadeOutBGM(0.5f, 0));
                SoundManager.PlayBGM(SoundManager.MUSIC_TYPE.WIN_BGM);
                _isWin = true;
                // Blocks until the server accepts the result. A failed send opens a retry dialog,
                // and the screen does not move on until a retry succeeds.
                yield return StartCoroutine(WinLoseResultSendWithErrorCheck(_isWin));
                
                if (ArenaManager.instance.GetArenaMode() == ArenaManager.Arena_Battle_Kind.League)
                {
                    leagueResultPanel.SetActive(true);
                    winSprite.SetActive(true);
                    winArea.gameObject.SetActive(true);
                    // League example: snatchWin 30 and snatcBonus 5 show as +30, +5 and +35. The
                    // char '+' joined to a string gives string concatenation.
                    basePoint.text = '+' + myRival.snatchPoint.snatchWin.ToString();
					bonusPoint.text = '+' + (myRival.snatchPoint.snatcBonus).ToString();
					totalPoint.text = '+' + (myRival.snatchPoint.snatchWin + myRival.snatchPoint.snatcBonus).ToString();
                    winLabel.enabled = true;
                    // 宝物
                    SetTreasurePoint();
                    SetTrophyPointPosition();
                }
                
                // パーティクルエミット

                StartCoroutine(EmitLevelUpParticle());

                // Only characters that are still alive play the victory motion.
                PlayBattleClearMotion();
                // Global mode updates only the local win count. League mode adds the full snatch
                // amount to leaguePoint and reports a league win goal.
                if (ArenaManager.instance.GetArenaMode() == ArenaManager.Arena_Battle_Kind.Global)
                {
                   myPlayer.win++;
                }
                else
                {
                    myPlayer.leaguePoint += myRival.snatchPoint.snatchWin + myRival.snatchPoint.snatcBonus;
                    GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_LEAGUE_BATTLE_WIN, 0, 1, false, true);
                }
			}
			else
			{
                // Lose
                yield return StartCoroutine(SoundManager.FadeOutBGM(0.5f, 0));
                SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_LOSE, false, 1, false);
                _isWin = false;
                // A loss goes through the same blocking send and retry path as a win.
                yield return StartCoroutine(WinLoseResultSendWithErrorCheck(_isWin));

                if (ArenaManager.instance.GetArenaMode() == ArenaManager.Arena_Battle_Kind.League)
                {
					leagueResultPanel.SetActive(true);
					loseSprite.SetActive(true);
					winArea.gameObject.SetActive(false);
					// A loss shows the same negative value twice. For example, snatchLose 20 shows
					// as -20 for both base and total, and leaguePoint drops by 20.
					basePoint.text = (myRival.snatchPoint.snatchLose * -1).ToString();
                    totalPoint.text = (myRival.snatchPoint.snatchLose * -1).ToString();
                    winLabel.enabled = false;
                    // 宝物
                    SetTreasurePoint();
                    SetTrophyPointPosition();
                }

                if (ArenaManager.instance.GetArenaMode() == ArenaManager.Arena_Battle_Kind.Global)
                {
                    myPlayer.lose++;
                }
                else
                {
                   myPlayer.leaguePoint -= myRival.snatchPoint.snatchLose;
                }
			}

            // Reports the league point total after it has been updated for this battle.
            if(ArenaManager.instance.GetArenaMode() == ArenaManager.Arena_Battle_Kind.League){
                GoalsDirector.CheckGoal( GoalsDirector.GOAL_TYPE.NUM_LEAGUE_BATTLE_POINT, 0, (long)myPlayer.leaguePoint , false, true);
            }
            
            // Only global battles go straight to the friend flow. In league mode, the NextBtn
            // button leads there later.
            if ( ArenaManager.instance.GetArenaMode() == ArenaManager.Arena_Battle_Kind.Global) { FriendApplicationAction(); }
            AccountManager.SendEffectMeasureData();
        }
        
        /// <summary>
        /// 宝物収集の表示処理
        /// </summary>
        private void SetTreasurePoint(){
            // Kind 1 moves the trophy frame left to make room and shows the treasure point. Any
            // other kind puts the frame at its other x and hides the treasure panel.
            if (_treasurePointGetKind == 1)
            {
                Vector3 pos = trophyBg.transform.localPosition;
                trophyBg.transform.localPosition = new Vector3(TROPHY_FRAME_X_TREASURE_POINT_ON, pos.y, pos.z);
                treasureBg.SetActive(true);
                treasurePoint.text = "+" + _treasurePoint;
            }
            else
            {
                Vector3 pos = trophyBg.transform.localPosition;
                trophyBg.transform.localPosition = new Vector3(TROPHY_FRAME_X_TREASURE_POINT_OFF, pos.y, pos.z);
                treasureBg.SetActive(false);
            }
        }
        /// <summary>
        /// トロフィの移動位置の設定
        /// </summary>
        private void SetTrophyPointPosition()
        {
            
        }

		private void PlayBattleClearMotion()
		{
			// Only living player characters play the clear motion.
			for(int i=0; i<playeres.Count; ++i)
			{
				if( !playeres[i].dead )
				{
					playeres[i].PlayBattleClearMotion();
				}
			}
		}

        /// <summary>
        /// TimeUp時の与ダメージ比較結果を表示し、勝敗を返す
        /// </summary>
        private bool TimeUpResultShow()
        {
            // Shows the damage panel. The crown and the win styling go to the larger total, and
            // the player wins only with the larger total.
            bool playerWin = false;
            resultPanel.SetActive(true);
            // The player's figure is the sum of totalDamaged over rivals, and the rival's figure
            // is the sum over playeres.
            int playerDamage = calculateTotalDamaged(false);
            int rivalDamage = calculateTotalDamaged(true);
            // A tie is broken for the player. For example, 500 against 500 becomes 501 against
            // 500, so the right crown shows and the result is a win.
            if (playerDamage == rivalDamage)
            {
                playerDamage++;
            }
            playerTotalDamage.text = DinosaurLib.Util.ReplaceValueData(playerDamage);
            rivalTotalDamage.text = DinosaurLib.Util.ReplaceValueData(rivalDamage);
            if (playerDamage > rivalDamage)
            {
                crownRight.enabled = true;
                playerTotalDamage.color = winColor;
                rivalTotalDamage.color = loseColor;
                playerTotalDamage.fontSize = WinfontSize;
                rivalTotalDamage.fontSize = LosefontSize;
                playerWin = true;
            }
            else
            {
                crownLeft.enabled = true;
                playerTotalDamage.color = loseColor;
                rivalTotalDamage.color = winColor;
                playerTotalDamage.fontSize = LosefontSize;
                rivalTotalDamage.fontSize = WinfontSize;
            }
            return playerWin;
        }
        
        private void StartBattleTimeUpAnimation()
		{
			// Places the TIMEUP prefab 175 units above centre. resultOfbattle waits 2.5 s before
			// it reads the outcome.
			GameObject win = Instantiate( Resources.Load( "Prefab/Battle/WinLose/TIMEUP" ) ) as GameObject;
			win.transform.parent = transform;
			win.transform.localPosition = new Vector3( 0, 175f, 0 );
			win.transform.localRotation = Quaternion.identity;
			win.transform.localScale = new Vector3( 1, 1, 1 );
		}

        private Battle.WinCaption CreateWinLoseCaption(Battle.WinCaption.KIND kind, Transform transform, Vector3 pos)
        {
            // The caption prefab comes from the PREFAB_PATHS entry whose index is the enum value
            // of kind. Init is called before the caption is returned.
            GameObject go = Instantiate(Resources.Load(Battle.WinCaption.PREFAB_PATHS[(int)kind])) as GameObject;
            go.transform.parent = transform;
            go.transform.localPosition = pos;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = new Vector3(1, 1, 1);

            Battle.WinCaption caption = go.GetComponent<Battle.WinCaption>();

            caption.init();
            return caption;
        }

		/// <summary>
		/// 勝敗情報の送信処理を行う
		/// </summary>
		/// <param name='win'>
		/// 勝敗情報
		/// </param>
		private IEnumerator WinLoseResultSendWithErrorCheck(bool win)
		{
            // Cleared before sending, so WaitForSendSuccess waits for this send's success and not
            // for an earlier one.
            _isSendSuccess = false;
            // This finishes when the request coroutine ends, whatever the outcome. The wait below
            // is what holds until success.
            yield return StartCoroutine(WinLoseResultSend(win));
            // 送信成功 or 失敗時の処理を待つ。失敗すると処理が先に進まず、OKボタンが押されると再度送信を行う
            yield return new WaitForSendSuccess();
            // The Tapjoy win and lose events are tracked only after the server has confirmed the
            // result.
            if (win)
            {
                DebugPlayMode.Log("[Debug]対戦結果送信成功:勝ち");
                TapjoyUnity.Tapjoy.TrackEvent(_tapjoyArenaCate, "Win", String.Format("Area{0}", DApiReceiverData.playerData.clearAreaId), null, 1);
                TapjoyUnity.Tapjoy.TrackEvent(_tapjoyArenaCate, "Arena", String.Format("Area{0}", DApiReceiverData.playerData.clearAreaId), "Win", "Win", 1, null, 0, null, 0);
            }
            else
            {
                DebugPlayMode.Log("[Debug]対戦結果送信成功:負け");
                TapjoyUnity.Tapjoy.TrackEvent(_tapjoyArenaCate, "Lose", String.Format("Area{0}", DApiReceiverData.playerData.clearAreaId), null, 1);
                TapjoyUnity.Tapjoy.TrackEvent(_tapjoyArenaCate, "Arena", String.Format("Area{0}", DApiReceiverData.playerData.clearAreaId), "Lose", "Lose", 1, null, 0, null, 0);
            }
        }

		/// <summary>
		/// Sends the Win or Lose history record. Both branches send the same fields apart from the
		/// result kind.
		/// </summary>
		private IEnumerator WinLoseResultSend( bool win )
		{
            _sendCount++;
            DebugPlayMode.Log("[Debug]ArenaBattleMain.WinLoseResultSend:" + _sendCount + "回目");
			ArenaManager.Arena_Battle_Kind mode = ArenaManager.instance.GetArenaMode();

			int snatchWin = 0;
			int snatchLose = 0;

			// Snatch values are sent only in league mode with a non-null snatchPoint. snatchWin
			// already includes the bonus, as in the points shown on screen.
			if( mode == ArenaManager.Arena_Battle_Kind.League && myRival.snatchPoint != null )
			{
                snatchWin = myRival.snatchPoint.snatchWin;
                snatchWin += myRival.snatchPoint.snatcBonus;
				snatchLose = myRival.snatchPoint.snatchLose;
			}

			int dragonId = 0;
			int opponentDragonId = 0;
			List<int> battleMembers = null;

			//対戦結果をサーバに送信
			if( mode == ArenaManager.Arena_Battle_Kind.League )
			{
				dragonId = getLeaderPlayer();
				opponentDragonId = getLeaderRival();
				battleMembers = Dinosaur.GetBattleMembers();
			}
			
			// Each send, including every retry, attaches its own DApiAccess component. The reply
			// goes to SetArenaBattleHistoryCallBack.
			DApiAccess act = gameObject.AddComponent<DinosaurLib.DApiAccess>();
			act.SetSendMsg( gameObject, "SetArenaBattleHistoryCallBack" );
			
			if( win == true )
			{
				yield return StartCoroutine( act.SetArenaBattleHistory(
					DApiReceiverData.playerData.playerNo,
					myRival.uid,
					BattleResultKind.Win,
					mode,
					myPlayer.exp,
					dragonId,
					myRival.exp,
					opponentDragonId,
					snatchWin,
					snatchLose,
					battleMembers,
					_treasureSeasonKind,
					_treasureId,
                    _overlapCode));
			}
			else
			{
				yield return StartCoroutine( act.SetArenaBattleHistory(
					DApiReceiverData.playerData.playerNo,
					myRival.uid,
					BattleResultKind.Lose,
					mode,
					myPlayer.exp,
					dragonId,
					myRival.exp,
					opponentDragonId,
					snatchWin,
					snatchLose,
					battleMembers,
					_treasureSeasonKind,
					_treasureId,
                    _overlapCode));
			}
		}
		
		/// <summary>
		/// Reply to the result record. This is the only place that sets _isSendSuccess, which
		/// releases WaitForSendSuccess.
		/// </summary>
		private void SetArenaBattleHistoryCallBack( DApiAccessResult p )
		{
			string log = string.Format( "[Debug]SetArenaBattleHistoryCallBack code:{0} p:{1}", p.code, p.msg );
            DebugPlayMode.Log(log);
			// Success requires RECEV_OK. Treasure data is optional, and success is still flagged
			// without it.
			if( p.code == DApiAccessResult.EnumResult.RECEV_OK )
			{
				if(p.apiObjData != null)
				{
					ArenaBattleHistoryResult data = (ArenaBattleHistoryResult)p.apiObjData;
					_treasurePointGetKind = data.treasurePointGetKind;
					_treasurePoint = data.treasurePoint;
					DebugPlayMode.Log(string.Format("[DD-1948]対戦結果送信後処理:treasureSeasonKind:{0}, treasureId:{1}, treasurePointGetKind:{2}, treasurePoint:{3}",
						data.treasureSeasonKind,
						data.treasureId,
						data.treasurePointGetKind,
						data.treasurePoint));
				}
				_isSendSuccess = true;
			}
			else
			{
				// Any other code opens a one-button error dialog. Its button runs
				// NetErrorCallBack, which sends the same result again.
				SetNetErrorDinalog(Dialog.ICON_TYPE.Exclamation, Localization.Get("NetworkTitle"), Localization.Get("TryAgainReceptionText"), NetErrorCallBack);
			}
		}
		
		/// <summary>
		/// Builds the one-button alert under this object, on the battle dialog page, with callBack
		/// as its button action.
		/// </summary>
		private void SetNetErrorDinalog(Dialog.ICON_TYPE type, string title, string ward, Action callBack){
			GameObject obj = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
			Dialog.SetDialogPostion(obj, this.gameObject.transform);
			obj.GetComponent<AlertBt1Dialog>().Initalize(type,
			                                             title,
			                                             ward, 
			                                             Dialog.Page_Kind.BATTLE,
			                                             callBack);
		}
		
		private void NetErrorCallBack(){
			StartCoroutine(NetErrorCallBackCoroutine());
		}
		private IEnumerator NetErrorCallBackCoroutine(){
			// Resends with the stored _isWin. The original WaitForSendSuccess is still waiting and
			// is released when this send succeeds.
			yield return StartCoroutine(WinLoseResultSend(_isWin));
		}

		private IEnumerator ReloadLeagueInfoCoroutine()
		{
			// Reuses a DApiAccess already on this object when one exists, and adds one otherwise.
			DinosaurLib.DApiAccess cAccess = gameObject.GetComponent<DApiAccess>()
				?? gameObject.AddComponent<DApiAccess>();
			cAccess.SetSendMsg(gameObject, "ReloadLeagueInfoCallback");
			yield return StartCoroutine(cAccess.GetLeagueInfo(AccountManager.GetStoragePlayerId()));
		}
		
		/// <summary>
		/// Replaces the shared league info only when the reply carries data, and logs the result in
		/// every case.
		/// </summary>
		private void ReloadLeagueInfoCallback(DApiAccessResult p)
		{
			if(p.apiObjData != null)
			{
				LeagueInfo leagueInfo = (LeagueInfo)p.apiObjData;
				DApiReceiverData.leagueInfo = leagueInfo;
			}
			string log = string.Format("ReloadLeagueInfoCallback code:{0} p:{1}", p.code, p.msg);
            DebugPlayMode.Log(log);
		}
		
		/// <summary>
		/// If the rival is already a friend with status 2, the battle closes. Otherwise, including
		/// when no friend list is loaded, the friend request dialog opens.
		/// </summary>
		private void FriendApplicationAction(){
			if(DApiReceiverData.playerFriendDatas == null){
				OpenFriendApplicationDialog();
				return;
			}
			foreach(PlayerFriendData data in  DApiReceiverData.playerFriendDatas){
				if(data.friendId == myRival.uid && data.status == 2){
					// フレンドのため、リザルトから戻る
					closeBattle();
					return;
				}
			}
			OpenFriendApplicationDialog();
		}

		/// <summary>
		/// Copied from the final result. CloseBattleMain uses it to pick the win or lose placement.
		/// </summary>
		private bool _arenaWin = false;
		[SerializeField] private GameObject leagueResultPanel;
        [SerializeField] private GameObject winSprite;
        [SerializeField] private GameObject loseSprite;
        [SerializeField] private UILabel bonusPoint;
        [SerializeField] private UILabel basePoint;
        [SerializeField] private UILabel totalPoint;
        [SerializeField] private UILabel winLabel;
		[SerializeField] private UILabel treasurePoint;	//宝玉の倍率
		
        //　リザルト画面とトロフィ&宝物表示について
        [SerializeField] private GameObject trophyBg;
        [SerializeField] private GameObject treasureBg;
        /// <summary>
        /// Also the divisor in GetCharaZIndex.
        /// </summary>
        const float TROPHY_POINT_BETWEEN = 10.0f; 
        /// <summary>
        /// Trophy frame x when the treasure point is shown, and, in the next constant, x when it is
        /// hidden.
        /// </summary>
        const float TROPHY_FRAME_X_TREASURE_POINT_ON = -266.0f;
        const float TROPHY_FRAME_X_TREASURE_POINT_OFF = -127.0f;
		/// <summary>
		/// Season and id come from the begin reply, and the point kind and amount from the result
		/// reply. All four stay 0 when a reply has no data.
		/// </summary>
		private int _treasureSeasonKind;		//現在挑んでいる宝箱のシーズン		
		private int _treasureId;				//現在挑んでいる宝箱の種類
		private int _treasurePointGetKind;		//加算宝物ポイントの種類
		private int _treasurePoint;			//加算宝物ポイント
		
		private void OpenFriendApplicationDialog(){
			GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/FriendApplication")) as GameObject;
			dialog.transform.parent = this.gameObject.transform;
			dialog.layer = this.gameObject.layer;
			// Created at zero scale under this object. The dialog's close callback is closeBattle.
			dialog.transform.localScale = new Vector3(0, 0, 0);
			dialog.transform.localRotation = new Quaternion(0, 0, 0, 0);
			PlayerFriendData playerFriendData = new PlayerFriendData();
			playerFriendData.friendId = this.myRival.uid;
			playerFriendData.friendTotalExp = this.myRival.exp;
			playerFriendData.friendName = this.myRival.name;
			
			// Without a leader slot, the request carries the field values of a newly constructed
			// DragonInfo.
			DragonInfo leaderData = new DragonInfo();
			foreach(DragonInfo dragon in myRival.dragonInfo){
				if(dragon.leader){
					leaderData = dragon;
					break;
				}
			}
			playerFriendData.dragonMasId = leaderData.dragonMasId;
			playerFriendData.dragonHeal = leaderData.dragonHeal;
			playerFriendData.dragonName = leaderData.dragonName;
			playerFriendData.dragonStrength = leaderData.dragonStrength;
			playerFriendData.dragonDef = leaderData.dragonDef;
			playerFriendData.dragonAttack = leaderData.dragonAttack;
			playerFriendData.dragonExp = leaderData.dragonExp;
			
			dialog.GetComponent<FriendApplication>().Initalize(this.gameObject, playerFriendData, closeBattle);
		}
		
		private void tapScreen(){
			// Taps do nothing unless the time-up damage panel is showing. The first tap hides it
			// and continues to the friend flow.
			if(resultPanel.activeSelf){
				//結果表示画面のリザルトを非表示に
				resultPanel.SetActive(false);
				FriendApplicationAction();
			}
		}
		
		private void closeBattle(bool okFlg = false){
			StartCoroutine(CloseBattleMain());
		}
		
		/// <summary>
		/// Leaves the battle. It shows a win or lose placement, covers the screen with loading,
		/// refreshes league info when in league mode, restores the root screen, opens the rival
		/// confirmation and destroys this battle object.
		/// </summary>
		IEnumerator CloseBattleMain()//バトル終了時のパネルを消す処理
		{
			//TapjoyPlacement再生
			if(_arenaWin){
				TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ArenaBattleWin, true, null);
			}
			else{
				TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ArenaBattleLose, true, null);
			}

			yield return StartCoroutine( NowLoading.EnableNowLoading() );

			//リーグバトルの場合はpointが変わっている可能性があるのでreloadする
			if(ArenaManager.instance.GetArenaMode() == ArenaManager.Arena_Battle_Kind.League)
			{
				// League points may have changed, so the league info is fetched again before
				// returning.
				yield return StartCoroutine(ReloadLeagueInfoCoroutine());
			}
			
			// エリア編成に戻る
			_rootObject.SetActive(true);
			
			ArenaManager.OpenConfirmRival();
			//BGM再生
			SoundManager.PlayBGM(SoundManager.MUSIC_TYPE.SIM_MAP);
			// The object is removed at the end of the frame, after the scene underneath has been
			// restored.
			Destroy(this.gameObject);
			
			// エリアに戻ったらNowLoadingをオフにする
			yield return StartCoroutine( NowLoading.DisableNowLoading() );
		}
		
		/// <summary>
		/// Returns the state to rival confirmation. The countdown stops, because Update does not
		/// count during ConfirmRival, and the team references are dropped.
		/// </summary>
		private void resetbattleSetting()
		{
			_battleStatus = BattleStatus.ConfirmRival;
			timerCoolDown = 60f;
			_arenaTurn = ArenaBattleMain.BATTLETURN.PLAYER;
			// セカンダリインスタンスをnull
			myRival  = null;
			rivals 		   			= null;
			
			myPlayer  	= null;
			playeres 	   			= null;
		}
		
        /// <summary>
        /// Sums current HP over the given characters. Every entry needs a non-null status.
        /// </summary>
        private int calculateTotalHp(Battle.Character[] charas){
            int total = 0;
            for (int i = 0; i < charas.Length; ++i) {
				total += charas[i].status.hp;
			}
			return total;
		}
		

		private int calculateTotalDamaged(Player[] charas){
			int total = 0;
			for(int i=0; i < charas.Length; i++){
					total += charas[i].totalDamaged;
			}
			return total;
		}
			
		private int calculateTotalDamaged(Rival[] charas){
			int total = 0;
			for(int i=0; i < charas.Length; i++){
					total += charas[i].totalDamaged;
			}
			return total;
		}
		/// <summary>
		/// true sums playeres and false sums rivals. TimeUpResultShow calls this with false for the
		/// player's figure and true for the rival's.
		/// </summary>
		private int calculateTotalDamaged(bool player){
			int total = 0;
			if(player){
				for(int i=0; i < playeres.Count; i++){
					total += playeres[i].totalDamaged;
				}
			}else{
				for(int i=0; i < rivals.Count; i++){
						total += rivals[i].totalDamaged;
				}
			}
			return total;
		}
		
		/// <summary>
		/// Waits for running drop animations to end, polling every 0.05 s, then pauses 0.35 s and
		/// sends every heart and battle crystal toward the side that just attacked.
		/// </summary>
		private IEnumerator MoveDropItem(bool isPlayer)
		{
			while(DropItem.CheckDropAnimation())
			{
             yield return new WaitForSeconds(0.05f);               
          }
			yield return new WaitForSeconds(0.35f);
            UnityEngine.Debug.Log("ドロップアイテムの開始");
            if(isPlayer)
            {
				// The drop count is reset before the items move, on both sides.
				DropItem.ClearDropCount();
                HeartCrystal.MoveAllHeartToPlayer();
                ButtleCrystal.MoveAllButtleCrystalToPlayer();
            }else{
				DropItem.ClearDropCount();
                HeartCrystal.MoveAllHeartToRival();
                ButtleCrystal.MoveAllButtleCrystalToRival();
            }
            
            UnityEngine.Debug.Log("ドロップアイテムの終了");
		}

        /// <summary>
        /// Started by MoveDropItemTimer after a player turn. The coroutine does the rival turn.
        /// </summary>
        static void RivalsAttack()
        {
            UnityEngine.Debug.Log("Enemy Tern Start");
            instance.StartCoroutine(instance.IEnumeratorRivalsAttack());
        }

        IEnumerator IEnumeratorRivalsAttack(){

			// The one-frame wait lets the calling receiver finish first.
			yield return null;

            // Time up during the handover ends the battle instead of starting a turn.
            if ( CheckTimeUpDoResultOfbattle() ) { yield break; }

            myListNumber = new List<int>();
			
			for(int i=0; i<instance.rivals.Count; i++)
			{
				myListNumber.Add(i);
			}
			
			var aliveCount = 0;
			// Each rival gets one chance in random order. The loop stops at time up.
			foreach(int i in shufflePlayerList(myListNumber))
			{
				if ( instance.CheckTimeUP() ) { break; }

				// A rival attacks only if it is alive and no player is still mid-attack. Players
				// still in WAIT do not block it.
				if(!instance.rivals[i].dead && TernCheck(playeres.ToArray(),true))
				{
					aliveCount ++;
					rivals[i].AttackPlayer();
					yield return new WaitForSeconds( EnemyAttackInterval );
				}
			}

			// Logs an error when no rival attacked this turn.
			if(aliveCount == 0) 
			{
				UnityEngine.Debug.LogError("ArenaBattle IEnumeratorRivalsAttack rivals nothing");
			}
			
			// A last pause after the final attack starts. The turn ends only when
			// FinishRivalActionReceiver sees every rival finished.
			yield return new WaitForSeconds( EnemyAttackInterval );
		}

		/// <summary>
		/// Starts a player turn. Rival pre-damage is first set back to the damage actually taken.
		/// </summary>
		static void PlayersAttack()
        {
            UnityEngine.Debug.Log("Player Turn Start");
            ResetRivalsPreDamage();
            instance.StartCoroutine( instance.IEnumeratorPlayersAttack());
        }

        /// <summary>
        /// Rivalの予定ダメージを現在の被ダメージに合わせる
        /// </summary>
        static void ResetRivalsPreDamage()
        {
            // Example: a rival with maxHp 1000 and hp 640 gets pre-damage 360. Rivals whose status
            // is null are skipped.
            foreach (Rival rival in instance.rivals)
            {
                if (rival.status != null)
                {
                    int damage = rival.status.maxHp - rival.status.hp;
                    rival.SetPreDamage(damage);
                }
            }
        }

        /// <summary>
        /// Mirror of IEnumeratorRivalsAttack for the player side. It uses the same shuffle, the
        /// same time-up checks and the same 0.2 s spacing.
        /// </summary>
        IEnumerator IEnumeratorPlayersAttack()
        {

			yield return null;

            if ( CheckTimeUpDoResultOfbattle() ) { yield break; }

            myListNumber = new List<int>();
			
			for(int i=0; i<instance.playeres.Count; i++)
			{
				myListNumber.Add(i);
			}
			
			var aliveCount = 0;
			foreach(int i in shufflePlayerList(myListNumber))
			{
				if ( instance.CheckTimeUP() ) { break; }
				
				// A player attacks only if it is alive and no rival is still mid-attack.
				if(!instance.playeres[i].dead && TernCheck(rivals.ToArray(),true))
				{
					aliveCount ++;
					playeres[i].AttackRival();
					yield return new WaitForSeconds( EnemyAttackInterval );
				}
			}

			if(aliveCount == 0) 
			{
				UnityEngine.Debug.LogError("ArenaBattle IEnumeratorRivalsAttack playeres nothing");
			}
			
			yield return new WaitForSeconds( EnemyAttackInterval );
		}
		
		
		/// <summary>
		/// Creates a board for one row. With a status, the board is initialised and stored. With
		/// null, the board only shows the empty row, labelled with the row number plus 1.
		/// </summary>
		private void MakePlayerBoard(Battle.Character.CharaStatus status, int placeIndex)
		{
			GameObject obj = Instantiate( Resources.Load( "Prefab/Arena/CharacterBoardPlayer" ) ) as GameObject;
			obj.name = string.Format("playerInfo{0}", placeIndex);
			obj.transform.parent = _charaBoard.transform;
			obj.transform.localPosition = PlayerInfomationPos[placeIndex];
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;
			
            CharacterBoard playerBoard = obj.GetComponent<CharacterBoard>();
            if (status != null)
            {
                // The label is 1-based, so row 0 shows as 1.
                playerBoard.Initalize(status, placeIndex + 1);
                boardesOfPlayer.Add(playerBoard);
            }
            else { playerBoard.SetNonePlayer(placeIndex + 1); }
		}
		
		private void MakeRivalBoard( Battle.Character.CharaStatus status, int placeIndex)
		{
			GameObject obj = Instantiate( Resources.Load( "Prefab/Arena/CharacterBoardRival" ) ) as GameObject;
			obj.name = string.Format("rivalInfo{0}", placeIndex);
			obj.transform.parent  = _charaBoard.transform;
			obj.transform.localPosition  = RivalInfomationPos[placeIndex];
			obj.transform.localRotation  = Quaternion.identity;
			obj.transform.localScale = Vector3.one;
			
            CharacterBoard rivalBoard = obj.GetComponent<CharacterBoard>();
            if (status != null)
            {
                rivalBoard.Initalize(status, placeIndex + 1);
                boardesOfRival.Add(rivalBoard);
            }
            else { rivalBoard.SetNonePlayer(placeIndex + 1); }
		}
        
        /// <summary>
        /// Refreshes the board for a character after a drop. The index comes from playeres, so it
        /// only matches the right board while both lists keep the same order.
        /// </summary>
        public void OnDropItem(Player chara)
		{
            var index = playeres.IndexOf(chara);
            boardesOfPlayer[index].SetActive(true);
            boardesOfPlayer[index].SetHpBar(chara.status.maxHp, chara.status.hp);
            boardesOfPlayer[index].SetSkillBar(chara.status.requestBb, chara.status.bb);
		}
        
		public void OnDropItem(Rival chara)
		{
            var index = rivals.IndexOf(chara);
            boardesOfRival[index].SetActive(true);
            boardesOfRival[index].SetHpBar(chara.status.maxHp, chara.status.hp);
            boardesOfRival[index].SetSkillBar(chara.status.requestBb, chara.status.bb);
		}
	
        /// <summary>
        /// Without oneAttackSkill, it picks a random rival from Player.AliveRivalList. With it, it
        /// picks the rival with the lowest HP among those neither dead nor pre-dead. If nobody is
        /// eligible, the argument is returned unchanged.
        /// </summary>
        public Rival ChoiseRival(Rival deadRival = null, bool oneAttackSkill = false)
        {
            if (!oneAttackSkill)
            {
                var rivals = Player.AliveRivalList();
                if (rivals.Length != 0)
                {
                    var randValue = UnityEngine.Random.Range(0, rivals.Length);
                    deadRival = rivals[randValue];
                }
                else
                {
                    UnityEngine.Debug.Log("All rivals has been dead!");
                }
            }
            else
            {
                Rival retryRival = null;
                for (var i = 0; i < rivals.Count;++i )
                {
                    if (!rivals[i].dead && !rivals[i].IsPreDead())
                    {
                        if (retryRival == null) { retryRival = rivals[i]; }

                        // A strict comparison keeps the earlier rival on ties. HP 300, 120 and 120
                        // pick the second rival.
                        if (retryRival.status.hp > rivals[i].status.hp) 
                        {
                            retryRival = rivals[i];
                        }
                    }
                }
                if ( retryRival != null ) { deadRival = retryRival; }
            }
            return deadRival;
        }

        /// <summary>
        /// Returns the first rival that is neither dead nor pre-dead, or null.
        /// </summary>
        public Rival RetryChoiseRival()
        {
            Rival retryRival = null;
            for (var i = 0; i < rivals.Count; ++i)
            {
                if (!rivals[i].dead && !rivals[i].IsPreDead())
                { 
                    retryRival = rivals[i];
                    break;
                }
            }
            return retryRival;
        }
		
		/// <summary>
		/// Returns the last living player in list order. If none is alive, the argument is
		/// returned, and each dead player logs a line on the way.
		/// </summary>
		public Player ChoisePlayer(Player deadPlayer = null){
			for(int i =0;i < playeres.Count; i++){
				if(!playeres[i].dead){
					deadPlayer = playeres[i];
				}else{
					UnityEngine.Debug.Log("All players has been dead!");
				}
			}
			return deadPlayer;
		}

		// characterIConの非表示
		void disableCharacterBoardOf(Player player){
			// Matches boards by displayed name, so every board with that name is hidden.
			// enableCharacterBoardOf shows them again the same way.
			foreach(CharacterBoard board in instance.boardesOfPlayer){
				if(player.status.name == board.charaName.text){
					board.SetActive(false);
				}
			}
		}
		
		// characterIConの表示
		void enableCharacterBoardOf(Player player){
			foreach(CharacterBoard board in instance.boardesOfPlayer){
				if(player.status.name == board.charaName.text){
					board.SetActive(true);
				}
			}
		}

        /// <summary>
        /// Holds the next turn while the drop area still has children. It checks every 0.1 s and
        /// gives up after 51 checks, about 5.1 s, then waits 1 s more before calling onComplete.
        /// </summary>
        public IEnumerator MoveDropItemTimer(System.Action onComplete)
        {
            var obj = instance.GetDropItemArea();
			var count = 0;
            while (obj.transform.childCount > 0)
            {
                if ( count > 50 ) { break; }
                yield return new WaitForSeconds(0.1f);
                count++;
            }
			yield return new WaitForSeconds(1.0f);
            UnityEngine.Debug.Log("MoveDropItemTimer end");
            if(onComplete != null) { onComplete(); }
        }
        
        /// <summary>
        /// Slot position for a character. The z value already reflects the adjustment made by
        /// InitCharaZindex.
        /// </summary>
        public Vector3 GetBaseCharaPos(bool player, int placeNo){
            Vector3 pos;

            if (player){ pos = this.PlayerCharaPos[placeNo]; }
            else { pos = this.RivalCharaPos[placeNo]; }

            return pos;
        }

        /// <summary>
        /// Rivals run their dead checks only when no player is in the ATTACK state.
        /// </summary>
        public static void RivalDeadCheck()
        {
            if (AllPlayerActioning())
            {
                var rivals = instance.rivals.ToArray();
                foreach (var rival in rivals) { rival.DeadCheck(); }
            }
        }

        public static void PlayerDeadCheck()
        {
            var playerres = instance.playeres.ToArray();
            foreach (var player in playerres) { player.DeadCheck(); }
        }

        /// <summary>
        /// Re-initialises the board at this player's index in playeres. ChangeRivalStatus does the
        /// same for rivals.
        /// </summary>
        public static void ChangePlayerStatus(Player player)
        {
            var index = instance.playeres.IndexOf(player);
            instance.boardesOfPlayer[index].Initalize(player.status, player.GetPlaceNo());
        }

        public static void ChangeRivalStatus( Rival rival )
        {
            var index = instance.rivals.IndexOf(rival);
            instance.boardesOfRival[index].Initalize(rival.status, rival.GetPlaceNo());
        }
		
		// others player state wait true
		public static bool AllPlayerActioning() 
        {
            // True when no player is in the ATTACK state. WAIT and FINISH both count, and an empty
            // team gives true.
            foreach ( var player in instance.playeres ) 
            {
                if(player.action == Battle.Character.ATTACK_STATE.ATTACK) { return false; }
            }
			return true;
		}

        /// <summary>
        /// Same test as AllRivalDeadCheck, without the log.
        /// </summary>
        bool AllEnemyDeadCheck()
        {
            var bResult = true;

            for (int i = 0; i < instance.rivals.Count; ++i)
            {
                if (rivals[i].status == null) { continue; }
                if (rivals[i].status.abnormalStatus == Battle.Character.AbnormalStatus.Normal) { bResult = false; }
            }
            return bResult;
        }
        /// <summary>
        /// True when no player with a status is still Normal. An empty team gives true.
        /// </summary>
        bool AllPlayerDeadCheck()
        {
            var bResult = true;

            for (int i = 0; i < instance.playeres.Count; ++i)
            {
                if (playeres[i].status == null) { continue; }
                if (playeres[i].status.abnormalStatus == Battle.Character.AbnormalStatus.Normal) { bResult = false; }
            }
            return bResult;
        }

        /// <summary>
        /// Ignored once every rival is dead. A rival counts as alive unless its status is Deaded,
        /// which is stricter than AllRivalDeadCheck's Normal test.
        /// </summary>
        public static void DeadRivalReceiver(Rival deadRival){
            if (instance._battleStatus == BattleStatus.RivalAllDead) { return; }
				
            int LiveRival = 0;
            foreach (Rival rival in instance.rivals)
            {
                if (rival.status.abnormalStatus == Battle.Character.AbnormalStatus.Deaded)
                {
                    // For each Deaded rival found, ShowLeave is called on the board at deadRival's
                    // index.
                    var index = instance.rivals.IndexOf(deadRival);
                    instance.boardesOfRival[index].ShowLeave();
                }
                else { LiveRival++; }
            }

            // When no rival is left alive, the status becomes RivalAllDead, which also blocks
            // later calls.
            if (LiveRival == 0)
            {
                instance._battleStatus = BattleStatus.RivalAllDead;
            }
            else
            {
                UnityEngine.Debug.Log("生存者有り");
            }
        }

        /// <summary>
        /// Player mirror of DeadRivalReceiver. It ends in PlayerAllDead when no player is left
        /// alive.
        /// </summary>
        public static void DeadPlayerReceiver(Player deadPlayer){
			
            if (instance._battleStatus == BattleStatus.PlayerAllDead) { return; }
				
            int LivePlayer = 0;
            foreach (Player player in instance.playeres)
            {
                if (player.status.abnormalStatus == Battle.Character.AbnormalStatus.Deaded)
                {
                    var index = instance.playeres.IndexOf(deadPlayer);
                    instance.boardesOfPlayer[index].ShowLeave();
                }
                else { LivePlayer++; }
            }

            if (LivePlayer == 0)
            {
                instance._battleStatus = BattleStatus.PlayerAllDead;
            }
            else
            {
                UnityEngine.Debug.Log("生存者有り");
            }


        }

		/// <summary>
		/// Clears every character's action for a new round and re-shows the boards of living
		/// players. It is called only when the rival turn hands over to the player.
		/// </summary>
		private static void ResetTern()
		{
            instance.resetTurnDone = false;

            for (int i = 0; i < instance.playeres.Count; i++)
            {
                instance.playeres[i].ResetAction();
				instance.playeres[i].actionCount = 0;
				
				// Boards are indexed by player position, which relies on the two lists being built
				// in the same order.
				if( !instance.playeres[i].dead )
				{
	                instance.boardesOfPlayer[i].SetActive(true);
				}
                
            }

            foreach (Rival rival in instance.rivals)
            {
                rival.ResetAction();
            }
			
			// Leftover drop animation state is cleared along with the actions.
			DropItem.ClearDropAnimation();
			
            instance.resetTurnDone = true;
		}
		
		public void SetSkillInfo(int no)
        {
            Battle.BattleSkillController.instance.SetSkillInfo(no);
		}
		
		public void NoSkillInfo(){
			Battle.BattleSkillController.instance.NoSkillInfo();
		}
		
		public GameObject GetDropCameraArea()
		{
			// _camera is not set anywhere in this class.
			return _camera;
		}
		
		public GameObject GetDropItemArea()
		{
			return _dropItemArea;
		}

        /// <summary>
        /// Depth from screen height. For a top bar at y 300, a character at y 164 gets -(300 - 164)
        /// / 10 = -13.6, and one at y 25 gets -27.5.
        /// </summary>
        static public float GetCharaZIndex(float y)
        {
            var topBarY = instance._topbar.transform.localPosition.y;
            float Result = -1.0f * (topBarY - y); 
            Result = Result / TROPHY_POINT_BETWEEN;
            return Result;
        }

        /// <summary>
        /// Returns a copy with z replaced and x and y unchanged.
        /// </summary>
        static public Vector3 GetCharaZIndex(Vector3 vec)
        {
            float z = GetCharaZIndex(vec.y);
            vec = new Vector3(vec.x, vec.y, z);
            return vec;
        }

        void Update()
        {
            // Accumulates every frame, whatever the phase. ResetPlayerAttackElapseTime sets it
            // back to 0.
            playerAttackElapsedTime += Time.deltaTime;
            // Counts down only while positive, in a running phase, and after the fight banner. The
            // label uses whole numbers, so 59.6 shows as "60".
            if (timerCoolDown > 0 && _battleStatus != BattleStatus.ConfirmRival && _battleStatus != BattleStatus.GameOver && _battleStatus != BattleStatus.JoinIn && PlayCoolDown)
            {
                timerCoolDown -= Time.deltaTime;
                if (coolDownUILabel) { coolDownUILabel.text = timerCoolDown.ToString("0"); }
            }
            // The value can go slightly below 0. The latch makes the preference clear happen only
            // once.
            if (timerCoolDown <= 0 && !timeCounterZero)
            {
                PlayerPrefs.SetInt("Arena_battle_key", 0);
                timeCounterZero = true;
            }
        }

        public void resetCoolDownTImer()
        {
            // Resets to 60 directly, the same value as TimerCoolDownMax.
            timerCoolDown = 60f;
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
        /// デバッグ用：スキルゲージを最大にする
        /// </summary>
        private IEnumerator DegugSkillBBMax(bool player = true)
        {
            yield return null;
            // Works only in debug mode, even when started by a button message.
            if (!DebugPlayMode.IsDebugMode()) { yield break; }

            if (player)
            {
                for (int i = 0; i < playeres.Count; i++)
                {
                    if (playeres[i].dead) { continue; }
                    // Adds one battle crystal per frame until the gauge reaches requestBb,
                    // refreshing the board at the same index.
                    while (playeres[i].status.bb < playeres[i].status.requestBb)
                    {
                        yield return null;
                        playeres[i].GetButtleCrystal();
                        boardesOfPlayer[i].SetSkillBar(playeres[i].status.requestBb, playeres[i].status.bb);
                    }
                }
            }
            else
            {
                for (int i = 0; i < rivals.Count; i++)
                {
                    if (rivals[i].dead) { continue; }
                    while (rivals[i].status.bb < rivals[i].status.requestBb)
                    {
                        yield return null;
                        rivals[i].GetButtleCrystal();
                        boardesOfRival[i].SetSkillBar(rivals[i].status.requestBb, rivals[i].status.bb);
                    }
                }
            }
        }

        /// <summary>
        /// Random delay range in seconds between particle emits, and the number of rounds over the
        /// three effects.
        /// </summary>
        private const float maxParticleDelay = 1.5f;
        private const float minParticleDelay = 0.5f;
        private const int particleLoopCount = 10;

        private List<GameObject> effectList;

        /// <summary>
        /// Three positions for the victory effects under the drop item area.
        /// </summary>
        public static Vector3[] PARTICLE_POSITION = new Vector3[]{
            new Vector3(186f, 220f, -100f),
            new Vector3(-196f, 230f, -100f),
            new Vector3(306f, 222f, -100f)
        };
		
		/// <summary>
		/// Places three victory effects, then runs 10 rounds of emits, one per effect with a random
		/// 0.5 to 1.5 s pause after each. That is 30 emits over roughly 15 to 45 s. It stops as
		/// soon as nextBtn is set.
		/// </summary>
		private IEnumerator EmitLevelUpParticle()
		{
			effectList = new List<GameObject>();

			var effect = Resources.Load("Prefab/Particle/BattleWinEffect") as GameObject;
			foreach(Vector3 pos in PARTICLE_POSITION)
			{
				GameObject tmpObj =  Instantiate(effect) as GameObject;
				// The effects stay children of the drop item area until DelEmitLevelUpParticle
				// destroys them.
				tmpObj.transform.parent = _dropItemArea.transform;
				tmpObj.transform.localScale = Vector3.one;
				tmpObj.transform.localPosition = pos;
				effectList.Add(tmpObj);
			}
			if(nextBtn){ yield break; 	}
			
			for(int i = 0; i < particleLoopCount; i++)
			{
				var cnt = 0;
				foreach(GameObject obj in effectList)
				{
					ParticleEmit(obj);
					
					if(nextBtn){ yield break; 	}
					
							float data = UnityEngine.Random.Range(minParticleDelay,maxParticleDelay);
							
							yield return new WaitForSeconds(data);
							
							cnt ++;
							if(nextBtn){ yield break; 	}
				}
			}
			
		}
		
		/// <summary>
		/// Calls Emit on every legacy ParticleEmitter in the object and its children.
		/// </summary>
		private void ParticleEmit(GameObject obj)
		{
			ParticleEmitter[] emitters = obj.GetComponentsInChildren<ParticleEmitter>();
			
			foreach (ParticleEmitter emitter in emitters)
			{
				emitter.Emit();
			}
		}
		
		/// <summary>
		/// Destroys the victory effects and empties the list. It does nothing if the effects were
		/// never created.
		/// </summary>
		private void DelEmitLevelUpParticle()
		{
			if(effectList != null)
			{
				foreach(GameObject partcle in effectList)
				{
					Destroy(partcle.gameObject);
				}
				effectList.Clear();
			}
		}

		/// <summary>
		/// Plays each board's icon animation and hides the board. setActiveAllBoard shows boards
		/// with HP left again.
		/// </summary>
		public void shakeAllIconPlayerBoard(){
            foreach ( var board in boardesOfPlayer )
            {
				board.setAnimationPlayerIcon();
                board.GetComponent<CharacterBoard>().SetActive(false);
			}
		}
		
		public void shakeAllIconRivalBoard(){
			foreach ( var board in boardesOfRival )
            {
                board.setAnimationRivalIcon();
                board.GetComponent<CharacterBoard>().SetActive(false);
			}
		}
		
		/// <summary>
		/// Re-shows only boards whose hp is above 0, so boards of defeated characters stay hidden.
		/// </summary>
		public void setActiveAllBoard(){
			foreach ( var board in boardesOfPlayer )
            {
				 if (board.hp > 0) { board.SetActive(true); }
			}
			foreach ( var board in boardesOfRival )
            {
				 if (board.hp > 0) { board.SetActive(true); }
			
			}
		}
		
		/// <summary>
		/// Finds the board by charaNo. If two boards share a number, the last one wins. Returns
		/// null when nothing matches.
		/// </summary>
		public CharacterBoard getDragonBoard(Player chara){
			CharacterBoard board = null;
			for(int i =0;i < boardesOfPlayer.Count; i++){
				if(chara.status.charaNo == boardesOfPlayer[i].charaNo){
					board = boardesOfPlayer[i];
				}
			}
			return board;
		}
		
		public CharacterBoard getDragonBoard(Rival chara){
			CharacterBoard board = null;
			for(int i =0;i < boardesOfRival.Count; i++){
				if(chara.status.charaNo == boardesOfRival[i].charaNo){
					board = boardesOfRival[i];
				}
			}
			return board;
		}
		
#region スキル関連
		
		/// <summary>
		/// Applies the buff to every living player. SetBuffRivals does the same for rivals.
		/// </summary>
		public void SetBuffPlayers(Battle.Skill.SkillDetial detail, Battle.BuffController.BuffDeBuffMark mark)
		{
			foreach(Player p in instance.playeres)
			{
				if(!p.dead)
				{
                    p.SetBuff(detail, mark);
				}
			}
		}
		
		/// <summary>
		/// Clears every buff on living players. AllResetBuffRivals mirrors it.
		/// </summary>
		public void AllResetBuffPlayers()
		{
			foreach(Player p in instance.playeres)
			{
				if(!p.dead)
				{
					p.AllResetBuff(true);
				}
			}
		}
		
		public void SetBuffRivals(Battle.Skill.SkillDetial detail, Battle.BuffController.BuffDeBuffMark mark)
		{
			foreach(Rival r in instance.rivals)
			{
				if(!r.dead)
				{
					r.SetBuff(detail, mark);
				}
			}
		}
		
		public void AllResetBuffRivals()
		{
			foreach(Rival r in instance.rivals)
			{
				if(!r.dead)
				{
					r.AllResetBuff(true);
				}
			}
		}

        /// <summary>
        /// Playerのターンが終わる際に、世界を取り巻く効果が減少する
        /// </summary>
        public void FinishPlayerDecrementBuff()
        {
            // Effects that count down when the player's turn ends. Rivals lose one count of
            // BC-rate and critical-rate buffs, and players lose one count of attack buff and
            // paralysis.
            foreach (Rival r in instance.rivals)
            {
                if (!r.dead)
                {
                    r.DecrementBuff(Battle.BuffController.BuffDeBuffMark.BuffUPBcRateUp);
                    r.DecrementBuff(Battle.BuffController.BuffDeBuffMark.BuffCriticalRateUp);
                    r.BuffIconUpdate();
                }
            }
			foreach(Player p in instance.playeres)
			{
				if(!p.dead)
				{
                    p.DecrementBuff(Battle.BuffController.BuffDeBuffMark.BuffUPAttack);
                    p.DecrementBuff(Battle.BuffController.BuffDeBuffMark.DebuffParalysis);
                    p.BuffIconUpdate();
				}
			}
        }

        /// <summary>
        /// Rivalのターンが終わる際に、世界を取り巻く効果が減少する
        /// </summary>
        public void FinishRivalDecrementBuff()
        {
            // The reverse of FinishPlayerDecrementBuff. Players lose one count of BC-rate and
            // critical buffs, and rivals lose one count of attack buff and paralysis.
            foreach (Player p in instance.playeres)
            {
                if (!p.dead)
                {
                    p.DecrementBuff(Battle.BuffController.BuffDeBuffMark.BuffUPBcRateUp);
                    p.DecrementBuff(Battle.BuffController.BuffDeBuffMark.BuffCriticalRateUp);
                    p.BuffIconUpdate();
                }
            }
            foreach (Rival r in instance.rivals)
            {
                if (!r.dead)
                {
                    r.DecrementBuff(Battle.BuffController.BuffDeBuffMark.BuffUPAttack);
                    r.DecrementBuff(Battle.BuffController.BuffDeBuffMark.DebuffParalysis);
                    r.BuffIconUpdate();
                }
            }

        }
#endregion
        public void SetDebugLabel(string text)
        {
            GameObject debugCommander = GameObject.Find("DebugCommander");
            // Only runs when a DebugCommander object exists. Each call alternates between showing
            // the text and clearing the label.
            if (debugCommander != null)
            {
                string setText = string.Empty;

                if (debuglabel) { debugLabel.text = text + "\n" + setText; }
                else { debugLabel.text = string.Empty; }

                debuglabel = !debuglabel;
            }
        }

        /// <summary>
        /// Routes button messages by name. Unknown names are ignored.
        /// </summary>
        public void ButtonMessageReceiver(string buttonName)
        {
            switch (buttonName)
            {
                case "tapScreen":
                    tapScreen();
                    break;
                case "CounterImg":
                case "CoolDownTimer":
                    // The debug panel toggle works only in debug mode. The cases below it do not
                    // check for debug mode themselves.
                    if (!DebugPlayMode.IsDebugMode()) { return; }
                    DebugObj.SetActive(!DebugObj.activeSelf);
                    break;
                case "Timer10":
                    // Puts 5 seconds on the clock to force a quick time up.
                    timerCoolDown = 5f;
                    break;
                case "PlayerSkillMax":
                    StartCoroutine(DegugSkillBBMax(true));
                    break;
                case "RivalSkillMax":
                    StartCoroutine(DegugSkillBBMax(false));
                    break;
                // Stops the victory particles, removes them and continues to the friend request or
                // closing flow.
                case "NextBtn":
                    nextBtn = true;
                    DelEmitLevelUpParticle();
                    FriendApplicationAction();
                    break;
            }
        }

		
        /// <summary>
        /// Battle phases. Update counts the timer down only in phases other than JoinIn,
        /// ConfirmRival and GameOver.
        /// </summary>
        public enum BattleStatus
        {
            JoinIn = 0,
            /// <summary>勢力確認</summary>
            ConfirmRival = 1,
            /// <summary>バトル中</summary>
            InBattle = 2,
            /// <summary>対戦相手全滅</summary>
            RivalAllDead = 3,
            /// <summary>プレイヤー全滅</summary>
            PlayerAllDead = 4,
            PlayerAttacking = 5,
            RivalAttacking = 6,
            CutInSkill = 7,
            GameOver = 8,
        }

		/// <summary>
		/// Whose turn it is. resultOfbattle sets FINISH when the battle ends.
		/// </summary>
		public enum BATTLETURN 
		{
			PLAYER, RIVAL, FINISH
		}

        static public Player selectPlayer;

        /// <summary>ドロップアイテム移動前の待ち時間</summary>
        const float DropWaitTime = 0.35f;

        /// <summary>
        /// Yield instruction used after a result send. It holds the coroutine until the static
        /// _isSendSuccess flag is true.
        /// </summary>
        public class WaitForSendSuccess : CustomYieldInstruction
        {
            public override bool keepWaiting
            {
                get { return !ArenaBattleMain._isSendSuccess; }
            }
        }
	}
}

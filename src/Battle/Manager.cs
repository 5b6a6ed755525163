/*
 * Runs one battle scene as a single-instance Unity component. Awake finds its child UI objects,
 * and the area's stage data arrives through an API reply that StageInfoReceiver handles by
 * building up to five party members plus one friend and six reusable enemy objects.
 * FinishPlayerActionReceiver either starts ButtleWin or, once the dropped items settle, hands
 * control to EnemiesAttack; FinishEnemyActionReceiver closes the enemy turn, and ResetTern
 * prepares the next player turn. ButtleWin advances the stage counter and then either plays
 * StageProgress and FinishStageAnime for the next stage or shows the clear screen, while
 * ButtleLose, GiveUp and OnGameClear end the battle and lead to the adventure page. State is
 * shared through the static instance and _battleStatus, and playeres and boardes must stay
 * index-aligned because most methods look up one by the index of the other.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;
using CielaSpike;

namespace Battle
{
    public class Manager : MonoBehaviour
    {
        public const string BATTLE_MANAGER_PFB = "Prefab/Battle/Battle";
        /// <summary>
        /// Arrow prefab that TutorialAction loads at tutorialCount 7 and attaches above each living
        /// enemy.
        /// </summary>
        public const string BATTLE_ENEMY_ARROW = "Prefab/Battle/BattleArrow";

        /// <summary>
        /// Kinds of tap passed to TutorialAction and TutorialActionBattleItem, which decide per
        /// kind whether the normal action may go on during a tutorial.
        /// </summary>
        public enum Button_Kind
        {
            Menu,
            Tutorial,
            Action,
            Target,
            StageProgress,
            Boss,
            Reward,
            SkillOk,
            Item,
            ItemBack,
            ItemTarget,
        }

        /// <summary>
        /// Initalize sets activeTurn to PLAYER; the auto-attack checks in ButtonMessageReceiver and
        /// FinishStageAnime start automatic attacks only while it is PLAYER.
        /// </summary>
        public enum TURN
        {
            PLAYER = 0,
            ENEMY = 1,
            FINISH = 2,
        }

        /// <summary>
        /// Selects which top-bar counter TopEffectPlay animates; Egg is also what its default
        /// branch uses.
        /// </summary>
        public enum TopEffect
        {
            Egg,
            Coin,
            Food,
            Treasure,
        }

        // バトル背景関連 変更の可能性あり
        private const string BackGoundAtlas = "Atlas/BattleBackGround/BattleBackGround{0}";
        /// <summary>
        /// Sprite name pattern inside the background atlas; SetBattleBg fills the {0} of both
        /// patterns with the same backGroundId.
        /// </summary>
        private const string BackGoundSprite = "Bg_BBg{0}_Background";
        /// <summary>
        /// Seconds between enemy attacks in IEnumeratorEnemiesAttack; also used as the gap between
        /// automatic player attacks, the delay before MainPageEnabled hides the loading screen and
        /// the start delay of the tutorial gauge fill.
        /// </summary>
        private const float EnemyAttackInterval = 0.2f;
        /// <summary>
        /// Pause in MoveDropItem after drop animations finish and before the items are sent to the
        /// top bar.
        /// </summary>
        public const float DropWaitTime = 0.35f;
        /// <summary>
        /// Extra wait in MoveDropItem before the treasure moves, applied only when at least one egg
        /// was counted.
        /// </summary>
        public const float TreasureMoveWaitTime = 1.18f;
        /// <summary>
        /// Delay before the area-boss egg dialog opens over the clear screen.
        /// </summary>
        private const float AREA_BOSS_EGG_DELAY_TIME = 0.3f;

        /// <summary>
        /// Battle data given to Initalize; StageInfoReceiver later copies the API reply's area
        /// fields and stage list into this same object.
        /// </summary>
        private BattleInfo _battleInfo;
		private GameObject _rootObj;
        /// <summary>
        /// Parent of player and enemy objects; ChangeBattleBg hides it during stage moves.
        /// </summary>
        public GameObject _charaImage;
        /// <summary>
        /// Parent of the character boards created in MakePlayerBoard.
        /// </summary>
        public GameObject _charaBoard;
        public GameObject _top;
        public GameObject _topbar;
        /// <summary>
        /// Holds attack effects; AttackEffectClear destroys its children at the start of each stage
        /// move.
        /// </summary>
        public GameObject _attackEffectArea;
        /// <summary>
        /// Holds drop items while they animate; MoveDropItemTimer waits for it to have no children,
        /// and the win particles are parented here too.
        /// </summary>
        private GameObject _dropItemArea;

        // アイテム関連
        public GameObject _topEgg;
        /// <summary>
        /// Anchor above the egg counter; CreateAcquier parents its pickup pop-ups here.
        /// </summary>
        public GameObject _topEggEffect;
        public GameObject _topCoin;
        public GameObject _topFood;
        public GameObject _topTreasure;
        public GameObject _topTreasureEffect;

        /// <summary>
        /// Set in Awake and cleared in OnDestroy; the static methods such as
        /// FinishPlayerActionReceiver reach the battle through it and assume a battle is running.
        /// </summary>
        public static Manager instance
        {
            get;
            private set;
        }
        /// <summary>
        /// Child paths searched from this transform in Awake; a missing path makes transform.Find
        /// return null and the .gameObject access throws.
        /// </summary>
        private const string CHARAIMAGE_PATH = "Camera/charaImage";
        private const string CHARABUTTON_PATH = "Camera/charaButton";
        private const string BG_PATH = "Camera/bg";
        public GameObject _menuButton;
        public StageInfoProgress stageInfoProgress;
        private const string TOP_PATH = "Camera/Top";
        private const string TOP_BAR_PATH = "Camera/Top/bar";
        private const string MAIN_COLLIDER = "Camera/MainCollider";
        private const string WIN_CAP = "Camera/WinCaption";
        private const string CAMERA = "Camera";
        /// <summary>
        /// Enabled only while the stage-move view is shown by ChangeBattleBg(false) and disabled
        /// again for battle.
        /// </summary>
        private BoxCollider _mainCollider;
        /// <summary>
        /// Party members in placement order without empty slots; index i here and in boardes is the
        /// same character, because both lists skip null statuses in the same order.
        /// </summary>
        public List<Player> playeres;
        /// <summary>
        /// Six enemy objects created once in SetEnemyGameObject; stages reuse them, and slots a
        /// stage does not fill are emptied with NoneEnemy.
        /// </summary>
        public List<Enemy> enemies;
        public List<CharacterBoard> boardes;
        public SsSprite[] charaImages;
        /// <summary>
        /// Seconds accumulated in Update since the last ResetPlayerAttackElapseTime call; Initalize
        /// also zeroes it.
        /// </summary>
        private double playerAttackElapsedTime;
        private const string DROP_ITEM_AREA_PATH = "Camera/charaImage/DropItemArea";
        private const string AttackEffectAreaPath = "Camera/charaImage/AttackEffectArea";
        /// <summary>
        /// Helper from the friend list; supplies the sixth party member and decides whether the
        /// friend request dialog appears after a clear.
        /// </summary>
        private PlayerFriendData _friendData;
        private GameObject _camera;
        /// <summary>
        /// Enemy that normal attacks aim at; ChoiseEnemy keeps it while it is locked on or alive
        /// and otherwise picks a new one.
        /// </summary>
        public Enemy targetEnemy;
        /// <summary>
        /// Marker drawn 30 units above the locked-on enemy by TargetIcon.
        /// </summary>
        public UISprite targetIcon;
        /// <summary>エリアクリアダイアログを開くかどうか</summary>
		private bool _clearAreaDialogOpen;
        /// <summary>
        /// Measurement record of this battle: area, cleared stage, continue count in jewelCount and
        /// end status, sent through EffectMeasureManager when the battle is won or given up.
        /// </summary>
        public EffectMeasureBattleInfo _effectBattleInfo;
        public TURN activeTurn;
        public BottomManager bottomManager;

        //チュートリアル
        public Tutorial tutorial;
        /// <summary>
        /// Set by the first OnGameClear call so later calls return at once.
        /// </summary>
        private bool isOnGameClear;
        public EffectObjectManager effectObjectManager;

        //デバックラベル
        public UILabel debugLabel;
        /// <summary>
        /// Flipped on every SetDebugLabel call, so the label alternates between showing text and
        /// being empty.
        /// </summary>
        private bool showDebugLabel = true;

        //オート
        private bool areaIsClear;

        [SerializeField]
        private GameObject skillMaxButton;

		/// <summary>
		/// When true, players attack by themselves after each enemy turn, BattleStatusUpdate leaves
		/// the menu button alone, and manual skill and guard taps skip their actions.
		/// </summary>
		public bool autoAttack = false;
        [SerializeField]
        private GameObject _autoBtn;
        /// <summary>
        /// Team and friend leader skill kind, value and attribute collected in PlayerInstance; for
        /// the team, the last member found with a leader skill supplies the values.
        /// </summary>
        public BattleUtil.LeaderSkillStatus leaderSkillStatus; 
        /// <summary>
        /// Set on each frame a FocusOnVector3 slide moves and cleared when a slide ends;
        /// IEnumeratorPlayersAttack waits longer while it is true.
        /// </summary>
        public bool isEnemyMoving = false;
        /// <summary>
        /// False while ResetTern runs and true once it has finished; StageProgress slides enemies
        /// in only when it is true.
        /// </summary>
        private bool resetTurnDone = false;

        [SerializeField]
        private GameObject _backBg;

        /// <summary>
        /// バトル状態
        /// </summary>
        public enum BattleStatus
        {
            Normal,         //通常
            EnemyAllDead,   //敵全滅
            PlayerAllDead,  //味方全滅
            PlayerAttacking,//味方攻撃時
            EnemyAttacking, //敵攻撃時
            StageMoveing,   //ステージ移動時
            Warnning,       //ボス出現時の警告
            CutInSkill,     //カットイン
            ItemUsing,      //アイテム使用状態
            GameOver,       //ゲームオーバー
        }
        /// <summary>
        /// Current battle phase; BattleStatusUpdate turns it into item and menu button visibility,
        /// and DeadEnemyReceiver and DeadPlayerReceiver use the all-dead values so they act only
        /// once.
        /// </summary>
        public BattleStatus _battleStatus;

        /// <summary>戦闘ステージ進行状況格納クラス</summary>
        private BattleStageInfoTransaction _battleStageInfoTransaction;

        /// <summary>
        /// Background sprite; SetBattleBg swaps its atlas and sprite, and ChangeBattleBg tints it
        /// white for battle or black for stage moves.
        /// </summary>
        private UISprite _bg;

        /// <summary>
        /// プレイヤー攻撃順の並び
        /// </summary>
        public readonly int[] PlayerAttackOrder = { 1, 5, 4, 3, 2, 6 };

        /// <summary>
        /// プレイヤーキャラ表示位置
        /// </summary>
        private Vector3[] PlayerCharaPos = new Vector3[] {
            new Vector3(+075f,+260f,0f),
            new Vector3(+130f,+185f,0f),
            new Vector3(+108f,+102f,0f),
            new Vector3(+192f,+238f,0f),
            new Vector3(+223f,+121f,0f),
            new Vector3(+271f,+176f,0f),
        };
        /// <summary>
        /// Returns the slot array itself, so the z values InitCharaZindex writes are visible to
        /// callers and writes by callers change later placements.
        /// </summary>
        public Vector3[] PlayerCharaPosValue
        {
            get
            {
                return PlayerCharaPos;
            }
        }


        /// <summary>
        /// プレイヤーキャラ情報表示位置
        /// </summary>
        private Vector3[] PlayerInfomationPos = new Vector3[] {
			new Vector3(-159f,-067f,0f),
			new Vector3(-159f,-178f,0f),
			new Vector3(-159f,-289f,0f),

			new Vector3(159f,-067f,0f),
			new Vector3(159f,-289f,0f),
			new Vector3(159f,-178f,0f),
		};
        
		/// <summary>
        /// 敵キャラ表示位置
        /// </summary>
		private Vector3[] EnemyCharaPos = new Vector3[] {
            new Vector3(-130f,+185f,0f),
            new Vector3(-213f,+121f,0f),
            new Vector3(-192f,+238f,0f),            
            new Vector3(-108f,+102f,0f),
            new Vector3(-075f,+260f,0f),            
            new Vector3(-271f,+176f,0f),
		};

        /// <summary>
        /// Enemy slots 500 units to the left of the matching EnemyCharaPos entries, one per enemy
        /// index.
        /// </summary>
        private Vector3[] EnemyCharaPos2 = new Vector3[] {
            new Vector3(-630f,+185f,0f),
            new Vector3(-713f,+121f,0f),
            new Vector3(-692f,+238f,0f),
            new Vector3(-608f,+102f,0f),
            new Vector3(-575f,+260f,0f),
            new Vector3(-771f,+176f,0f),
        };

        /// <summary>
        /// 選択されたプレイヤー
        /// </summary>
        public static Player selectPlayer;

        #region const

        /// <summary>
        /// Offsets under the drop item area where EmitLevelUpParticle places its three win
        /// particles, all at z -100.
        /// </summary>
        public static Vector3[] PARTICLE_POSITION = new Vector3[] {
				new Vector3(186f, 487f, -100f),
				new Vector3(-196f, 412f, -100f),
			    new Vector3(306f, 222f, -100f),
			};

        #endregion

        //一時
        public UILabel attackLabel;
        public UILabel charaLabel;




        /// <summary>
        /// Seconds since the player attack timer was last reset.
        /// </summary>
        public double GetPlayerAttackElapseTime()
        {
            return playerAttackElapsedTime;
        }

        /// <summary>
        /// Win particles created by EmitLevelUpParticle; DelEmitLevelUpParticle destroys and clears
        /// them, which also stops the emit loop.
        /// </summary>
        private List<GameObject> effectList;

        /// <summary>
        /// Set by GetUserMasterGoal after it shows the loading screen, so SetAdventurePage does not
        /// show it a second time.
        /// </summary>
        private bool pageDisabled;

        /// <summary>
        /// Index list that IEnumeratorPlayersAttack fills and then shuffles in place to decide the
        /// order of automatic attacks.
        /// </summary>
        private List<int> myListNumber = new List<int>();

        /// <summary>
        /// MonoBehaviourのAwakeメソッド
        /// 自分自身bのMonoBehaviour部分にセットされた後、一度だけ走ります。
        /// Startメソッドより先に走ります。
        /// </summary>
        void Awake()
        {
            // static変数としてこのクラスの参照を格納しておく。
            instance = this;

			// Each child lookup below throws if its path is missing from the prefab, because
			// .gameObject is read from a null Transform.
			_charaImage = transform.Find(CHARAIMAGE_PATH).gameObject;
            _charaBoard = transform.Find(CHARABUTTON_PATH).gameObject;
			
			GameObject bg = transform.Find(BG_PATH).gameObject;
			_bg = bg.GetComponent<UISprite>();

			_top = transform.Find(TOP_PATH).gameObject;
			_topbar = transform.Find(TOP_BAR_PATH).gameObject;
			_topEgg = transform.Find("Camera/Top/eggFrame/egg").gameObject;
			_topEggEffect = transform.Find("Camera/Top/eggEffect").gameObject;
			_topTreasure = transform.Find("Camera/Top/treasureFrame/treasure").gameObject;
			_topTreasureEffect = transform.Find("Camera/Top/treasureEffect").gameObject;
			_topCoin = transform.Find("Camera/Top/coin").gameObject;
			_topFood = transform.Find("Camera/Top/food").gameObject;
            // The local bg is reused here only as a holder for the collider's object.
            bg = transform.Find(MAIN_COLLIDER).gameObject;
            _mainCollider = bg.GetComponent<BoxCollider>();
            _dropItemArea = transform.Find(DROP_ITEM_AREA_PATH).gameObject;
            _attackEffectArea = transform.Find(AttackEffectAreaPath).gameObject;
            _battleStatus = BattleStatus.Normal;
            _camera = transform.Find(CAMERA).gameObject;

            // The tutorial panel starts hidden and CheckTutorial shows it when needed; the tap
            // handler added here is removed again in OnDestroy.
            tutorial.gameObject.SetActive(false);
            tutorial.onTapTutorial += this.OnTapTutorial;
            // AutoBtn deactivates the auto button whatever its argument.
            AutoBtn(false);
			// Outside debug mode the coin counter's collider is disabled, so taps on that counter
			// do not reach the "coin" case that toggles the debug SkillMax button.
			if (!DebugPlayMode.IsDebugMode())
			{
				BoxCollider coinCollider = _topCoin.gameObject.GetComponentInChildren<BoxCollider>();
				coinCollider.enabled = false;
			}
            leaderSkillStatus = new BattleUtil.LeaderSkillStatus();
            _backBg.SetActive(false);

            {
                // Any battle-item tutorial phase still set is reset here, because TutorialAction
                // blocks every kind of tap while a phase is active.
                if (TutorialController.GetTutorialBattleItemBattlePhase() != TutorialController.TutorialBattleItemBattlePhase.NONE)
                {
                    TutorialController.SetTutorialBattleItemBattlePhase(TutorialController.TutorialBattleItemBattlePhase.NONE);
                }
            }

            // The treasure counter frame starts hidden.
            _topTreasure.transform.parent.gameObject.SetActive(false);
        }

        void Start()
        {
            // Shows the first tutorial message when the tutorial is at that step; resume checks
            // stay off until OnDestroy turns them back on.
            CheckTutorial();

            AccountManager.SetCheckResume(false);
        }

        void OnDestroy()
        {
            // With instance cleared, GiveUp does nothing once the battle object is gone.
            instance = null;
            tutorial.onTapTutorial -= this.OnTapTutorial;

            AccountManager.SetCheckResume(true);

            if (TutorialController.GetTutorialBattleItemBattlePhase() != TutorialController.TutorialBattleItemBattlePhase.NONE)
            {
                TutorialController.SetTutorialBattleItemBattlePhase(TutorialController.TutorialBattleItemBattlePhase.NONE);
            }
        }

        //チュートリアル関連
        private void OnTapTutorial()
        {
            // One tap is offered to each tutorial step in turn, in this order; so a tap at
            // tutorialCount 11 becomes 12 in the Tutorial case and then 13 in the SkillOk case,
            // which starts the skill gauge fill in the same tap. The battle-item tutorial then
            // gets the same tap to close its last message.
            TutorialAction(Button_Kind.Tutorial);
            TutorialAction(Button_Kind.StageProgress);
            TutorialAction(Button_Kind.SkillOk);

            TutorialActionBattleItem(Button_Kind.Tutorial);
        }



        //バトルステータスの状態で相図を変化
        private void BattleStatusUpdate()
        {
            // In Normal the item bar is active and the menu button shown; in every other status
            // items are disabled and the menu hidden. While autoAttack is on the menu button is
            // left as ButtonMessageReceiver set it.
            if (_battleStatus == BattleStatus.Normal)
            {
                BattleItemController.BattleItemActive();
                //バトルアイテムを使っている最中の時にはメニューボタンを表示しない
                if (autoAttack == false)
                {
                    _menuButton.SetActive(true);
                }
            }
            else
            {
                BattleItemController.BattleItemNoActive();
                if (autoAttack == false)
                {
                    _menuButton.SetActive(false);
                }
            }

            if (instance._battleStatus == BattleStatus.Normal && areaIsClear)
            {
                AutoBtn(true);
            }
        }


        /// <summary>
        /// バトル情報を取得して表示する
        /// </summary>
		/// <param name="battleInfo">バトル情報</param>
		/// <param name="friendData">フレンド情報</param>
		/// <param name="_rootObj"></param>
		public void Initalize(BattleInfo battleInfo, PlayerFriendData friendData, GameObject _rootObj)
        {
            // With a null battleInfo the master data is reloaded, the given root object is still
            // destroyed, and the method returns before any battle state is set.
            _friendData = friendData;
            if (battleInfo == null)
            {
                DApiAccess access = new DApiAccess();
                this.StartCoroutine(access.GetAllMasterData());
            }
            if (_rootObj != null)
            {
                Destroy(_rootObj.gameObject);
            }
            if (battleInfo == null)
            {
                return;
            }
            _battleInfo = battleInfo;
            // The stage request runs as a coroutine and its reply is handled in StageInfoReceiver,
            // which builds characters and enemies; the lines below prepare only the state that
            // does not need the reply, including the stage transaction the receiver reads.
            this.StartCoroutine(this.GetStageInfo());

            // Example: with clearAreaId 5, a battle in area 5 counts as cleared and one in area 6
            // does not.
            areaIsClear = checkAreaCleared(instance._battleInfo.battleAreaInfoData.areaId);
            AutoBtn(areaIsClear);

            activeTurn = TURN.PLAYER;
            _battleStageInfoTransaction = new BattleStageInfoTransaction();
            // Stages are numbered from 1; SetLimitCoin and SetLimitFood read
            // battleStageInfos[nowStage - 1], so stage 1 is index 0.
            _battleStageInfoTransaction.Init(1);
            _mainCollider.enabled = false;
            DropItem.ClearDropItem();
			// Gives every slot its z from its y before any character is placed.
			InitCharaZindex();
            playerAttackElapsedTime = 0;
            // No enemy is locked on yet, so this hides the target icon.
            targetIconOnOff(false);
            BattleStatusUpdate();

            this.InitEffectData();

            TapjoyUnity.Tapjoy.TrackEvent("Battle", "Begin", string.Format("Area{0}", battleInfo.no), null, 1);

            DropItem.ClearDropAnimation();

            this._clearAreaDialogOpen = false;
            skillMaxButton.SetActive(false);
        }

        /// <summary>
        /// Rewrites each slot's z from its y through GetCharaZIndex. Because z depends only on y, a
        /// second call gives the same values. FocusOnVector3 relies on each enemy slot's z equal to
        /// GetCharaZIndex of its y, or its loop could not reach the target.
        /// </summary>
        private void InitCharaZindex()
        {
			for (int i = 0; i < PlayerCharaPos.Length; ++i)
			{
				PlayerCharaPos[i] = GetCharaZIndex(PlayerCharaPos[i]);
			}

			for (int i = 0; i < EnemyCharaPos.Length; ++i)
			{
				EnemyCharaPos[i] = GetCharaZIndex(EnemyCharaPos[i]);
			}
        }

        /// <summary>
        /// Starts a fresh measurement record for this area with nothing cleared, no continues,
        /// status 0, and start and end time both set to now; the end time and status are
        /// overwritten when the battle is won or given up.
        /// </summary>
        private void InitEffectData()
        {
            this._effectBattleInfo = new EffectMeasureBattleInfo();
            this._effectBattleInfo.areaId = this._battleInfo.battleAreaInfoData.areaId;
            this._effectBattleInfo.clearStageNo = 0;
            this._effectBattleInfo.jewelCount = 0;
            this._effectBattleInfo.status = 0;
            this._effectBattleInfo.actDateTime = DinoDateTime.GetDinosaurPstTime();
            this._effectBattleInfo.endDateTime = this._effectBattleInfo.actDateTime;
        }

        void Update()
        {
            playerAttackElapsedTime += Time.deltaTime;
        }

        public void ResetPlayerAttackElapseTime()
        {
            playerAttackElapsedTime = 0;
        }

        /// <summary>
        /// Adds a new DApiAccess component on each call and names StageInfoReceiver as the method
        /// that gets the reply, so a retry after an error lands in the same receiver.
        /// </summary>
        private IEnumerator GetStageInfo()
        {
            DApiAccess cAccess = gameObject.AddComponent<DApiAccess>();
            cAccess.SetSendMsg(gameObject, "StageInfoReceiver");

            // API通信
            yield return StartCoroutine(cAccess.GetStageInfo(this._battleInfo.no));
        }

        /// <summary>
        /// 戦闘情報取得結果処理
        /// </summary>
		public void StageInfoReceiver(DApiAccessResult result)
        {
            // On success the reply's area values are copied one by one into the existing
            // _battleInfo rather than replacing it, so fields not listed here, such as
            // battleCount, keep the values passed to Initalize.
            if (result.code == DApiAccessResult.EnumResult.RECEV_OK)
            {
                BattleInfo dataBattleInfo = (BattleInfo)(result.apiObjData);
                // バトルエリア基本情報をセット
                this._battleInfo.masterBattleAreaInfo.coinMaxCount = dataBattleInfo.masterBattleAreaInfo.coinMaxCount;
                this._battleInfo.masterBattleAreaInfo.coinBonusMaxCount = dataBattleInfo.masterBattleAreaInfo.coinBonusMaxCount;
                this._battleInfo.masterBattleAreaInfo.foodMaxCount = dataBattleInfo.masterBattleAreaInfo.foodMaxCount;
                this._battleInfo.masterBattleAreaInfo.foodBonusMaxCount = dataBattleInfo.masterBattleAreaInfo.foodBonusMaxCount;
                this._battleInfo.masterBattleAreaInfo.bossDragonId = dataBattleInfo.masterBattleAreaInfo.bossDragonId;
                this._battleInfo.masterBattleAreaInfo.backGroundId = dataBattleInfo.masterBattleAreaInfo.backGroundId;
                this._battleInfo.masterBattleAreaInfo.coinDropRate = dataBattleInfo.masterBattleAreaInfo.coinDropRate;
                this._battleInfo.masterBattleAreaInfo.foodDropRate = dataBattleInfo.masterBattleAreaInfo.foodDropRate;
                this._battleInfo.masterBattleAreaInfo.overKillDropRate = dataBattleInfo.masterBattleAreaInfo.overKillDropRate;
                this._battleInfo.masterBattleAreaInfo.oneTurnDropRate = dataBattleInfo.masterBattleAreaInfo.oneTurnDropRate;

                this._battleInfo.masterBattleAreaInfo.battleCrystalDropRate = dataBattleInfo.masterBattleAreaInfo.battleCrystalDropRate;
                this._battleInfo.masterBattleAreaInfo.heartCrystalDropRate = dataBattleInfo.masterBattleAreaInfo.heartCrystalDropRate;

                this._battleInfo.masterBattleAreaInfo.crystalReductionRate = dataBattleInfo.masterBattleAreaInfo.crystalReductionRate;


                this._battleInfo.masterBattleAreaInfo.eggMaxCount = dataBattleInfo.masterBattleAreaInfo.eggMaxCount;
                this._battleInfo.masterBattleAreaInfo.eggDropRate = dataBattleInfo.masterBattleAreaInfo.eggDropRate;
                this._battleInfo.masterBattleAreaInfo.eggDropIDs = dataBattleInfo.masterBattleAreaInfo.eggDropIDs;
                this._battleInfo.masterBattleAreaInfo.eggDropRates = dataBattleInfo.masterBattleAreaInfo.eggDropRates;
                this._battleInfo.masterBattleAreaInfo.itemMaxCount = dataBattleInfo.masterBattleAreaInfo.itemMaxCount;
                this._battleInfo.masterBattleAreaInfo.itemDropRate = dataBattleInfo.masterBattleAreaInfo.itemDropRate;
                this._battleInfo.masterBattleAreaInfo.itemDropIDs = dataBattleInfo.masterBattleAreaInfo.itemDropIDs;
                this._battleInfo.masterBattleAreaInfo.itemDropRates = dataBattleInfo.masterBattleAreaInfo.itemDropRates;
                this._battleInfo.masterBattleAreaInfo.coinIconPerAmount = dataBattleInfo.masterBattleAreaInfo.coinIconPerAmount;
                this._battleInfo.masterBattleAreaInfo.foodIconPerAmount = dataBattleInfo.masterBattleAreaInfo.foodIconPerAmount;
                this._battleInfo.masterBattleAreaInfo.treasureMaxCount = dataBattleInfo.masterBattleAreaInfo.treasureMaxCount;
                this._battleInfo.masterBattleAreaInfo.treasureDropRate = dataBattleInfo.masterBattleAreaInfo.treasureDropRate;
                this._battleInfo.masterBattleAreaInfo.treasureDropIDs = dataBattleInfo.masterBattleAreaInfo.treasureDropIDs;
                this._battleInfo.masterBattleAreaInfo.treasureDropRates = dataBattleInfo.masterBattleAreaInfo.treasureDropRates;
                this._battleInfo.masterBattleAreaInfo.stoneMaxCount = dataBattleInfo.masterBattleAreaInfo.stoneMaxCount;
                this._battleInfo.masterBattleAreaInfo.stoneDropRate = dataBattleInfo.masterBattleAreaInfo.stoneDropRate;
                this._battleInfo.masterBattleAreaInfo.stoneDropIDs = dataBattleInfo.masterBattleAreaInfo.stoneDropIDs;
                this._battleInfo.masterBattleAreaInfo.stoneDropRates = dataBattleInfo.masterBattleAreaInfo.stoneDropRates;

                // バトルステージ情報をセット
                this._battleInfo.battleStageInfos = dataBattleInfo.battleStageInfos;
                this._battleInfo.battleSettingInfo = dataBattleInfo.battleSettingInfo;

                //コンボ/クリティカルの要因を取得
                Character.SetBattleComboAttack(dataBattleInfo.battleSettingInfo.battleComboAttack);
                // Combo and critical settings are stored statically on Character before any
                // character is built or attacks.
                Character.SetBattleCriticalAttack(dataBattleInfo.battleSettingInfo.battleCriticalAttack);

                // プレイヤー初期化
                this.PlayerInstance();
                // 敵初期化
                this.EnemyInstance();

                // 敵を選択状態に
                this.ChoiseEnemy(null);
                // With no lock-on yet, every board's advantage icon is set to the neutral rate 1;
                // this needs the players and enemies built just above.
                SetLockOnEnemyAttribute(null, false);

                // ステージ通過状況ゲージ初期化
                this.stageInfoProgress.Initialize(
                    this._battleInfo.battleStageInfos.Length,
                    this._battleInfo.battleAreaInfoData.areaId,
                    () => { FinishStageAnime(); });
                // The gauge is prepared with the stage count and FinishStageAnime as its end
                // callback, then hidden until StageProgress shows and plays it.
                this.stageInfoProgress.gameObject.SetActive(false); // isActiveは操作しない

                //ハートクリスタルのドロップ率を初期化
                HeartCrystal.SetDropRate((float)this._battleInfo.masterBattleAreaInfo.heartCrystalDropRate);
                // Both crystal drop rates start at the area values; ReSettingDropRate lowers them
                // each player turn, and Continue and ButtleWin restore them.
                ButtleCrystal.SetDropRate((float)this._battleInfo.masterBattleAreaInfo.battleCrystalDropRate);


                // ドロップリソース初期化
                Coin.SetNowCoin(0);
                // Counters restart at zero and the caps come from the current stage, which the
                // transaction must already hold.
                Food.SetNowFood(0);
                this.SetLimitCoin();
                this.SetLimitFood();
                this.SetItemSetting();

                SoundManager.PlayBGM(SoundManager.MUSIC_TYPE.BATTLE_1);

                // Counts one battle toward NUM_BATTLE goals.
                GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BATTLE, 0, 1);

				// スタージ背景を設定 =======
				this.SetBattleBg( this._battleInfo.masterBattleAreaInfo.backGroundId );				
				//==========================
                DApiAccess cApiAccess = gameObject.AddComponent<DApiAccess>();
                // Reports which helper was brought into this battle; the friend's bring time is
                // then stamped locally.
                this.StartCoroutine(cApiAccess.SetBattleBringInfo(DApiReceiverData.playerData.playerNo, this._friendData.friendId));
//-------3.15フレンド機能化
                this._friendData.battleBringDateTime = DinoDateTime.GetDinosaurPstTime();
                // The loading screen is removed only after everything above is built.
                this.StartCoroutine(this.MainPageEnabled());
            }
            else
            {
                // エラーの場合
                this.SetOKDinalog(Dialog.ICON_TYPE.Exclamation, Localization.Get("NetworkTitle"), Localization.Get("TryAgainReceptionText"));
            }

            // The drop counters on screen are zeroed on both the success and the error path.
            DropUIBar.SetFood(0);
            DropUIBar.SetCoin(0);
            DropUIBar.SetEgg(0);
            DropUIBar.SetTreasure(0);
            DropUIBar.SetStone(0);


			// Player data is saved at battle start, except during the tutorial.
			if (TutorialController.InTutorialNow() == false)
			{
				AccountManager.SendPlayerData(null, AccountManager.PlayerDataSaveMode.Normal);
			}

        }
        //アラート画面表示
        private void SetOKDinalog(Dialog.ICON_TYPE type, string title, string ward)
        {

            // The dialog's panel uses an explicit render queue starting at 4500, so it draws after
            // panels with lower queues; its OK button calls RetryGetStageInfo, which repeats the
            // stage request.
            GameObject dialog = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
            SetDialogPostion(dialog);
            UIPanel panel = dialog.GetComponent<UIPanel>();
            panel.renderQueue = UIPanel.RenderQueue.Explicit;
            panel.startingRenderQueue = 4500;


            dialog.GetComponent<AlertBt1Dialog>().Initalize(
                type, title, ward, Dialog.Page_Kind.MAIN, RetryGetStageInfo, true, "OK");
        }
        //ボタンを押したあとの処理
        private void RetryGetStageInfo()
        {
            // The retry runs as a coroutine because GetStageInfo yields on the API call.
            this.StartCoroutine(this.RetryGetStageInfoMain());
    }

        private IEnumerator RetryGetStageInfoMain()
        {
            yield return this.StartCoroutine(this.GetStageInfo());
        }
        /// <summary>
        /// Parents a dialog to the battle object and resets its local scale and position so it sits
        /// at the battle's origin.
        /// </summary>
        public void SetDialogPostion(GameObject setObject)
        {
            setObject.transform.parent = gameObject.transform;
            setObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            setObject.transform.localRotation = new Quaternion(0, 0, 0, 0);
            setObject.transform.localPosition = new Vector3(0, 0, 0);
        }

        /// <summary>
        /// The coin cap for the current stage is the area maximum scaled by the stage percentage.
        /// Example: coinMaxCount 200 and a stage coinDropRate of 25 give 200 × 0.25 = 50; the int
        /// cast drops the fraction, so 25 percent of 30 gives 7.
        /// </summary>
        private void SetLimitCoin()
        {
            float limitCoin = (float)this._battleInfo.masterBattleAreaInfo.coinMaxCount;
            float coinDropRate = (float)(this._battleInfo.battleStageInfos[this._battleStageInfoTransaction.nowStage - 1].coinDropRate / 100.0);
			limitCoin *= coinDropRate;
            Coin.SetLimitCoin((int)limitCoin);
        }

        /// <summary>
        /// Same as SetLimitCoin for food: foodMaxCount times the stage foodDropRate over 100,
        /// truncated to int.
        /// </summary>
        private void SetLimitFood()
        {
            float limitFood = (float)this._battleInfo.masterBattleAreaInfo.foodMaxCount;
            float foodDropRate = (float)(this._battleInfo.battleStageInfos[this._battleStageInfoTransaction.nowStage - 1].foodDropRate / 100.0);
			limitFood *= foodDropRate;
            Food.SetLimitFood((int)limitFood);
        }

        /// <summary>
        /// Waits EnemyAttackInterval seconds, then lets NowLoading hide the loading screen.
        /// </summary>
        public IEnumerator MainPageEnabled()
        {
            yield return new WaitForSeconds(EnemyAttackInterval);
            yield return this.StartCoroutine(NowLoading.DisableNowLoading());
        }
        public IEnumerator MainPageDisabled()
        {
            yield return this.StartCoroutine(NowLoading.EnableNowLoading(false));
        }

        /// <summary>
        /// ゲーム失敗
        /// </summary>
        public static void GiveUp(bool gameOver = false)
        {
            // Does nothing when no battle exists. Status 3 marks a game over and 2 a give-up in
            // the measurement record, which is sent before the analytics events and the page
            // change.
            if (instance != null)
            {
                int status;
                if (gameOver)
                {
                    status = 3; // Failでゲームオーバー
                }
                else
                {
                    status = 2; // Give up
                }
                instance._effectBattleInfo.status = status;
                instance._effectBattleInfo.endDateTime = DinoDateTime.GetDinosaurPstTime();
                EffectMeasureManager.AddBattleInfo(instance._effectBattleInfo);

                TapjoyUnity.Tapjoy.TrackEvent("Battle", "Lose", String.Format("Area{0}", instance._effectBattleInfo.areaId), null, 1);
                TapjoyUnity.Tapjoy.TrackEvent("Battle", "Adventure", String.Format("Area{0}", instance._effectBattleInfo.areaId), "Lose", "Lose", 1);
                
                // The static turn counter is reset so the next battle starts counting from zero.
                Player.countTurn = 0;
                Debug.Log(" reset countTurn when give up");

                TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.BattleLose, true);
                instance.StartCoroutine(instance.SetAdventurePage());
            }
        }

        /// <summary>
        /// Runs once per battle because of isOnGameClear. It records nowStage - 1 as the cleared
        /// stage with status 1, sends the record and events, removes the win particles, then opens
        /// either the friend request dialog, which opens the adventure page itself, or the
        /// adventure page directly.
        /// </summary>
        public void OnGameClear(bool clearAreaDialogOpen)
        {
            if (this.isOnGameClear)
            {
                return;
            }
            // エリアクリアダイアログを開くかどうかを保持しておく
            this._clearAreaDialogOpen = clearAreaDialogOpen;

            this.isOnGameClear = true;
            instance._effectBattleInfo.clearStageNo = instance._battleStageInfoTransaction.nowStage - 1;

            instance._effectBattleInfo.status = 1;
            instance._effectBattleInfo.endDateTime = DinoDateTime.GetDinosaurPstTime();
            //---------------------
            EffectMeasureManager.AddBattleInfo(instance._effectBattleInfo);

            TapjoyUnity.Tapjoy.TrackEvent("Battle", "Win", String.Format("Area{0}", instance._effectBattleInfo.areaId), null, 1);
            TapjoyUnity.Tapjoy.TrackEvent("Battle", "Adventure", String.Format("Area{0}", instance._effectBattleInfo.areaId), "Win", "Win", 1);
            AppsFlyerManager.TrackEvent("area_clear", instance._effectBattleInfo.areaId.ToString(), 1);
            // Area 10 sends one extra pair of events.
            if (instance._effectBattleInfo.areaId == 10)
            {
                AppsFlyerManager.TrackEvent("area_clear_10", "1", 1);
                FirebaseManager.LogEvent("area_clear_10");
            }
            
			this.DelEmitLevelUpParticle();
            // If the helper is no friend yet, the friend request dialog is shown first, and it opens
            // the adventure page itself.
            if(this._friendData.status == PlayerFriendStatus.Denial)
            {
                this.StartCoroutine(this.SetFriendApplication());
                NowLoading.SetLoadingDragon(false, false);
            }
            else
            {
                this.StartCoroutine(this.SetAdventurePage());
            }
        }

        /// <summary>
        /// Handles the end of the general server data refresh started by CallbackSetNetErrorDinalog
        /// and unsubscribes first so one refresh triggers it once. On success it plays the win
        /// particles and goes on as OnGameClear does; on failure it shows the error dialog again,
        /// whose OK button starts another refresh, so the cycle repeats until a refresh succeeds.
        /// </summary>
        private void CallbackGeneralServerData(bool result)
        {
            BackgroundTask.GeneralServerDataEnd -= this.CallbackGeneralServerData;
            {
                NowLoading.SetLoadingDragon(false, false);
//-------3.15ダイアログ背景
                this._backBg.SetActive(false);

                if (result)
                {
                    this.StartCoroutine(this.EmitLevelUpParticle());
                    if(this._friendData.status == PlayerFriendStatus.Denial)
                    {
                        this.StartCoroutine(this.SetFriendApplication());
                        NowLoading.SetLoadingDragon(false, false);
                    }
                    else
                    {
                        this.StartCoroutine(this.SetAdventurePage());
                    }
                }
                else
                {
                    this.SetNetErrorDinalog(Dialog.ICON_TYPE.Exclamation, Localization.Get("NetworkTitle"), Localization.Get("TryAgainReceptionText"));
                }
            }
        }

        /// <summary>
        /// Error dialog for the refresh; unlike SetOKDinalog it keeps the panel's own render queue
        /// and uses the BATTLE page kind.
        /// </summary>
        private void SetNetErrorDinalog(Dialog.ICON_TYPE type, string title, string ward)
        {
            GameObject dialog = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
            SetDialogPostion(dialog);
            dialog.GetComponent<AlertBt1Dialog>().Initalize(
                type, title, ward, Dialog.Page_Kind.BATTLE, this.CallbackSetNetErrorDinalog, true);
        }

        /// <summary>
        /// Subscribes before starting the refresh so its completion is not missed, shows the dialog
        /// backdrop and the loading dragon while waiting, and removes any win particles still
        /// running.
        /// </summary>
        private void CallbackSetNetErrorDinalog()
        {
            BackgroundTask.GeneralServerDataEnd += this.CallbackGeneralServerData;
            BackgroundTask.GeneralServerData();
//-------3.15ダイアログ背景
            this._backBg.SetActive(true);
            NowLoading.SetLoadingDragon(true, false);
			this.DelEmitLevelUpParticle();
        }

        /// <summary>
        /// Waits one frame, then opens the friend request dialog under the camera at zero scale;
        /// the dialog calls OpenAdventurePage with its result.
        /// </summary>
        public IEnumerator SetFriendApplication()
        {
            yield return null;
            GameObject go = Instantiate(Resources.Load("Prefab/Dialog/FriendApplication")) as GameObject;
            go.transform.parent = this._camera.transform;
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.zero;
            go.GetComponent<FriendApplication>().Initalize(this.gameObject, this._friendData, this.OpenAdventurePage);
        }

        /// <summary>
        /// Requests the win placement only outside the tutorial and passes the dialog result on to
        /// SetAdventurePage.
        /// </summary>
        public void OpenAdventurePage(bool okFlag)
        {
            if (TutorialController.InTutorialNow() == false)
            {
                TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.BattleWin, true);
            }
            this.StartCoroutine(this.SetAdventurePage(okFlag));
		}

        /// <summary>
        /// Shows the loading screen itself and sets pageDisabled so SetAdventurePage will not show
        /// it again, waits two more frames, then asks for the player's goals; the reply reaches
        /// MDataReceiver through the name given to SetSendMsg.
        /// </summary>
        private IEnumerator GetUserMasterGoal()
        {
            this.pageDisabled = true;
			yield return this.StartCoroutine(this.MainPageDisabled());
			yield return null;
			yield return null;
			DApiAccess cApiAccess = gameObject.AddComponent<DApiAccess>();
			cApiAccess.SetSendMsg(this.gameObject, "MDataReceiver");

			yield return this.StartCoroutineAsync(cApiAccess.GetUserMasterGoal(PlayerPrefs.GetInt("SAVE_PLAYER_ID"), DApiReceiverData.playerData.clearAreaId, CalcPlayerLv.CalcLv(DApiReceiverData.playerData.totalExp)));
        }

        /// <summary>
        /// Merges the received goals into the player data, refreshes the active goal list and opens
        /// the adventure page.
        /// </summary>
        private void MDataReceiver(DApiAccessResult result)
        {
            DebugPlayMode.Log("AreaLevelUpDialog data end ");

			DinoDataInit.AppendPlayerGoalInfos();
            GoalsDirector.SetActiveGoalList();
            this.StartCoroutine(this.SetAdventurePage());
        }

        /// <summary>
        /// アドベンチャーページを表示するための設定を行うメソッド
        /// 任意のSceneで使用できるように、汎用的な実装にしました。
        /// </summary>
        /// <returns></returns>
        public IEnumerator SetAdventurePage(bool enableGetHelperList = false)
        {
			// The loading screen is shown here unless GetUserMasterGoal already did it; the
			// adventure page is then created at the origin and given this battle object and the
			// saved dialog flag.
			if( this.pageDisabled == false )
			{
				yield return this.StartCoroutine(this.MainPageDisabled());
			}
            FriendUtil.SetEnableGetHelperList( true );
            
			GameObject go = Instantiate(Resources.Load("Prefab/Adventure/Adventure")) as GameObject;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            go.GetComponent<AdventureGUI>().Init(this.gameObject, true, this._clearAreaDialogOpen);
		}


        /// <summary>
        /// ゲーム続行処理
        /// </summary>
        public static void Continue()
        {
            // Continuing after a loss: the status returns to Normal, every player is revived and
            // then healed with Heal(status.hp), every board is re-enabled and its paralysis
            // hidden, crystal rates return to the area values and jewelCount goes up by one per
            // continue.
            instance._battleStatus = BattleStatus.Normal;
            instance.BattleStatusUpdate();
            //プレイヤーを復帰させる
            foreach (Player player in instance.playeres)
            {
                player.Resurrection();
                player.Heal(player.status.hp);
            }
            foreach (CharacterBoard board in instance.boardes)
            {
                board.SetActive(true);
                board.HideParalysis();
            }

			//ハートクリスタルのドロップ率を初期化
			HeartCrystal.SetDropRate((float)instance._battleInfo.masterBattleAreaInfo.heartCrystalDropRate);
			ButtleCrystal.SetDropRate((float)instance._battleInfo.masterBattleAreaInfo.battleCrystalDropRate);

            instance._effectBattleInfo.jewelCount++;

			// Boss music plays again when the current stage is the boss stage, where battleCount
			// equals nowStage, the same test FinishStageAnime uses.
			if (instance._battleInfo.masterBattleAreaInfo.battleCount == instance._battleStageInfoTransaction.nowStage)
			{
				SoundManager.PlayBGM(SoundManager.MUSIC_TYPE.BATTLE_BOSS_1);
			}
			else
			{

				SoundManager.PlayBGM(SoundManager.MUSIC_TYPE.BATTLE_1);
			}

			// Auto mode restarts attacking at once, and buffs on all living characters are
			// cleared.
			if (instance.autoAttack == true)
			{
				PlayersAutoAttack();
			}
            instance.AllResetBuffPlayers();
            instance.AllResetBuffEnemies();
        }

        /// <summary>
        /// Greys out every board whose name label equals the player's status name; two members with
        /// the same name would both be affected.
        /// </summary>
        private void disableCharacterBoardOf(Player player)
        {
            foreach (CharacterBoard board in instance.boardes)
            {
                if (player.status.name == board.charaName.text)
                {
                    board.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Counterpart of disableCharacterBoardOf with the same name matching.
        /// </summary>
        private void enableCharacterBoardOf(Player player)
        {
            foreach (CharacterBoard board in instance.boardes)
            {
                if (player.status.name == board.charaName.text)
                {
                    board.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Ignored after all enemies are dead. The board's index picks the player because playeres
        /// and boardes share indices; a board not in the list gives -1 and only the status changes.
        /// If the chosen target already reports IsPreDead and nothing is locked on, a fresh target
        /// is sought; when none is found the attack still goes to the original target.
        /// </summary>
        public void SelectAttack(CharacterBoard select)
        {
            if (_battleStatus == BattleStatus.EnemyAllDead)
            {
                return; //全滅の時は何もしない
            }

            _battleStatus = BattleStatus.PlayerAttacking;
            BattleStatusUpdate();
            int number = boardes.IndexOf(select);
            if (number >= 0)
            {
                Enemy target = ChoiseEnemy();
                if ((target.IsPreDead() == true) && (SearchTargetEnemy() == null))
                {
                    Enemy retryTarget = RetryChoiseEnemy();
                    if (retryTarget != null)
                    {
                        playeres[number].NormalAttack(retryTarget);
                    }
                    else
                    {
                        playeres[number].NormalAttack(target);
                    }
                }
                else
                {
                    playeres[number].NormalAttack(target);
                }
            }
        }

        /// <summary>
        /// 選択したキャラのスキル攻撃を行う
        /// </summary>
        /// <param name="select"></param>
        public void SelectSkill(CharacterBoard select)
        {
            // Also ignored after all enemies are dead. In auto mode only the status changes;
            // manually the gauge is emptied, the board is redrawn from the new status and the
            // skill attack starts.
            if (_battleStatus == BattleStatus.EnemyAllDead)
            {
                // 全滅の時は何もしない
                return;
            }

            _battleStatus = BattleStatus.PlayerAttacking;
            BattleStatusUpdate();
            int number = boardes.IndexOf(select);
            if (number >= 0)
            {
                if (instance.autoAttack == false)
                {
                    playeres[number].ResetBB(); // bbを0にして、ゲージを0にします

                    boardes[number].Initalize(playeres[number].status, playeres[number].GetPlaceNo());
                    playeres[number].SkillAttack();
                }
            }
        }

        /// <summary>
        /// 選択したキャラのガルド処理を行う
        /// </summary>
        /// <param name="select"></param>
        public void SelectGarud(CharacterBoard select)
        {
            // A guard counts as an action: actionCount goes up, SetGuard runs and an effect plays
            // above the player. The tapped board is greyed even when it is not in the list, and
            // FinishPlayerActionReceiver is called at once so the turn can end if this was the
            // last member to act.
            _battleStatus = BattleStatus.PlayerAttacking;
            BattleStatusUpdate();
            int number = boardes.IndexOf(select);
            if (number >= 0)
            {
                if (instance.autoAttack == false)
                {
                    playeres[number].actionCount++;
                    playeres[number].SetGuard();

                    Vector3 effectPos = this.playeres[number].gameObject.transform.localPosition;
                    effectPos = new Vector3(effectPos.x, effectPos.y + Character.NORMAL_ATTACK_Y, effectPos.z);
                    EffectObjectManager.PlayEffect(effectPos, EffectObjectManager.EffctKind.GuardEffect);
                }
            }
            select.SetActive(false);

            FinishPlayerActionReceiver();
        }

		/// <summary>
		/// Returns the enemy normal attacks should hit. A dead enemy passed in is unselected and
		/// the target cleared, remembering whether it was locked on. An existing target is kept
		/// while locked on or alive. Otherwise enemies are scanned by place number in
		/// PlayerAttackOrder 1, 5, 4, 3, 2, 6 and the first living one becomes the target,
		/// inheriting the lost lock-on. Example: place 1 dead and place 5 alive picks place 5. With
		/// none alive the current targetEnemy is returned, null after a dead enemy was passed.
		/// </summary>
		public Enemy ChoiseEnemy(Enemy deadEnemy = null)
		{
			bool isLockon = false;

			if (deadEnemy != null)
			{
				if (deadEnemy.select == Enemy.SELECT.LOCKON)
				{
					isLockon = true;
				}
				deadEnemy.UnselectTarget();
				targetEnemy = null;
			}

			if (targetEnemy == null)
			{
			}
			else if (targetEnemy.select == Enemy.SELECT.LOCKON)
			{
				bottomManager.SetTargetEnemyInfo(targetEnemy);
				return targetEnemy;
			}
			else if (targetEnemy.dead == false)
			{
				bottomManager.SetTargetEnemyInfo(targetEnemy);
				return targetEnemy;
			}

			foreach (int placeNo in PlayerAttackOrder)
			{
				for (int j = 0; j < enemies.Count; ++j)
				{
					if (placeNo == enemies[j].GetPlaceNo())
					{
						if (enemies[j].dead == false)
						{
							targetEnemy = enemies[j];
							if (isLockon)
							{
								targetEnemy.select = Enemy.SELECT.LOCKON;
								SetLockOnEnemyAttribute(targetEnemy, false);
							}
							bottomManager.SetTargetEnemyInfo(targetEnemy);
							return enemies[j];
						}

					}
				}
			}

            return targetEnemy;
        }

        /// <summary>
        /// Same scan as ChoiseEnemy but also skips enemies whose IsPreDead is true; a hit becomes
        /// the target and is shown at the bottom, and when every enemy is dead or IsPreDead it
        /// returns null and leaves targetEnemy unchanged.
        /// </summary>
        public Enemy RetryChoiseEnemy()
        {
            Enemy retryTarget = null;

            foreach (int placeNo in PlayerAttackOrder)
            {
                for (int j = 0; j < enemies.Count; ++j)
                {
                    if (placeNo == enemies[j].GetPlaceNo())
                    {
                        if ((enemies[j].dead == false) && (enemies[j].IsPreDead() == false))
                        {
                            targetEnemy = enemies[j];
                            bottomManager.SetTargetEnemyInfo(targetEnemy);
                            retryTarget = enemies[j];
                            return retryTarget;
                        }
                    }

                }
            }

            return retryTarget;
        }

        // 接触した敵を攻撃対象に設定
        public void SetTargetEnemy(Enemy select)
        {
			// The tapped enemy becomes the target; a different previous target is unselected
			// first, and tapping the current target calls SelectTarget on it again.
			if (targetEnemy == null)
			{
				targetEnemy = select;
				select.SelectTarget();
				bottomManager.SetTargetEnemyInfo(select);
			}
			else
			{
				if (targetEnemy == select)
				{
					select.SelectTarget();
				}
				else
				{
					targetEnemy.UnselectTarget();
					targetEnemy = select;
					select.SelectTarget();
				}
				bottomManager.SetTargetEnemyInfo(select);
			}
        }

        /// <summary>
        /// Unselects every enemy but leaves targetEnemy as it is.
        /// </summary>
        public void AllTargetEnemyClear()
        {
            foreach (Enemy enemy in enemies)
            {
                if (enemy != null)
                {
                    enemy.UnselectTarget();
                }
            }
        }

        /// <summary>
        /// プレイヤーのターン終了時に呼び出す
        /// </summary>
        public static void FinishPlayerActionReceiver()
        {
            // Victory needs every enemy down and no living player still mid-attack. Players who
            // never acted (WAIT) do not block it.
            if (instance.AllEnemyDeadCheck() == true && TernCheck(instance.playeres.ToArray(), true))
            {
					// Starting ButtleWin here ends the turn flow, and the enemy turn is not
					// started.
					instance.StartCoroutine(instance.ButtleWin());
					CharacterBoard.InitTabCount();
            }
            else if (TernCheck(instance.playeres.ToArray()) == true)
            {
                // Every player is done: the turn counter rises, the status turns to
                // EnemyAttacking, end-of-player-turn buffs count down and dropped items start
                // moving. A second coroutine runs beside it and waits for the drop area to empty
                // before EnemiesAttack, at most about 8.6 seconds even if items never leave.
                Player.countTurn++;
                DebugPlayMode.Log("Player.countTurn from manager: " + Player.countTurn);
                DebugPlayMode.Log("味方が全員行動終わった");
                //全て攻撃終えていたら
                instance._battleStatus = BattleStatus.EnemyAttacking;
                instance.BattleStatusUpdate();
                instance.FinishPlayerDecrementBuff();
                DebugPlayMode.Log("FinishPlayerActionReceiverのMoveDropItem前");
                instance.StartCoroutine(instance.MoveDropItem());
                Action waitdropcompleteEnemyTurn = EnemiesAttack;
                instance.StartCoroutine(instance.MoveDropItemTimer(waitdropcompleteEnemyTurn));
				instance._battleStageInfoTransaction.nowTurn++;
                instance.ReSettingDropRate();
				CharacterBoard.InitTabCount();
            }
            else
            {
                DebugPlayMode.Log("None finish player tern");
            }
        }

        /// <summary>
        /// Lowers both crystal drop rates by the area's reduction once per player turn. Example:
        /// rate 30 and reduction 5 give 25 after the first turn and 20 after the second; ButtleWin
        /// and Continue restore the area values.
        /// </summary>
        private void ReSettingDropRate()
        {
            float nowCrystalRate = HeartCrystal.GetDropRate();
            nowCrystalRate -= (float)_battleInfo.masterBattleAreaInfo.crystalReductionRate;
            HeartCrystal.SetDropRate(nowCrystalRate);

            nowCrystalRate = ButtleCrystal.GetDropRate();
            nowCrystalRate -= (float)_battleInfo.masterBattleAreaInfo.crystalReductionRate;
            ButtleCrystal.SetDropRate(nowCrystalRate);
        }


        /// <summary>
        /// 敵のターン終了時に呼び出す
        /// </summary>
        public static void FinishEnemyActionReceiver()
        {
            // Runs the end of the enemy turn only once every enemy is dead, FINISH or GUARD.
            // Players are checked for death first, then the status returns to Normal, ResetTern
            // prepares the next player turn and end-of-enemy-turn buffs count down; auto mode
            // attacks again after the drop area empties, and both tutorials get a chance to show
            // their next step.
            if (TernCheck(instance.enemies.ToArray()) == true)
            {
                Debug.Log("Enemy Tern Finish");
                PlayerDeadCheck();

                instance._battleStatus = BattleStatus.Normal;
                instance.BattleStatusUpdate();

                ResetTern();
                instance.FinishEnemyDecrementBuff();
                if (instance.autoAttack == true)
                {
                    Action waitdropcompletePlayerTurn = PlayersAutoAttack;
                    instance.StartCoroutine(instance.MoveDropItemTimer(waitdropcompletePlayerTurn));
                }

                instance.CheckTutorial();
                instance.CheckAndStartBattleItemTutorial();
            }
            else
            {
                Debug.Log("None finish Enemy tern");
            }
        }

        /// <summary>
        /// ターン開始時の敵死亡カウント初期化
        /// </summary>
        public static void EnemyDeadCheck()
        {
			// Enemy death checks wait until no player is in the ATTACK state; they run over an
			// array copy, so list changes during DeadCheck do not disturb the loop.
			if (AllPlayerActioning() == true)
			{
				Enemy[] tmpEnemies = instance.enemies.ToArray();
				foreach (Enemy chara in tmpEnemies)
				{
					chara.DeadCheck();
				}
			}
        }

        /// <summary>
        /// Reads the coin drop values straight from the character's status.
        /// </summary>
        public int getCoinDropEnemy(Character enemy)
        {
            return enemy.status.coinDropMax;
        }

        public double getCoinDropRateEnemy(Character enemy)
        {
            return enemy.status.coinDropRate;
        }

        /// <summary>
        /// プレイヤーの死亡判定
        /// </summary>
        public static void PlayerDeadCheck()
        {
            // Runs DeadCheck on every player over an array copy; FinishEnemyActionReceiver calls
            // this before the status returns to Normal.
            Player[] tmpPlayers = instance.playeres.ToArray();
            foreach (Player chara in tmpPlayers)
            {
                chara.DeadCheck();
            }
        }

        /// <summary>
        /// Redraws the player's board by shared index, and a paralyzed player's board is greyed
        /// with the paralysis mark. The player must be in playeres, or IndexOf gives -1 and the
        /// board lookup throws.
        /// </summary>
        public static void ChangePlayerStatus(Player player)
        {
            int index = instance.playeres.IndexOf(player);
            instance.boardes[index].Initalize(player.status, player.GetPlaceNo());

            if (player.CheckBuffDebuffActive(BuffController.BuffDeBuffMark.DebuffParalysis) == true)
            {
                instance.boardes[index].SetActive(false);
                instance.boardes[index].ShowParalysis();
            }
        }

        /// <summary>
        /// True when no player is in ATTACK; an empty party also gives true.
        /// </summary>
        public static bool AllPlayerActioning()
        {
            foreach (Player player in instance.playeres)
            {
                if (player.action == Character.ATTACK_STATE.ATTACK)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Once EnemyAllDead is set, later deaths return at once without retargeting. Otherwise the
        /// status is set when AllEnemyDeadCheck finds no Normal enemy, and ChoiseEnemy then moves
        /// the target off the dead enemy.
        /// </summary>
        public static void DeadEnemyReceiver(Enemy deadEnemy)
        {
            if (instance._battleStatus == BattleStatus.EnemyAllDead)
            {
                return;//もう全滅と判断している
            }

            if (instance.AllEnemyDeadCheck() == true)
            {
                instance._battleStatus = BattleStatus.EnemyAllDead; //全滅と判定
                Debug.Log("AllEnemyDeadCheck 敵全滅と判定");
            }

            instance.ChoiseEnemy(deadEnemy);
        }

        /// <summary>
        /// Counts living players by abnormalStatus and shows the leave mark on each dead member's
        /// board. When none are left the status becomes PlayerAllDead, which makes later calls
        /// return at once, and ButtleLose starts.
        /// </summary>
        public static void DeadPlayerReceiver(Player deadPlayer)
        {
            if (instance._battleStatus == BattleStatus.PlayerAllDead)
            {
                return;//もう全滅と判断している

            }

            int aliveCount = 0;
            foreach (Player player in instance.playeres)
            {
                if (player.status.abnormalStatus == Character.AbnormalStatus.Deaded)
                {
                    int index = instance.playeres.IndexOf(player);
                    instance.boardes[index].ShowLeave();
                }
                else
                {
                    aliveCount++;
                }
            }
            if (aliveCount == 0)
            {
                instance._battleStatus = BattleStatus.PlayerAllDead; //生きているプレイヤーが１人でもいるかどうか
                instance.StartCoroutine(instance.ButtleLose());
            }
            else
            {
                Debug.Log("生存者有り");
            }
        }

        /// <summary>
        /// Loss sequence: a one second pause, the music fade, the lose sound and caption, then the
        /// game over panel under the camera. The status turns to GameOver only after the panel is
        /// built, and BattleStatusUpdate then disables items and, unless auto mode is on, hides the
        /// menu.
        /// </summary>
        private IEnumerator ButtleLose()
        {
            yield return new WaitForSeconds(1);
            // BGM があればフェードアウト
            yield return this.StartCoroutine(SoundManager.FadeOutBGM(0.2f, 0));
            SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_LOSE, false);

            WinCaption win = WinCaption.Create(WinCaption.KIND.LOSE, _camera.gameObject.transform, new Vector3(0f, 249f, 0));
            yield return this.StartCoroutine(win.EPlay(WinCaption.KIND.LOSE));
            Destroy(win.gameObject);

            GameObject statusPanel = Instantiate(Resources.Load("Prefab/Battle/Gameover")) as GameObject;
            statusPanel.transform.parent = _camera.transform;
            statusPanel.transform.localPosition = new Vector3(0f, 0f, 0f);
            statusPanel.transform.localRotation = Quaternion.identity;
            statusPanel.transform.localScale = new Vector3(1f, 1f, 1f);
            GameOver.Initalize();
            _battleStatus = BattleStatus.GameOver;
            Player.countTurn = 0;
            Debug.Log("reset countTurn: 0");

            BattleStatusUpdate();
        }

        /// <summary>
        /// Updates the type-advantage icons for a target. With no enemy, no status or off set, the
        /// icon is hidden and all boards show the neutral rate 1. Otherwise board i shows
        /// Attribute.AttackRate of player i's attribute against the enemy's, which depends on
        /// playeres and boardes sharing indices.
        /// </summary>
        public static void SetLockOnEnemyAttribute(Enemy enemy, bool off)
        {
            if (enemy == null || enemy.status == null)
            {
                TargetIcon(enemy, false);
                foreach (CharacterBoard board in instance.boardes)
                {
					board.SetAdvantageIcon(1);
                }
            }
            else
            {
                //攻撃属性
                DinosaurLib.EnumDinosaurAttribute eAttri = (DinosaurLib.EnumDinosaurAttribute)Dinosaur.GetAttributeId(enemy.status.charaNo);

                if (off)
                {
                    TargetIcon(enemy, false);
                    foreach (CharacterBoard board in instance.boardes)
                    {
						board.SetAdvantageIcon(1);
                    }
                }
                else
                {
                    TargetIcon(enemy, true);
                    float rate = 0.0f;
                    for (int i = 0; i < instance.playeres.Count; ++i)
                    {
                        DinosaurLib.EnumDinosaurAttribute eAttriPlayer =
                            (DinosaurLib.EnumDinosaurAttribute)Dinosaur.GetMasterData(instance.playeres[i].status.charaNo).dinosaurAttributeId;

                        rate = Attribute.AttackRate(eAttriPlayer, eAttri);
                        instance.boardes[i].SetAdvantageIcon(rate);
                    }
                }
            }
        }

        /// <summary>
        /// ターゲット表示処理
        /// </summary>
        /// <param name="enemy"></param>
        public static void TargetIcon(Enemy enemy, bool on)
        {
			// Places the icon 30 units above the enemy; enemy must not be null when on is true.
			if (on)
			{
				Vector3 pos = enemy.gameObject.transform.localPosition;
				pos = new Vector3(pos.x, pos.y + 30f, pos.z);
				instance.targetIcon.gameObject.transform.localPosition = pos;
				instance.targetIcon.enabled = true;
			}
			else
			{
				instance.targetIcon.enabled = false;
			}
        }

        /// <summary>
        /// The icon can be shown only when some enemy is locked on; with no lock-on it stays
        /// hidden. Turning it on also refreshes the advantage icons for targetEnemy, and turning it
        /// off resets them to neutral.
        /// </summary>
        private void targetIconOnOff(bool on)
        {
			if (SearchTargetEnemy() == null)
			{
				targetIcon.enabled = false;
			}
			else
			{
				targetIcon.enabled = on;
				if (on)
				{
					SetLockOnEnemyAttribute(targetEnemy, false);
				}
				else
				{
					SetLockOnEnemyAttribute(null, false);
				}
			}
        }

		/// <summary>
		/// Returns the first enemy in list order whose select is LOCKON, skipping null entries, or
		/// null when none is.
		/// </summary>
		public Enemy SearchTargetEnemy()
		{
			Enemy retEnemy = null;

			foreach (Enemy enemy in enemies)
			{
				if (enemy == null)
				{
					continue;
				}
				else if (enemy.select == Enemy.SELECT.LOCKON)
				{
					retEnemy = enemy;
					break;//決まった
				}
			}
			return retEnemy;
		}

        /// <summary>
        /// 攻撃が終わったかどうかの判定
        /// action == FINISHかdead判定ならtrueを返す
        /// </summary>
        /// <param name="charaes"></param>
        /// <returns></returns>
        private static bool TernCheck(Character[] charaes, bool wait = false)
        {
            // A character counts as done when it is dead, FINISH or GUARD. With wait=true, WAIT,
            // meaning not yet acted, is also accepted. Any other state, such as ATTACK, returns
            // false. An empty array returns true.
            foreach (Character chara in charaes)
            {
                // Example: players in FINISH, dead and WAIT give false with wait false and true
                // with wait true.
                if (chara.dead == false && chara.action != Character.ATTACK_STATE.FINISH && chara.action != Character.ATTACK_STATE.GUARD)
                {
                    if (wait == false)
                    {
                        return false;

                    }
                    else
                    {
                        if (chara.action == Character.ATTACK_STATE.WAIT)
                        {
                            continue;

                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        //全員が行動していない場合


        private static bool CanUseItem()
        {
            // True only while every player is still in WAIT, so no member has acted this turn; an
            // empty party gives true.
            foreach (Player player in instance.playeres)
            {
                if (player.action != Character.ATTACK_STATE.WAIT)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// ターンをリセットする
        /// </summary>
        private static void ResetTern()
        {
            //行動回数をリセットする
            instance.resetTurnDone = false;
			// Every player's action and actionCount are reset, but boards are re-enabled only for
			// living players. A paralyzed player is finished at once, so TernCheck counts it as
			// done and the turn can end without it.
			for (int i = 0;i < instance.playeres.Count; ++i)
			{
				instance.playeres[i].ResetAction();
                instance.playeres[i].actionCount = 0;

                if (instance.playeres[i].dead == false)
                {
                    instance.boardes[i].SetActive(true);

                    if (instance.playeres[i].CheckBuffDebuffActive(BuffController.BuffDeBuffMark.DebuffParalysis) == true)
                    {
                        instance.boardes[i].SetActive(false);
                        instance.boardes[i].ShowParalysis();
                        instance.playeres[i].FinishAction();
                    }
                    else
                    {
                        instance.boardes[i].HideParalysis();
                    }
                }
			}

            // Each enemy's pending damage is set to its missing HP before the next player turn.
            // Example: maxHp 100 and hp 60 give SetPreDamage(40). Empty slots without a status are
            // skipped.
            foreach (Enemy enemy in instance.enemies)
            {
                enemy.ResetAction();
                // HPゲージ画像をだすため。先にHPを減らすと、ハートをとったときにHPゲージをミスる。
                if (enemy.status != null)
                {
                    int damage = enemy.status.maxHp - enemy.status.hp;
                    enemy.SetPreDamage(damage);
                }
            }

            // The target icon comes back only if an enemy is locked on.
            instance.targetIconOnOff(true);

            DropItem.ClearDropAnimation();
            instance.resetTurnDone = true;
        }

        /// <summary>
        /// 敵のターン開始時
        /// </summary>
        private static void EnemiesAttack()
        {
            Debug.Log("Enemy Tern Start");
            // プレイヤーターンは終了して、アイテム・攻撃の選択を受け付けなくします。
            instance.targetIconOnOff(false);
            instance.StartCoroutine(instance.IEnumeratorEnemiesAttack());
        }

        /// <summary>
        /// Waits one frame, then walks the enemy list in order: each living enemy picks an attack
        /// and attacks, and every slot, dead or empty, still waits EnemyAttackInterval, so six
        /// slots take about 1.2 seconds whatever the number alive.
        /// </summary>
        private IEnumerator IEnumeratorEnemiesAttack()
        {
            yield return null;

            foreach (Enemy enemy in enemies)
            {
                if (enemy.dead == false)
                {
                    enemy.attackNumber = enemy.DecideAttackNumber();
                    enemy.AttackPlayer();
                }
                yield return new WaitForSeconds(EnemyAttackInterval);
            }

        }
        private static void PlayersAutoAttack()
        {
            instance.StartCoroutine(instance.IEnumeratorPlayersAttack());
        }
        /// <summary>
        /// Automatic player turn. The start waits 4.5 seconds on the first turn of the final stage,
        /// 1.7 seconds while enemies are still sliding in and 0.5 seconds otherwise; players then
        /// attack in shuffled order, each attack followed by EnemyAttackInterval.
        /// </summary>
        private IEnumerator IEnumeratorPlayersAttack()
        {
			if( instance._battleStageInfoTransaction.nowStage == StageInfo.TotalStage() && instance._battleStageInfoTransaction.nowTurn == 1)
			{
				yield return new WaitForSeconds(4f);
			}
			else if( instance.isEnemyMoving == true )
			{
				yield return new WaitForSeconds(1.2f);
			}
			yield return new WaitForSeconds(0.5f);

			// Indices of the current players are appended to myListNumber, which shufflePlayerList
			// then reorders in place.
			for (int j = 0; j < instance.playeres.Count; j++)
			{
				myListNumber.Add(j);
			}

            foreach (int i in shufflePlayerList(myListNumber))
            {				
                // TernCheck with wait=true passes only while no living enemy is mid-action (WAIT
                // counts as idle). actionCount <= 0 skips anyone who has already acted or guarded
                // this turn.
                if (instance.playeres[i].dead == false && TernCheck(instance.enemies.ToArray(), true) == true && playeres[i].actionCount <= 0 )
                {
                    playeres[i].AttackEnemy();
                    disableCharacterBoardOf(playeres[i]);
                    yield return new WaitForSeconds(EnemyAttackInterval);
                }
            }
            yield return new WaitForSeconds(EnemyAttackInterval);
        }

        /// <summary>
        /// Shuffles the list in place with a Fisher–Yates swap and returns the same list. Position
        /// i swaps with a random index from i to count - 1; NextDouble is below 1, so the index
        /// never reaches count. Example: count 3, i 0 and NextDouble 0.7 give index (int)2.1 = 2,
        /// swapping the first and last entries.
        /// </summary>
        public static List<int> shufflePlayerList(List<int> aList)
        {
            System.Random _random = new System.Random();

            int count = aList.Count;
            for (int i = 0; i < count; ++i)
            {
                var index = i + (int)(_random.NextDouble() * (count - i));
                var val = aList[index];
                aList[index] = aList[i];
                aList[i] = val;
            }
            return aList;
        }

        /// <summary>
        /// Same shuffle for players; shuffledList is the passed list itself, so the caller's list
        /// is reordered too.
        /// </summary>
        public static List<Player> shufflePlayerList(List<Player> aList)
        {
            System.Random _random = new System.Random();

            Player temp;

            List<Player> shuffledList = aList;
            int count = shuffledList.Count;
            for (int i = 0; i < count; ++i)
            {
                int index = i + (int)(_random.NextDouble() * (count - i));
                temp = shuffledList[index];
                shuffledList[index] = shuffledList[i];
                shuffledList[i] = temp;
            }
            return shuffledList;
        }

		/// <summary>
		/// The auto button is deactivated for any value of b.
		/// </summary>
		private void AutoBtn(bool b)
		{
            this._autoBtn.SetActive(false);
            return;
		}

        /// <summary>
        /// Stage win. Drops are collected first, the cleared stage is recorded, the transaction
        /// moves to the next stage and crystal rates return to the area values. If the new stage
        /// number exceeds the total, the area is cleared with the clear motion, caption, particles,
        /// clear panel and, on a first clear, the boss egg dialog. Otherwise coin and food restart
        /// with the new stage's caps, and the WIN caption plays before StageProgress.
        /// </summary>
        private IEnumerator ButtleWin()
        {
            this.bottomManager.SetTargetEnemyInfo(null);
            Debug.Log("ButtleWin start");
            yield return this.StartCoroutine(this.MoveDropItem());

            instance._effectBattleInfo.clearStageNo = instance._battleStageInfoTransaction.nowStage;
            int stage = instance._battleStageInfoTransaction.nowStage;
            stage++;
            instance._battleStageInfoTransaction.Init(stage);

            //ハートクリスタルのドロップ率を初期化
            HeartCrystal.SetDropRate((float)_battleInfo.masterBattleAreaInfo.heartCrystalDropRate);
            ButtleCrystal.SetDropRate((float)_battleInfo.masterBattleAreaInfo.battleCrystalDropRate);

            if (instance._battleStageInfoTransaction.nowStage > StageInfo.TotalStage())
            {
                // BGM があればフェードアウト
                yield return this.StartCoroutine(SoundManager.FadeOutBGM(0.5f, 0));
                PlayBattleClearMotion();
                AutoBtn(false); // battle clear
                yield return new WaitForSeconds(0.5f);
                SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_WIN, false);

                WinCaption win = WinCaption.Create(WinCaption.KIND.CONGRATULATION, _camera.gameObject.transform,
                        new Vector3(0f, 249f, 0));
                win.SetImageMode(true);
				this.StartCoroutine(this.EmitLevelUpParticle());
                this.makeAllBoardBright();
                yield return this.StartCoroutine(win.EPlay(WinCaption.KIND.CONGRATULATION));
                yield return new WaitForSeconds(0.5f);
                SoundManager.PlayBGM(SoundManager.MUSIC_TYPE.WIN_BGM);
                win.gameObject.SetActive(false);
                // The clear count is read here, and GetAreaBossEggId gives an egg only when it is
                // 0; the array is indexed by areaId - 1.
                int beforeClearCnt = DinosaurLib.DApiReceiverData.playerData.battleAreaInfoDatas[this._battleInfo.battleAreaInfoData.areaId - 1].clearCnt;
                GameObject statusPanel = Instantiate(Resources.Load("Prefab/Battle/Gameclear")) as GameObject;
                statusPanel.transform.parent = _camera.transform;
                statusPanel.transform.localPosition = new Vector3(0f, 0f, 0f);
                statusPanel.transform.localRotation = Quaternion.identity;
                statusPanel.transform.localScale = new Vector3(1f, 1f, 1f);
                GameClear.Initalize();
//-------3.15フレンド機能化

				this._backBg.SetActive(true);
				int eggId = this.GetAreaBossEggId(beforeClearCnt);
				if (0 < eggId)
				{
					// Dialog.SetBusy(true) is set at once, while the egg dialog itself opens after
					// AREA_BOSS_EGG_DELAY_TIME.
					Dialog.SetBusy(true);
					this.StartCoroutine(this.SetAreaBossEggDialog(eggId));
				}

				TutorialAction(Button_Kind.Reward);
            }
            else
            {
                // Coin and food restart at zero and their caps are recomputed from the new stage's
                // index.
                Coin.SetNowCoin(0);
                Food.SetNowFood(0);
                this.SetLimitCoin();
                this.SetLimitFood();
                AutoBtn(false);
                WinCaption win = WinCaption.Create(WinCaption.KIND.WIN, _camera.gameObject.transform, new Vector3(0f, 249f, 0));
                this.makeAllBoardBright();
                yield return this.StartCoroutine(win.EPlay(WinCaption.KIND.WIN));
                Destroy(win.gameObject);
                yield return new WaitForSeconds(0.5f);

                this.AllResetBuffPlayers();
                this.AllResetBuffEnemies();
                // StageProgress runs unless the tutorial holds it back at tutorialCount 4 to show
                // its message first.
                if (TutorialAction(Button_Kind.StageProgress))
                {
                StageProgress();
            }
            }
            Player.countTurn = 0;
            Debug.Log("reset countTurn: 0");
            Debug.Log("ButtleWin end");

        }

		/// <summary>
		/// Returns the first-drop egg of the area boss, or 0. It gives 0 when the area was cleared
		/// before or has no boss id; otherwise it scans stages in order for the first detail whose
		/// dinosaurId is the boss and whose eggFirstDropID is positive. Example: boss 12 in stage 3
		/// with egg 40 and in stage 5 with egg 0 yields 40.
		/// </summary>
		private int GetAreaBossEggId(int clearCnt)
		{
			if (clearCnt > 0)
			{
				return 0;
			}

			int bossDragonId = this._battleInfo.masterBattleAreaInfo.bossDragonId;
			if (bossDragonId <= 0)
			{
				return 0;
			}

			int eggId = 0;
			for (int stageNo = 0; stageNo < this._battleInfo.battleStageInfos.Length; stageNo++)
			{
				BattleStageDetail[] battleStageDetails = this._battleInfo.battleStageInfos[stageNo].battleStageDetails;
				foreach (BattleStageDetail detail in battleStageDetails)
				{
					if (detail.dinosaurId == bossDragonId && detail.eggFirstDropID > 0)
					{
						eggId = detail.eggFirstDropID;
						break;
					}
				}

				if (eggId > 0)
				{
					break;
				}
			}

			return eggId;
		}

		/// <summary>
		/// Waits the short delay, then opens the egg dialog for eggId under the camera at zero
		/// scale.
		/// </summary>
		private IEnumerator SetAreaBossEggDialog(int eggId)
		{
			yield return new WaitForSeconds(AREA_BOSS_EGG_DELAY_TIME);

			var eggDropDialog = Instantiate(Resources.Load("Prefab/Dialog/AreaBossEggDialog")) as GameObject;
			eggDropDialog.transform.parent = this._camera.transform;
			eggDropDialog.transform.localPosition = Vector3.zero;
			eggDropDialog.transform.localRotation = Quaternion.identity;
			eggDropDialog.transform.localScale = Vector3.zero;
			eggDropDialog.GetComponent<AreaBossEggDialog>().Initialize(eggId);
		}

        /// <summary>
        /// Starts the move to the next stage: attack effects are cleared, the progress gauge plays
        /// over a black background with characters hidden, the new stage's enemies are loaded into
        /// the existing objects and the status becomes StageMoveing. FinishStageAnime runs when the
        /// gauge ends. From stage 2 on, once ResetTern has finished, enemies are set off to the
        /// left and slide into their slots.
        /// </summary>
        private void StageProgress()
        {
            AttackEffectClear();

            instance.stageInfoProgress.SetNowStage(instance._battleStageInfoTransaction.nowStage, true);
            instance.stageInfoProgress.gameObject.SetActive(true);
            instance.ChangeBattleBg(false);
            instance.stageInfoProgress.Play();
            SetEnemy(StageInfo.GetStageEnemyInfo(instance._battleStageInfoTransaction.nowStage));

            instance._battleStatus = BattleStatus.StageMoveing;
            BattleStatusUpdate();
            ResetTern();
            if (instance._battleStageInfoTransaction.nowStage > 1)
            {
                if (instance.resetTurnDone == true)
                {
                    instance.resetEnemyPos();
                }
            }
        }

        /// <summary>
        /// Re-enables boards whose hp is above zero; boards of dead members are left as they are.
        /// </summary>
        public void makeAllBoardBright()
        {
            foreach (CharacterBoard board in instance.boardes)
            {
                if (board.hp > 0)
                {
                    board.SetActive(true);
                }
            }

            Debug.Log("make All Board Bright");
        }

        /// <summary>
        /// Like makeAllBoardBright, but also greys out boards with hp 0 or less.
        /// </summary>
        public void resetBoardStatus()
        {
            foreach (CharacterBoard board in instance.boardes)
            {
                if (board.hp > 0)
                {
                    board.SetActive(true);
                }
                else
                {
                    board.SetActive(false);
                }
            }

            Debug.Log("reset Board Status");
        }

        /// <summary>
        /// Waits in 0.05 second steps while drop animations play, then DropWaitTime, then sends
        /// every drop kind to the top bar. The egg count is read before Egg.MoveEgg, and when it is
        /// above zero the treasure waits TreasureMoveWaitTime more. Finally MoveDropItemTimer, with
        /// no callback, waits for the drop area to empty.
        /// </summary>
        private IEnumerator MoveDropItem()
        {
            while (DropItem.CheckDropAnimation() == true)
            {
                yield return new WaitForSeconds(0.05f);
            }
            yield return new WaitForSeconds(DropWaitTime);
            int eggCount = Egg.GetEggCount();
            Debug.Log("ドロップアイテムの開始");
            DropItem.ClearDropCount();
            BattleItem.MoveAllItem();
            Stone.MoveAllStone();
            HeartCrystal.MoveAllHeart();  //ハートを移動させる
            ButtleCrystal.MoveAllButtleCrystal();  //バトルクリスタルを移動させる
            Coin.MoveAllCoin();
            Egg.MoveEgg(); //卵
            Food.MoveAllFood(); //食事
            if (0 < eggCount)
            {
                yield return new WaitForSeconds(TreasureMoveWaitTime); //宝箱
            }
            Treasure.MoveTreasure();
            yield return this.StartCoroutine(MoveDropItemTimer(null));
            Debug.Log("ドロップアイテムの終了");
        }

		/// <summary>
		/// Loads the atlas for the background id and sets the sprite with the same id; if the atlas
		/// is not found in Resources the current background stays.
		/// </summary>
		private void SetBattleBg(int bgNo)
		{
			UIAtlas atlas = Resources.Load<UIAtlas>(string.Format(BackGoundAtlas, bgNo));
			if (atlas == null)
			{
				return;
			}

			this._bg.atlas = atlas;
			this._bg.spriteName = string.Format(BackGoundSprite, bgNo);
		}

        // バトル中はキャラクターが移動してしまうため、画面端を表示します
        // ステージ移動中はキャラクターを非表示、スケジュール画面を表示
        private void ChangeBattleBg(bool b)
        {
            // true restores the battle view with characters and top bar shown and the main
            // collider off; false gives a black background with them hidden and the collider on,
            // for the stage move.
            if (b == true)
            {
                instance._bg.color = Color.white;
                _charaImage.SetActive(true);
                _top.SetActive(true);
                this._mainCollider.enabled = false;
            }
            else
            {
                this._mainCollider.enabled = true;
                instance._bg.color = Color.black;
                _charaImage.SetActive(false);
                _top.SetActive(false);
            }
        }

        /// <summary>
        /// Only living players play the clear motion.
        /// </summary>
        private void PlayBattleClearMotion()
        {
            for (var i = 0; i < instance.playeres.Count; i++)
            {
                if (!(instance.playeres[i].dead))
                    instance.playeres[i].PlayBattleClearMotion();
            }
        }


        /// <summary>
        /// Fills the first enemyStatuses.Length enemy objects with place numbers starting at 1 and
        /// no pending damage, and empties the rest with NoneEnemy. The array must hold at most six
        /// entries, the number of enemy objects.
        /// </summary>
        private static void SetEnemy(Character.CharaStatus[] enemyStatuses)
        {
            for (int i = 0; i < enemyStatuses.Length; i++)
            {
                instance.enemies[i].Initalize(enemyStatuses[i], i + 1);
                instance.enemies[i].SetPreDamage(0); // hp全回復しているので
            }

            // ないやつはdead=trueにして、HPバーだけ消すと敵が出ていないように見える
            for (int i = enemyStatuses.Length; i < instance.enemies.Count; i++)
            {
                instance.enemies[i].NoneEnemy();
                instance.enemies[i].SetPreDamage(0);
            }
        }

        /// <summary>
        /// Moves each living enemy that is not a range attacker back to its slot but 500 units to
        /// the left, then starts a FocusOnVector3 slide toward its slot at 150 units per second for
        /// every living enemy. Example: a 500 unit horizontal slide takes about 3.3 seconds.
        /// </summary>
        public void resetEnemyPos()
        {
            // 待機位置へ移動させて、コールチンで敵が生存してたらタップ位置へ移動させる
            for (int i = 0; i < (instance.enemies.ToArray()).Length; i++)
            {
                if (instance.enemies[i].dead == false && instance.enemies[i].checkRangeAttack() == false)
                {
                    instance.enemies[i].transform.parent = instance._charaImage.transform;
                    instance.enemies[i].transform.localPosition = instance.EnemyCharaPos[i];

                    Vector3 tmpPos = new Vector3(
                            instance.enemies[i].transform.localPosition.x - 500,
                            instance.enemies[i].transform.localPosition.y, instance.enemies[i].transform.localPosition.z);
                    instance.enemies[i].transform.localPosition = tmpPos;
                    instance.enemies[i].transform.localRotation = Quaternion.identity;
                    SsSprite ssSp = instance.enemies[i].GetComponent<SsSprite>();
                }
            }
            for (int i = 0; i < (instance.enemies.ToArray()).Length; i++)
            {
                if (instance.enemies[i].dead == false)
                {
                    StartCoroutine(instance.FocusOnVector3(instance.enemies[i],
                            instance.EnemyCharaPos[i], 150f));
                }
            }
        }

        /// <summary>
        /// Moves the enemy one frame at a time until its local position equals the target. Each
        /// axis steps by moveSpeed times its share of the normalized direction, so the total step
        /// is about moveSpeed per second, and MoveTowards stops exactly on the target values. z is
        /// recomputed from y every frame, so the loop can end only when the target's z equals
        /// GetCharaZIndex of its y, as InitCharaZindex set for the slots.
        /// </summary>
        protected IEnumerator FocusOnVector3(Enemy enemy, Vector3 target, float moveSpeed)
        {
            Vector3 dif = Vector3.zero;

            while (enemy.transform.localPosition != target)
            {
                // ある地点に向かってオブジェクトを移動すできるようします。
                instance.isEnemyMoving = true;

                dif = target - enemy.transform.localPosition;
                dif.Normalize();
                float posX = Mathf.MoveTowards(enemy.transform.localPosition.x, target.x
                        , Mathf.Abs(moveSpeed * dif.x * Time.deltaTime));
                float posY = Mathf.MoveTowards(enemy.transform.localPosition.y, target.y
                        , Mathf.Abs(moveSpeed * dif.y * Time.deltaTime));
                float zIndex = GetCharaZIndex(posY);

                Vector3 newPos = new Vector3(posX, posY, zIndex);
                enemy.transform.localPosition = newPos;

                yield return null;
            }
            instance.isEnemyMoving = false;
        }

        /// <summary>
        /// Builds the party from the five battle members plus the friend at slot index 5. Each
        /// member's status comes from its dinosaur data with a skill gauge of 0 out of 10; a member
        /// whose dragonId has Year 2000 gets a null status, no character object and a none board.
        /// Boards are then built for all six statuses in the same order, which keeps playeres and
        /// boardes aligned.
        /// </summary>
        private void PlayerInstance()
        {
            // 値を初期化
            this.playeres = null;
            playeres = new List<Player>();
            this.boardes = null;
            boardes = new List<CharacterBoard>();

            List<Character.CharaStatus> charaStatuses = new List<Character.CharaStatus>();

            for (int i = 0; i < 5; i++)
            {
                BattleMemberData dragon = DApiReceiverData.playerData.battleMemberData[i];

                Character.CharaStatus charaStatus = new Character.CharaStatus();
                if (dragon.dragonId.Year != 2000)
                {
                    DinosaurData dinosaurData = Dinosaur.GetDinosaurData(dragon.dragonId);
                    charaStatus.charaNo = dinosaurData.dinosaurMasId;
                    charaStatus.maxHp = dinosaurData.dinosaurBattleData.strength;
                    charaStatus.hp = charaStatus.maxHp;
                    charaStatus.attack = dinosaurData.dinosaurBattleData.attack;
                    charaStatus.def = dinosaurData.dinosaurBattleData.def;
                    charaStatus.requestBb = 10;
                    charaStatus.bb = 0;
                    charaStatus.heal = dinosaurData.dinosaurBattleData.heal;
                    charaStatus.name = dinosaurData.dinosaur_name;
                    charaStatus.leader = dragon.leader;
                    charaStatus.exp = dinosaurData.exp;
                    int lv = Dinosaur.CalcDinosaurLv(dinosaurData.exp);
                    charaStatus.generation = Dinosaur.CalcGeneration(lv);
					charaStatus.effects = new List<Effect.Status>();
                    charaStatus.abnormalStatus = Character.AbnormalStatus.Normal;
                    charaStatus.memberKind = BattleSettingParam.MemberKind.Member;
                    MasterDinosaur masterDinosaur = Dinosaur.GetMasterData(dinosaurData.dinosaurMasId);
                    charaStatus.battleCrystalDropCount = masterDinosaur.battleCrystalDropCount;
                    
                }
                else
                {
                    // プレイヤーパーティに空きがあるとき
                    charaStatus = null;
                }
                this.MakePlayerChara(charaStatus, i);
                charaStatuses.Add(charaStatus);

                // If several members have a leader skill, the last one checked overwrites the team
                // values.
                if (charaStatus != null && BattleUtil.CheckLeaderSkill(charaStatus) == true)
                {
                    this.leaderSkillStatus.leaderSKillKindOfTeam = BattleUtil.GetLeaderSkillKind(charaStatus);
                    this.leaderSkillStatus.leaderSkillCValueOfTeam = BattleUtil.GetLeaderSkillCValue(charaStatus);
                    this.leaderSkillStatus.leaderSkillAttributeOfTeam = Dinosaur.GetAttributeId(charaStatus.charaNo);
                }
            }
            // The friend's status comes from the friend data rather than the local dinosaur list
            // and is marked Friend.
            Character.CharaStatus frCharaStatus = new Character.CharaStatus();
            frCharaStatus.charaNo = this._friendData.dragonMasId;
            frCharaStatus.maxHp = this._friendData.dragonStrength;
            frCharaStatus.hp = frCharaStatus.maxHp;
            frCharaStatus.attack = this._friendData.dragonAttack;
            frCharaStatus.requestBb = 10;
            frCharaStatus.bb = 0;
            frCharaStatus.heal = this._friendData.dragonHeal;
            frCharaStatus.def = this._friendData.dragonDef;
            frCharaStatus.name = this._friendData.dragonName;
            frCharaStatus.memberKind = BattleSettingParam.MemberKind.Friend;
            frCharaStatus.exp = this._friendData.dragonExp;
            int frLv = Dinosaur.CalcDinosaurLv(this._friendData.dragonExp);
            frCharaStatus.generation = Dinosaur.CalcGeneration(frLv);
			frCharaStatus.effects = new List<Effect.Status>();
            frCharaStatus.abnormalStatus = Character.AbnormalStatus.Normal;
            MasterDinosaur masterDinosaurB = Dinosaur.GetMasterData(this._friendData.dragonMasId);
            frCharaStatus.battleCrystalDropCount = masterDinosaurB.battleCrystalDropCount;

            charaStatuses.Add(frCharaStatus);

            this.MakePlayerChara(frCharaStatus, 5);

            if (BattleUtil.CheckFrLeaderSkill(frCharaStatus, this._friendData) == true)
            {
                this.leaderSkillStatus.leaderSKillKindOfFriend = BattleUtil.GetLeaderSkillKind(frCharaStatus);
                this.leaderSkillStatus.leaderSkillCValueOfFriend = BattleUtil.GetLeaderSkillCValue(frCharaStatus);
                this.leaderSkillStatus.leaderSkillAttributeOfFriend = Dinosaur.GetAttributeId(frCharaStatus.charaNo);
            }
            //パーティの最大HPを上げるリーダースキルを使用した時、その効果を加味して最大HPを修正。
            BattleUtil.IncreaseMaxHPForAll(this.leaderSkillStatus, instance.playeres);

            
            for (int i = 0; i < charaStatuses.Count; i++)
            {
                this.MakePlayerBoard(charaStatuses[i], i);
            }
        }

        /// <summary>
        /// Null statuses are skipped, so a party with empty slots has fewer than six players. The
        /// place number is placeIndex + 1, and the position comes from the slot array whose z
        /// InitCharaZindex already set.
        /// </summary>
        private void MakePlayerChara(Character.CharaStatus status, int placeIndex)
        {
			if (status == null)
			{
				return;
			}

            GameObject go = Instantiate(Resources.Load("Prefab/Battle/player")) as GameObject;
            go.name = string.Format("player{0}", placeIndex);
            go.transform.parent = _charaImage.transform;
            go.transform.localPosition = this.PlayerCharaPos[placeIndex];
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            Player player = go.gameObject.GetComponent<Player>();
            player.Initalize(status, placeIndex + 1);
            playeres.Add(player);
        }

        /// <summary>
        /// A board is created for every slot, but only boards with a status join boardes; empty
        /// slots show the none state and are not tracked.
        /// </summary>
        private void MakePlayerBoard(Character.CharaStatus status, int placeIndex)
        {
            GameObject go = Instantiate(Resources.Load("Prefab/Battle/CharacterBoard")) as GameObject;
            go.name = string.Format("playerInfo{0}", placeIndex);
            go.transform.parent = _charaBoard.transform;
            go.transform.localPosition = this.PlayerInfomationPos[placeIndex];
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            CharacterBoard board = go.GetComponent<CharacterBoard>();

            board.InitPosition();
            if (status != null)
            {
                board.Initalize(status, placeIndex + 1);
                boardes.Add(board);
            }
            else
            {
                board.SetNonePlayer(placeIndex + 1);
            }
        }

        /// <summary>
        /// Resets StageInfo from the battle data, creates the six enemy objects and loads the
        /// enemies of the transaction's current stage.
        /// </summary>
        private void EnemyInstance()
        {
            this.enemies = null;
            enemies = new List<Enemy>();

            // ステージの状態を読み込んでいたものを破棄 
            StageInfo.Initalize(this._battleInfo);

            SetEnemyGameObject();

            //読み込んだデータから、ステージ1の敵を初期化
            SetEnemy(StageInfo.GetStageEnemyInfo(this._battleStageInfoTransaction.nowStage));
        }

        /// <summary>
        /// Creates six enemy objects at their slot positions under the character image; every stage
        /// reuses them.
        /// </summary>
        private void SetEnemyGameObject()
        {
            this.enemies = null;
            enemies = new List<Enemy>();

            for (int i = 0; i < 6; i++)
            {
                GameObject go = Instantiate(Resources.Load("Prefab/Battle/enemy")) as GameObject;
                go.name = string.Format("enemy{0}", i);
                go.transform.parent = instance._charaImage.transform;
                go.transform.localPosition = instance.EnemyCharaPos[i];
                go.transform.localRotation = Quaternion.identity;
                go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                Enemy enemy = go.gameObject.GetComponent<Enemy>();
                enemies.Add(enemy);
            }
        }

        /// <summary>
        /// Starts the icon animation on every board and greys them all out, living or not.
        /// </summary>
        public void shakeAllIconPlayerBoard()
        {
            foreach (CharacterBoard board in boardes)
            {
                board.setAnimationPlayerIcon();
                board.GetComponent<CharacterBoard>().SetActive(false);
            }
        }

        /// <summary>
        /// Re-enables boards with hp above zero.
        /// </summary>
        public void setActiveAllBoard()
        {
            foreach (CharacterBoard board in boardes)
            {
                if (board.hp > 0)
                {
                    board.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Returns the last board whose charaNo matches the character's, or null; two members of
        /// the same kind map to the later board.
        /// </summary>
        public CharacterBoard getDragonBoard(Character chara)
        {
            CharacterBoard board = null;
            for (int i = 0; i < boardes.Count; i++)
            {
                if (chara.status.charaNo == boardes[i].charaNo)
                {
                    board = boardes[i];
                }
            }
            return board;
        }

        /// <summary>
        /// ボタンが押されたとき
        /// </summary>
        /// <param name="buttonName"></param>
        public void ButtonMessageReceiver(string buttonName)
        {
            // The menu opens with the stage total, area and current stage unless the tutorial
            // blocks it; SkillMax fills every living gauge; coin toggles the debug SkillMax button
            // in debug mode only; AutoBtn flips auto mode, hides the menu while auto is on and,
            // during the player turn, starts automatic attacks at once.
            switch (buttonName)
            {
                case "MenuButton":
                    if (TutorialAction(Button_Kind.Menu) == false)
                    {
                        return;
                    }
                    Menu.Initalize(StageInfo.TotalStage() , this._battleInfo.battleAreaInfoData.areaId, this._battleStageInfoTransaction.nowStage);
                    break;

                case "SkillMax":
                    this.StartCoroutine(this.DegugSkillBBMax());
                    break;

                case "coin":
                    if (DebugPlayMode.IsDebugMode() == true)
                    {
                        this.skillMaxButton.SetActive(!this.skillMaxButton.activeSelf);
                    }
                    break;

                case "AutoBtn":
                {
                        DebugPlayMode.Log("AutoBtn");

                        instance.autoAttack = !instance.autoAttack;
                        _menuButton.SetActive(!instance.autoAttack);
                        if( instance.activeTurn == TURN.PLAYER && instance.autoAttack == true )
                        {
							PlayersAutoAttack();
                        }
					
					
					}
                    break;

            }
        }
        /// <summary>
        /// Polls the drop area every 0.1 seconds until it has no children, giving up after 76
        /// waits, about 7.6 seconds, then waits one more second and runs onComplete if one was
        /// given; the callback therefore runs between 1 and about 8.6 seconds after the call.
        /// </summary>
        public IEnumerator MoveDropItemTimer(Action onComplete)
        {
            GameObject obj = instance.GetDropItemArea();
            int counter = 0;
            while (obj.transform.childCount > 0)
            {
                if (counter > 75)
                {
                    DebugPlayMode.LogError("MoveDropItemTimer cunter over");
                    break;
                }
                yield return new WaitForSeconds(0.10f);
                counter++;
            }
            yield return new WaitForSeconds(1f);
            if (onComplete != null)
            {
                onComplete();
            }
            Debug.Log("MoveDropItemTimer end");
        }

        /// <summary>
        /// 各キャラ初期配置を返す
        /// </summary>
        /// <param name="player"></param>
        /// <param name="placeNo"></param>
        /// <returns></returns>
        public Vector3 GetBaseCharaPos(bool player, int placeNo)
        {
            // placeNo counts from 1, so place 1 reads index 0 of the slot arrays.
            Vector3 resultPos;
            if (player)
            {
                resultPos = this.PlayerCharaPos[placeNo - 1];
            }
            else
            {
                resultPos = this.EnemyCharaPos[placeNo - 1];
            }
            return resultPos;
        }

        /// <summary>
        /// カットインで使用するキャラを選択する
        /// </summary>
        /// <param name="select"></param>
        public static void SetSelectPlayer(Player select)
        {
            selectPlayer = select;
        }

        /// <summary>
        /// 攻撃の切り替え処理
        /// </summary>
        public void ChangeAttack()
        {
            // Unity's bool conversion is false for a destroyed object as well as for null, so
            // nothing happens when no live player is selected.
            if (selectPlayer)
            {
                selectPlayer.ChangeAttack();
            }
        }

        /// <summary>
        /// キャラの切り替え処理
        /// </summary>
        public void CHangeChara()
        {
            if (selectPlayer)
            {
                selectPlayer.ChangeChara();
            }
        }

        /// <summary>
        /// Runs when the progress gauge ends: the battle view returns, the tutorial is checked, and
        /// the stage decides what follows. On the boss stage, where battleCount equals nowStage,
        /// the warning effect plays with the music stopped and OnEndBattleWarnig finishes the
        /// setup; otherwise the status returns to Normal and a target is chosen at once. Auto mode
        /// starts attacking in both cases.
        /// </summary>
        private void FinishStageAnime()
        {
            instance.stageInfoProgress.gameObject.SetActive(false);
            instance.ChangeBattleBg(true);

            CheckTutorial();

            if (this._battleInfo.masterBattleAreaInfo.battleCount == this._battleStageInfoTransaction.nowStage)
            {
                this._battleStatus = BattleStatus.Warnning;
                this.BattleStatusUpdate();
                //カットイン
                SsEffect eff = SsEffect.CreateObject(this.gameObject, new Vector3(0, 255f, 0));
                // SSアニメ再生終了時に、OnEndBattleWarnigをアニメーション作成元オブジェクトからコールバックする
                eff.Initalize(SsEffect.SS_KIND.BATTLE_WARNING, OnEndBattleWarnig);
                eff.Play();
                //サウンド
                SoundManager.StopBGM();
                SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_BOSS_IN, false);

				if (instance.activeTurn == TURN.PLAYER && instance.autoAttack == true)
				{
					PlayersAutoAttack();
				}
            }
            else
            {
                this._battleStatus = BattleStatus.Normal;
                this.BattleStatusUpdate();
                //敵を選択する
                this.ChoiseEnemy(null);
                SetLockOnEnemyAttribute(null, false);

				if (instance.activeTurn == TURN.PLAYER && instance.autoAttack == true)
				{
					PlayersAutoAttack();
				}
            }
        }

        /// <summary>
        /// 敵の登場演出アニメが終了したときに実行する処理
        /// </summary>
        /// <param name="ss"></param>
        private void OnEndBattleWarnig(SsSprite ss)
        {
            // End of the boss warning: the status returns to Normal, a target is chosen, boss
            // music starts and the tutorial may show its boss message.
            this._battleStatus = BattleStatus.Normal;
            this.BattleStatusUpdate();
            //敵を選択する
            this.ChoiseEnemy(null);
            SetLockOnEnemyAttribute(null, false);

            SoundManager.PlayBGM(SoundManager.MUSIC_TYPE.BATTLE_BOSS_1);

            TutorialAction(Button_Kind.Boss);
        }

        public BattleInfo GetBattleInfo()
        {
            return this._battleInfo;
        }

        public BattleStageInfoTransaction GetBattleStageProgressInfo()
        {
            return this._battleStageInfoTransaction;
        }

        public GameObject GetDropItemArea()
        {
            return this._dropItemArea;
        }

        /// <summary>
        /// True when no enemy with a status is Normal; slots without a status are ignored and any
        /// other abnormalStatus counts as down, so all slots empty also gives true.
        /// </summary>
        private bool AllEnemyDeadCheck()
        {
            bool allDead = true;
            for (int i = 0; i < instance.enemies.Count; i++)
            {
                if (this.enemies[i].status == null)
                {
                    continue;
                }
				if (this.enemies[i].status.abnormalStatus == Character.AbnormalStatus.Normal)
                {
                    allDead = false;
                }
            }
            return allDead;
        }

        private void SetItemSetting()
        {
            BattleItemController.GetInstance().BattleItemSetting();
        }


        /// <summary>
        /// Uses the selected recovery item on the player whose GetPlaceNo equals placeNo, counted
        /// from 1. Nothing happens if that player has full HP or the selected item count is zero;
        /// otherwise the tutorial hears the target tap, the effect and sound play, the potion is
        /// applied and the count is lowered and redrawn. Only the first matching player is used.
        /// </summary>
        public void ItemRecoverySimpleAction(int placeNo)
        {
            foreach (Player player in instance.playeres)
            {
                if (player.GetPlaceNo() == placeNo)
                {
                    if (player.status.hp >= player.status.maxHp)
                    {
                        return;
                    }

                    int itemCount = DApiReceiverData.playerData.itemData.setting[BattleItemController.GetInstance()._selectedIndex].value;
                    if (itemCount <= 0)
                    {
                        return;
                    }

                    TutorialActionBattleItem(Button_Kind.ItemTarget);

                    Vector3 effectPos = player.gameObject.transform.localPosition;
                    effectPos = new Vector3(effectPos.x, effectPos.y + Character.NORMAL_ATTACK_Y, effectPos.z);
                    EffectObjectManager.PlayEffect(effectPos, EffectObjectManager.EffctKind.RecoveryEffect);

                    SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_HEAL, false);
                    Item.Potion(player, BattleItemController.GetInstance()._selectedItem);
                    Item.DecrementItemCount(BattleItemController.GetInstance()._selectedIndex);
                    BattleItemController.GetInstance().UpDateItemCount(BattleItemController.GetInstance()._selectedIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// Attack up for one player with the same pattern; a dead target or an empty item count
        /// stops it.
        /// </summary>
        public void ItemAttackUPAction(int placeNo)
        {
            foreach (Player player in instance.playeres)
            {
                if (player.GetPlaceNo() == placeNo)
                {
                    if (player.dead == true)
                    {
                        return;
                    }

                    int itemCount = DApiReceiverData.playerData.itemData.setting[BattleItemController.GetInstance()._selectedIndex].value;
                    if (itemCount <= 0)
                    {
                        return;
                    }

                    Vector3 effectPos = player.gameObject.transform.localPosition;
                    effectPos = new Vector3(effectPos.x, effectPos.y + Character.NORMAL_ATTACK_Y, effectPos.z);
                    EffectObjectManager.PlayEffect(effectPos, EffectObjectManager.EffctKind.AttackUPEffect);

                    SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_HEAL, false);
                    Item.AttackUP(player, BattleItemController.GetInstance()._selectedItem);
                    Item.DecrementItemCount(BattleItemController.GetInstance()._selectedIndex);
                    BattleItemController.GetInstance().UpDateItemCount(BattleItemController.GetInstance()._selectedIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// Defense up for one living player, with the same checks.
        /// </summary>
        public void ItemDefenseUPAction(int placeNo)
        {
            foreach (Player player in instance.playeres)
            {
                if (player.GetPlaceNo() == placeNo)
                {
                    if (player.dead == true)
                    {
                        return;
                    }

                    int itemCount = DApiReceiverData.playerData.itemData.setting[BattleItemController.GetInstance()._selectedIndex].value;
                    if (itemCount <= 0)
                    {
                        return;
                    }

                    Vector3 effectPos = player.gameObject.transform.localPosition;
					effectPos = new Vector3(effectPos.x, effectPos.y + Character.NORMAL_ATTACK_Y, effectPos.z);
                    EffectObjectManager.PlayEffect(effectPos, EffectObjectManager.EffctKind.DefenseUPEffect);

                    SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_HEAL, false);
                    Item.DefenseUP(player, BattleItemController.GetInstance()._selectedItem);
                    Item.DecrementItemCount(BattleItemController.GetInstance()._selectedIndex);
                    BattleItemController.GetInstance().UpDateItemCount(BattleItemController.GetInstance()._selectedIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// Battle-crystal rate up for one living player, with the same checks.
        /// </summary>
        public void ItemBcRateUPSingleAction(int placeNo)
        {
            foreach (Player player in instance.playeres)
            {
                if (player.GetPlaceNo() == placeNo)
                {
                    if (player.dead == true)
                    {
                        return;
                    }

                    int itemCount = DApiReceiverData.playerData.itemData.setting[BattleItemController.GetInstance()._selectedIndex].value;
                    if (itemCount <= 0)
                    {
                        return;
                    }

                    Vector3 effectPos = player.gameObject.transform.localPosition;
                    effectPos = new Vector3(effectPos.x, effectPos.y + Character.NORMAL_ATTACK_Y, effectPos.z);
                    EffectObjectManager.PlayEffect(effectPos, EffectObjectManager.EffctKind.BcRateUPEffect);

                    SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_HEAL, false);
                    Item.BcRateUP(player, BattleItemController.GetInstance()._selectedItem);
                    Item.DecrementItemCount(BattleItemController.GetInstance()._selectedIndex);
                    BattleItemController.GetInstance().UpDateItemCount(BattleItemController.GetInstance()._selectedIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// Team version: the tapped player must be alive and the count positive. Every living
        /// player then gets the buff and the per-turn mark, and its board thumb is hidden; one item
        /// covers the whole team.
        /// </summary>
        public void ItemBcRateUPAllAction(int placeNo)
        {
            foreach (Player player in instance.playeres)
            {
                if (player.GetPlaceNo() == placeNo)
                {
                    if (player.dead == true)
                    {
                        return;
                    }
					
                    int itemCount = DApiReceiverData.playerData.itemData.setting[BattleItemController.GetInstance()._selectedIndex].value;
                    if (itemCount <= 0)
                    {
                        return;
                    }

                    // The ItemBuffUPBcRateUp slot marks that this team-wide item was already used
                    // this turn. FinishEnemyDecrementBuff clears it through
                    // AllResetAwakeCurrentTurn.
                    if (player.buffDeBuffStatus[(int)BuffController.BuffDeBuffMark.ItemBuffUPBcRateUp].awakeCurrentTurn == true)
                    {
                        return;
                    }

                    foreach (Player activePlayer in instance.playeres)
                    {
                        if (activePlayer.dead == true)
                        {
                            continue;
                        }

                        Vector3 effectPos = activePlayer.gameObject.transform.localPosition;
                        effectPos = new Vector3(effectPos.x, effectPos.y + Character.NORMAL_ATTACK_Y, effectPos.z);
                        EffectObjectManager.PlayEffect(effectPos, EffectObjectManager.EffctKind.BcRateUPEffect);

                        SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_HEAL, false);
                        Item.BcRateUP(activePlayer, BattleItemController.GetInstance()._selectedItem);
                        activePlayer.buffDeBuffStatus[(int)BuffController.BuffDeBuffMark.ItemBuffUPBcRateUp].awakeCurrentTurn = true;
                        CharacterBoard iconBoard = instance.boardes[instance.playeres.IndexOf(activePlayer)];
                        iconBoard.thumb.SetActive(false);
                        
                    }

                    Item.DecrementItemCount(BattleItemController.GetInstance()._selectedIndex);
                    BattleItemController.GetInstance().UpDateItemCount(BattleItemController.GetInstance()._selectedIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// No-damage item for one living player, with the same checks.
        /// </summary>
        public void ItemNoDamageAction(int placeNo)
        {
            foreach (Player player in instance.playeres)
            {
                if (player.GetPlaceNo() == placeNo)
                {
                    if (player.dead == true)
                    {
                        return;
                    }

                    int itemCount = DApiReceiverData.playerData.itemData.setting[BattleItemController.GetInstance()._selectedIndex].value;
                    if (itemCount <= 0)
                    {
                        return;
                    }

                    Vector3 effectPos = player.gameObject.transform.localPosition;
                    effectPos = new Vector3(effectPos.x, effectPos.y + Character.NORMAL_ATTACK_Y, effectPos.z);
                    EffectObjectManager.PlayEffect(effectPos, EffectObjectManager.EffctKind.NoDamageEffect);

                    SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_HEAL, false);
                    Item.NoDamage(player, BattleItemController.GetInstance()._selectedItem);
                    Item.DecrementItemCount(BattleItemController.GetInstance()._selectedIndex);
                    BattleItemController.GetInstance().UpDateItemCount(BattleItemController.GetInstance()._selectedIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// Fills one player's skill gauge through Item.BBMax. It is refused while a fill is running
        /// or when the gauge already reached requestBb; bbMaxProgress is set before the coroutine
        /// starts, so a second tap cannot start another fill.
        /// </summary>
        public void ItemBBMaxAction(int placeNo)
        {
            foreach (Player player in instance.playeres)
            {
                if (player.GetPlaceNo() == placeNo)
                {
                    if (player.dead == true)
                    {
                        return;
                    }

                    if(player.status.bbMaxProgress == true || player.status.bb >= player.status.requestBb)
                    {
                        return;
                    }

                    int itemCount = DApiReceiverData.playerData.itemData.setting[BattleItemController.GetInstance()._selectedIndex].value;
                    if (itemCount <= 0)
                    {
                        return;
                    }

                    player.status.bbMaxProgress = true;

                    Vector3 effectPos = player.gameObject.transform.localPosition;
                    effectPos = new Vector3(effectPos.x, effectPos.y + Character.NORMAL_ATTACK_Y, effectPos.z);
                    EffectObjectManager.PlayEffect(effectPos, EffectObjectManager.EffctKind.BBMaxEffect);

                    StartCoroutine(Item.BBMax(player));
                    Item.DecrementItemCount(BattleItemController.GetInstance()._selectedIndex);
                    BattleItemController.GetInstance().UpDateItemCount(BattleItemController.GetInstance()._selectedIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// Team gauge fill. Only the tapped player is checked for a running fill or a full gauge;
        /// then every living player is marked and gets its own BBMax coroutine, and one item is
        /// used.
        /// </summary>
        public void ItemBBMaxAllAction(int placeNo)
        {
            foreach (Player player in instance.playeres)
            {
                if (player.GetPlaceNo() == placeNo)
                {
                    if (player.dead == true)
                    {
                        return;
                    }

                    if (player.status.bbMaxProgress == true || player.status.bb >= player.status.requestBb)
                    {
                        return;
                    }

                    int itemCount = DApiReceiverData.playerData.itemData.setting[BattleItemController.GetInstance()._selectedIndex].value;
                    if (itemCount <= 0)
                    {
                        return;
                    }

                    foreach (Player activePlayer in instance.playeres)
                    {
                        if (activePlayer.dead == true)
                        {
                            continue;
                        }

                        activePlayer.status.bbMaxProgress = true;

                        Vector3 effectPos = activePlayer.gameObject.transform.localPosition;
                        effectPos = new Vector3(effectPos.x, effectPos.y + Character.NORMAL_ATTACK_Y, effectPos.z);
                        EffectObjectManager.PlayEffect(effectPos, EffectObjectManager.EffctKind.BBMaxEffect);

                        StartCoroutine(Item.BBMax(activePlayer));
                    }

                    Item.DecrementItemCount(BattleItemController.GetInstance()._selectedIndex);
                    BattleItemController.GetInstance().UpDateItemCount(BattleItemController.GetInstance()._selectedIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// Attack up for every living player of the item's attribute from aValue, where 0 means any
        /// attribute. The tapped player must be alive and match. Example: aValue 2 with a tapped
        /// player of attribute 3 does nothing; tapping an attribute 2 player buffs all living
        /// attribute 2 players and uses one item.
        /// </summary>
        public void ItemAttributeAttackUPAction(int placeNo)
        {
            int itemAttribute = BattleItemController.GetInstance()._selectedItem.aValue;

            foreach (Player player in instance.playeres)
            {
                if (player.GetPlaceNo() == placeNo)
                {
                    if (player.dead == true)
                    {
                        return;
                    }

                    int attr = Dinosaur.GetMasterData(player.status.charaNo).dinosaurAttributeId;
                    if (itemAttribute != 0 && itemAttribute != attr)
                    {
                        return;
                    }

                    int itemCount = DApiReceiverData.playerData.itemData.setting[BattleItemController.GetInstance()._selectedIndex].value;
                    if (itemCount <= 0)
                    {
                        return;
                    }

                    foreach (Player activePlayer in instance.playeres)
                    {
                        if (activePlayer.dead == true)
                        {
                            continue;
                        }

                        attr = Dinosaur.GetMasterData(activePlayer.status.charaNo).dinosaurAttributeId;
                        if (itemAttribute != 0 && itemAttribute != attr)
                        {
                            continue;
                        }

                        Vector3 effectPos = activePlayer.gameObject.transform.localPosition;
                        effectPos = new Vector3(effectPos.x, effectPos.y + Character.NORMAL_ATTACK_Y, effectPos.z);
                        EffectObjectManager.PlayEffect(effectPos, EffectObjectManager.EffctKind.AttackUPEffect);

                        SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_HEAL, false);
                        Item.AttackUP(activePlayer, BattleItemController.GetInstance()._selectedItem);
                    }

                    Item.DecrementItemCount(BattleItemController.GetInstance()._selectedIndex);
                    BattleItemController.GetInstance().UpDateItemCount(BattleItemController.GetInstance()._selectedIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// Defense counterpart of ItemAttributeAttackUPAction with the same attribute rule.
        /// </summary>
        public void ItemAttributeDefenseUPAction(int placeNo)
        {
            int itemAttribute = BattleItemController.GetInstance()._selectedItem.aValue;

            foreach (Player player in instance.playeres)
            {
                if (player.GetPlaceNo() == placeNo)
                {
                    if (player.dead == true)
                    {
                        return;
                    }

                    int attr = Dinosaur.GetMasterData(player.status.charaNo).dinosaurAttributeId;
                    if (itemAttribute != 0 && itemAttribute != attr)
                    {
                        return;
                    }

                    int itemCount = DApiReceiverData.playerData.itemData.setting[BattleItemController.GetInstance()._selectedIndex].value;
                    if (itemCount <= 0)
                    {
                        return;
                    }

                    foreach (Player activePlayer in instance.playeres)
                    {
                        if (activePlayer.dead == true)
                        {
                            continue;
                        }

                        attr = Dinosaur.GetMasterData(activePlayer.status.charaNo).dinosaurAttributeId;
                        if (itemAttribute != 0 && itemAttribute != attr)
                        {
                            continue;
                        }

                        Vector3 effectPos = activePlayer.gameObject.transform.localPosition;
						effectPos = new Vector3(effectPos.x, effectPos.y + Character.NORMAL_ATTACK_Y, effectPos.z);
                        EffectObjectManager.PlayEffect(effectPos, EffectObjectManager.EffctKind.DefenseUPEffect);

                        SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_HEAL, false);
                        Item.DefenseUP(activePlayer, BattleItemController.GetInstance()._selectedItem);
                    }

                    Item.DecrementItemCount(BattleItemController.GetInstance()._selectedIndex);
                    BattleItemController.GetInstance().UpDateItemCount(BattleItemController.GetInstance()._selectedIndex);
                    break;
                }
            }
        }

        public void SetSkillInfo(int no)
        {
            BattleSkillController.instance.SetSkillInfo(no);

        }

        public void NoSkillInfo()
        {
            BattleSkillController.instance.NoSkillInfo();
        }

        public void OnEnemyDamage(Enemy enemy)
        {
            bottomManager.SetTargetEnemyInfo(enemy);
        }

        /// <summary>
        /// Redraws the HP and skill bars of the player's board by shared index.
        /// </summary>
        public void OnDropItem(Player chara)
        {
            int index = playeres.IndexOf(chara);
            boardes[index].SetHpBar(chara.status.maxHp, chara.status.hp);
            boardes[index].SetSkillBar(chara.status.requestBb, chara.status.bb);
        }

        /// <summary>
        /// Takes the tweener on the counter, looking in children for coin and food when the object
        /// itself has none, and replays it from the start; a counter without a tweener is skipped.
        /// </summary>
        public void TopEffectPlay(TopEffect effect)
        {
            UITweener tween = null;
            switch (effect)
            {
                case TopEffect.Coin:
                    tween = _topCoin.gameObject.GetComponent<UITweener>();
                    if (tween == null)
                    {
                        tween = _topCoin.gameObject.GetComponentInChildren<UITweener>();
                    }
                    break;
                case TopEffect.Food:
                    tween = _topFood.gameObject.GetComponent<UITweener>();
                    if (tween == null)
                    {
                        tween = _topFood.gameObject.GetComponentInChildren<UITweener>();
                    }
                    break;

                case TopEffect.Treasure:
                    tween = _topTreasure.gameObject.GetComponent<UITweener>();
                    break;

                default:
                    tween = _topEgg.gameObject.GetComponent<UITweener>();
                    break;
            }
            if (tween == null)
            {
                return;
            }
            tween.gameObject.SetActive(true);
            tween.ResetToBeginning();
            tween.PlayForward();
        }

        /// <summary>
        /// Creates a pickup pop-up under the egg effect anchor, starting at zero scale 50 units
        /// below it.
        /// </summary>
        public void CreateAcquier(Acquier.Type type)
        {
            GameObject go = Instantiate(Resources.Load("Prefab/Battle/Acquier")) as GameObject;
            go.transform.parent = this._topEggEffect.transform;
            go.transform.localScale = new Vector3(0, 0, 0);
            go.transform.localRotation = new Quaternion(0, 0, 0, 0);
            go.transform.localPosition = new Vector3(0, -50, 0);
            go.GetComponent<Acquier>().Initalize(type);
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so childCount and the child indices stay
        /// valid while this loop runs.
        /// </summary>
        private void AttackEffectClear()
        {
            for (int i = 0; i < this._attackEffectArea.transform.childCount; i++)
            {
                GameObject obj = this._attackEffectArea.transform.GetChild(i).gameObject;
                Destroy(obj);
            }
        }

        /// <summary>
        /// Shows the first-area tutorial message that fits tutorialCount: 2 for the first stage, 6
        /// for the second, which also moves the count to 7, and 9 for the third; any other count
        /// hides the panel.
        /// </summary>
        public void CheckTutorial()
        {
            if (TutorialController.InTutorialNow())
            {
                int eventNo = TutorialController.GetCurrentTutorialEvent();
                switch (eventNo)
                {
                    case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1:
                        if (TutorialController.tutorialCount == 2) //ステージ１
                        {
                            this.tutorial.gameObject.SetActive(true);
                            tutorial.SetInfo(Localization.Get("TutorialBattleArea1_1"));
                        }
                        else if (TutorialController.tutorialCount == 6) //ステージ２
                        {
                            TutorialController.tutorialCount++;
                            this.tutorial.gameObject.SetActive(true);
                            tutorial.SetInfo(Localization.Get("TutorialBattleArea1_3"));
                        }
                        else if (TutorialController.tutorialCount == 9) //ステージ3
                        {
                            this.tutorial.gameObject.SetActive(true);
                            tutorial.AddSetInfo(Localization.Get("TutorialBattleArea1_4_1"));
                            tutorial.AddSetInfo(Localization.Get("TutorialBattleArea1_4_2"));
                            tutorial.SetInfo();
                        }
                        else
                        {
                            this.tutorial.gameObject.SetActive(false);
                        }
                        break;
                }
            }
            else
            {
            }
        }

        /// <summary>
        /// Returns whether the caller should go on with its normal action. During the tutorial the
        /// menu is always blocked and each kind advances tutorialCount at fixed values; while a
        /// battle-item tutorial phase is active every kind is blocked. Example: ButtleWin at count
        /// 4 shows a message, moves to 5 and gets false, so StageProgress waits; a tap at 5 moves
        /// to 6 and calls StageProgress from here.
        /// </summary>
        public bool TutorialAction(Button_Kind kind)
        {
            bool doAction = true;

            if (TutorialController.InTutorialNow())
            {
                int eventNo = TutorialController.GetCurrentTutorialEvent();
                switch (kind)
                {
                    case Button_Kind.Menu:
                        doAction = false;
                        break;

                    case Button_Kind.Action:
                        switch (eventNo)
                        {
                            case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1: //初期エリア
                                break;
                        }
                        break;

                    case Button_Kind.StageProgress:
                        switch (eventNo)
                        {
                            case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1: //初期エリア
                                if (TutorialController.tutorialCount == 4)
                                {
                                    this.AllThumbClose();
                                    TutorialController.tutorialCount++;
                                    this.tutorial.gameObject.SetActive(true);
                                    tutorial.SetInfo(Localization.Get("TutorialBattleArea1_2"));
                                    doAction = false;
                                }
                                else if (TutorialController.tutorialCount == 5)
                                {
                                    this.tutorial.gameObject.SetActive(false);
                                    TutorialController.tutorialCount++;
                                    StageProgress();
                                }
                                break;
                        }
                        break;

                    case Button_Kind.Tutorial:
                        switch (eventNo)
                        {
                            case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1: //初期エリア
                                if (TutorialController.tutorialCount == 2)
                                {
                                    TutorialController.tutorialCount++;
                                    this.tutorial.gameObject.SetActive(false);
                                    // Thumbs are shown on living members' boards by shared index.
                                    for (int i = 0; i < instance.playeres.Count; ++i)
                                    {
                                        if (instance.playeres[i].dead == false)
                                        {
                                            CharacterBoard iconBoard = instance.boardes[i];
                                            iconBoard.thumb.SetActive(true);
                                        }
                                    }
                                }
                                else if (TutorialController.tutorialCount == 7)
                                {
                                    TutorialController.tutorialCount++;
                                    this.tutorial.gameObject.SetActive(false);

                                    // A finger root 100 units above each living enemy carries an
                                    // arrow drawn at depth 5.
                                    for (int i = 0; i < enemies.Count; ++i)
                                    {
                                        if (enemies[i].dead == false)
                                        {
                                            GameObject fingerRoot = new GameObject();
                                            fingerRoot.transform.parent = enemies[i].gameObject.transform;
                                            fingerRoot.transform.localScale = Vector3.one;
                                            fingerRoot.transform.localRotation = new Quaternion(0, 0, 0, 0);
                                            fingerRoot.transform.localPosition = new Vector3(0, 100, 0);
                                            fingerRoot.name = "fingerRoot";

                                            GameObject arrow = Instantiate(Resources.Load(BATTLE_ENEMY_ARROW)) as GameObject;
                                            arrow.transform.parent = fingerRoot.transform;
                                            arrow.transform.localScale = Vector3.one;
                                            arrow.transform.localRotation = new Quaternion(0, 0, 0, 0);

                                            UISprite sprite = arrow.GetComponent<UISprite>();
                                            if (sprite != null)
                                            {
                                                sprite.depth = 5;
                                            }
                                            enemies[i].SetBattleArrow(arrow);
                                        }
                                    }
                                }
                                else if (TutorialController.tutorialCount == 9 || TutorialController.tutorialCount == 11)
                                {
                                    this.tutorial.gameObject.SetActive(false);
                                    TutorialController.tutorialCount++;
                                }
                                break;
							// After the reward step the clear screen shows its tutorial arrow, if
							// that screen exists.
							case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1_FINISH:
								if (GameClear.instance != null)
								{
									GameClear.instance.SetTutorialArrow(true);
								}
								this.tutorial.gameObject.SetActive(false);
								break;
						}
						break;

					case Button_Kind.Boss:
						switch (eventNo)
						{
							case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1: //初期エリア
								TutorialController.tutorialCount++;
								this.tutorial.gameObject.SetActive(true);
								tutorial.AddSetInfo(Localization.Get("TutorialBattleArea1_5_1"));
								tutorial.AddSetInfo(Localization.Get("TutorialBattleArea1_5_2"));
								tutorial.AddSetInfo(Localization.Get("TutorialBattleArea1_5_3"));
								tutorial.SetInfo();
								break;
						}
						break;

					case Button_Kind.Reward:
						switch (eventNo)
						{
							case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1: //初期エリア
								TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1_FINISH);//次の目標設定
								TutorialController.tutorialCount++;
								this.tutorial.gameObject.SetActive(true);
								tutorial.AddSetInfo(Localization.Get("TutorialBattleArea1_6_1"));
								tutorial.AddSetInfo(Localization.Get("TutorialBattleArea1_6_2"));
								tutorial.SetInfo();
								break;
						}
						break;

					case Button_Kind.SkillOk:
						switch (eventNo)
						{
							case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1:
								// At count 12 the first player's skill gauge is filled crystal by
								// crystal.
								if (TutorialController.tutorialCount == 12) //ステージ9前
								{
									TutorialController.tutorialCount++;
									this.StartCoroutine(this.TutorialSkillBBMax());
								}
								break;
						}
						break;
				}
			}
			else if (TutorialController.InTutorialBattleItemBattlePhaseNow() == true)
			{
				doAction = false;
			}

			return doAction;
		}

		/// <summary>
		/// Starts the battle-item tutorial only outside the main tutorial, when
		/// battleItemtutorialEnd is 3, a living member is hurt, a tutorial recovery item with a
		/// positive count is set, and no phase is active yet.
		/// </summary>
		public void CheckAndStartBattleItemTutorial()
		{
			if (TutorialController.InTutorialNow() == true)
			{
				return;
			}

			if (DApiReceiverData.playerData.battleItemtutorialEnd != 3)
			{
				return;
			}

			if (this.HasPlayerDamaged() == false)
			{
				return;
			}

			int itemIndexNo = this.HasCureItem();
			if (itemIndexNo < 0)
			{
				return;
			}

			if (TutorialController.GetTutorialBattleItemBattlePhase() != TutorialController.TutorialBattleItemBattlePhase.NONE)
			{
				return;
			}

			this.ChangeTutorialBattleItemBattlePhase(TutorialController.TutorialBattleItemBattlePhase.PHASE_1_SHOW_MESSAGE);
		}

		/// <summary>
		/// Returns whether an item action may proceed during the battle-item tutorial. In phase 1
		/// only the item tap is allowed and it moves to phase 2; going back is always blocked; the
		/// target tap in phase 2 moves to phase 3; the tutorial tap in phase 4 ends the tutorial
		/// and sets battleItemtutorialEnd to 4.
		/// </summary>
		public bool TutorialActionBattleItem(Button_Kind kind)
		{
			bool doAction = true;

			if (TutorialController.InTutorialBattleItemBattlePhaseNow() == true)
			{
				TutorialController.TutorialBattleItemBattlePhase phase = TutorialController.GetTutorialBattleItemBattlePhase();
				switch (kind)
				{
					case Button_Kind.Item:
						if (phase == TutorialController.TutorialBattleItemBattlePhase.PHASE_1_SHOW_MESSAGE)
						{
							this.ChangeTutorialBattleItemBattlePhase(TutorialController.TutorialBattleItemBattlePhase.PHASE_2_SHOW_MESSAGE);
						}
						else
						{
							doAction = false;
						}
						break;

					case Button_Kind.ItemBack:
						doAction = false;
						break;

					case Button_Kind.ItemTarget:
						if (phase == TutorialController.TutorialBattleItemBattlePhase.PHASE_2_SHOW_MESSAGE)
						{
							this.ChangeTutorialBattleItemBattlePhase(TutorialController.TutorialBattleItemBattlePhase.PHASE_3_WAIT_FOR_RECOVERY);
						}
						break;

					case Button_Kind.Tutorial:
						if (phase == TutorialController.TutorialBattleItemBattlePhase.PHASE_4_SHOW_MESSAGE)
						{
							this.ChangeTutorialBattleItemBattlePhase(TutorialController.TutorialBattleItemBattlePhase.NONE);
							DApiReceiverData.playerData.battleItemtutorialEnd = 4;
						}
						break;
				}
			}

			return doAction;
		}

		/// <summary>
		/// Stores the phase and sets up its screen. Phase 3 moves straight on to phase 4 through a
		/// recursive call, and phase 4 starts a two second wait before the last message.
		/// </summary>
		public void ChangeTutorialBattleItemBattlePhase(TutorialController.TutorialBattleItemBattlePhase phase)
		{
			TutorialController.SetTutorialBattleItemBattlePhase(phase);

			switch (phase)
			{
				case TutorialController.TutorialBattleItemBattlePhase.PHASE_1_SHOW_MESSAGE:
					this.tutorial.SetTutorialFinger(false);
					this.tutorial.SetCollider(false);
					this.tutorial.gameObject.SetActive(true);
					this.tutorial.SetInfo(Localization.Get("TutorialBattleItem2_1"));
					int itemIndexNo = this.HasCureItem();
					BattleItemController.GetInstance().InitTutorialBattleItem(itemIndexNo);
					break;

				case TutorialController.TutorialBattleItemBattlePhase.PHASE_2_SHOW_MESSAGE:
					this.tutorial.SetTutorialFinger(false);
					this.tutorial.gameObject.SetActive(true);
					this.tutorial.SetInfo(Localization.Get("TutorialBattleItem2_2"));
					BattleItemController.GetInstance().ClearTutorialBattleItem();
					break;

				case TutorialController.TutorialBattleItemBattlePhase.PHASE_3_WAIT_FOR_RECOVERY:
					this.tutorial.gameObject.SetActive(false);
					this.ChangeTutorialBattleItemBattlePhase(TutorialController.TutorialBattleItemBattlePhase.PHASE_4_SHOW_MESSAGE);
					break;

				case TutorialController.TutorialBattleItemBattlePhase.PHASE_4_SHOW_MESSAGE:
					this.StartCoroutine(this.TutorialBattleItemPhaseEnd());
					break;

				case TutorialController.TutorialBattleItemBattlePhase.NONE:
					this.tutorial.gameObject.SetActive(false);
					break;
			}
		}

		/// <summary>
		/// After two seconds item mode returns to Normal, thumbs are cancelled and the last message
		/// is shown with the panel collider enabled.
		/// </summary>
		private IEnumerator TutorialBattleItemPhaseEnd()
		{
			yield return new WaitForSeconds(2);
			BattleItemController.GetInstance().SetItemUsingMode(BattleItemController.ItemMode.Normal);
			BattleItemController.GetInstance().AllThumbCancel();
			this.tutorial.SetTutorialFinger(false);
			this.tutorial.SetCollider(true);
			this.tutorial.gameObject.SetActive(true);
			this.tutorial.SetInfo(Localization.Get("TutorialBattleItem2_3"));
		}

		/// <summary>
		/// プレイヤパーティの誰かに体力回復アイテムがあるかどうか調べる
		/// </summary>
		/// <returns></returns>
		public int HasCureItem()
		{
			// Returns the setting index of the first tutorial item with a positive count, or -1.
			SettingItem[] items = Item.GetAllSettingItem();
			for (int i = 0; i < items.Length; i++)
			{
				if (items[i].id == TutorialController.BATTLE_ITEM_TUTORIAL_ITEM_ID && items[i].value > 0)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// プレイヤパーティの誰かに体力が減ったメンバがいるかを調べる
		/// </summary>
		/// <returns></returns>
		public bool HasPlayerDamaged()
		{
			// True when any living member has hp below maxHp.
			for (int i = 0; i < instance.playeres.Count; ++i)
			{
				Player player = instance.playeres[i];
				if (player.dead == false && player.status.maxHp > player.status.hp)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Waits one frame and EnemyAttackInterval, then adds a crystal to the first player every
		/// 0.15 seconds with a sound until bb reaches requestBb, redrawing its board each time, and
		/// finally puts that board into the tutorial skill mode.
		/// </summary>
		private IEnumerator TutorialSkillBBMax()
		{
			yield return null;
			yield return new WaitForSeconds(EnemyAttackInterval);
			while (playeres[0].status.bb < playeres[0].status.requestBb)
			{
				yield return new WaitForSeconds(0.15f);
				SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_ITEM_GET, false);
				playeres[0].GetButtleCrystal();
				boardes[0].SetSkillBar(playeres[0].status.requestBb, playeres[0].status.bb);
			}
			boardes[0].TutorialActionSkillModeInit();
		}

		/// <summary>
		/// Debug fill: each living player in turn gets one crystal per frame until its gauge is
		/// full.
		/// </summary>
		private IEnumerator DegugSkillBBMax()
		{
			yield return null;
			for (int i = 0; i < playeres.Count; ++i)
			{
				if (playeres[i].dead)
				{
					continue;
				}

				while (playeres[i].status.bb < playeres[i].status.requestBb)
				{
					yield return null;
					SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_ITEM_GET, false);
					playeres[i].GetButtleCrystal();
					boardes[i].SetSkillBar(playeres[i].status.requestBb, playeres[i].status.bb);
				}
			}
		}

		/// <summary>
		/// Hides the thumb on every board.
		/// </summary>
		public void AllThumbClose()
		{
			foreach (CharacterBoard iconBoard in boardes)
			{
				iconBoard.thumb.SetActive(false);
			}
		}

		/// <summary>
		/// Shows thumbs only on living members' boards.
		/// </summary>
		public void AllThumbOpen()
		{
			for (int i = 0; i < instance.playeres.Count; ++i)
			{
				if (instance.playeres[i].dead == false)
				{
					CharacterBoard iconBoard = instance.boardes[i];
					iconBoard.thumb.SetActive(true);
				}
			}
		}

		public void AllDestroyBattleArrow()
		{
			for (int i = 0; i < enemies.Count; ++i)
			{
				enemies[i].DestroyBattleArrow();
			}
		}

        /// <summary>
        /// Creates one win particle at each PARTICLE_POSITION and emits them over ten rounds,
        /// waiting a random 0.5 to 1.5 seconds after each emit. If DelEmitLevelUpParticle clears
        /// the list during a wait, the Count check breaks out before the enumerator steps over the
        /// changed list, and later rounds find it empty.
        /// </summary>
        private IEnumerator EmitLevelUpParticle()
        {
            GameObject effect = Resources.Load("Prefab/Particle/BattleWinEffect") as GameObject;
            this.effectList = new List<GameObject>();
            foreach (Vector3 pos in PARTICLE_POSITION)
            {
                GameObject tmpObj = GameObject.Instantiate(effect);
                tmpObj.transform.parent = this._dropItemArea.transform;
                tmpObj.transform.localScale = Vector3.one;
                tmpObj.transform.localPosition = pos;
                this.effectList.Add(tmpObj);
            }

            int cnt = 0;
            for (int i = 0; i < 10; i++)
            {
                foreach (GameObject obj in this.effectList)
                {
                    this.ParticleEmit(obj);
                    yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1.5f));
                    cnt++;
                    if (this.effectList.Count == 0)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Emits once from every ParticleEmitter under the object.
        /// </summary>
        private void ParticleEmit(GameObject obj)
        {
            foreach (ParticleEmitter emitter in obj.GetComponentsInChildren<ParticleEmitter>())
            {
                emitter.Emit();
            }
        }

        /// <summary>
        /// Destroys the particles and clears the list; does nothing before any were made.
        /// </summary>
        private void DelEmitLevelUpParticle()
        {
			if (this.effectList != null)
			{
				foreach (GameObject obj in this.effectList)
				{
					Destroy(obj.gameObject);
				}
				this.effectList.Clear();
			}
        }

        /// <summary>
        /// Depth for a y position relative to the top bar: z = (y - topY) / 10. Example: with the
        /// top bar at y 300, a character at y 260 gets z -4 and one at y 102 gets -19.8, so
        /// characters lower on screen get smaller z.
        /// </summary>
        public static float GetCharaZIndex(float y)
        {
            var top = instance._topbar.transform.localPosition.y;
            float z = -1f * (top - y);
            z /= 10.0f; // インスペクターで確認
            return z;
        }

        /// <summary>
        /// Returns the vector with its z replaced by GetCharaZIndex of its y.
        /// </summary>
        public static Vector3 GetCharaZIndex(Vector3 vec)
        {
            float z = GetCharaZIndex(vec.y);
            vec = new Vector3(vec.x, vec.y, z);
            return vec;
        }

        /// <summary>
        /// 選択エリアがクリアされているかどうか
        /// </summary>
        /// <returns>クリアの場合にはtrueを返します。</returns>
        public static bool checkAreaCleared(int areaId)
        {
            // Areas up to and including clearAreaId count as cleared.
            if (areaId > DApiReceiverData.playerData.clearAreaId)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Applies the buff to living players only.
        /// </summary>
        public void SetBuffPlayers(Skill.SkillDetial detail, BuffController.BuffDeBuffMark mark)
        {

            foreach (Player player in instance.playeres)
            {
                if (player.dead == true)
                {
                    continue;
                }

                player.SetBuff(detail, mark);
            }
        }
        /// <summary>
        /// Clears all buffs of living players; dead members keep theirs.
        /// </summary>
        public void AllResetBuffPlayers()
        {

            foreach (Player player in instance.playeres)
            {
                if (player.dead == true)
                {
                    continue;
                }

                player.AllResetBuff(true);
            }
        }

        public void SetBuffEnemies(Skill.SkillDetial detail, BuffController.BuffDeBuffMark mark)
        {

            foreach (Enemy enemy in instance.enemies)
            {
                if (enemy.dead == true)
                {
                    continue;
                }
                enemy.SetBuff(detail, mark);
            }

        }

        public void AllResetBuffEnemies()
        {

            foreach (Enemy enemy in instance.enemies)
            {
                if (enemy.dead == true)
                {
                    continue;
                }
                enemy.AllResetBuff(true);
            }
        }

        /// <summary>
        /// Counts down the buffs that expire at the end of the player turn: enemy battle-crystal
        /// rate and critical buffs, and player attack, item attack and paralysis. Icons are
        /// refreshed for each character after its countdown.
        /// </summary>
        public void FinishPlayerDecrementBuff()
        {
            foreach (Enemy enemy in instance.enemies)
            {
                if (enemy.dead == true)
                {
                    continue;
                }

                enemy.DecrementBuff(BuffController.BuffDeBuffMark.BuffUPBcRateUp);
                enemy.DecrementBuff(BuffController.BuffDeBuffMark.BuffCriticalRateUp);

                enemy.BuffIconUpdate();
            }
            foreach (Player player in instance.playeres)
            {
                if (player.dead == true)
                {
                    continue;
                }

                player.DecrementBuff(BuffController.BuffDeBuffMark.BuffUPAttack);
				player.DecrementBuff(BuffController.BuffDeBuffMark.ItemBuffUPAttack);
                player.DecrementBuff(BuffController.BuffDeBuffMark.DebuffParalysis);

                player.BuffIconUpdate();
            }

        }

        /// <summary>
        /// Counts down the buffs that expire at the end of the enemy turn: player battle-crystal
        /// rate, item rate, critical and item defense, and enemy attack and paralysis.
        /// AllResetAwakeCurrentTurn then clears each living player's per-turn marks, which lets the
        /// team battle-crystal rate item be used again.
        /// </summary>
        public void FinishEnemyDecrementBuff()
        {
            foreach (Player player in instance.playeres)
            {
                if (player.dead == true)
                {
                    continue;
                }
                player.DecrementBuff(BuffController.BuffDeBuffMark.BuffUPBcRateUp);
                player.DecrementBuff(BuffController.BuffDeBuffMark.ItemBuffUPBcRateUp);
                player.DecrementBuff(BuffController.BuffDeBuffMark.BuffCriticalRateUp);
				player.DecrementBuff(BuffController.BuffDeBuffMark.ItemBuffUPDefense);


                player.BuffIconUpdate();

                player.AllResetAwakeCurrentTurn();
            }
            foreach (Enemy enemy in instance.enemies)
            {
                if (enemy.dead == true)
                {
                    continue;
                }
                enemy.DecrementBuff(BuffController.BuffDeBuffMark.BuffUPAttack);
                enemy.DecrementBuff(BuffController.BuffDeBuffMark.DebuffParalysis);

                enemy.BuffIconUpdate();
            }
        }
        /// <summary>
        /// Writes to the label only when an object named DebugCommander exists; the text and the
        /// area's rate values appear on one call and the label is emptied on the next, because
        /// showDebugLabel flips each time.
        /// </summary>
        public void SetDebugLabel(string text)
        {
            GameObject go = GameObject.Find("DebugCommander");
            if (go != null)
            {
                string debugPlayerText = string.Empty;
                debugPlayerText += string.Format("Crystal_ReduceRate:{0}％ battleCrystalDropRate:{1}％ heartCrystalDropRate:{2}％ ButtleCrystalNowReduceRate:{3}％ HartCrystalNowReduceRate:{4}％\n", this._battleInfo.masterBattleAreaInfo.crystalReductionRate, this._battleInfo.masterBattleAreaInfo.battleCrystalDropRate, this._battleInfo.masterBattleAreaInfo.heartCrystalDropRate, ButtleCrystal.GetDropRate(), HeartCrystal.GetDropRate());

                debugPlayerText += string.Format("coinMaxCount:{0} itemMaxCount:{1}  foodMaxCount:{2}\n", this._battleInfo.masterBattleAreaInfo.coinMaxCount, this._battleInfo.masterBattleAreaInfo.itemMaxCount, this._battleInfo.masterBattleAreaInfo.foodMaxCount);

                if (this.showDebugLabel == true)
                {
                    this.debugLabel.text = text + "\n" + debugPlayerText;

                }
                else
                {
                    this.debugLabel.text = string.Empty;
                }
                this.showDebugLabel = !this.showDebugLabel;
            }
        }
    }
}

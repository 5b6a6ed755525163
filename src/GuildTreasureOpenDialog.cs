/*
 * Credits the contents of a guild treasure chest to the local player data, then reveals the items
 * one at a time with chest, icon, light and title animations. Initalize grants every item up front
 * through RecieveTreasureItem, starts the first reveal, and sends one history record per item
 * through an API component. A click while no reveal is running starts the next reveal, or, once
 * _rewardIndex has passed the last item, slides the chest up and plays the reward list.
 * WaitForListEnd, started from Start, polls each frame until both conditions hold, then calls the
 * callback, restarts the background music and closes the dialog. _rewardIndex and
 * _rewardAnimationBusy are the shared state that keep clicks from overlapping a running reveal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CielaSpike;
using DinosaurLib;

public class GuildTreasureOpenDialog : Dialog {

    public const string PREFAB_PATH = "Prefab/Guild/GuildTreasureOpenDialog";

    /// <summary>
    /// Starting render queue for the badge panel; Initalize sets the panel to StartAt mode so the
    /// badge widgets draw from this value upward.
    /// </summary>
    private const int BADGE_RENDER_QUEUE = 4510;

    private GameObject _root;

    private bool openFinish = false;
    /// <summary>
    /// Optional; WaitForListEnd calls it once, just before the dialog closes.
    /// </summary>
    private System.Action _callBack;

    //SpriteSSのゲームオブジェクト
    [SerializeField]
    private SsSprite _treasurechest;

    //アイコン画像
    [SerializeField]
    private UISprite _rewardIcon;

    [SerializeField]
    private UISprite _eggCard;
    [SerializeField]
    private UISprite _eggIcon;

    [SerializeField]
    private UILabel _rewardNum;
    [SerializeField]
    private UILabel _badgeNum;
    [SerializeField]
    private UISprite _badge;
    [SerializeField]
    private UISprite _badgeWhite;
    [SerializeField]
    private UIPanel _badgePanel;

    [SerializeField]
    private UILabel _title;
    //エフェクトのトリガー
    [SerializeField]
    private UISprite _light;

    private const string TREASURE_BOX_NAME = "C_TreasureBox01_ssa";      //SSアニメーション名
    private const string ITEM_ICON_NAME_FORMAT = "Icon_Clan_Clan_ClanChestReward{0}";
    /// <summary>
    /// Stone icons are numbered past the other kinds. Stone masterID 1 gives index 4, so the name
    /// is "Icon_Clan_Clan_ClanChestReward4", while COIN uses its kind number and becomes
    /// "...Reward1".
    /// </summary>
    private const int ITEM_ICON_STONE_OFFSET = 3;

    //宝箱タイプ
    public enum GuildTreasureKind
    {
        COIN = 1,           //コイン
        JEWEL = 2,          //ジュエル
        FOOD = 3,           //フード
        STONE = 4,          //ストーン
        EGG = 5,            //卵
    }

    /// <summary>
    /// Items in reveal order. _rewardIndex indexes into this array, and its length drives the
    /// remaining-count badge.
    /// </summary>
    MasterGuildTreasureItem[] _treasureItems;//宝箱内容
    GuildTreasureResultData _treasureResultData;//抽選結果
    /// <summary>
    /// Captured in Awake, because init sets the light's rotation speed to 0 and each reveal
    /// restores this value at its end.
    /// </summary>
    private float _rotationSpeed;
    /// <summary>
    /// Index of the next item to reveal. Each reveal coroutine increments it as its last step, and
    /// CheckTicketEnd turns true once it reaches the item count.
    /// </summary>
    private int _rewardIndex=0;

    /// <summary>
    /// True while a reveal coroutine runs; OnClick ignores every click while it is set.
    /// </summary>
    private bool _rewardAnimationBusy = false;
    [SerializeField]
    private GuildTreasureChestRewardList _rewardList;

    [SerializeField]
    private float _treasureTranslateTime = 0.3f;
    /// <summary>
    /// Ensures the chest slide and reward list start only once, however many times the player
    /// clicks after the last reveal.
    /// </summary>
    private bool _onRewardList = false;
    /// <summary>
    /// Set by AnimateRewardListCoroutine; WaitForListEnd waits for it before closing.
    /// </summary>
    private bool _rewardListEnded = false;
    private int _level;
    /// <summary>
    /// Total jewel value from this chest, collected by SetTreasureValue and reported to
    /// EffectMeasureManager.
    /// </summary>
    private int _jewels;

    /// <summary>
    /// Must read the speed before Initalize calls init, which sets it to 0. If it were read
    /// afterwards, every reveal would restore a speed of 0 and the light would not turn.
    /// </summary>
    void Awake()
    {
        _rotationSpeed = _light.gameObject.GetComponent<LibRotaionContinuity>().anglePerSec;
    }

    /// <summary>
    /// treasureItems must hold at least one item, because StartOpenAnimation reads index 0
    /// unconditionally. Rewards are credited before any animation runs, and the history send reads
    /// the received treasure id only after RecieveTreasureItem has run.
    /// </summary>
    public void Initalize(Page_Kind kind, MasterGuildTreasureItem[] treasureItems, int level, GuildTreasureResultData treasureResultData, System.Action callBack = null)
    {
        _callBack = callBack;
        _treasureItems = treasureItems;
        _treasureResultData = treasureResultData;
        _level = level;

        SetAnchorCamera(kind);

        _badgePanel.renderQueue = UIPanel.RenderQueue.StartAt;
        _badgePanel.startingRenderQueue = BADGE_RENDER_QUEUE;

        init();
       // Set before the first reveal starts, because StartOpenAnimation clears the flag but never
       // sets it. This keeps clicks during the first reveal from launching
       // SecondStartOpenAnimation on top of it.
       _rewardAnimationBusy = true;

        _badge.gameObject.SetActive(false);
        _badgeWhite.gameObject.SetActive(false);

        RecieveTreasureItem();
        StartCoroutine(StartOpenAnimation());

        SetGuildTreasureItemHistory();
    }

    /// <summary>
    /// Returns the reveal visuals to their hidden start state: icon, egg card, light and title are
    /// hidden, the light stops turning, and every tween is rewound so the next reveal replays from
    /// its first frame.
    /// </summary>
    private void init()
    {
        _rewardIcon.gameObject.SetActive(false);
        _eggCard.gameObject.SetActive(false);
        _light.gameObject.SetActive(false);
        _title.gameObject.SetActive(false);
        _light.gameObject.GetComponent<LibRotaionContinuity>().anglePerSec = 0;
        RewardAnimePlay(_rewardIcon, false);
        RewardAnimePlay(_eggCard, false);
        LightAnimePlay(false);
        TitleAnimePlay(false);
    }

    /// <summary>
    /// Starts the close watcher, which runs for the dialog's whole life.
    /// </summary>
    void Start ()
    {
        base.Start();

        StartCoroutine(WaitForListEnd());
    }

    //宝箱内容の受け取り処理
    private void RecieveTreasureItem()
    {
        _jewels = 0;
        for (int i = 0; i < _treasureItems.Length; i++)
        {
            SetTreasureValue(_treasureItems[i].kind, _treasureItems[i].masterID, _treasureItems[i].value);
        }

        EffectMeasureManager.AddJewelAddData(_level, EffectMeasureManager.JewelAddKind.GuildTreasure, _jewels);
        GuildManager.SetRecieveTreasureId();
    }

    /// <summary>
    /// A kind that matches no case is ignored. For eggs, the storage list is created on first use,
    /// and a repeated masterID is added again rather than merged.
    /// </summary>
    private void SetTreasureValue(int kind, int masterId, int value)
    {
        switch (kind)
        {
            case (int)GuildTreasureKind.COIN:
                DApiReceiverData.playerData.statusInfo.coins += value;
                break;
            case (int)GuildTreasureKind.JEWEL:
                DApiReceiverData.playerData.statusInfo.jewels += value;
                _jewels += value;
                break;
            case (int)GuildTreasureKind.FOOD:
                DApiReceiverData.playerData.statusInfo.foods += value;
                break;
            case (int)GuildTreasureKind.STONE:
                StoneUtil.AddStone(masterId, value);
                break;
            case (int)GuildTreasureKind.EGG:
                if (DApiReceiverData.playerData.havingStorageEggs == null) {
                    DApiReceiverData.playerData.havingStorageEggs =  new List<int>();
                }
                DApiReceiverData.playerData.havingStorageEggs.Add(masterId);
                break;
        }
    }

    /// <summary>
    /// Builds one record per item. Each record carries the guild id, the match id (0 outside the
    /// ranking season), the league id (0 unless it is arena season and league info exists), the
    /// treasure id and its own timestamp. The send is started without waiting, and the dialog never
    /// reads its result.
    /// </summary>
    private void SetGuildTreasureItemHistory()
    {
        DApiAccess apiAccess = base.gameObject.AddComponent<DApiAccess>();
        SendPlayerData sendPlayerData = AccountManager.SetSendPlayerData();

        //ギルドID取得
        int guildId = GuildManager.GetGuildId();
        //ギルドマッチID取得
        int guildMatchId = 0;
        if (GuildManager.IsGuildRankingSeason())
        {
            MasterGuildBase guildBaseData = DApiReceiverData.masterGuildBase;
            guildMatchId = guildBaseData.rankingMatchId;
        }
        //リーグマッチID取得
        int leagueMatchId = 0;
        if (ArenaBattle.ArenaManager.IsArenaSeason() && DApiReceiverData.leagueInfo != null
            && DApiReceiverData.leagueInfo.infoBase != null)
        {
            leagueMatchId = DApiReceiverData.leagueInfo.infoBase.id;
        }

        PlayerData playerData = DApiReceiverData.playerData;

        //受け取ったギルド宝箱IDを取得
        int treasureId = playerData.guildData.recieveTreasureId;

        List<GuildTreasureItemHistory> guildTreasureItemHistorys = new List<GuildTreasureItemHistory>();

        for (int i = 0; i < _treasureItems.Length; i++)
        {
            GuildTreasureItemHistory targetItem = new GuildTreasureItemHistory();

            targetItem.guildId = guildId;
            targetItem.level = _treasureResultData.currentLevel;
            targetItem.kind = _treasureItems[i].kind;
            targetItem.masterID = _treasureItems[i].masterID;
            targetItem.value = _treasureItems[i].value;
            targetItem.guildMatchID = guildMatchId;
            targetItem.leagueMatchID = leagueMatchId;
            targetItem.treasureID = treasureId;
            targetItem.actDateTime = DinoDateTime.GetDinosaurPstTime(false);
            guildTreasureItemHistorys.Add(targetItem);
        }

        this.StartCoroutineAsync(apiAccess.SetGuildTreasureItemHistory(DApiReceiverData.playerData.playerNo, sendPlayerData, guildTreasureItemHistorys));
    }

    //アニメーション開始部分
    public IEnumerator StartOpenAnimation()
    {
        _rewardIndex = 0;
        DebugPlayMode.Log("TreasureOpen StartOpenAnimation start");

        //表示アイコンの設定
        //1:COIN, 2:JEWEL, 3:FOOD, 4:STONE, 5:EGG
        if (_treasureItems[_rewardIndex].kind == (int)GuildTreasureKind.EGG)
        {
            _eggIcon.spriteName = Dinosaur.GetEggName(_treasureItems[_rewardIndex].masterID);
            ResizeEggByAspect();
        }
        else if (_treasureItems[_rewardIndex].kind == (int)GuildTreasureKind.STONE)
        {
            int stoneOffsetID = _treasureItems[_rewardIndex].masterID + ITEM_ICON_STONE_OFFSET;
            _rewardIcon.spriteName = string.Format(ITEM_ICON_NAME_FORMAT, stoneOffsetID);
        }
        else
        {
            _rewardIcon.spriteName = string.Format(ITEM_ICON_NAME_FORMAT, _treasureItems[_rewardIndex].kind);
        }

        _rewardNum.text = $"+{_treasureItems[_rewardIndex].value}";

        InitMotionData();
        // The badge shows the count left after this first item, so 4 items show "3". firstFlag
        // keeps the badge tweens off so that the badge appears without the pulse that later
        // reveals play.
        StartCoroutine(batchNumShow(0.33f,_treasureItems.Length-1,true));
        yield return new WaitForSeconds(0.03f);

        //カードタイプ設定
        SetMotionData(1);

        //座標移動待ち合わせ
        yield return new WaitForSeconds(0.27f);

        //カードタイプ確定
        SetMotionData(3);

        //アイコン演出再生待ち
        yield return new WaitForSeconds(0.1f);

        SetMotionData(4);

        // Eggs use the egg card and other kinds use the plain icon. Only the object that is shown
        // goes into the reward list, together with its kind and masterID.
        if (_treasureItems[_rewardIndex].kind == (int)GuildTreasureKind.EGG)
        {
            _eggCard.gameObject.SetActive(true);
            _rewardIcon.gameObject.SetActive(false);
            RewardAnimePlay(_eggCard, true);
            _rewardList.AddObject(_eggCard.gameObject, 
                GuildTreasureChestRewardList.RewardType.Item, 
                (GuildTreasureKind)_treasureItems[_rewardIndex].kind, 
                _treasureItems[_rewardIndex].masterID);
        }
        else
        {
            _eggCard.gameObject.SetActive(false);
            _rewardIcon.gameObject.SetActive(true);
            RewardAnimePlay(_rewardIcon, true);
            _rewardList.AddObject(_rewardIcon.gameObject, 
                GuildTreasureChestRewardList.RewardType.Item, 
                (GuildTreasureKind)_treasureItems[_rewardIndex].kind,
                _treasureItems[_rewardIndex].masterID);
        }

        // Stone and egg rewards play a different sound effect from coin, jewel and food.
        if (_treasureItems[_rewardIndex].kind == (int)GuildTreasureKind.STONE ||
            _treasureItems[_rewardIndex].kind == (int)GuildTreasureKind.EGG)
        {
            SoundManager.PlaySE(SoundManager.SE_TYPE.LEVEL_UP, 0.3f);
        }
        else
        {
            SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_EGG_GET, 0.3f);
        }

        //光演出開始待ち
        yield return new WaitForSeconds(0.17f);

        _light.gameObject.SetActive(true);
        LightAnimePlay(true);

        //テキスト表示待ち
        yield return new WaitForSeconds(0.07f);

        _title.gameObject.SetActive(true);
        _title.text =GetTitle(_treasureItems[_rewardIndex].kind,_treasureItems[_rewardIndex].masterID);
        TitleAnimePlay(true);

        //回転を開始
        _light.gameObject.GetComponent<LibRotaionContinuity>().anglePerSec = _rotationSpeed;
        // Incremented only after all waits, so CheckTicketEnd and OnClick see the item as revealed
        // only once its animation has finished.
        _rewardIndex++;
        _rewardAnimationBusy = false;
        DebugPlayMode.Log("TreasureOpen StartOpenAnimation end");
    }

    /// <summary>
    /// Waits waitTime, then shows both badge sprites with num as their text.
    /// </summary>
    private IEnumerator batchNumShow(float waitTime,int num,bool firstFlag)
    {
        yield return new WaitForSeconds(waitTime);

        _badge.gameObject.SetActive(true);
        _badgeWhite.gameObject.SetActive(true);

        if (firstFlag)
        {
            _badge.gameObject.GetComponent<UITweener>().enabled = false;
            _badgeWhite.gameObject.GetComponent<UITweener>().enabled = false;
        }

        _badgeNum.text = num.ToString();
    }

    //2回目のアニメーション開始
    private IEnumerator SecondStartOpenAnimation()
    {
        DebugPlayMode.Log("TreasureOpen SecondStartOpenAnimation start rewardIndex:" + _rewardIndex);
        _rewardAnimationBusy = true;
        // Hides the previous item's icon, light and title and rewinds their tweens before the new
        // item is set up.
        init();

        //表示アイコンの設定
        //1:COIN, 2:JEWEL, 3:FOOD, 4:STONE, 5:EGG
        if (_treasureItems[_rewardIndex].kind == (int)GuildTreasureKind.EGG)
        {
            _eggIcon.spriteName = Dinosaur.GetEggName(_treasureItems[_rewardIndex].masterID);
            ResizeEggByAspect();
        }
        else if (_treasureItems[_rewardIndex].kind == (int)GuildTreasureKind.STONE)
        {
            int stoneOffsetID = _treasureItems[_rewardIndex].masterID + ITEM_ICON_STONE_OFFSET;
            _rewardIcon.spriteName = string.Format(ITEM_ICON_NAME_FORMAT, stoneOffsetID);
        }
        else
        {
            _rewardIcon.spriteName = string.Format(ITEM_ICON_NAME_FORMAT, _treasureItems[_rewardIndex].kind);
        }

        _rewardNum.text = $"+{_treasureItems[_rewardIndex].value}";

        SetMotionData(5);

        yield return new WaitForSeconds(0.13f);

        _badge.gameObject.GetComponent<UITweener>().enabled = true;
        _badge.gameObject.GetComponent<UITweener>().ResetToBeginning();
        _badge.gameObject.GetComponent<UITweener>().PlayForward();

        _badgeWhite.gameObject.GetComponent<UITweener>().enabled = true;
        _badgeWhite.gameObject.GetComponent<UITweener>().ResetToBeginning();
        _badgeWhite.gameObject.GetComponent<UITweener>().PlayForward();

        yield return new WaitForSeconds(0.1f);

        if (_treasureItems[_rewardIndex].kind == (int)GuildTreasureKind.EGG)
        {
            _eggCard.gameObject.SetActive(true);
            _rewardIcon.gameObject.SetActive(false);
            RewardAnimePlay(_eggCard, true);
            _rewardList.AddObject(_eggCard.gameObject, 
                GuildTreasureChestRewardList.RewardType.Item, 
                (GuildTreasureKind)_treasureItems[_rewardIndex].kind, 
                _treasureItems[_rewardIndex].masterID);
        }
        else
        {
            _eggCard.gameObject.SetActive(false);
            _rewardIcon.gameObject.SetActive(true);
            RewardAnimePlay(_rewardIcon, true);
            _rewardList.AddObject(_rewardIcon.gameObject, 
                GuildTreasureChestRewardList.RewardType.Item, 
                (GuildTreasureKind)_treasureItems[_rewardIndex].kind,
                _treasureItems[_rewardIndex].masterID);
        }

        if (_treasureItems[_rewardIndex].kind == (int)GuildTreasureKind.STONE ||
            _treasureItems[_rewardIndex].kind == (int)GuildTreasureKind.EGG)
        {
            SoundManager.PlaySE(SoundManager.SE_TYPE.LEVEL_UP, 0.3f);
        }
        else
        {
            SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_EGG_GET, 0.3f);
        }

        yield return new WaitForSeconds(0.03f);
        SetMotionData(4);

        _badgeWhite.gameObject.GetComponent<UITweener>().PlayReverse();
        // Items left after this one. With 4 items and _rewardIndex 1 it shows "2"; on the last
        // item (index 3) it shows "0".
        _badgeNum.text = (_treasureItems.Length - _rewardIndex - 1).ToString();

        yield return new WaitForSeconds(0.14f);

        _light.gameObject.SetActive(true);
        LightAnimePlay(true);

        _title.text = GetTitle(_treasureItems[_rewardIndex].kind, _treasureItems[_rewardIndex].masterID);

        _title.gameObject.SetActive(true);
        TitleAnimePlay(true);

        yield return new WaitForSeconds(0.13f);

        //回転を開始
        _light.gameObject.GetComponent<LibRotaionContinuity>().anglePerSec = _rotationSpeed;

        _rewardIndex++;
        _rewardAnimationBusy = false;
        DebugPlayMode.Log("TreasureOpen SecondStartOpenAnimation end rewardIndex:" + _rewardIndex);
    }
    /// <summary>
    /// Sizes the egg icon square to fit the card, using the atlas sizes of the card and of the egg
    /// sprite just assigned. Wide sprites use card width minus 20; otherwise card height minus 30
    /// if the icon's current height is taller than the card, or else card width minus 30. For
    /// example, a 200×260 card with a 150×100 egg gives a ratio of 1.5 and an icon of 180×180.
    /// </summary>
    private void ResizeEggByAspect() {
        Vector2 eggCardSize = new Vector2(_eggCard.GetAtlasSprite().width, _eggCard.GetAtlasSprite().height);
        Vector2 eggIconSize = new Vector2(_eggIcon.GetAtlasSprite().width, _eggIcon.GetAtlasSprite().height);
        float imageRatio = eggIconSize.x / eggIconSize.y;
        if (imageRatio > 1) {
            int widthForResize = (int)(eggCardSize.x - 20f);
            _eggIcon.height = _eggIcon.width = widthForResize;
        } else if (_eggIcon.height > eggCardSize.y) { // 縦長
            int heightForResize = (int)(eggCardSize.y - 30f);
            _eggIcon.width = _eggIcon.height = heightForResize;
        } else {
            int widthForResize = (int)(eggCardSize.x - 30f);
            _eggIcon.height = _eggIcon.width = widthForResize;
        }
    }
    /// <summary>
    /// True once every item has been revealed, that is, when _rewardIndex is at least the item
    /// count.
    /// </summary>
    private bool CheckTicketEnd()
    {
        bool ret = false;

        if (_treasureItems.Length <= _rewardIndex)
        {
            ret = true;
        }

        return ret;
    }

    /// <summary>
    /// A click during a reveal is dropped. Every other click before the list finishes sets the
    /// list's IsClicked flag. After the last reveal, the first click hides the reveal visuals and
    /// starts the chest slide; while items remain, a click starts the next reveal.
    /// </summary>
    private void OnClick()
    {
        if (_rewardAnimationBusy)
        {
            return;
        }

        if (!_rewardListEnded)
        {
            _rewardList.IsClicked = true;
        }

        if (CheckTicketEnd() && !_onRewardList)
        {
            _onRewardList = true;
            _rewardIcon.gameObject.SetActive(false);
            _eggCard.gameObject.SetActive(false);
            _badgePanel.gameObject.SetActive(false);
            _light.gameObject.SetActive(false);
            _title.gameObject.SetActive(false);
            // The target is an offset: the chest moves 350 units up from where it stands.
            StartCoroutine(TranslateChestInTime(new Vector3(0,350,0),_treasureTranslateTime));
        }
        else if (!CheckTicketEnd())
        {
            StartCoroutine(SecondStartOpenAnimation());
        }
    }

    /// <summary>
    /// Polls once per frame. The callback runs before the music change and close, so it runs while
    /// the dialog is still open.
    /// </summary>
    private IEnumerator WaitForListEnd()
    {
        while(true)
        {
            yield return null;
            if (CheckTicketEnd() && _rewardListEnded)
            {
                break;
            }
        }

        if (_callBack!=null)     //Callbackがあったら呼ぶ
        {
            _callBack();
        }

        SoundManager.bgmObject.Stop();
        SoundManager.bgmObject.clip = Resources.Load<AudioClip>("Music/bgm1");
        SoundManager.bgmObject.Play();

        this.CloseDialog();
    }

    /// <summary>
    /// progress grows by deltaTime/time each frame. With time 0.3 at 60 fps, it takes about 18
    /// frames. A time of 0 makes progress infinite after the first step, so the loop ends at once
    /// and the chest stays at its starting position.
    /// </summary>
    private IEnumerator TranslateChestInTime(Vector3 target,float time)
    {
        var initPos = _treasurechest.transform.localPosition;
        float progress = 0f;

        while(progress <= 1f)
        {
            _treasurechest.transform.localPosition = Vector3.Lerp(initPos, target+initPos, progress);
            progress += Time.deltaTime / time;
            yield return null;
        }

        StartCoroutine(AnimateRewardListCoroutine());
    }

    /// <summary>
    /// Waits until the reward list's animation has finished, then lets WaitForListEnd close the
    /// dialog.
    /// </summary>
    private IEnumerator AnimateRewardListCoroutine()
    {
        yield return _rewardList.PlayRewardAnimation();
        _rewardListEnded = true;
    }

    //初期設定
    private void InitMotionData()
    {
        string ssaName = string.Format("effect/assets/{0}", TREASURE_BOX_NAME);

        _treasurechest.gameObject.SetActive(true);
        _treasurechest.Animation = Util.MakeSsAnimation(ssaName);
        _treasurechest.gameObject.GetComponent<ChangeRenderQueue>().enabled = true;
        _treasurechest.gameObject.GetComponent<ChangeRenderQueue>()._Change = true;
    }

    //チケット演出のアニメーション再生用の設定
    private void SetMotionData(int mode)
    {
        _treasurechest.Pause();

        switch (mode)
        {
            case 1:
                _treasurechest.AnimFrame = 0;
                _treasurechest._startAnimeFrame = 0;
                _treasurechest._endAnimeFrame = 7;
                break;
            case 2:
                _treasurechest.AnimFrame = 6;
                _treasurechest._startAnimeFrame = 6;
                _treasurechest._endAnimeFrame = 6;
                break;
            case 3:
                _treasurechest.AnimFrame = 8;
                _treasurechest._startAnimeFrame = 8;
                _treasurechest._endAnimeFrame = 11;
                break;
            case 4:
                _treasurechest.AnimFrame = 12;
                _treasurechest._startAnimeFrame = 12;
                _treasurechest._endAnimeFrame = 12;
                break;
            case 5:
                _treasurechest.AnimFrame = 12;
                _treasurechest._startAnimeFrame = 12;
                _treasurechest._endAnimeFrame = 19;
                break;
        }

        _treasurechest.PlayCount = 1;
        _treasurechest.Play();
    }

    /// <summary>
    /// true enables and plays the position, alpha and scale tweens forward. false disables and
    /// rewinds them so the next reveal starts from the initial pose. The sprite must carry all
    /// three tween components.
    /// </summary>
    private void RewardAnimePlay(UISprite rewardIcon, bool mode)
    {
        if (mode)
        {
            UITweener twPosition = rewardIcon.GetComponent<TweenPosition>();
            twPosition.enabled = true;
            twPosition.PlayForward();

            UITweener twAlpha = rewardIcon.GetComponent<TweenAlpha>();
            twAlpha.enabled = true;
            twAlpha.PlayForward();

            UITweener twScale = rewardIcon.GetComponent<TweenScale>();
            twScale.enabled = true;
            twScale.PlayForward();
        }
        else
        {
            UITweener twPosition = rewardIcon.GetComponent<TweenPosition>();
            twPosition.enabled = false;
            twPosition.ResetToBeginning();

            UITweener twAlpha = rewardIcon.GetComponent<TweenAlpha>();
            twAlpha.enabled = false;
            twAlpha.ResetToBeginning();

            UITweener twScale = rewardIcon.GetComponent<TweenScale>();
            twScale.enabled = false;
            twScale.ResetToBeginning();
        }
    }

    private void LightAnimePlay(bool mode)
    {
        if (mode)
        {
            UITweener twAlpha = _light.GetComponent<TweenAlpha>();
            twAlpha.enabled = true;
            twAlpha.PlayForward();

            UITweener twScale = _light.GetComponent<TweenScale>();
            twScale.enabled = true;
            twScale.PlayForward();
        }
        else
        {
            UITweener twAlpha = _light.GetComponent<TweenAlpha>();
            twAlpha.enabled = false;
            twAlpha.ResetToBeginning();

            UITweener twScale = _light.GetComponent<TweenScale>();
            twScale.enabled = false;
            twScale.ResetToBeginning();
        }
    }

    private void TitleAnimePlay(bool mode)
    {
        if (mode)
        {
            UITweener twAlpha = _title.GetComponent<TweenAlpha>();
            twAlpha.enabled = true;
            twAlpha.PlayForward();
        }
        else
        {
            UITweener twAlpha = _title.GetComponent<TweenAlpha>();
            twAlpha.enabled = false;
            twAlpha.ResetToBeginning();
        }
    }

    /// <summary>
    /// Stone and egg titles insert the stone name or the dinosaur's name into the localized text. A
    /// kind that matches no case returns an empty string.
    /// </summary>
    private string GetTitle(int kind, int masterId)
    {
        string title = string.Empty;

        switch (kind)
        {
            case (int)GuildTreasureKind.COIN:
                title = Localization.Get("GuildTreasureOpenTitleCoin");
                break;
            case (int)GuildTreasureKind.JEWEL:
                title = Localization.Get("GuildTreasureOpenTitleJewel");
                break;
            case (int)GuildTreasureKind.FOOD:
                title = Localization.Get("GuildTreasureOpenTitleFood");
                break;
            case (int)GuildTreasureKind.STONE:
                title = string.Format(Localization.Get("GuildTreasureOpenTitleStone"), StoneUtil.GetStoneName(masterId));
                break;
            case (int)GuildTreasureKind.EGG:
                var masterData = Dinosaur.GetMasterData(masterId);
                title = string.Format(Localization.Get("GuildTreasureOpenTitleEgg"), masterData.name);
                break;
        }

        return title;
    }
}

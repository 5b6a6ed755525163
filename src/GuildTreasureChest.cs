/*
 * Drives the clan treasure chest strip shown above the guild chat. It picks which widgets to show
 * from the event season, the player's participation, the clan and personal point totals and the
 * last received chest ID, and moves the chat panel's top anchor offset to make room for the strip
 * or to hide it. Initialize saves the chat panel anchors, may start the gauge-filling coroutine
 * when the clan total rose since the value stored on the player data, and then draws the current
 * state. After that, Update polls every few frames for countdown text and season changes. Opening
 * the chest goes from a button message to a guild-info fetch and its callback, and each redraw
 * goes through a coroutine that re-attaches the saved anchors, redraws and detaches them a frame
 * later.
 */
using DinosaurLib;
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// クラン宝箱UIスクリプト
/// </summary>
public class GuildTreasureChest : MonoBehaviour
{
    /// <summary>
    /// ゲージ加算アニメーション開始前の待ち時間
    /// </summary>
    private const float PROGRESS_INIT_WAIT_TIME = 0.5F;

    /// <summary>
    /// ゲージ加算アニメーションループの待ち時間
    /// </summary>
    private const float PROGRESS_LOOP_WAIT_TIME = 0.004F;

    /// <summary>
    /// ゲージ加算アニメーションレベル到達時の待ち時間
    /// </summary>
    private const float PROGRESS_ANIM_WAIT_TIME = 0.5F;

    /// <summary>
    /// ゲージ加算アニメーション後のボタン表示の待ち時間
    /// </summary>
    private const float PROGRESS_BUTTON_WAIT_TIME = 1.5F;

    /// <summary>
    /// クラン宝箱の「空」の場合のスプライト名
    /// </summary>
    private static readonly string CHEST_SPRITE_NAME_EMPTY = "Icon_Clan_Clan_ClanChest0";

    /// <summary>
    /// クラン宝箱の「なにか入ってる」の場合のスプライト名
    /// </summary>
    private static readonly string CHEST_SPRITE_NAME_CONTAIN = "Icon_Clan_Clan_ClanChest1";

    /// <summary>
    /// チャットパネルの表示Posオフセット Yを変更することで宝箱UIの表示を拡張させる。数字は宝箱UIの高さ
    /// </summary>
    private const int CHAT_SCROLL_VIEW_POS_Y_CHEST_ON = -336;

    /// <summary>
    /// (クラン宝箱を非表示にした状態の)チャットパネルの表示Posオフセット
    /// </summary>
    private const int CHAT_SCROLL_VIEW_POS_Y_CHEST_OFF = -230;

    /// <summary>
    /// イベントの開催状態を表すキー(カウントダウン)
    /// </summary>
    private static readonly string LOCALIZATION_KEY_EVENT_STATUS_STARTS_IN = "GuildChestInfoEventStatusStartsIn";
    
    /// <summary>
    /// イベントの開催状態を表すキー(終了まで)
    /// </summary>
    private static readonly string LOCALIZATION_KEY_EVENT_STATUS_END_IN = "GuildChestInfoEventStatusEndIn";

    /// <summary>
    /// クラン基本情報
    /// </summary>
    private GuildBaseInfo _guildBaseInfo;

    /// <summary>
    /// フレーム表示(チャットUIをクラン宝箱の外観に合わせて作る)
    /// </summary>
    [SerializeField]
    private GameObject _frame;

    /// <summary>
    /// 宝箱OPEN表示UI
    /// </summary>
    [SerializeField]
    private GameObject _openChest;

    /// <summary>
    /// クラン宝箱イベント情報表示(イベントギフトページへのリンク)
    /// </summary>
    [SerializeField]
    private GameObject _infoButton;

    /// <summary>
    /// クラン宝箱イベント情報表示(チャット画面内に表示するクラン宝箱)
    /// </summary>
    [SerializeField]
    private GameObject _infoButton2;

    /// <summary>
    /// タイトル表示
    /// </summary>
    [SerializeField]
    private UILabel _titleLabel;

    /// <summary>
    /// イベント状態(ステータス)表示(開始)
    /// </summary>
    [SerializeField]
    private UILabel _eventStatusStartLabel;

    /// <summary>
    /// イベント状態(残り期間)表示(開始)
    /// </summary>
    [SerializeField]
    private UILabel _daysStartLabel;
    
    /// <summary>
    /// イベント状態(ステータス)表示(終了)
    /// </summary>
    [SerializeField]
    private UILabel _eventStatusEndLabel;
    
    /// <summary>
    /// イベント状態(残り期間)表示(終了)
    /// </summary>
    [SerializeField]
    private UILabel _daysEndLabel;

    /// <summary>
    /// イベントAP数値
    /// </summary>
    [SerializeField]
    private UILabel _actPointValue;

    /// <summary>
    /// 追加された時に表示するイベントAP
    /// </summary>
    [SerializeField]
    private UILabel _addPoint;

    /// <summary>
    /// クラン宝箱の段階表示
    /// </summary>
    [SerializeField]
    private UILabel _chestRank;

    /// <summary>
    /// 宝箱OPENUI：宝箱名
    /// </summary>
    [SerializeField]
    private UILabel _openChestTitle;

    /// <summary>
    /// 宝箱OPENUI：クラン宝箱の段階表示
    /// </summary>
    [SerializeField]
    private UILabel _openChestRank;

    /// <summary>
    /// イベントAPアイコン
    /// </summary>
    [SerializeField]
    private UISprite _actPointIcon;

    /// <summary>
    /// クラン宝箱画像
    /// </summary>
    [SerializeField]
    private UISprite _chestImage;

    /// <summary>
    /// イベントAP進捗バー
    /// </summary>
    [SerializeField]
    private UIProgressBar _actPointProgressBar;

    /// <summary>
    /// 進捗バーのアニメーション表示(3段階目に到達した際の色合いが変わる処理)
    /// </summary>
    [SerializeField]
    private Animator _progressBarAnim;

    /// <summary>
    /// クラン宝箱のアニメーション(段階が上がっるときの処理)
    /// </summary>
    [SerializeField]
    private Animator _inactiveChestAnim;

    /// <summary>
    /// クラン宝箱の表示に合わせてチャットパネルを下げるための処理用UIPanel
    /// </summary>
    [SerializeField]
    private UIPanel _chatPanel;

    /// <summary>
    /// クラン宝箱の表示に合わせてチャットパネルを下げるための処理用UIPanel(Anchorを取得するためのインスタンス)
    /// </summary>
    [SerializeField]
    private GameObject _chatPanelAnchorTarget;

    /// <summary>
    /// チャットパネルAnchor Leftの情報を保持する処理
    /// </summary>
    private bool _initChatPanel;

    /// <summary>
    /// チャットパネルAnchor Left
    /// </summary>
    private float _left;
    /// <summary>
    /// チャットパネルAnchor Bottom
    /// </summary>
    private float _bottom;
    /// <summary>
    /// チャットパネルAnchor Right
    /// </summary>
    private float _right;
    /// <summary>
    /// チャットパネルAnchor Top
    /// </summary>
    private float _top;
    /// <summary>
    /// チャットパネルAnchor LeftOffset
    /// </summary>
    private int _leftOffset;
    /// <summary>
    /// チャットパネルAnchor BottomOffset
    /// </summary>
    private int _bottomOffset;
    /// <summary>
    /// チャットパネルAnchor RightOffset
    /// </summary>
    private int _rightOffset;
    /// <summary>
    /// チャットパネルAnchor TopOffset
    /// </summary>
    private int _topOffset;

    /// <summary>
    /// 初期化済みか示すフラグ
    /// </summary>
    private bool initFlag = false;

    /// <summary>
    /// 画面更新頻度
    /// </summary>
    private const int UpdateTiming = 5;
    
    /// <summary>
    /// 画面更新カウンタ
    /// </summary>
    private int updateCounter = 0;

    /// <summary>
    /// クラン宝箱イベント中は毎回判定するので、古い状態を保持しておき、新しい状態と比較して各イベント発生時の動きを実装する。
    /// </summary>
    private GuildSettingParam.GuildTreasureState _oldState;

    /// <summary>
    /// 宝箱ひらく処理実行中の排他制御用
    /// </summary>
    private bool _treasureOpenFlag = false;

    /// <summary>
    /// Hides every widget as soon as the component exists, so no part of the chest shows until
    /// Initialize or a later redraw turns the right parts back on.
    /// </summary>
    private void Awake()
    {
        HideUI();
    }

    /// <summary>
    /// Does nothing until InitalizeMain has finished. The counter is incremented after the check,
    /// so after a run it holds 1 and reaches 5 again five frames later. Status and season are
    /// therefore checked on every fifth frame. InitalizeMain does not reset updateCounter, so a
    /// re-initialization keeps the old count.
    /// </summary>
    private void Update()
    {
        if (initFlag)
        {
            if (updateCounter >= UpdateTiming)
            {
                // Countdown text is refreshed first, then the season check runs. The season check
                // may start a redraw coroutine that changes which countdown label is active on
                // later passes.
                this.UpdateEventStatus();
                this.UpdateTreasureState();
                updateCounter = 0;
            }
            updateCounter++;
        }
    }

    #region 初期化

    /// <summary>
    /// 各種UIを非表示にする。
    /// </summary>
    private void HideUI()
    {
        // Only visibility is reset here. Label texts, the gauge value and the chat panel's top
        // offset keep their last values, and the view method chosen afterwards sets the offset
        // again.
        _frame.SetActive(false);
        _titleLabel.gameObject.SetActive(false);
        _eventStatusStartLabel.gameObject.SetActive(false);
        _daysStartLabel.gameObject.SetActive(false);
        _eventStatusEndLabel.gameObject.SetActive(false);
        _daysEndLabel.gameObject.SetActive(false);
        _actPointIcon.gameObject.SetActive(false);
        _actPointProgressBar.gameObject.SetActive(false);
        _actPointValue.gameObject.SetActive(false);
        _addPoint.gameObject.SetActive(false);
        _chestImage.gameObject.SetActive(false);
        _chestRank.gameObject.SetActive(false);
        _openChest.SetActive(false);
        _infoButton.SetActive(false);
        _infoButton2.SetActive(false);
    }

    /// <summary>
    /// 呼び出し元から初期化処理を実施する。
    /// </summary>
    /// <param name="guildBaseInfo">クラン基本情報</param>
    public void Initialize(GuildBaseInfo guildBaseInfo)
    {
        // Calling this again re-runs the whole setup. The open-chest lock is released, all widgets
        // are hidden and the state is drawn from scratch.
        this.InitalizeMain(guildBaseInfo);
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <param name="guildBaseInfo">クラン基本情報</param>
    private void InitalizeMain(GuildBaseInfo guildBaseInfo)
    {
        // Stops Update's polling while the state is rebuilt; it becomes true again only at the end
        // of this method.
        initFlag = false;

        // フレームから操作するために情報を保持する
        _guildBaseInfo = guildBaseInfo;

        // Releases the open-chest lock, so a button press after re-initialization is accepted even
        // if an earlier fetch never called back.
        _treasureOpenFlag = false;
        // 宝箱だけ開く場合、ゲージ増加のアニメーション処理はスキップ
        bool isAnim = false;


        // 非表示状態から表示する場合は、いったん全て非表示にする
        HideUI();

        // イベント開催期間中にリロードなどされて、増加部分のアニメに切り替えられない場合の対策用
        if (GuildManager.IsGuildTreasureSeason())
        {
            // アニメ表示用に古いデータをセット
            int totalTreasurePoint = GuildManager.GetTotalTreasurePoint();
            GuildData guildData = DApiReceiverData.playerData.guildData;
            // The gauge animation can only start when the clan total has risen above the total
            // last stored on the player data. Equal or lower totals skip straight to drawing the
            // current state.
            if (guildData.oldTreasurePoint < totalTreasurePoint)
            {
                if (GuildManager.IsJoinGuildTreasure())
                {
                    // The two GuildManager checks decide which totals qualify for the animation.
                    // When neither holds, no animation starts, but the stored total is still
                    // updated below.
                    if (GuildManager.IsNotMaxLevel(totalTreasurePoint) || GuildManager.IsMaxLevelNow(guildData.oldTreasurePoint, totalTreasurePoint))
                    {
                        // 最大レベル以外の場合 or 現在が最大レベルの場合はアニメーション表示する
                        this.StartCoroutine(this.ProgressAnimation(totalTreasurePoint, guildData.oldTreasurePoint));
                        // Tells ChangeCurrentState that the coroutine owns the gauge, point and
                        // rank labels. SetInSessionView then leaves the values being animated
                        // alone.
                        isAnim = true;
                    }
                }
                // Stored even when no animation ran, for example when the player is not taking
                // part. This keeps the same increase from being animated on the next
                // initialization.
                guildData.oldTreasurePoint = totalTreasurePoint;
            }
        }

        // Saving only captures values on the very first call, so the anchors kept are those
        // present at the first initialization. Load then re-attaches the panel before
        // ChangeCurrentState writes the top offset.
        this.SaveChatPanelAnchor();
        this.LoadChatPanelAnchor();

        // StartCoroutine has already run the coroutine up to its first wait, which set the
        // starting gauge and labels while they were hidden. SetInSessionView turns them on without
        // overwriting those values.
        ChangeCurrentState(isAnim);

        initFlag = true;
    }
    #endregion

    #region アニメーション
    /// <summary>
    /// 加算するポイント数のアニメーション処理
    /// </summary>
    /// <param name="addPoint">加算ポイント</param>
    /// <returns>アニメーション</returns>
    private IEnumerator AddPointAnimation(int addPoint)
    {
        // This coroutine never deactivates the label. How it ends up after one second is left to
        // the tweener played in AddPointFadeOut.
        _addPoint.gameObject.SetActive(true);
        this.AddPointFadeIn();
        // The text is the whole increase, not a per-step amount; an increase of 60 shows "+60".
        _addPoint.text = string.Format("+{0}", addPoint);
        // The label stays up for one second of scaled game time before fading.
        yield return new WaitForSeconds(1);
        this.AddPointFadeOut();
    }

    /// <summary>
    /// AP数フェードイン
    /// </summary>
    private void AddPointFadeIn()
    {
        UITweener apTweener = _addPoint.GetComponent<UITweener>();
        apTweener.gameObject.SetActive(true);
        // Fade-in plays the tweener in reverse and fade-out plays it forward. Its forward
        // direction is therefore the one used for hiding.
        apTweener.PlayReverse();
        apTweener.ResetToBeginning();
    }

    /// <summary>
    /// AP数フェードアウト
    /// </summary>
    private void AddPointFadeOut()
    {
        UITweener apTweener = _addPoint.GetComponent<UITweener>();
        apTweener.gameObject.SetActive(true);
        apTweener.PlayForward();
        apTweener.ResetToBeginning();
    }

    /// <summary>
    /// イベントAP、APアイコン、ゲージの増加処理
    /// </summary>
    /// <param name="totalTreasurePoint">クラン全体の宝箱ポイント</param>
    /// <param name="oldTreasurePoint">増加前のクラン全体の宝箱ポイント</param>
    /// <returns>アニメーション</returns>
    private IEnumerator ProgressAnimation(int totalTreasurePoint, int oldTreasurePoint)
    {
        // Fills the gauge in steps of one hundredth of the current level's requirement. Each pass
        // redraws the point and rank labels from GuildManager's result data, with longer pauses at
        // each level up and at the end. Example: from 200 to 260 with a requirement of 100, each
        // step adds 1.0. Sixty stepping passes run, and a sixty-first pass with nothing left draws
        // the final values and ends.
        GuildTreasureResultData resultData = new GuildTreasureResultData();

        // A float is used because a step can be fractional. With an increase of 0 the loop makes
        // one pass, waits and ends.
        float addPoint = (totalTreasurePoint - oldTreasurePoint);
        // 累積ポイントを加算していく用の変数
        float currentTotalPoint = oldTreasurePoint;
        // 一つ前のループで必要ポイント数をチェックするための変数
        int oldNecPoint = 0;
        // 進捗バーのアニメ実行したか判定用
        bool isAnim = false;
        // 初回ループ判定
        bool firstLoop = true;
        // 一つ前の判定用 
        int lastFrameLevel = 0;

        var stopwatch = new Stopwatch();

        // クラン宝箱初期表示用のデータを取得する
        while (addPoint >= 0)
        {
            // 合計獲得ポイントから、現在の値を表に従って取得する
            resultData = GuildManager.GetGuildTreasureResultData((int)currentTotalPoint, resultData);
            // Every pass redraws all three widgets from the result for the running total cast to
            // int. A requirement of 250 gives steps of 2.5, so totals 202.5 and 202 are looked up
            // the same way.
            _actPointProgressBar.value = resultData.progress;
            _actPointValue.text = string.Format("{0}/{1}", resultData.currentPoint, resultData.necPoint);
            _chestRank.text = string.Format("{0}/{1}", resultData.currentLevel, resultData.maxLevel);

            // The first pass only waits 0.5 s, so the starting values are seen before any step. It
            // never counts as a level up, even when the starting total is above level 0.
            if (firstLoop)
            {
                // ゲージ増加アニメーションの前に待ち時間を入れる
                yield return new WaitForSeconds(PROGRESS_INIT_WAIT_TIME);
                firstLoop = false;
            }
            // 次回loop判定のためとって置いたlevelが前回より段階が進んでいる場合は、レベルアップ判定。
            else if (resultData.currentLevel > lastFrameLevel)
            {
                // 段階が上がった直後に数値を正しい値に戻す
                this._actPointValue.text = string.Format("{0}/{1}", oldNecPoint, oldNecPoint);
                this._actPointProgressBar.value = 1;
                this._progressBarAnim.Play("TreasureProgressBarBlink", -1, 0f);
                this._inactiveChestAnim.Play("TreasureHop", -1, 0f);
                // Checked later in this same pass. When the step that ends the loop is also a
                // level up, the final blink is skipped because it has just played.
                isAnim = true;

                yield return new WaitForSeconds(PROGRESS_ANIM_WAIT_TIME);
            }
            else
            {
                // An ordinary step waits at least 0.004 s, which is at least one frame. The fill
                // speed therefore also depends on the frame rate.
                isAnim = false;
                yield return new WaitForSeconds(PROGRESS_LOOP_WAIT_TIME);
            }

            // This pass's level and requirement are kept for the next pass's level-up check and
            // for the "full" text that check shows.
            lastFrameLevel = resultData.currentLevel;
            oldNecPoint = resultData.necPoint;

            // ループの終了条件チェック
            if (addPoint == 0)
            {
                stopwatch.Stop();
                
                UnityEngine.Debug.LogError(stopwatch.ElapsedMilliseconds);
                // ループ終了条件に入ったタイミングの場合はアニメーションしていないので、必ず値を戻す
                resultData = GuildManager.GetGuildTreasureResultData((int)currentTotalPoint, resultData);

                // Shows the real current point and requirement again. This replaces any "full"
                // text left by a level up in this same pass.
                _actPointProgressBar.value = resultData.progress;
                _actPointValue.text = string.Format("{0}/{1}", resultData.currentPoint, resultData.necPoint);

                if (!isAnim)
                {
                    this._progressBarAnim.Play("TreasureProgressBarBlink", -1, 0f);
                }

                // 最終の状態では、最大値に到達しているので、待ち時間を入れる。
                yield return new WaitForSeconds(PROGRESS_ANIM_WAIT_TIME);
                // The loop never ends through its own condition, because every branch below keeps
                // addPoint at 0 or above. This break is its only way out.
                break;
            }

            // 最大レベルに到達している場合はポイントを進捗バーに加算せずに、そのまま宝箱開くボタンへ
            if (resultData.currentLevel == resultData.maxLevel)
            {
                // At the top level no further steps are taken. The next pass waits once more,
                // draws the final values and breaks, and the points not yet stepped are not shown
                // on the gauge.
                addPoint = 0;
                stopwatch.Start();
            }
            // まだ進捗イベントが起きるなら、進捗もとの増加用に変数操作
            else if (addPoint >= (resultData.necPoint / 100f))
            {
                // One step is a hundredth of the current requirement, so a level takes about 100
                // steps whatever its size. With 60 points left and a requirement of 300, steps are
                // 3 and 20 passes run.
                currentTotalPoint = currentTotalPoint + (resultData.necPoint / 100f);
                addPoint = addPoint - (resultData.necPoint / 100f);
            }
            // 進捗イベントが起きない場合は、ループカウンタを終了
            else
            {
                // The remainder is smaller than one step, for example 2.5 left with steps of 3.
                // The total jumps to old plus increase, which equals totalTreasurePoint, and the
                // loop ends on the next pass.
                currentTotalPoint = oldTreasurePoint + (totalTreasurePoint - oldTreasurePoint);
                addPoint = 0;
            }
        }
        

        // Runs as its own coroutine, so the button wait below starts at the same time as the "+N"
        // label.
        this.StartCoroutine(this.AddPointAnimation(totalTreasurePoint - oldTreasurePoint));
        // クランが獲得したポイント数が0，またはユーザの個人ポイントが0だったら、宝箱開けられない
        int treasurePoint = GuildManager.GetUserTreasurePoint();
        // treasurePointが０ったら、宝箱を開けられない状態になっているはず
        if (resultData.maxLevel <= resultData.currentLevel && 0 < treasurePoint)
        {
            // Only when the final result is at the top level and the player has personal points.
            // After 1.5 s the strip is redrawn with preChangeFlg true, which lets
            // JoinGuildTreasure pick the open-chest view if the reward is unclaimed.
            yield return new WaitForSeconds(PROGRESS_BUTTON_WAIT_TIME);
            this.StartCoroutine(this.UpdateChestDisp(true));
        }
        yield return null;
    }
    #endregion

    #region チャットパネルの位置調整

    /// <summary>
    /// チャットパネルのAnchorを保存(クラン宝箱の表示に合わせてチャットパネルを下げるための処理用UIPanelのAnchor値を保存)
    /// </summary>
    private void SaveChatPanelAnchor()
    {
        // Captures each side's relative factor and absolute offset only the first time. Later
        // calls keep those values, so top offsets written by the view methods never enter the
        // saved copy.
        if (!_initChatPanel)
        {
            this._left = this._chatPanel.leftAnchor.relative;
            this._leftOffset = this._chatPanel.leftAnchor.absolute;
            this._bottom = this._chatPanel.bottomAnchor.relative;
            this._bottomOffset = this._chatPanel.bottomAnchor.absolute;
            this._right = this._chatPanel.rightAnchor.relative;
            this._rightOffset = this._chatPanel.rightAnchor.absolute;
            this._top = this._chatPanel.topAnchor.relative;
            this._topOffset = this._chatPanel.topAnchor.absolute;
        }

        this._initChatPanel = true;
    }

    /// <summary>
    /// チャットパネルのAnchorを読み込み(クラン宝箱の表示に合わせてチャットパネルを下げるための処理用UIPanelのAnchor値を元に戻す処理)
    /// </summary>
    private void LoadChatPanelAnchor()
    {
        // Each redraw calls this right after SaveChatPanelAnchor and before a view method writes
        // topAnchor.absolute. The new offset is then applied on freshly attached anchors.
        this._chatPanel.SetAnchor(this._chatPanelAnchorTarget, this._left, this._leftOffset, this._bottom, this._bottomOffset, this._right, this._rightOffset, this._top, this._topOffset);
    }

    /// <summary>
    /// チャットパネルのAnchorを削除する。
    /// </summary>
    private void DeleteChatPanelAnchor()
    {
        // Each side is replaced with a fresh AnchorPoint and the anchors are updated. The panel
        // then no longer follows _chatPanelAnchorTarget until LoadChatPanelAnchor attaches it
        // again.
        this._chatPanel.leftAnchor = new UIRect.AnchorPoint();
        this._chatPanel.bottomAnchor = new UIRect.AnchorPoint();
        this._chatPanel.rightAnchor = new UIRect.AnchorPoint();
        this._chatPanel.topAnchor = new UIRect.AnchorPoint();
        this._chatPanel.ResetAndUpdateAnchors();
    }
    #endregion

    #region 状態変更
    /// <summary>
    /// 状態遷移によって実行する。切り替わる前にどのUIが有効化どうかチェックを入れる。
    /// </summary>
    private void UpdateEventStatus()
    {
        // アクティブな要素が段階で変わるので、処理ごとにとる
        if (_eventStatusStartLabel.gameObject.activeInHierarchy)
        {
            // Only labels visible in the hierarchy are refreshed, so whichever countdown the
            // current view shows gets updated. A target time already passed gives an empty text.
            _daysStartLabel.text = CalcRemainTime(GuildManager.GetGuildTreasureBeginDate());
        }
        if (_eventStatusEndLabel.gameObject.activeInHierarchy)
        {
            _daysEndLabel.text = CalcRemainTime(GuildManager.GetGuildTreasureEndDate());
        }
    }

    /// <summary>
    /// 切り替えタイミングはクラン情報取得したときなので、
    /// 呼び出し側で何らかの状態を保持しておき、状態の比較ができるようにしておく。
    /// </summary>
    public void InitTreasureState()
    {
        // Until this is called, _oldState holds the enum's default value. The first
        // UpdateTreasureState pass can therefore see a change and redraw.
        _oldState = GuildManager.GetGuildTreasureSeason();
    }

    /// <summary>
    /// 期別が切り替わる時にUIの更新処理をする
    /// </summary>
    private void UpdateTreasureState()
    {
        // Only a change of state acts, and _oldState takes the new value whether or not anything
        // was redrawn.
        var state = GuildManager.GetGuildTreasureSeason();

        if (_oldState != state)
        {
            // Entering the countdown redraws without the preliminary pass.
            if (state == GuildSettingParam.GuildTreasureState.BeforeEventCountDown)
            {
                DebugPlayMode.Log("[ClanTreasure]状態変化あり@開催期間前のカウントダウンに移行");
                // イベント前のカウントダウン期間に突入した
                StartCoroutine(this.UpdateChestDisp(false));
            }
            else if (state == GuildSettingParam.GuildTreasureState.InSession)
            {
                DebugPlayMode.Log("[ClanTreasure]状態変化あり@開催期間中に移行");
                // イベント開催期間中に変わった
                GuildManager.ClearTreasurePoint();
                GuildManager.UpdateTreasureEventId();
                StartCoroutine(this.UpdateChestDisp(false));
            }
            else if (state == GuildSettingParam.GuildTreasureState.AfterEvent)
            {
                DebugPlayMode.Log("[ClanTreasure]状態変化あり@開催終了後に移行");
                // 特殊処理が入るので、イベント終了後に切り替わるパターンのもの
                UpdateChestDispForAfterEvent();
            }
        }

        // Any other new state, such as BeforeEvent, gets no redraw here and is only recorded.
        _oldState = state;
    }

    /// <summary>
    /// 開催期間終了後に遷移する場合に、状態更新が行われるので、判定処理を行う
    /// </summary>
    private void UpdateChestDispForAfterEvent()
    {
        // totalTreasurePoint here is filled from GetUserTreasurePoint. The clan total is read into
        // treasurePoint below.
        int totalTreasurePoint = GuildManager.GetUserTreasurePoint();
        // A received ID lower than the current event's ID means this event's reward has not been
        // received.
        int guildRecieveTreasureId = DApiReceiverData.playerData.guildData.recieveTreasureId;
        // 自分のポイントが0より大きく 受取済みでない場合
        if (0 < totalTreasurePoint && guildRecieveTreasureId < GuildManager.GetGuildTreasureId())
        {
            int treasurePoint = GuildManager.GetTotalTreasurePoint();
            GuildTreasureResultData data = GuildManager.GetGuildTreasureResultData(treasurePoint);
            // The result view is only started when the clan reached at least level 1; a level of 0
            // with points and no reward claimed leaves the display as it is.
            if (0 < data.currentLevel)
            {
                // Redraws with preChangeFlg true and the after-event open view, using the level
                // computed from the clan total.
                this.StartCoroutine(this.UpdateChestDispForAfterEvent(true, data, SetTreasureOpenViewForAfterEvent));
            }
        }
        else
        {
            // With no personal points or a reward already received, the strip is redrawn once with
            // the view that only sets the OFF offset. data is null here.
            this.StartCoroutine(this.UpdateChestDispForAfterEvent(false, null, SetOutSideEventViewForAfterEvent));
        }
    }

    /// <summary>
    /// 期間終了後に状態遷移した場合の表示処理
    /// </summary>
    /// <param name="preChangeFlg">表示を切り替えてる間があるかどうか</param>
    /// <param name="data">表示データ</param>
    /// <param name="changeView">チェンジ用のアクション</param>
    /// <returns></returns>
    private IEnumerator UpdateChestDispForAfterEvent(bool preChangeFlg, GuildTreasureResultData data, Action<GuildTreasureResultData> changeView)
    {
        // 最大1フレーム待ちが必要なし、チャットがずれる(2フレーム)
        this.SaveChatPanelAnchor();
        // Same sequence as UpdateChestDisp, except the given action draws the view instead of
        // ChangeCurrentState. The after-event layout therefore bypasses the season checks in
        // JoinGuildTreasure.
        this.LoadChatPanelAnchor();

        if (preChangeFlg)
        {
            // With preChangeFlg, the view is drawn once over the current widgets and left for one
            // frame. Then everything is hidden and the view is drawn again.
            changeView.Invoke(data);
            yield return null;
        }

        this.HideUI();

        changeView.Invoke(data);

        yield return null;

        // The frame wait leaves the anchors attached with the new offset for one frame before they
        // are removed.
        this.DeleteChatPanelAnchor();
    }
    #endregion

    #region 現在の状態によって変更する処理
    /// <summary>
    /// クラン宝箱の表示を切り替える(ログインからクラン画面にとんできたときに使用)
    /// </summary>
    public void ChangeCurrentState(bool isAddPoint = false)
    {
        DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントの開催期間中？:" + GuildManager.IsGuildTreasureSeason());

        // クランイベントに参加している時
        if (GuildManager.IsJoinGuildTreasure())
        {
            DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントに参加している");
            // Participation decides first. A non-participant only gets the OFF offset, whatever
            // the season.
            JoinGuildTreasure(isAddPoint); // 処理を見やすいように分割
        }
        // クランイベントに参加していない時
        else
        {
            DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントに参加してない");
            NotJoinGuildTreasure();
        }
    }

    /// <summary>
    /// イベントに不参加時(開催期間外)の表示を行う
    /// </summary>
    /// <param name="state">状態</param>
    private void SetOutSideEventView(GuildSettingParam.GuildTreasureState state)
    {
        // クラン開始前カウントダウン中
        if (state == GuildSettingParam.GuildTreasureState.BeforeEventCountDown)
        {
            DebugPlayMode.Log("[ClanTreasure]開催期間外の表示@カウントダウン中");
            // The countdown view shows the frame, title, start countdown, empty-chest sprite and
            // second info button, with no gauge.
            _frame.SetActive(true);
            _titleLabel.gameObject.SetActive(true);
            _eventStatusStartLabel.gameObject.SetActive(true);
            _daysStartLabel.gameObject.SetActive(true);
            _chestImage.gameObject.SetActive(true);
            _infoButton2.SetActive(true);

            _eventStatusStartLabel.text = Localization.Get(LOCALIZATION_KEY_EVENT_STATUS_STARTS_IN);
            _daysStartLabel.text = this.CalcRemainTime(GuildManager.GetGuildTreasureBeginDate());
            _chestImage.spriteName = CHEST_SPRITE_NAME_EMPTY;

            // チャットパネルの表示位置をクラン宝箱の表示に合わせて下げる
            _chatPanel.topAnchor.absolute = CHAT_SCROLL_VIEW_POS_Y_CHEST_ON;
        }
        // クラン宝箱イベント開始前(イベント終了後は表示しない)
        else
        {
            DebugPlayMode.Log("[ClanTreasure]開催期間外の表示@カウントダウン前");
            // Any other state reaching here, such as BeforeEvent or AfterEvent, only gets the OFF
            // offset; nothing is activated.
            _chatPanel.topAnchor.absolute = CHAT_SCROLL_VIEW_POS_Y_CHEST_OFF;
        }
    }

    /// <summary>
    /// 開催期間内の表示
    /// </summary>
    /// <param name="isAddPoint">アニメーション中かどうか</param>
    private void SetInSessionView(bool isAddPoint)
    {
        // クラン開始期間中
        _frame.SetActive(true);
        // The session view shows all gauge widgets and both info buttons, with the end countdown
        // instead of the start one.
        _titleLabel.gameObject.SetActive(true);
        _eventStatusEndLabel.gameObject.SetActive(true);
        _daysEndLabel.gameObject.SetActive(true);
        _actPointIcon.gameObject.SetActive(true);
        _actPointProgressBar.gameObject.SetActive(true);
        _actPointValue.gameObject.SetActive(true);
        _chestImage.gameObject.SetActive(true);
        _chestRank.gameObject.SetActive(true);
        _infoButton.SetActive(true);
        _infoButton2.SetActive(true);

        _eventStatusEndLabel.text = Localization.Get(LOCALIZATION_KEY_EVENT_STATUS_END_IN);
        _daysEndLabel.text = this.CalcRemainTime(GuildManager.GetGuildTreasureEndDate());

        // 増加イベント中は無視する
        if (!isAddPoint)
        {
            // Skipped while ProgressAnimation is writing these three widgets. Otherwise they come
            // straight from the clan total.
            int totalTreasurePoint = GuildManager.GetTotalTreasurePoint();
            GuildTreasureResultData data = GuildManager.GetGuildTreasureResultData(totalTreasurePoint);
            _actPointProgressBar.value = data.progress;
            _actPointValue.text = string.Format("{0}/{1}", data.currentPoint, data.necPoint);
            _chestRank.text = string.Format("{0}/{1}", data.currentLevel, data.maxLevel);
        }
        _chestImage.spriteName = CHEST_SPRITE_NAME_CONTAIN;

        // チャットパネルの表示位置をクラン宝箱の表示に合わせて下げる
        _chatPanel.topAnchor.absolute = CHAT_SCROLL_VIEW_POS_Y_CHEST_ON;
    }

    /// <summary>
    /// 開催期間内に宝箱を開けた場合の表示
    /// </summary>
    private void SetInSessionCompleteView()
    {
        // After the chest is received during the session, only the OFF offset is set and nothing
        // is activated.
        _chatPanel.topAnchor.absolute = CHAT_SCROLL_VIEW_POS_Y_CHEST_OFF;
    }

    /// <summary>
    /// 宝箱を開ける表示へ切り替える
    /// </summary>
    private void SetTreasureOpenView()
    {
        // The rank comes from the clan total and the title from the in-session key. The
        // after-event variant below takes its data from the caller and uses a result-label key.
        int treasurePoint = GuildManager.GetTotalTreasurePoint();
        
        GuildTreasureResultData data = GuildManager.GetGuildTreasureResultData(treasurePoint);
        _frame.SetActive(true);
        _openChest.SetActive(true);
        _openChestTitle.text =  Localization.Get("GuildChestOpenChestButtonLabel");
        _openChestRank.text = string.Format("{0}/{1}", data.currentLevel, data.maxLevel);

        // チャットパネルの表示位置をクラン宝箱の表示に合わせて下げる
        _chatPanel.topAnchor.absolute = CHAT_SCROLL_VIEW_POS_Y_CHEST_ON;

        // 宝箱開けられる時は、確実にバルーンのIDは切り替わっている前提でIDを更新する(ここで初期化したらおかしくなるので)
        GuildManager.UpdateTreasureBalloonId();
    }

    /// <summary>
    /// 期間終了後に宝箱を開ける表示
    /// </summary>
    /// <param name="data">表示データ</param>
    private void SetTreasureOpenViewForAfterEvent(GuildTreasureResultData data)
    {
        _frame.SetActive(true);
        _openChest.SetActive(true);
        _openChestTitle.text =  Localization.Get("GuildChestOpenChestButtonResultLabel");
        _openChestRank.text = string.Format("{0}/{1}", data.currentLevel, data.maxLevel);

        // チャットパネルの表示位置をクラン宝箱の表示に合わせて下げる
        _chatPanel.topAnchor.absolute = CHAT_SCROLL_VIEW_POS_Y_CHEST_ON;

        // 宝箱開けられる時は、確実にバルーンのIDは切り替わっている前提でIDを更新する(ここで初期化したらおかしくなるので)
        GuildManager.UpdateTreasureBalloonId();
    }

    /// <summary>
    /// 期間終了後に宝箱を開ける表示外の場合
    /// </summary>
    /// <param name="data">表示データ</param>
    private void SetOutSideEventViewForAfterEvent(GuildTreasureResultData data)
    {
        // Only the chat panel offset changes, so after HideUI the strip stays hidden.
        _chatPanel.topAnchor.absolute = CHAT_SCROLL_VIEW_POS_Y_CHEST_OFF;
    }

    /// <summary>
    /// クラン宝箱イベントに参加している場合のレイアウト処理
    /// </summary>
    /// <param name="isAddPoint">アニメーション中かどうか</param>
    private void JoinGuildTreasure(bool isAddPoint)
    {
        int totalTreasurePoint;
        GuildTreasureResultData data;
        
        // 開催されている時は、実際の獲得ポイントを取得する
        if (GuildManager.IsGuildTreasureSeason())
        {
            // While the gauge animates, only the session layout is drawn. The open and received
            // checks are left to the redraw that ProgressAnimation starts at the top level.
            if (isAddPoint)
            {
                DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントの開催期間中@ゲージ増加のアニメーション待ち");
                SetInSessionView(isAddPoint);
            }
            else
            {
                totalTreasurePoint = GuildManager.GetTotalTreasurePoint();
                data = GuildManager.GetGuildTreasureResultData(totalTreasurePoint);
                int recieveTreasureId = DApiReceiverData.playerData.guildData.recieveTreasureId;
                int treasurePoint = GuildManager.GetUserTreasurePoint();

                // In session, the chest can be opened only at the top level, with personal points
                // above 0 and a received ID below the event ID. Received ID 4 with event ID 5 can
                // still open; received ID 5 counts as received.
                DebugPlayMode.Log("[ClanTreasure]currentLevel:" + data.currentLevel + ", ユーザ自身のtreasurePoint:" + treasurePoint + ", recieveTreasureId:" + recieveTreasureId + ", treasureId:" + GuildManager.GetGuildTreasureId());

                // 最大レベルかつ自身のポイントが0より大きく、受け取ったクランイベントIDがイベントIDより小さい時
                if (data.maxLevel <= data.currentLevel && 0 < treasurePoint && recieveTreasureId < GuildManager.GetGuildTreasureId())
                {
                    DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントの開催期間中@最大レベルに達しているかつ宝箱未受取");
                    SetTreasureOpenView();
                }
                // 宝箱開けた場合
                else if (GuildManager.GetGuildTreasureId() <= recieveTreasureId)
                {
                    DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントの開催期間中@宝箱受取済");
                    SetInSessionCompleteView();
                }
                // 通常状態
                else
                {
                    DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントの開催期間中@通常の開催期間中表示");
                    SetInSessionView(isAddPoint);
                }
            }
        }
        // 開催されていない時は、一つ前の状態を取得するものにする。
        else
        {
            // Outside the session, the open check below needs only level 1 or above, not the top
            // level.
            totalTreasurePoint = GuildManager.GetTotalTreasurePoint();
            data = GuildManager.GetGuildTreasureResultData(totalTreasurePoint);
            int recieveTreasureId = DApiReceiverData.playerData.guildData.recieveTreasureId;
            GuildSettingParam.GuildTreasureState state = GuildManager.GetGuildTreasureSeason();
            bool existsChest = false;

            // 開催前 通知日より後で終了日より前時間が戻っている場合は見せないまま終わっている人もいるかもなので、前回分の判定は開催前も見る
            if (state == GuildSettingParam.GuildTreasureState.BeforeEvent || state == GuildSettingParam.GuildTreasureState.BeforeEventCountDown)
            {
                // 一つ前の状態だと
                // 自身のポイントが0より大きく、受け取ったクランイベントIDが一つ前のイベントIDより小さい時
                int userTreasurePoint = GuildManager.GetUserTreasurePoint();
                DebugPlayMode.Log("[ClanTreasure]currentLevel:" + data.currentLevel + ", ユーザ自身のtreasurePoint:" + userTreasurePoint + ", recieveTreasureId:" + recieveTreasureId + ", treasureId:" + GuildManager.GetGuildOldTreasureId());
                // Before an event or during its countdown, the received ID is compared with the
                // previous event's ID, so an unopened reward from the last event can still be
                // offered.
                if (0 < data.currentLevel && 0 < userTreasurePoint && recieveTreasureId < GuildManager.GetGuildOldTreasureId())
                {
                    DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントの開催開始前@宝箱開けられる");
                    existsChest = true;
                }
                else
                {
                    DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントの開催開始前@宝箱開けられない");
                    existsChest = false;
                }
            }
            else if (state == GuildSettingParam.GuildTreasureState.AfterEvent)
            {
                // 自身のポイントが0より大きく、受け取ったクランイベントIDがイベントIDより小さい時
                int userTreasurePoint = GuildManager.GetUserTreasurePoint();
                DebugPlayMode.Log("[ClanTreasure]currentLevel:" + data.currentLevel + ", ユーザ自身のtreasurePoint:" + userTreasurePoint + ", recieveTreasureId:" + recieveTreasureId + ", treasureId:" + GuildManager.GetGuildTreasureId());
                // After the event, the comparison is with the current event's ID.
                if (0 < data.currentLevel && 0 < userTreasurePoint && recieveTreasureId < GuildManager.GetGuildTreasureId())
                {
                    DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントの開催終了後@宝箱開けられる");
                    existsChest = true;
                }
                else
                {
                    DebugPlayMode.Log("[ClanTreasure]クラン宝箱イベントの開催終了後@宝箱開けられない");
                    existsChest = false;
                }
            }

            // existsChest stays false for any state not tested above, which falls through to
            // SetOutSideEventView.
            if (existsChest)
            {
                // 宝箱を開く前の下がるチャット表示
                this.SetTreasureOpenView();
            }
            else
            {
                SetOutSideEventView(state);
            }
        }
    }

    /// <summary>
    /// クランイベントに不参加時の表示
    /// </summary>
    private void NotJoinGuildTreasure()
    {
        // Non-participants never see the strip; only the chat offset is set.
        _chatPanel.topAnchor.absolute = CHAT_SCROLL_VIEW_POS_Y_CHEST_OFF;
    }
    #endregion

    #region 各種イベント
    /// <summary>
    /// ボタンタップ時の処理
    /// </summary>
    /// <param name="buttonName">ボタン名</param>
    public void ButtonMessageReceiver(string buttonName)
    {
        // 多重ボタン防止のため、宝箱開ける処理は排他する
        if (_treasureOpenFlag)
        {
            // The lock is set when ChestOpenBtn starts TreasureOpen. It is released at the end of
            // CallBackTreasureOpen or by InitalizeMain, and every button is ignored in between.
            return;
        }

        if (Dialog.BusyDialog())
        {
            // Presses while a dialog is busy are dropped and do not take the lock.
            return;
        }

        switch (buttonName)
        {
            // クラン宝箱開く計算などのAPI
            case "ChestOpenBtn":
                // The lock is set before the coroutine starts, so a second press in the same frame
                // is ignored.
                _treasureOpenFlag = true;
                StartCoroutine(this.TreasureOpen());
                break;
            // Tapjoyページにとんで、クラン宝箱のTipsを表示
            case "ChestInfoBtn":
                this.OpenChestInfo();
                break;
            // Tipsを表示しない
            case "ChestInfo2Btn":
                this.OpenChestInfo2();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 宝箱開く場合はGuild情報を取る
    /// </summary>
    /// <returns>extends IEnumerator</returns>
    public IEnumerator TreasureOpen()
    {
        // A new DApiAccess component is added on each call. The callback is named by string, so
        // renaming CallBackTreasureOpen needs this string changed too.
        DApiAccess act = gameObject.AddComponent<DApiAccess>();
        act.SetSendMsg(gameObject, "CallBackTreasureOpen");
        yield return StartCoroutine(act.GetGuildInfo(DApiReceiverData.playerData.playerNo));
    }

    /// <summary>
    /// クラン情報取得APIのコールバック
    /// </summary>
    /// <param name="p">API情報</param>
    private void CallBackTreasureOpen(DApiAccessResult p)
    {
        string msg = string.Format("CallBackTreasureOpen code:{0} p:{1}", p.code, p.msg);
        DebugPlayMode.Log(msg);

        bool canOpenTreasure = false;
        GuildTreasureResultData data = new GuildTreasureResultData();
        int currentTreasureLevel = 0;

        // Only a successful fetch with data updates the stored guild info. Otherwise
        // canOpenTreasure stays false and the dialog saying there is nothing to open is shown.
        if (p.code == DApiAccessResult.EnumResult.RECEV_OK && p.apiObjData != null)
        {
            var recieveBaseInfo = (GuildBaseInfo)p.apiObjData;
            GuildManager.SetGuildBaseInfo(recieveBaseInfo);

            // 存在している かつ クランに参加中
            if (0 < recieveBaseInfo.id
                && GuildManager.IsStatusJoin(DApiReceiverData.playerData.playerNo))
            {
                // Uses the freshly stored guild info: level 1 or above and personal points above
                // 0. The received ID is not checked here.
                int totalTreasurePoint = GuildManager.GetTotalTreasurePoint();
                data = GuildManager.GetGuildTreasureResultData(totalTreasurePoint);
                int treasurePoint = GuildManager.GetUserTreasurePoint();
                // 宝箱開けられる条件
                if (0 < data.currentLevel && 0 < treasurePoint)
                {
                    canOpenTreasure = true;
                    currentTreasureLevel = data.currentLevel;
                }
            }
        }

        // The loading indicator is turned off on every path before a dialog opens.
        NowLoading.SetLoadingDragon(false, true);
        if (canOpenTreasure)
        {
            // マスタから獲得できる報酬情報取ってきて表示
            MasterGuildTreasureItem[] items = GuildManager.JudgmentGuildTreasureItems(data);
            // FinishTreasureOpen is passed to the dialog and redraws the strip when called. The
            // lock is released below straight away, not when this dialog closes.
            GuildRoom.GetGUI().SetGuildTreasureOpenDialog(items, currentTreasureLevel, data, this.FinishTreasureOpen);
        }
        else
        {
            GuildRoom.GetGUI().SetOKDialog(Dialog.ICON_TYPE.ClanTreasureOpenNon, Localization.Get("ClanTreasureOpenNonTitle"), Localization.Get("ClanTreasureOpenNonInfo"));
            // このタイミングではまだバルーンだけ残ってる。
            // Only a fetch that succeeded marks the reward as received.
            if (p.code == DApiAccessResult.EnumResult.RECEV_OK && p.apiObjData != null)
            {
                GuildManager.SetRecieveTreasureId();
            }
            // Redraws at once on this path, since no dialog callback will do it.
            FinishTreasureOpen();
        }

        _treasureOpenFlag = false;
    }

    /// <summary>
    /// 宝箱処理終わったタイミングで実行する
    /// </summary>
    public void FinishTreasureOpen()
    {
        // Redraws without the preliminary pass, used after the open dialog and after the refusal
        // path.
        this.StartCoroutine(this.UpdateChestDisp(false));
    }

    /// <summary>
    /// 呼び出し側から、イベント終了後の宝箱処理の際に呼び出される想定
    /// </summary>
    public void UpdateTreasureChestDisp()
    {
        this.StartCoroutine(this.UpdateChestDisp());
    }

    /// <summary>
    /// 宝箱の表示を更新する。
    /// </summary>
    /// <param name="preChangeFlg">表示切り替え前に少し待ち時間を入れるためのフラグ</param>
    /// <returns>参照を表示するコルーチン</returns>
    private IEnumerator UpdateChestDisp(bool preChangeFlg = false)
    {
        // 最大1フレーム待ちが必要なし、チャットがずれる(2フレーム)
        this.SaveChatPanelAnchor();
        // Anchors are restored first. With preChangeFlg, the new state is drawn over the old
        // widgets for one frame. The state is then drawn again after HideUI so widgets from the
        // previous state do not remain.
        this.LoadChatPanelAnchor();

        if (preChangeFlg)
        {
            ChangeCurrentState(false);
            yield return null;
        }

        this.HideUI();

        ChangeCurrentState(false);
        
        yield return null;

        // A frame after the redraw the anchors are removed; the next redraw re-attaches them
        // through LoadChatPanelAnchor.
        this.DeleteChatPanelAnchor();
    }
    #endregion

    #region 外部リンクボタン

    /// <summary>
    /// クラン宝箱の詳しい情報(TipsをTapjoyから配信し表示する)
    /// </summary>
    void OpenChestInfo()
    {
        DebugPlayMode.Log("[ClanTreasure]OpenChestInfo!!");
        // Reached from the ChestInfoBtn message. The two info handlers differ only in the
        // placement tag requested.
        TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ClanTreasureChestEventInfo);
    }

    /// <summary>
    /// Infoは表示しない処理
    /// </summary>
    void OpenChestInfo2()
    {
        DebugPlayMode.Log("[ClanTreasure]OpenChestInfo2!!");
        // Reached from ChestInfo2Btn, whose button both the countdown view and the session view
        // show.
        TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ClanTreasureChestEventInfo2);
    }
    #endregion

    #region ユーティリティ

    /// <summary>
    /// 現在の日付と引数の日付の差を計算する処理
    /// </summary>
    /// <param name="datetime">計算する日付</param>
    /// <returns>日付の差</returns>
    private string CalcRemainTime(DateTime datetime)
    {
        string daysOnTime = string.Empty;
        // Seconds from the DinoDateTime clock to the target, truncated toward zero. A target 90.7
        // s ahead gives 90, and one 0.5 s past gives 0.
        int sec = (int)(datetime - DinoDateTime.GetDinosaurPstTime()).TotalSeconds;
        // A target a second or more in the past gives a negative count and returns the empty
        // string. A count of 0 is still formatted by Util.StrRemainingTime.
        if (sec >= 0)
        {
            daysOnTime = Util.StrRemainingTime(sec);
        }
        return daysOnTime;
    }
    #endregion
}

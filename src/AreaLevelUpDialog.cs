using System;
using System.Collections;
using System.Collections.Generic;
using CielaSpike;
using DinosaurLib;
using Prime31;
using UnityEngine;

public class AreaLevelUpDialog : Dialog
{
    private const float FireworksDelay = 0.7f;

    // エンドレスゴールを更新するためのフラグ
    private bool goalUpdate;

    private const string REVIEW_SAVE_KEY = "reviewFlag";
    private const string REVIEW_METHOD_NAME = "ReviewAction";
    private const float REVIEW_WAIT_TIME = 1.0f;


    [SerializeField]
    private UILabel _lv;
    [SerializeField]
    private UILabel _title;
    [SerializeField]
    private UILabel _info;
    [SerializeField]
    private UILabel _energyMax;
    [SerializeField]
    private UILabel _congratulation;
    [SerializeField]
    private UILabel _lvCap;
    [SerializeField]
    private UILabel _lvCap2;

    public enum Kind
    {
        LvUp,
        Area
    }

    private Kind _kind;

    public const string PB_PATH = "Prefab/Dialog/AreaLevelUpDialog";

    private static string PREFAB_PATH_LEVELUP_EFFECT = "Prefab/Particle/LevelUpEffect";

    public GameObject _arrow;

    private static string[] CapString = new string[]{"LvupAreaDialogLv", "LvupAreaDialogArea"};

    private static string[] Cap2String = new string[]{"LvupAreaDialogLvUP", "LvupAreaDialogLvClear"};

    private static readonly int[] REVIEW_LEVEL = {6, 9, 12, 15, 18};

    private int _level;

    private Camera particleCamera;

    private bool _close;

    private System.Action eventDialogClose;

    private List<GameObject> effectList = new List<GameObject>();

    private bool _goalDownload;

    [SerializeField]
    private GameObject fireWorkArea;
        

    private void Awake()
    {
        _arrow.gameObject.SetActive(false);
    }

    public void Initalize(int level, Kind kind, Kind fireworkKind, bool goalDownload = false)
    {
        _goalDownload = goalDownload;
        _lv.text = level.ToString();
        _kind = kind;
        _level = level;

        SetAnchorCamera();

        _lvCap.text = Localization.Get(CapString[(int)_kind]);
        _lvCap2.text = Localization.Get(Cap2String[(int)_kind]);

        SetLevelUpText(level, _kind);

        if (_kind == Kind.LvUp)
        {
            // レビューを促すダイアログを表示
            StartCoroutine(Review());
        }

        StartCoroutine(EmitLevelUpParticle(kind, fireworkKind));

        TutorialCheck();
    }

    public void SetCloseCallBack(System.Action action)
    {
        this.eventDialogClose = action;
    }

    public void SetLevelUpText(int level, Kind kind)
    {
        string desc;
        if (kind == Kind.LvUp)
        {
            desc = DApiReceiverData.masterWhatNewLevel[level - 1];
            _congratulation.text = Localization.Get("LvupDialogTitle");
        }
        else
        {
            desc = DApiReceiverData.masterWhatNewArea[level - 1];
            _congratulation.text = Localization.Get("AreaDialogTitle");
        }

        _info.text = desc;

        // エナジーとゴール表記
        if (_kind == Kind.LvUp)
        {
            GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.LV_UP, _level, 1);
        }
        else
        {
            _energyMax.enabled = false;
        }
    }

    /// <summary>
    /// OKボタンが押された
    /// </summary>
    private void ButtonMessageReceiver(string val)
    {
        // 他のページ入場中は行わない
        if (BusyDialog())
        {
            return;
        }

        switch (val)
        {
            case ("OKButton"):
                Close();
                break;
        }
    }

    public IEnumerator Review()
    {
        // ダイアログ終了後に表示させるためレビュー待ち時間を稼ぐ
        yield return new WaitForSeconds(REVIEW_WAIT_TIME);

        foreach (var lv in REVIEW_LEVEL)
        {
            // 特定の条件を満たしているか
            if (CalcPlayerLv.CalcLv() == lv && !PlayerPrefs.HasKey(REVIEW_SAVE_KEY))
            {
                PlatformManager.MoveReviewPage(gameObject.name, REVIEW_METHOD_NAME,
                    AccountManager.GetStoragePlayerId());
    
                // プラットフォーム個別処理終了検出用
                EtceteraAndroidManager.alertButtonClickedEvent += ReviewButtonAction;
            }
        }
    }

    public void ReviewAction()
    {
        DebugPlayMode.Log("receive");
        PlayerPrefs.SetInt(REVIEW_SAVE_KEY, 1);
    }

    public void ReviewButtonAction(string buttonName)
    {
        switch (buttonName)
        {
            case "Yes":
                ReviewAction();
#if UNITY_ANDROID && RELEASE
                var intent = new AndroidJavaClass( "jp.jalnorix.DragonDragon.PluginManagerActivity" );
                intent.CallStatic( "GoToAppPage" );
#endif
                // リリースビルドでは、ストアに移動した後にゲームを終了させる
                Application.Quit();
                break;
        }

        // イベント解除
        EtceteraAndroidManager.alertButtonClickedEvent -= ReviewButtonAction;
    }

    private static string SeparateStringLevelUpWard(string ward){

        string value = string.Empty;

        // 改行文字⇒改行へ変更
        value = ward.Replace(Util.BR,System.Environment.NewLine);

        // .  ,  : ;　がついていた場合最初に削除
        value = value.Trim('.',',',':',';');

        return value;
    }
    
    private IEnumerator EmitLevelUpParticle(Kind kind, Kind firework)
    {

        yield return new WaitForSeconds(FireworksDelay);
        effectList = new List<GameObject>();

        GameObject effect= null;

        if (_close)
        {
            yield break;
        }

        if (kind == Kind.LvUp)
        {
            SoundManager.PlaySE(SoundManager.SE_TYPE.LEVEL_UP);
        }
        else
        {
            SoundManager.PlaySE(SoundManager.SE_TYPE.AREA_CLEAR);
        }

        if (firework == Kind.LvUp)
            effect = Resources.Load("Prefab/Particle/LevelUpEffect") as GameObject;
        else{
            effect = Resources.Load("Prefab/Particle/LevelUpEffectAdventure") as GameObject;
        }

        if (_close)
        {
            yield break;
        }

        var count = 1;
        foreach (var position in PARTICLE_POSITION)
        {
            if (_close)
            {
                yield break;
            }

            var tmpObj = Instantiate(effect);
            tmpObj.transform.parent = fireWorkArea.transform;
            tmpObj.transform.localScale = Vector3.one;
            tmpObj.transform.localPosition = position;
            tmpObj.name = string.Format("LevelUpEffect_{0}", count);

            if (particleCamera != null)
            {
                tmpObj.transform.parent= particleCamera.transform;
                tmpObj.transform.localPosition = position;
            }

            if (_close)
            {
                yield break;
            }

            effectList.Add(tmpObj);

            count++;
        }

        foreach (var obj in effectList)
        {
            if (obj == null)
            {
                break;
            }

            var es = obj.GetComponentsInChildren<ParticleEmitter>();
            foreach (var e in es)
            {
                e.Emit();
            }

            if (_close)
            {
                break;
            }

            yield return new WaitForSeconds(0.240f);
        }
    }

    /// <summary>
    /// ゴールデータ取得コルーチン
    /// </summary>
    private IEnumerator GetUserMasterGoal()
    {
        var cApiAccess = gameObject.AddComponent<DinosaurLib.DApiAccess>();
        cApiAccess.SetSendMsg(this.gameObject, "MDataReceiver");
            
        // 現在のレベル、エリアの情報でゴールのチェック
        yield return this.StartCoroutineAsync
            (cApiAccess.GetUserMasterGoal(PlayerPrefs.GetInt("SAVE_PLAYER_ID"),
                DApiReceiverData.playerData.clearAreaId,
                CalcPlayerLv.CalcLv(DApiReceiverData.playerData.totalExp)));
        
        var cBreedApiAccess = gameObject.AddComponent<DApiAccess>();
        DebugPlayMode.Log("[MasterBreed]AreaLevelUpDialog.GetUserMasterGoalにてGetMasterBreed呼出");
        yield return this.StartCoroutineAsync
            (cBreedApiAccess.GetMasterBreed(DApiReceiverData.playerData.clearAreaId,
                CalcPlayerLv.CalcLv(DApiReceiverData.playerData.totalExp)));
    }

    private void MDataReceiver(DinosaurLib.DApiAccessResult result)
    {
        DebugPlayMode.Log("AreaLevelUpDialog data end ");

        // ゴールデータの追加を行う
        DinosaurLib.DinoDataInit.AppendPlayerGoalInfos();

        GoalsDirector.SetActiveGoalList();
    }
    
    private void TutorialCheck()
    {
        // チュートリアルの時は矢印を出す
        if (TutorialController.InTutorialNow())
        {
            _arrow.gameObject.SetActive(true);
        }
    }

    public void SetParticleCamera(Camera camera)
    {
        particleCamera = camera;
    }
    
    private void Close()
    {
        if (_close)
        {
            return;
        }

        _close = true;

        Destroy(fireWorkArea);
        if (particleCamera != null)
        {
            var miniEff = particleCamera.gameObject.GetChildren(true);
            if (miniEff != null)
            {
                foreach (var eff in miniEff)
                {
                    Destroy(eff.gameObject);
                }
            }
        }

        fireWorkArea = null;

        bool isCallback = _goalDownload;

        if (isCallback)
        {
            NowLoading.SetLoadingDragon(true, false);

            //ゴール情報更新通知受取を登録
            BackgroundTask.GeneralServerDataEnd += CallbackGeneralServerData;
            BackgroundTask.GoalBreedServerData();
        }
        else
        {
            CloseMain();
        }
    }

    private void CallbackGeneralServerData(bool rtn)
    {
        //登録した受け取り口を削除
        BackgroundTask.GeneralServerDataEnd -= CallbackGeneralServerData;

        //ロード画面を閉じる
        NowLoading.SetLoadingDragon(false, false);

        CloseMain();
        return;
    }

    private void CloseMain()
    {
        if (this.eventDialogClose != null)
        {
            this.eventDialogClose();
        }
        
        this.CloseDialog();
        
        TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.Movie, false);
    }
}

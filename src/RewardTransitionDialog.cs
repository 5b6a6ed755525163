/*
 * Shows a dialog announcing a collection reward with the reward's character icon, and plays
 * fireworks effects. Initalize stores the reward, a callback and a hatch flag, fills the labels,
 * plays a sound and starts StartAnimation. Close sets _close, destroys the listed effects, runs
 * the callback with the hatch flag and closes the dialog. The coroutine checks _close between
 * steps and stops creating or firing effects once it is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RewardTransitionDialog : Dialog
{
    public const string PREFAB_PATH = "Prefab/Collection/RewardTransitionDialog";

    public UILabel description;
    public UILabel btnLabel;
    public UISprite charaIcon;

    private string ICON_CHARACTER = "Icon_Sim_Cll_ListCharacter{0}";

    private DinosaurLib.MasterCollectionReward _master;
    private System.Action<bool> _callback;
    private bool _isHatch;

    public SsSprite firework;

    [SerializeField] private GameObject bg;

    private List<GameObject> effectList = new List<GameObject>();
    private const float FireworksDelay = 0.5f;	// 花火が開くまでの時間

    /// <summary>
    /// Optional; when set before the effects are made, each effect is moved under this camera.
    /// </summary>
    private Camera particleCamera;

    /// <summary>
    /// Set by Close and read by StartAnimation to stop early.
    /// </summary>
    private bool _close;

    /** コンストラクタ */
    public RewardTransitionDialog()
    {
    }
    public void SetParticleCamera(Camera camera)
    {
        particleCamera = camera;
    }
    #region 初期設定
    public void Initalize(DinosaurLib.MasterCollectionReward master, System.Action<bool> callback = null, bool isHatch = false)
    {
        _master = master;
        _callback = callback;
        _isHatch = isHatch;
        SetAnchorCamera(Page_Kind.MAIN);
        ShowReward();
        SoundManager.PlaySE(SoundManager.SE_TYPE.AREA_CLEAR);
        StartCoroutine(StartAnimation());
    }
    /** 報酬の表示 */
    private void ShowReward()
    {
        description.text = string.Format(Localization.Get("RewardTransitionDescription"), _master.title);
        btnLabel.text = Localization.Get("RewardTransitionButton");
        charaIcon.spriteName = string.Format(ICON_CHARACTER, _master.iconNo);
    }
    private IEnumerator StartAnimation()
    {
        // Waits FireworksDelay (0.5 s) before the prefab is loaded.
        yield return new WaitForSeconds(FireworksDelay);

        // 花火の元となるエフェクトを一個ずつ生成と出現タイミング
        effectList = new List<GameObject>();
        GameObject effect = null;
        if (_close)
            yield break;
        effect = Resources.Load("Prefab/Particle/LevelUpEffect") as GameObject;
        if (_close)
            yield break;
        int count = 1;

        foreach (Vector3 v in PARTICLE_POSITION)
        {
            GameObject tmpObj = GameObject.Instantiate(effect);
            // Parented to _anchor first; with a particle camera the effect is re-parented and its
            // local position set again relative to that camera.
            tmpObj.transform.parent = _anchor.transform;
            tmpObj.transform.localScale = Vector3.one;
            tmpObj.transform.localPosition = v;
            tmpObj.name = string.Format("LevelUpEffect_{0}", count);
            if (particleCamera != null)
            {
                // NOTE PARTICLESORTINGの為、particleCamera配下に出す
                tmpObj.transform.parent = particleCamera.transform;
                tmpObj.transform.localPosition = v;
            }
            // Stops creating effects once Close has run.
            if (_close)
                yield break;
            effectList.Add(tmpObj);
            count++;
        }
        foreach (GameObject obj in effectList)
        {
            if (obj == null)
            {
                break;
            }
            foreach (ParticleEmitter em in obj.GetComponentsInChildren<ParticleEmitter>())
            {
                em.Emit();
            }
            // Firing stops once Close has run; otherwise effects fire 0.24 s apart.
            if (_close)
                break;
            yield return new WaitForSeconds(0.24f);
        }
    }
    #endregion

    #region ハンドラ
    /**
     * ダイアログボタンハンドラ
     */
    public void ButtonMessageReceiver(string buttonName)
    {
        if (Dialog.BusyDialog())
        {
            return;
        }

        switch (buttonName)
        {
            case "goBtn":
                Close();
                break;
        }
    }
    #endregion

    #region 終了処理
    /** ダイアログを閉じる */
    private void Close()
    {
        _close = true;
        // Effects are destroyed before the callback runs, and the dialog closes last.
        if (effectList != null)
        {
            // エフェクトのデストロイ
            foreach (GameObject obj in effectList)
            {
                Destroy(obj);
            }
        }
        if (_callback != null)
        {
            // Passes the hatch flag from Initalize, which defaults to false.
            _callback(_isHatch);
        }
        this.CloseDialog();
    }
    #endregion
}

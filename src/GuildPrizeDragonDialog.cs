/*
 * Presents a dragon egg prize across three message pages with fireworks. Initalize sets the egg
 * sprite and the first message and starts a coroutine that spawns the effects. Each click advances
 * the page, and the click after the third page closes the dialog. Close sets _close so the running
 * coroutine stops at its next check, destroys the spawned effects, calls the callback with the
 * dragon id and closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

public class GuildPrizeDragonDialog : Dialog {
    #region Fields
    public const string PREFAB = "Prefab/Dialog/GuildPrizeDragonDialog";
	[SerializeField] private UISprite egg;
	[SerializeField] private UILabel msg;

	/// <summary>
	/// OnClick steps through the pages in this order: Info1, then Info2, then Info3.
	/// </summary>
	public enum Status : int{Info1 = 0,Info2 = 1, Info3 = 2};
   
    private static Vector3[] PARTICLE_POSITION =
    {
        new Vector3(-148.0f, -50.0f, -100.0f),
        new Vector3(-227.0f, 366.0f, -100.0f),
        new Vector3(153.0f, 417.0f, -100.0f),
    };

    // 花火演出開始ディレイ
    private const float FireworksDelay = 0.7f;

    // コールバック
	private System.Action<int> _callbackDragonNestPassDialog;
	
    private List<GameObject> effectList = new List<GameObject>();
    private Camera particleCamera;

    //ダイアログの参照変数
    private int _dragonId;
    private MasterDinosaur _dragon;
    private bool dialogBusy;
    private int _status;
    private bool _close;
    #endregion

    #region Methods
	public void Initalize(int dragonId, int rank, System.Action<int> callbackDragonNestPassDialog)
	{
        _dragonId = dragonId;
		_callbackDragonNestPassDialog = callbackDragonNestPassDialog;
        _dragon = Dinosaur.GetMasterData(dragonId);
        _status = (int)Status.Info1;
        SetAnchorCamera(Page_Kind.MAIN);

		//卵画像
        egg.spriteName = string.Format("Egg{0:d3}", dragonId);
		msg.text = string.Format(Localization.Get("GuildPrizeDragonInfo1"), Util.OrdinalNumber(rank));
		
		// 成功SE
		SoundManager.PlaySE(SoundManager.SE_TYPE.TUTORIAL_END);

        StartCoroutine(EmitLevelUpParticle());
    }

    /// <summary>
    /// On Info1 a click shows the dragon-name page, on Info2 it shows the last page, and on Info3
    /// it closes the dialog.
    /// </summary>
    private void OnClick()
    {
        if (_status == (int)Status.Info1)
        {
            msg.text = string.Format(Localization.Get("GuildPrizeDragonInfo2"), _dragon.name);
            _status = (int)Status.Info2;
        }
        else if (_status == (int)Status.Info2)
        {
            msg.text = string.Format(Localization.Get("GuildPrizeDragonInfo3"));
            _status = (int)Status.Info3;
        }
        else if (_status == (int)Status.Info3)
        {
            Close();
        }
    }

    /// <summary>
    /// Set this before the fireworks delay ends; effects created while it is null are neither
    /// parented nor positioned.
    /// </summary>
    public void SetParticleCamera(Camera camera)
    {
        particleCamera = camera;
    }

    /// <summary>
    /// dialogBusy lets the body run only once, so the callback fires only on the first close.
    /// </summary>
    private void Close()
    {
        if (this.dialogBusy == false)
        {
            _close = true;
            this.dialogBusy = true;
            //生成したオブジェクトの破棄
            if (effectList != null)
            {
                foreach (GameObject o in effectList)
                {
                    Destroy(o);
                }
            }

            // ここでコールバック。

            _callbackDragonNestPassDialog(_dragonId);
            this.CloseDialog(true, true);
        }
    }
    #endregion

    #region Coroutines
    /// <summary>
    /// After the 0.7-second delay, one effect is created per PARTICLE_POSITION entry and emitted
    /// one after another, 0.54 seconds apart (0.7 minus 0.16). _close is checked before each step,
    /// so a closed dialog spawns and emits nothing more.
    /// </summary>
    private IEnumerator EmitLevelUpParticle()
    {
        yield return new WaitForSeconds(FireworksDelay);
        // The list is replaced only after the delay, so a Close during the wait has nothing to
        // destroy.
        effectList = new List<GameObject>();
        GameObject effect = null;
        if (_close)
        {
            yield break;
        }
        effect = Resources.Load("Prefab/Particle/TutorialFinishEffect") as GameObject;

        int count = 1;
        foreach (var pos in PARTICLE_POSITION)
        {
            if (_close)
            {
                yield break;
            }

            GameObject tmpObj = Instantiate(effect) as GameObject;
            tmpObj.transform.localScale = Vector3.one;
            tmpObj.name = string.Format("LevelUpEffect_{0}", count);
            if (particleCamera != null)
            {
                tmpObj.transform.parent = particleCamera.transform;
                tmpObj.transform.localPosition = pos;
            }
            effectList.Add(tmpObj);
            ++count;
        }

        foreach (var obj in effectList)
        {
            //パーティクルが解放されていたなら。
            if (obj == null)
            {
                break;
            }

            // パーティクルの放出
            foreach (ParticleEmitter pe in obj.GetComponentsInChildren<ParticleEmitter>())
            {
                if (_close)
                {
                    yield break;
                }
                pe.Emit();
            }

            yield return new WaitForSeconds(FireworksDelay - 0.16f);

        }
    }
    #endregion
}

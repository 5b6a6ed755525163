/*
 * Shows a message dialog, plays a sound effect after a short wait, and reports which of its two
 * buttons was pressed through a callback supplied by the caller. Initalize must run before any
 * button press, because the button handler calls the stored callback.
 */
using DinosaurLib;
using System;
using System.Collections;
using UnityEngine;

public class AdventureNecessityDialog : Dialog
{
    public const string PREFAB_PATH = "Prefab/AlertDialog/AdventureNecessityDialog";

    public enum ActionKind
    {
        // OKボタンを押した
        OK,
        // 飼育場ボタンを押した
        BreedingCave
    };

    [SerializeField]private UILabel _word;
    [SerializeField]private UILabel _button;

    /// <summary>
    /// Set in Initalize. It receives OK or BreedingCave depending on which button message arrives.
    /// </summary>
    System.Action<ActionKind> _Callback;

    // Use this for initialization
    void Start () {
    
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// 初期化する
    /// </summary>
    /// <param name="info"></param>
    /// <param name="button"></param>
    public void Initalize(int areaId, string info, string button, System.Action<ActionKind> act)
    {
        //アンカーカメラ設置
        SetAnchorCamera(Page_Kind.SHOP);

        _word.text = info;
        _Callback = act;

        StartCoroutine(SoundPlay(areaId));
    }

    /// <summary>
    /// サウンド再生
    /// </summary>
    /// <param name="areaId"></param>
    /// <returns></returns>
    IEnumerator SoundPlay(int areaId)
    {
        // Areas other than 2 wait 0.001 seconds, so the sound starts almost at once. Only area 2
        // waits 0.5 seconds.
        float waitTime = 0.001f;

        //junk依存が高いので0.5秒入れる
        if (areaId == 2)
        {
            waitTime = 0.5f;
        }
        yield return new WaitForSeconds(waitTime);

        SoundManager.PlaySE(SoundManager.SE_TYPE.GOAL_BUTTON); 
    }

    /// <summary>
    /// ボタンメッセージの受け取り
    /// </summary>
    /// <param name="val"></param>
    void ButtonMessageReceiver(string val)
    {
        if (Dialog.BusyDialog() == true)
        {
            return;
        }

        // The dialog starts closing before the callback runs. Button names other than OKButton and
        // BreedButton close the dialog without calling back.
        CloseDialog();

        switch (val)
        {
            case "OKButton":
                _Callback(ActionKind.OK);
                break;
            case "BreedButton":
                _Callback(ActionKind.BreedingCave);
                break;
        }
    }

}

/*
 * Fills a dialog explaining the conditions for unlocking an expansion and closes it from its Close
 * button. Initalize stores the arguments, anchors to the main page camera and sets localized texts
 * and the sprite through SetData. For Japanese, two labels are moved to fixed x positions. Closing
 * runs the optional callback before the dialog closes.
 */
using UnityEngine;
using DinosaurLib;
using System;


/// <summary>
/// 拡張解放ダイアログ
/// </summary>
public class UnlockExpandDialog : Dialog
{
    [SerializeField]
    private UILabel _expandWord;
    [SerializeField]
    private UILabel _lvWord1;
    [SerializeField]
    private UILabel _lvWord2;
    [SerializeField]
    private UILabel _lvWord3;
    [SerializeField]
    private UILabel _lvInfo1;
    [SerializeField]
    private UILabel _lvInfo2;
    [SerializeField]
    private UILabel _lvInfo3;
    [SerializeField]
    private UISprite _expand;
    [SerializeField]
    private UILabel _getLv;
    [SerializeField]
    private UILabel _charaCount;
    private GameObject _root;
    /// <summary>
    /// Resource path of this dialog's prefab.
    /// </summary>
    public const string PB_PATH = "Prefab/AlertDialog/UnlockExpandDialog";
    private Action _callback;
    private ExpandCondition _masterExpand;


    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="masterExpand">拡張条件</param>
    /// <param name="root">ルートオブジェクト</param>
    /// <param name="callback">閉じた時のコールバック</param>
    public void Initalize(ExpandCondition masterExpand, GameObject root = null, Action callback = null)
    {
        _masterExpand = masterExpand;
        SetAnchorCamera(Dialog.Page_Kind.MAIN);
        _root = root;
        _callback = callback;
        // SetData runs last, after the camera and fields are set.
        SetData();
    }

    private void SetData()
    {
        _expandWord.text = Localization.Get("UnlockExpandDialogInfo");
        _lvInfo1.text = Localization.Get("UnlockExpandDialogInfo1");
        _lvInfo2.text = Localization.Get("UnlockExpandDialogInfo2");
        _lvInfo3.text = Localization.Get("UnlockExpandDialogInfo3");
        _expand.spriteName = Util.SetImageLanguage("Icon_Sim_Dlg_UnlockExpand");
        // Only for Japanese are _getLv and _charaCount moved, to x = 123 and x = 135, keeping y
        // and z. Other languages keep the prefab positions.
        if (Util.GetLanguage() == Util.Language.Japanese)
        {
            Vector3 pos = _getLv.gameObject.transform.localPosition;
            _getLv.gameObject.transform.localPosition = new Vector3(123,pos.y,pos.z);
            pos = _charaCount.gameObject.transform.localPosition;
            _charaCount.gameObject.transform.localPosition = new Vector3(135, pos.y, pos.z);
        }

    }

	/// <summary>
	/// ボタンメッセージ
	/// </summary>
	/// <param name="val">ボタン名</param>
	private void ButtonMessageReceiver(string val)
	{	
        // Clicks are dropped while a dialog is busy.
        if (BusyDialog())
            return;
		switch (val)
		{
            case "Close":
                // A null callback is skipped. The callback runs before the close, and names other
                // than "Close" are ignored.
                if (_callback != null)
                {
                    _callback();
                }
                CloseDialog(true,true);

                break;
        }
	}
}

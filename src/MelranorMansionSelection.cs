/*
 * Shows the mansion's selection buttons and handles their clicks. A single "finish" button is
 * created, and only when cData.status is 1; other statuses get no buttons. A click on it opens the
 * finish dialog with the master build time and the build start time, unless a dialog is busy or a
 * tutorial is running.
 */
using DinosaurLib;
using UnityEngine;

/// <summary>
/// アランの館選択
/// </summary>
public class MelranorMansionSelection : MainSelection
{
    /// <summary>
    /// アランの館
    /// </summary>
    public MelranorMansion _melranorMansion;


    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="selection">選択したオブジェクト</param>
	public void Initalize(MelranorMansion selection)
    {
        _melranorMansion = selection;
        SetTitle(_melranorMansion.cMaster.name);
        MakeButton();
	}

    /// <summary>
    /// ボタン作成
    /// </summary>
    private void MakeButton()
    {
        GameObject prefab = Resources.Load(buttonPrefabPath) as GameObject;
        // Any status other than 1 produces no buttons at all.
        if (_melranorMansion.cData.status == 1)
        {
            GameObject child = Instantiate(prefab) as GameObject;
            SetButtonImage(child, _prefab, "Icon_Sim_Main_ObjectSpeedUP");
            child.name = "finish";
            SetButtonName(child, Localization.Get("MainPageFinishButton"));
            SetButtonPostion(child, _buttonNo);
            // The finish button is set up with the same build time and start time that
            // FinishAction later passes to the dialog.
            SetUpFinishButton(child, _melranorMansion.cMaster.buildTime, _melranorMansion.cData.buildBeginDateTime);
        }
    }

    /// <summary>
    /// ボタンメッセージ受信
    /// </summary>
    /// <param name="buttonName">ボタン名</param>
	private void ButtonMessageReceiver(string buttonName)
    {
        // Clicks are dropped while another dialog is busy.
        if (Dialog.BusyDialog())
            return;
        switch (buttonName)
        {
            case "finish":
                // During a tutorial this returns false, so the finish dialog never opens.
                if (!TutorialAction(Button_Kind.FINISH))
                    return;
                FinishAction();
                break;
            default:
                DebugPlayMode.Log(buttonName);
                break;
        }
    }

    /// <summary>
    /// 完成ボタンアクション
    /// </summary>
    private void FinishAction()
    {
        MainGUI.GetMainGUI().SetFinishDialog(FinishDialog.ObjectType.Building,
            _melranorMansion.cMaster.buildTime, _melranorMansion.cData.buildBeginDateTime,_melranorMansion.gameObject);
    }

    /// <summary>
    /// Outside a tutorial the result is true. Inside one, FINISH sets the flag to false and every
    /// other kind returns false directly, so the result is false for every kind.
    /// </summary>
    private bool TutorialAction(Button_Kind kind)
    {
        bool flag = true;

        if (TutorialController.InTutorialNow())
        {
            switch (kind)
            {
                case Button_Kind.FINISH:
                    flag = false;
                    break;
                default:
                    return false;
            }
        }
        return flag;
    }
}

/*
 * Forwards taps on the energy, coin, food and jewel bases to the callback given in Initalize, as
 * SortUI values. It also runs the energy animator only while energy is at its maximum.
 */
using UnityEngine;

public class StatusPanel : MonoBehaviour
{
    private GameObject _root;
    protected System.Action<SortUI.VALUE_ATTRIBUTE> _action;

    // エナジー
    public GameObject energyAddOneArea;
    public UISprite energySprite;
    public Animator energyAnim;

    /// <summary>
    /// Must run before any button tap so that ButtonMessageReceiver can forward taps to the
    /// action.
    /// </summary>
    public void Initalize(GameObject root, System.Action<SortUI.VALUE_ATTRIBUTE> action = null)
    {
        _root = root;
        // コールバックメソッド
        _action = action;

        // エナジー関連の初期化
        energyAddOneArea.SetActive(false);
    }

    public void ButtonMessageReceiver(string buttonName)
    {
        // Taps are ignored during the tutorial and its battle item phase.
        if (TutorialController.InTutorialNow() || TutorialController.InTutorialBattleItemSetPhaseNow())
        {
            return;
        }

        SortUI.VALUE_ATTRIBUTE value = SortUI.VALUE_ATTRIBUTE.NO;
        switch (buttonName)
        {
            case "energyBase":
                value = SortUI.VALUE_ATTRIBUTE.ENERGY;
                break;
            case "coinBase":
                value = SortUI.VALUE_ATTRIBUTE.COIN;
                break;
            case "foodBase":
                value = SortUI.VALUE_ATTRIBUTE.FOOD;
                break;
            case "jewelBase":
                value = SortUI.VALUE_ATTRIBUTE.JEWEL;
                break;
            // An unknown button name is logged and the callback is not called.
            default:
                DebugPlayMode.LogError("ERROR: StatusPanel.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
                return;
        }
        if (_action != null)
            _action(value);
    }

    // エナジー + 1のアニメーション
    void EnergyAddOneAnimation()
    {
    }

    void Update()
    {
        // energy addone animation
        if (MainEnergy.IsEnergyAddOne())
        {
        }

        // energy max animation
        if (MainEnergy.IsEnergyMax())
        {
            if (!energyAnim.enabled)
                energyAnim.enabled = true;
        }
        else
        {
            // Turning the animator off leaves the sprite as the animation last set it, so its
            // colour is reset to opaque white.
            if (energyAnim.enabled)
            {
                energyAnim.enabled = false;
                energySprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
        }
    }
}

/*
 * Drives the coin-collect button. Clicks are ignored while ActionManager.action is set; otherwise
 * the button sends its own name to the selection object as ButtonMessageReceiver. Its label shows
 * "$" followed by CoinDigit of the saved coins. Initalize must run first, since both the click
 * path and the label update use the fields it sets.
 */
using UnityEngine;
/// <summary>
/// 採取ボタンクラス
/// </summary>
public class CollectButton : MainChoiseButton
{
    /// <summary>
    /// フィールド選択クラス
    /// </summary>
    private GameObject mainSelection;
    private UILabel _coin;

    public void Initalize(GameObject parentedObject, UILabel coin)
    {
        mainSelection = parentedObject;
        _coin = coin;
        _coin.text = "$" + MainSelection.CoinDigit(0);
    }

    private void OnClick()
    {
        // A running action blocks collection entirely.
        if (ActionManager.action)
            return;
        CollectCoin();
    }
	/// <summary>
	/// コイン採取
	/// </summary>
	private void CollectCoin()
    {
        if (CheckTutorial())
        {
            mainSelection.SendMessage("ButtonMessageReceiver", name);
        }
    }

    /// <summary>
    /// セーブ中のコイン表示セット
    /// </summary>
    /// <param name="iValue">量</param>
    public void SettingSavingCoin(int iValue)
    {
        _coin.text = "$" + MainSelection.CoinDigit(iValue);
    }

    private bool CheckTutorial()
    {
        // Always true, so every click that gets past OnClick is forwarded.
        return true;
    }
}

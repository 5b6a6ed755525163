/*
 * Shows a floating text effect. Initalize sets the label's text, font size and a fixed light green
 * colour, and Start hooks the tween's finish event so the object destroys itself when the
 * animation ends.
 */
using UnityEngine;

/// <summary>
/// バトル中の数値上昇エフェクト
/// EffectTextCounterと戦闘のみのため同じだが逐一消すので別のスクリプトになってる
/// </summary>
public class NumberCounter : MonoBehaviour {

    public const string PF = "Prefab/Item/NumberCounter";

    /// <summary>
    /// Colour components are 0 to 1 floats, so each byte value is divided by 255.
    /// </summary>
    Color HEAL_COLOR = new Color(163f / 255f, 255f / 255f, 118f / 255f, 255f / 255f);

    // Use this for initialization
    void Start () {
        
        //アニメション終了時刻取得
        UITweener anim = GetComponent<UITweener>();
        EventDelegate.Set(anim.onFinished, onFinishDragonMove);
    }

    /// <summary>
    /// アニメション終了時刻
    /// </summary>
    void onFinishDragonMove()
    {
        Destroy(gameObject);
    }

    public void Initalize(string str, int fontSize)
    {
        UILabel label = GetComponent<UILabel>();
        label.text = str;
        label.color = HEAL_COLOR;
        label.fontSize = fontSize;
    }
}

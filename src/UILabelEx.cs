/// <summary>
/// UILabelの色の設定を自動的にしてくれるようになるクラス
/// </summary>
public class UILabelEx
{
    protected static UnityEngine.Vector4 NormalColor = new UnityEngine.Vector4(1f, 1f, 1f, 1f);

    public static void ChangeLabel(UILabel uiLabel, string str)
    {
        //文字を入れた時点で色は白に戻す
        uiLabel.color = NormalColor;
        // The tint resets to opaque white, then str is wrapped in a [000000] color tag closed by
        // [-]: "Hi" becomes "[000000]Hi[-]".
        uiLabel.text = "[000000]" + str + "[-]";

    }
}

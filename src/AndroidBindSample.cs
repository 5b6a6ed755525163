/*
 * Calls AndroidBinding.setRegistUrl and gcmRegiste once in Start, then each OnGUI frame draws two
 * buttons that schedule or cancel an Android local notification built from the inspector fields
 * msg, second and key.
 */
using UnityEngine;

public class AndroidBindSample : MonoBehaviour
{
    public string msg = "oreha zyaiann";//ローカル通知に表示するメッセージ
    public string key = "ab123";//ローカル通知時に付加する個別のキー
    public int second = 10;//何秒後通知するか


    void Start()
    {
        AndroidBinding.setRegistUrl(1);
        //GCM接続
        AndroidBinding.gcmRegiste();
    }

    void OnGUI()
    {
        int span = 45;
        int height = 0;
        int buttonHeight = 40;
        int left = 10;
        int width = 200;

        // height grows by span before each button, so the buttons sit at y 45 and y 90, each 40
        // pixels tall with a 5-pixel gap between them.
        height += span;
        if (GUI.Button(new Rect(left, height, width, buttonHeight), "UnitySetLocalNotification"))
        {
            UnitySetLocalNotification();
        }

        height += span;
        if (GUI.Button(new Rect(left, height, width, buttonHeight), "UnityCancelLocalNotification"))
        {
            UnityCancelLocalNotification();
        }
    }

    /**
     * ローカル通知登録
     */
    void UnitySetLocalNotification()
    {
        AndroidBinding.UnitySetLocalNotification(msg, second, key);
    }


    /**
     * ローカル通知削除
     */
    void UnityCancelLocalNotification()
    {
        AndroidBinding.UnityCancelLocalNotification(key);
    }

}

/*
 * Shows one guild invitation rejection notice. Initialize fills the labels and the clan badge from
 * the message. Update then refreshes the elapsed time every 30 frames, choosing the same
 * largest-unit formats as the approval row but with fixed English text.
 */
using UnityEngine;
using DinosaurLib;

/// <summary>
/// ギルド招待拒否
/// </summary>
public class GuildInviteRejection : MonoBehaviour
{
    public const string PB_PATH = @"Prefab/Guild/GuildInviteRejection";

    private GameObject _root;
    private int _index;
    private int _uid;
    private FriendMessageInfo _info;

    [SerializeField]
    private UILabel _infoLabel; //情報ラベル
    [SerializeField]
    private UILabel _infoLabel2; //情報ラベル2
    [SerializeField]
    private UILabel _fromNameLabel; //招待者
    [SerializeField]
    private UILabel _messageLabel; //メッセージ無し
    [SerializeField]
    private UILabel _timeLabel; //時間
    [SerializeField]
    private UISprite _cranIcon; //クランアイコン

    /// <summary>
    /// The first refresh happens on the 31st Update call, because the counter is incremented after
    /// the check.
    /// </summary>
    private const int UpdateTiming = 30;
    private int updateCounter = 0;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="root"></param>
    /// <param name="info"></param>
    public void Initalize(GameObject root, int index, int uid, FriendMessageInfo info)
    {
        _root = root;
        _index = index;
        _uid = uid;
        _info = info;

        _infoLabel.text = Localization.Get("InviteRejectionInfo");
        _infoLabel2.text = string.Format(Localization.Get("InviteRejectionInfo2"), info.friendName);
        // The d3 format pads the badge number to three digits, so coatArms 12 gives
        // "Icon_Clan_Clan_Badge012".
        _cranIcon.spriteName = string.Format("Icon_Clan_Clan_Badge{0:d3}", info.coatArms);
        _fromNameLabel.text = info.friendName;
        _messageLabel.text = Localization.Get("InviteNoMessage");

        UpdateActTime();
    }

    private void Update()
    {
        if (this.updateCounter >= GuildInviteRejection.UpdateTiming)
        {
            UpdateActTime();
            this.updateCounter = 0;
        }
        this.updateCounter++;
    }

    /// <summary>
    /// 経過時間更新
    /// </summary>
    private void UpdateActTime()
    {
        // Elapsed seconds since the petition time, split by Util.DivideTime. Elements 3, 2 and 1
        // feed the day, hour and minute parts of the texts.
        float time = (float)(DinoDateTime.GetDinosaurPstTime(false) - _info.petitionDateTime).TotalSeconds;
        int[] timeAry = Util.DivideTime(time);
        string timeStr = string.Empty;
        if (timeAry[3] > 0)
        {
            // For example, element 3 = 1 and element 2 = 4 gives "1d 4h ago".
            timeStr = string.Format("{0}d {1}h ago", timeAry[3], timeAry[2]);
        }
        else if (timeAry[2] > 0)
        {
            timeStr = string.Format("{0}h {1}min ago", timeAry[2], timeAry[1]);
        }
        else if (timeAry[1] > 0)
        {
            timeStr = string.Format("{0}min ago", timeAry[1]);
        }
        else
        {
            // When elements 1 to 3 are all zero, the label is blank.
            timeStr = string.Empty;
        }
        _timeLabel.text = timeStr;
    }
}

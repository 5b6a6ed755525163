/*
 * Shows one join request in the chat, with the requester's details and accept and reject buttons.
 * The buttons start disabled and are enabled only for a leader or sub-leader. A press sends
 * JoinRequestAccept or JoinRequestReject with this GameObject to the root object, which then reads
 * GetRequestUid from it.
 */
using UnityEngine;


/// <summary>
/// チャット画面内の参加リクエスト管理用スクリプト
/// </summary>
public class GuildChatJoinRequest : MonoBehaviour
{
    /// <summary>
    /// プレハブファイルパス
    /// </summary>
    public const string PB_PATH = "Prefab/Guild/GuildChatJoinRequest";

    [SerializeField]
    public UILabel _message;
    [SerializeField]
    private GuildJoinUserData requestUserDataMng;
    private GuildJoinUserData.SearchUserData requestUserData;
    private GameObject _rootObj;
    private int _guildId;
    private int _requestUid;
    [SerializeField]
    private Collider _acceptBtnCollider;
    [SerializeField]
    private Collider _rejectBtnCollider;
    [SerializeField]
    private ButtonBase _acceptBtnButtonBase;
    [SerializeField]
    private ButtonBase _rejectBtnButtonBase;

    void Awake()
    {
        SetAcceptBtnActive(false);
        SetRejectBtnActive(false);
    }

    public void Initialize(GameObject rootObj, int guildId, int playerId, int requestUid, string requestUserName, string message)
    {
        _rootObj = rootObj;
        _guildId = guildId;
        _requestUid = requestUid;
        _message.text = message;

        // The requester's name, uid and guild id are passed to the row's GuildJoinUserData
        // component.
        requestUserData = new GuildJoinUserData.SearchUserData();
        requestUserData.searchedPlayerName = requestUserName;
        requestUserData.searchedPlayerUid = requestUid;
        requestUserData.currentPlayerGuildId = guildId;
        requestUserDataMng.Initialize(requestUserData);

        // 自分の権限により変える
        if (GuildManager.GetUserRole(playerId) == (int)DinosaurLib.GuildSettingParam.GuildRole.Leader
            || GuildManager.GetUserRole(playerId) == (int)DinosaurLib.GuildSettingParam.GuildRole.SubLeader)
        {
            // Enabled only when the viewing player's role is Leader or SubLeader. Other players
            // keep the disabled buttons from Awake.
            SetAcceptBtnActive(true);
            SetRejectBtnActive(true);
        }
    }

    /// <summary>
    /// ボタンイベント処理
    /// </summary>
    /// <param name="val"></param>
    private void ButtonMessageReceiver(string val)
    {
        // Presses are ignored while a dialog is busy.
        if (Dialog.BusyDialog()) { return; }

        switch (val)
        {
            // 承認
            case "AcceptBtn":
                // The root reads GetRequestUid from this GameObject when it handles the press.
                _rootObj.SendMessage("JoinRequestAccept", this.gameObject);
                break;
            // 拒否
            case "RejectBtn":
                _rootObj.SendMessage("JoinRequestReject", this.gameObject);
                break;
        }
    }

    /// <summary>
    /// 参加リクエストのuidを取得
    /// </summary>
    /// <returns></returns>
    public int GetRequestUid()
    {
        return _requestUid;
    }

    private void SetAcceptBtnActive(bool active)
    {
        // Acts only when the state changes, so repeated calls leave the colour alone. ChangeColor
        // receives true when the button is being disabled.
        if (_acceptBtnCollider.enabled != active)
        {
            _acceptBtnCollider.enabled = active;
            _acceptBtnButtonBase.InitColorRegister(Color.white);
            _acceptBtnButtonBase.ChangeColor(!active);
        }
    }

    private void SetRejectBtnActive(bool active)
    {
        if (_rejectBtnCollider.enabled != active)
        {
            _rejectBtnCollider.enabled = active;
            _rejectBtnButtonBase.InitColorRegister(Color.white);
            _rejectBtnButtonBase.ChangeColor(!active);
        }
    }
}

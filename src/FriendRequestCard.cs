/*
 * Fills one card in a list of friend requests from a PlayerFriendData and reports button presses
 * back to a root object. Initalize stores the data, the root and the unread flag, then
 * SetFriendUnit writes the name, the leader icon and attribute (both derived from the friend's
 * dragon data), the level, the time since the request and the status text. Button names arrive
 * through ButtonMessageReceiver. Both accept and remove send the card itself to the root as
 * "OnFriendCard", so the receiver reads the public mode flag to tell which button was pressed:
 * true means accept, false means remove.
 */
using UnityEngine;
using DinosaurLib;

/// <summary>
/// 新規フレンド申請のカード処理
/// </summary>
public class FriendRequestCard : MonoBehaviour {
    // フレンドの名前
    public UILabel _friendName = null;
    // ステータス情報
    public UILabel _statusInfo = null;
    // 申請日時
    public UILabel _requestTime = null;
    // リーダーのレベル
    public UILabel _leaderLv = null;
    // ステータス属性あいこん（緑.)
    public UISprite _thumbnail = null;
    // リーダーアイコン
    public UISprite _charaIcon = null;
    // 未確認アイコン
    public UISprite _newIcon = null;
    //プレハブ読み込み先
    public const string PREFAB_PATH = "Prefab/Social/FriendRequestCard";
    // WRAP Content用のルートオブジェクト
    private GameObject _rootObj = null;

    /// <summary>
    /// The accept button is toggled by SetFriendUnit according to the request status, while the
    /// remove button is never toggled here.
    /// </summary>
    public GameObject _acceptBtn = null;
    public GameObject _removeBtn = null;
    //承諾するか削除するか
    public bool mode = false;
    // フレンドプレイヤーデータ
    private PlayerFriendData _playerFriendData = null;
    /// <summary>
    /// The unread flag only has an effect in the branch for statuses other than 1.
    /// </summary>
    private bool _newDataFlg = false;

    void Awake() {
        // Hidden on wake because SetFriendUnit can only turn the unread icon on, never off.
        _newIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="playerFriendData"></param>
    public void Initalize(PlayerFriendData playerFriendData, GameObject root, bool newDataFlg) {
        _rootObj = root;
        _playerFriendData = playerFriendData;
        // 表示を更新
        _newDataFlg = newDataFlg;
        // The unread flag is assigned before this call because SetFriendUnit reads it.
        SetFriendUnit();
    }

    /// <summary>
    /// 自分のプレイヤー情報を返す。
    /// </summary>
    /// <returns>プレイヤーデータ</returns>
    public PlayerFriendData GetPlayerFriendData() {
        return _playerFriendData;
    }

    /// <summary>
    /// フレンドリストの設定
    /// </summary>
    private void SetFriendUnit() {
        int time;
        string timeUnit = string.Empty;

        // フレンドの名前を設定する。
        _friendName.text = _playerFriendData.friendName;
        //リーダーのステータスを計算する。
        Dinosaur.Generation generation = Dinosaur.CalcGenerationFromExp(_playerFriendData.dragonExp);
        // A first-generation leader uses the Sim1St icon variant, and any other generation uses
        // Sim2nd.
        Dinosaur.DinoStatus dinoStatus = Dinosaur.DinoStatus.Sim1St;
        if (generation  != Dinosaur.Generation.GENERATION_1ST) {
            dinoStatus  = Dinosaur.DinoStatus.Sim2nd;
        }
        //リーダーのアイコンを設定する。
        _charaIcon.spriteName = Dinosaur.DinosaurIconName(_playerFriendData.dragonMasId, dinoStatus);
        //サムネールを設定する。
        int sourceMasId = _playerFriendData.dragonMasId;
        //リーダーの属性を設定する。
        _thumbnail.spriteName = Dinosaur.AttributeIconName(Dinosaur.GetAttributeId(sourceMasId), Dinosaur.AttributeIconStatus.Thumbnail);
        //リーダーのレベルを設定する。
        _leaderLv.text = string.Format("Lv{0}", Dinosaur.CalcDinosaurLv(_playerFriendData.dragonExp));

        //申請日時を設定する。
        float elapsedTime = (float)(DinoDateTime.GetDinosaurPstTime() - _playerFriendData.petitionPlayerDateTime).TotalSeconds;
        // Only the largest non-zero unit is shown, with index 3 paired with Days, 2 with Hours and
        // 1 with Mins. For example, if [3] is 0 and [2] is 5, the card shows 5 with the Hours
        // label; any index 0 part is ignored.
        int[] time_ = Util.DivideTime(elapsedTime);
        if(time_[3] > 0) {
            time = time_[3];
            timeUnit = Localization.Get("Days");        
        } else if (time_[2] > 0) {
            time = time_[2];
            timeUnit = Localization.Get("Hours");
        } else {
            time = time_[1];
            timeUnit = Localization.Get("Mins");
        }
        // The localized format receives the number as {0} and the unit label as {1}.
        _requestTime.text = string.Format(Localization.Get("SocialListDaysAgo"), time, timeUnit);
        //ステータス情報を設定
        if(_playerFriendData.status == 1) {
            // Status 1 hides the accept button, leaving only remove; other statuses show it again.
            _acceptBtn.SetActive(false);
            _statusInfo.text = Localization.Get("SocialFriendRequestStatusWait");
        } else {
            _acceptBtn.SetActive(true);
            _statusInfo.text = Localization.Get("SocialFriendRequestStatusPending");
            //未読アイコンを表示
            if(_newDataFlg) { 
                _newIcon.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The name comes from the pressed button's message; any unregistered name is only logged.
    /// </summary>
    public void ButtonMessageReceiver(string buttonName) {
        switch (buttonName) {
            case "AcceptBtn":
                AcceptPushButton();
                break;
            case "RemoveBtn":
                RemovePushButton();
                break;
            default:
                DebugPlayMode.LogError("ERROR: FriendRequestCard.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
                break;
        }
    }

    /// <summary>
    /// 組んでボタンを押した。
    /// </summary>
    private void AcceptPushButton() {
        // Set before sending so the root's OnFriendCard handler sees accept when it reads this
        // card.
        mode = true;
        _rootObj.SendMessage("OnFriendCard", this);
    }
    /// <summary>
    /// 削除ボタンを押した。
    /// </summary>
    private void RemovePushButton() {
        mode = false;
        _rootObj.SendMessage("OnFriendCard", this);
    }
}

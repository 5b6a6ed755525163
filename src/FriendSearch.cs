/*
 * Runs the friend search panel: it shows the player's own ID, collects a numeric friend ID, checks
 * it, and asks the server for that player. Pressing InputFrame opens a number-pad keyboard, and
 * Update copies its text into the ID label while it is active. BtnSearch runs Search, which
 * rejects empty text, non-integer text and the player's own ID with a sorry dialog, and otherwise
 * starts SearchFriendData. That coroutine adds a DApiAccess component whose result comes back as a
 * message to FriendSearchReceiver, which either opens a SocialFriendDetail dialog or shows a
 * not-found dialog.
 */
using UnityEngine;
using System.Collections;
using DinosaurLib;

public class FriendSearch : MonoBehaviour {
    // 自分のID
    public UILabel _myId = null;
    // フレンドID
    public UILabel _friendId = null;

    // キーボード
    public KeyBoardController keyBoardController;

    public UIAnchor topAnchor;

    private IosKeyBoardController iosKeyBoardController;


    private void Start() {
        // The "#,0" format groups thousands, so 1234567 becomes "1,234,567" in a culture that uses
        // a comma separator.
        _myId.text = string.Format("{0:#,0}", AccountManager.GetStoragePlayerId());
    }

    private void OnEnable() {
        // The typed ID is cleared every time the panel is enabled, so a previous search never
        // carries over.
        topAnchor.enabled = true;
        _friendId.text = string.Empty;
    }

    private void Update() {
        // The controller stays null until the keyboard is first opened. Text is mirrored only
        // while the keyboard is active, so the last typed value stays after it closes.
        if (iosKeyBoardController) {
            if (iosKeyBoardController.active) {
                _friendId.text = iosKeyBoardController.text;
            }
        }
    }

    public void ButtonMessageReceiver(string buttonName) {
        switch (buttonName) {
            case "BtnSearch":
                Search();
                break;
            case "InputFrame":

                ShowKeyBoard();

                break;
            default:
                DebugPlayMode.LogError("ERROR: FriendSearch.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
                break;
        }
    }

    private void ShowKeyBoard() {
        iosKeyBoardController = IosKeyBoardController.Open(TouchScreenKeyboardType.NumberPad);
    }

    private void Search() {
        if (_friendId.text.Length > 0) {
            int input;

            // TryParse also fails for numbers outside the int range, for example "3000000000",
            // which then gets the not-found message.
            if (int.TryParse(_friendId.text, out input)) {
                // PlayerPrefs.GetInt returns 0 when this key is absent.
                int myId = PlayerPrefs.GetInt("SAVE_PLAYER_ID");

                // 入力したIDが自分と同じ
                if (myId == input) {
                    SetOKDinalog(Dialog.ICON_TYPE.Exclamation, Localization.Get("Sorry"), Localization.Get("FriendSearchNoMySelf"));
                } else {
                    StartCoroutine(SearchFriendData());
                }
            } else {
                SetOKDinalog(Dialog.ICON_TYPE.Exclamation, Localization.Get("Sorry"), Localization.Get("FriendSearchNoFriend"));
            }
        } else {
            SetOKDinalog(Dialog.ICON_TYPE.Exclamation, Localization.Get("Sorry"), Localization.Get("FriendSearchNoText"));
        }
    }
    /// <summary>
    /// Each search adds a new DApiAccess component to this object. The result is delivered by
    /// message to FriendSearchReceiver, not returned through this coroutine.
    /// </summary>
    private IEnumerator SearchFriendData() {
        //通信クラスの取得
        DApiAccess cAccess = this.gameObject.AddComponent<DApiAccess>();
        //コールバックメッセージ登録
        cAccess.SetSendMsg(this.gameObject, "FriendSearchReceiver");

        yield return StartCoroutine(cAccess.FriendSearch(AccountManager.GetStoragePlayerId(), int.Parse(_friendId.text)));
    }
    /// <summary>
    /// フレンド検索の返答を受け取る
    /// </summary>
    /// <param name="p">返答の中身</param>
    private void FriendSearchReceiver(DApiAccessResult p) {
        // A null data object is treated as not found whatever the result code is; the code and
        // message are only logged.
        if (p.apiObjData != null) {
            //フレンドを発見した場合
            PlayerFriendData friendData = (PlayerFriendData)p.apiObjData;
            SetSocialDetail(friendData);
        } else {
            SetOKDinalog(Dialog.ICON_TYPE.Exclamation, Localization.Get("Sorry"), Localization.Get("FriendSearchNoFriend"));
        }

        string str = string.Format("FriendSearchReceiver code:{0} p:{1}", p.code, p.msg);
        DebugPlayMode.Log(str);
    }


    /// <summary>
    /// OKボタンダイアログを設定
    /// </summary>
    /// <param name="title">タイトル</param>
    /// <param name="ward">内容</param>
    /// <param name="fireworks">花火をあげるか</param>
    private void SetOKDinalog(Dialog.ICON_TYPE type, string title, string ward, bool fireworks = false) {
        //文章ダイアログ
        GameObject obj = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;

        SetDialogPostion(obj);

        UIPanel panel = obj.GetComponent<UIPanel>();
        panel.renderQueue = UIPanel.RenderQueue.Explicit;
        // An explicit starting render queue of 4500 draws the alert above panels using lower
        // queues.
        panel.startingRenderQueue = 4500;
        obj.GetComponent<AlertBt1Dialog>().Initalize(type, title, ward, Dialog.Page_Kind.MAIN);
    }
    /// <summary>
    /// ダイアログオブジェクトを生成した際に、カメラの下につける
    /// </summary>
    private void SetDialogPostion(GameObject setObject) {
        // The alert is parented to this panel with unit scale and zero local position, so it sits
        // at the panel's origin.
        setObject.transform.parent = gameObject.transform;
        setObject.transform.localScale = new Vector3(1f, 1f, 1f);
        setObject.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
        setObject.transform.localPosition = new Vector3(0f, 0f, 0f);
    }
    /// <summary>
    /// フレンド詳細を表示
    /// </summary>
    /// <param name="frindData">フレンドのデータ</param>
    private void SetSocialDetail(PlayerFriendData frindData) {
        //文章ダイアログ
        GameObject obj = Instantiate(Resources.Load("Prefab/Social/SocialFriendDetail")) as GameObject;

        // Unlike the alert, the detail dialog is attached to this object's grandparent, and the
        // direct parent is handed to Initalize.
        obj.transform.parent = gameObject.transform.parent.parent;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localScale = Vector3.one;
        SocialFriendDetail.FriendDetailMode kind = SocialFriendDetail.FriendDetailMode.StNoFriend;
        // Status 2 opens the detail in the already-friend mode; any other status uses the
        // not-friend mode.
        if (frindData.status == 2) {
            kind = SocialFriendDetail.FriendDetailMode.StYesFriend;
        }

        obj.GetComponent<SocialFriendDetail>().Initalize(gameObject.transform.parent.gameObject, frindData, kind);

    }
}

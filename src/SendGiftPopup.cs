/*
 * Shows a free-gift balloon beside a friend card with send buttons for orange stone, white stone
 * and jewel. Initialize must run before Update because Update reads the card. It shows each gift's
 * remaining count, taken as 3 minus the matching count kept on SocialFriendList, and disables
 * exhausted buttons. Each frame the balloon follows the card's vertical movement. One accepted
 * press sends a gift through the card and closes the dialog, and _isSend blocks any further sends.
 */
using UnityEngine;
using System;
using DinosaurLib;

public class SendGiftPopup : Dialog {
    public const string PB_PATH = "Prefab/Social/SendGiftPopup";

    private const float OFFSET_POSITION_X = 32f;
    private const float OFFSET_POSITION_Y = 155f;

    [SerializeField]
    private UISprite _frame;
    [SerializeField]
    private UILabel _orangeStoneLeft;
    [SerializeField]
    private UILabel _whiteStoneLeft;
    [SerializeField]
    private UILabel _jewelLeft;
    [SerializeField]
    private SendGiftButton _orangeStoneSendButton;
    [SerializeField]
    private SendGiftButton _whiteStoneSendButton;
    [SerializeField]
    private SendGiftButton _jewelSendButton;

    private const string FRAME_FOR_TWO_BUTTON = "Bg_Sim_Scl_FreeGiftBalloon2";
    private const string FRAME_FOR_THREE_BUTTON = "Bg_Sim_Scl_FreeGiftBalloon1";

    private FriendListCard _card;   //ポップアップを出してくれたフレンドのカード
    private float oldPosition;      //カードの最終位置保存用

    private bool _isSend;   //フリーギフト判定用

    private void Awake() {
        SetPupUpAni(false);
    }

    /// <summary>
    /// ポップアップの初期化
    /// </summary>
    /// <param name="card">自分を呼んだフレンドカード</param>
    public void Initialize(FriendListCard card) {
        _card = card;
        _isSend = false;
        //アンカー登録
        SetAnchorCamera(Dialog.Page_Kind.MAIN); //今のところどのカメラにもアンカーコンポーネントが存在しないローカルカメラが担当している
        //ボタンの背景繰り返し
        _jewelSendButton.ColorRegister();
        _orangeStoneSendButton.ColorRegister();
        _whiteStoneSendButton.ColorRegister();

        //シマ石（ジュエル）ギフト残り
        int jewelGift = 3 - SocialFriendList.sendGiftJewelCount;
        //マイナスになってしまったら0にする
        if (jewelGift < 0) {
            jewelGift = 0;
        }
        //残り表示
        _jewelLeft.text = string.Format(Localization.Get("SocialGiftPopupLeft"), jewelGift);
        //押せるかどうか
        if (jewelGift <= 0) {
            _jewelSendButton.SetButton(false);
        }
        //オレンジストーンギフト残り
        int orangeGift = 3 - SocialFriendList.sendGiftOrangeStoneCount;
        //マイナスになってしまったら0にする
        if (orangeGift < 0) {
            orangeGift = 0;
        }
        //残り表示
        _orangeStoneLeft.text = string.Format(Localization.Get("SocialGiftPopupLeft"), orangeGift);
        //押せるかどうか
        if (orangeGift <= 0) {
            _orangeStoneSendButton.SetButton(false);
        }

        //ホワイトストーンギフト残り
        int whiteGift = 3 - SocialFriendList.sendGiftWhiteStoneCount;
        //マイナスになってしまったら0にする
        if (whiteGift < 0) {
            whiteGift = 0;
        }
        //残り表示
        _whiteStoneLeft.text = string.Format(Localization.Get("SocialGiftPopupLeft"), whiteGift);
        //押せるかどうか
        if (whiteGift <= 0) {
            _whiteStoneSendButton.SetButton(false);
        }

        //表示に合わせて背景のスプライトを変更する
        _frame.spriteName = _card.showInvite ? FRAME_FOR_THREE_BUTTON : FRAME_FOR_TWO_BUTTON;
        
        //ポジションを更新
        UpdatePosition();
    }

    void UpdatePosition() {
        if (_card != null) {
            //ポジションの調整
            _frame.transform.position = new Vector3(_card.transform.position.x, _card.transform.position.y);
            _frame.transform.localPosition = new Vector3(_frame.transform.localPosition.x + OFFSET_POSITION_X, _frame.transform.localPosition.y + OFFSET_POSITION_Y);
        }
    }

    private void Update() {
        //フレンドカードのポジションが変化していれば
        float moveY = Math.Abs(_card.transform.position.y - oldPosition);
        if (moveY > 0f) {
            UpdatePosition();
        }
        oldPosition = _card.transform.position.y;
    }

    void ButtonMessageReceiver(string val) {
        //ダイアログが開いていたら無視する
        if (BusyDialog()) {
            return;
        }
        // Once one gift has been sent, further button messages are ignored until the dialog
        // closes.
        if (_isSend) {
            return;
        }
        switch (val) {
            case "OrangeStoneBtn":
                _isSend = true;
                // The second argument picks the stone type: 3 for orange and 4 for white, with 1
                // passed for the jewel.
                _card.SendFreeGift(SendGiftKind.Stone, 3);
                CloseDialog(true, true);
                break;
            case "WhiteStoneBtn":
                _isSend = true;
                _card.SendFreeGift(SendGiftKind.Stone, 4);
                CloseDialog(true, true);
                break;
            case "JewelBtn":
                _isSend = true;
                _card.SendFreeGift(SendGiftKind.Jewel, 1);
                CloseDialog(true, true);
                break;
            case "CloseBtn":
                // Closing without sending leaves the remaining counts untouched.
                CloseDialog(true, true);
                break;
            default:
                break;
        }
    }
}

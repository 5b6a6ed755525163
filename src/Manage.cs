/*
 * Runs the manage screen's lifetime. Awake publishes the instance through GetManage and adjusts
 * the camera. Init stores the calling root and close callback and passes setup on to ManageGUI.
 * Close reactivates that root, calls the callback with the object set through SetCallBackObject,
 * and destroys this object. While enabled, it listens for AccountManager.returnTips and shows an
 * OK dialog whose button opens the tips screen and destroys the whole hierarchy.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 管理画面遷移管理
/// </summary>
public class Manage : MonoBehaviour {

    // 自分自身の実体を保存する為の変数
    private static Manage _mySelf;

    // 自分の親のオブジェクトを格納する変数
    private GameObject _rootObject;

    private System.Action<System.Object> _callBackClose = null;
    private System.Object _callbackObject = null;

    void Awake () {
        _mySelf = this;

        CameraRevise.Revise( GetComponent<UIRoot>() );
    }

    /// <summary>
    /// Cleared on destroy so GetManage returns null once the screen is gone.
    /// </summary>
    void OnDestroy() {
        _mySelf = null;
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable stops the handler from running for a
    /// disabled or destroyed screen.
    /// </summary>
    void OnEnable() {
        AccountManager.returnTips += ReturnTips;
    }


    void Start() {
    }

    void OnDisable() {
        AccountManager.returnTips -= ReturnTips;
    }

    /// <summary>
    /// 通信以上発生時のコールバック
    /// OKダイアログを表示し、OKボタンが押された場合にトップ画面を開く
    /// </summary>
    /// <param name="kind"></param>
    void ReturnTips(AccountManager.ActionRetureKind kind) {
        SetOKDinalog( Dialog.ICON_TYPE.Cancel, Localization.Get("ReturnTipsNetworkTitle"), Localization.Get("ReturnTipsNetworkWord"), false, ReturnTipsGo);
    }

    void ReturnTipsGo() {
        TipsGUI.CreateTipsGui();

        // transform.root is the top of the hierarchy, so everything above this screen is
        // destroyed, not only this object.
        Destroy(this.gameObject.transform.root.gameObject);
    }

    void SetOKDinalog(Dialog.ICON_TYPE type, string title, string ward, bool fireworks = false
                    , System.Action action = null) {
        GameObject dialog = Instantiate( Resources.Load( "Prefab/AlertDialog/AlertBt1Dialog" ) ) as GameObject;
        Dialog.SetDialogPostion( dialog, this.gameObject.transform );
        dialog.GetComponent<AlertBt1Dialog>().Initalize(
            Dialog.ICON_TYPE.Exclamation, title, ward, Dialog.Page_Kind.MAIN
            , ReturnTipsGo, true, "OK"
        );        
    }

    IEnumerator DisableNowLoading() {
        yield return null;
        yield return StartCoroutine (NowLoading.DisableNowLoading ());
    }

    public static Manage GetManage() { return _mySelf; }

    public void Init(GameObject rootObj, System.Action<System.Object> callBackClose = null, ManageCategoryTab.TAB mode = ManageCategoryTab.TAB.EditTeam, bool rootDestroyFlag = false) {
        // 親オブジェクトを保存
        _rootObject = rootObj;

        // 閉じた際のコールバック
        _callBackClose = callBackClose;

        ManageGUI.GetManageGUI().Init(rootObj, mode, rootDestroyFlag);
    }

    /// <summary>
    /// 画面処理を解放し、親オブジェクトを有効化して終了する
    /// </summary>
    public void Close() {

        // 親を有効化する
        _rootObject.SetActive(true);

        // 閉じた際のコールバック
        if (_callBackClose != null) {
            _callBackClose(_callbackObject);
        }

        Destroy(this.gameObject);
    }

    public void SetCallBackObject(System.Object obj) {
        _callbackObject = obj;
    }
    public System.Object GetCallBackObject() {
        return _callbackObject;
    }
}

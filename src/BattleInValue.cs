/*
 * Lists purchasable items as cards in a scrollable grid during battle and starts a purchase when a
 * card is tapped. Init builds the cards and clears the billing busy flag, and while enabled the
 * dialog listens for purchase results and account return events. A successful purchase runs the
 * close callback and destroys the dialog; any failure other than an SDK error shows one error
 * dialog, whose OK calls AccountManager.ActionReturnTips.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

public class BattleInValue : MonoBehaviour {

	public const string PREFAB_PATH = "Prefab/Battle/BattleInValue";

    // このダイアログが閉じられた時に呼ばれる
    private System.Action CloseCallback;

    [SerializeField]
    private UIGrid _grid;

    private bool paymentErrorDialog = false;


	/// <summary>
	/// Handlers are added on enable and removed on disable, so a disabled or destroyed dialog gets
	/// no billing or account events.
	/// </summary>
	void OnEnable()
	{
		BillingManager.purchaseEvent += PaymentFinishCallBack;
		AccountManager.returnTips += ReturnTips;
	}
	
	void OnDisable()
	{
		BillingManager.purchaseEvent -= PaymentFinishCallBack;
		AccountManager.returnTips -= ReturnTips;
	}

    public void Init(System.Action CloseCallback) {
        this.CloseCallback = CloseCallback;

        SetItem();
		BillingManager.SetBillingBusy(false);
    }


	private void ReturnTips( AccountManager.ActionRetureKind kind )
	{
		// Destroys the whole root hierarchy, not just this object, and does not run CloseCallback.
		GameObject.Destroy(gameObject.transform.root.gameObject);
	}

    private void SetItem()
    {
        int num = 0;
        foreach (PurchaseItem item in DApiReceiverData.masterPurchaseLists.items)
        {
            // Only entries with buyKind 2 and appkind 1 become cards, named card0, card1 and so on
            // in list order.
            if (item.buyKind == 2 && item.appkind == 1)
            {
                ShopItem shopitem = new ShopItem(null);
                shopitem._labeltext_name = item.name;
                shopitem._id = item.id;
                shopitem._amount = item.amount;
                shopitem._productID = item.productID;
                GameObject prefab = Instantiate(Resources.Load("Prefab/Battle/BattleInValueCard")) as GameObject;
                prefab.name = "card" + num;
                prefab.transform.parent = _grid.gameObject.transform;
                prefab.transform.localPosition = new Vector3(0, 0, 0);
                prefab.transform.localRotation = Quaternion.identity;
                prefab.transform.localScale = new Vector3(1, 1, 1);
                prefab.GetComponent<BattleInValueCard>().Init(shopitem, OnBattleInValueCard);
                num++;
                // One reset is started per card; each waits a frame so the grid has its new
                // children before repositioning and resetting the scroll view.
                StartCoroutine(scrollReset());
            }
        }
    }

    /* リストを再配置してからScrollViewのポジションをリセットする */
    private IEnumerator scrollReset()
    {
        yield return null;
        _grid.Reposition();
        _grid.gameObject.transform.parent.gameObject.GetComponent<UIScrollView>().ResetPosition();
    }

	public void ButtonMessageReceiver(string buttonName) {
		switch(buttonName){
		case "close":
			Close();
			break;
		}
	}

    private void OnBattleInValueCard(ShopItem shopitem)
    {
        BillingManager.BuyRequest(shopitem._productID, gameObject.name, 0);
    }


	public void PaymentFinishCallBack(BillingManager.BillingReturn bill){
		DebugPlayMode.Log("BattleInValue PaymentFinishCallBack:"+bill);
		
		PlatformManager.FinishLoading ();
		// Once the error dialog has opened, later results only hide the loading indicator.
		if(paymentErrorDialog == true){
			return ;
		}
		
		switch(bill){
		case BillingManager.BillingReturn.PurchaseSucceeded:
			Close();
			break;
		// An SDK error neither closes the dialog nor shows an error dialog.
		case BillingManager.BillingReturn.SDKError:
			break;
		default:
			paymentErrorDialog = true;
			SetOKDinalog(Dialog.ICON_TYPE.Cancel, Localization.Get("NetworkTitle"), Localization.Get("NetworkWord"));
			break;
		}
	}

	private void SetOKDinalog( Dialog.ICON_TYPE type, string title, string ward)
	{
		GameObject prefab = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
		Dialog.SetDialogPostion(prefab, gameObject.transform);
		prefab.GetComponent<AlertBt1Dialog>().Initalize(type, title, ward, Dialog.Page_Kind.BATTLE ,CallbackPaymentErrorDialog, true, "OK");
	}
	
	private void CallbackPaymentErrorDialog(){
		AccountManager.ActionReturnTips(AccountManager.ActionRetureKind.Error);
	}

	private void Close() {
        if (CloseCallback != null) CloseCallback();
		GameObject.Destroy(this.gameObject);
	}
}

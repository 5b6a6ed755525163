/*
 * Test screen for in-app purchases. Its buttons send a buy request for a product, read the stored
 * receipt into an on-screen label, or ask the billing manager to recheck receipts. Start first
 * replaces the shared player record and gives it a fixed player number.
 */
using UnityEngine;
using DinosaurLib;

public class BillingSample : MonoBehaviour
{
	#region member
	public GameObject _bee;
	public int count = 0;
	public int _beeCount = 0;
	public string productData = "product";

	public int playerId = 1; //プレーヤーID
	public string productId = "product"; //プロダクトID
	
	#endregion member
	
	// Use this for initialization
	void Start()
	{
		//*****イベント用初期化開始
		DinosaurLib.DApiReceiverData.playerData  = new PlayerData();
		DinosaurLib.DApiReceiverData.playerData.playerNo = 101; //プレーヤーID
		//*****イベント用初期化終了
		
        DebugPlayMode.Log("Bill instance " + BillingManager.billingManager);
		
	}

	private void OnGUI()
	{
		//外でガチャ語るため描画固定
		GUI.Label(new Rect(0,100, 500, 20), string.Empty + productData );

		int buffY = 27;
		int posY = 0;
		int buttonH = 23;
		int buttonX = 10;
		int buttonW = 200;
		
		if (GUI.Button(new Rect(buttonX, posY, buttonW, buttonH), "IOS Billing"))
		{
			iosBilling();
		}
		
		posY += buffY;
		if (GUI.Button(new Rect(buttonX, posY, buttonW, buttonH), "Android Billing"))
		{
			androidBilling();
		}
		
		posY += buffY;
		if (GUI.Button(new Rect(buttonX, posY, buttonW, buttonH), "ReadReceiptInfo"))
		{
			 readReceiptInfo();
		}
	
		posY += buffY;
		if (GUI.Button(new Rect(buttonX, posY, buttonW, buttonH), "ReReceiptCheck"))
		{
			 ReReceiptCheck();
		}
		
		
		buttonX = 210;
		buttonW = 200;
		
		posY = 0;
	
		
		// OnGUI can run several times per frame, so this counts GUI passes, not frames.
		_beeCount++;
	}
	
	
	
	
	private void iosBilling()
	{
		// The iOS button sends the inspector productId.
		BillingManager.BuyRequest(productId,gameObject.name,0);
	}
	
	private void androidBilling()
	{
		// The Android button always requests the fixed product "Jewel1", whatever productId is set
		// to.
		BillingManager.BuyRequest("Jewel1",gameObject.name,0);
	}
	
	private void readReceiptInfo()
	{
		ReceiptInfo info = BillingManager.readReceiptInfo();
		
		// A null receipt stores placeholder text, so the label never shows a missing product id.
		if(info == null)
		{
			productData = "receipt product no data";
			Debug.Log("readReceiptInfo info null ");
		}
		else
		{
			productData = info.productId;
			Debug.Log("readReceiptInfo info  productId" + info.productId);
		}
	}
	
	private void ReReceiptCheck()
	{
		BillingManager.billingManager.ReReceiptCheck();
	}
	
}

/*
 * Shows a time-limited starter pack card and checks every frame whether LimitedTimeManager still
 * offers the pack. While the offer lasts, the remaining time label is refreshed; when it ends, the
 * card destroys itself and then asks the root to reset the grid.
 */
using System;
using UnityEngine;

public class ShopItemStarterPack : MonoBehaviour {
	public const string PF = "Prefab/Shop/ShopItemStarterPack";

	// Local Work.
	private GameObject _root;
	private Action<int> _callback;

    [SerializeField]
	private UILabel title;

	[SerializeField]
	private UILabel reaminingTime;
	
	[SerializeField]
	private UILabel buttonCap;
	
	private int starterPackRemainingTime = 0;

	private bool isFinish = false;

	// Public Methods.
	public void Initalize(GameObject root, Action<int> callback) {
		_root = root;
		_callback = callback;

		LimitedTimeManager.StarterPackItemInfo info = LimitedTimeManager.GetPackPriceInfo();
		// uiKind 1, 3 and 4 use the starter title and 2 and 5 the town title; any other value
		// keeps the prefab's text.
		switch (info.uiKind) {
		case 1:
		case 3:
		case 4:
			this.title.text = Localization.Get("ShopStarterPack");
			break;
		case 2:
		case 5:
			this.title.text = Localization.Get("ShopStarterTownPack");
			break;
		}
		this.buttonCap.text = Localization.Get("ShopViewStarterPack");
		UpdateRemainingTime();
	}

	void Update() {
		CheckStarterPack();
	}

	private void CheckStarterPack() {
		LimitedTimeManager.StarterPackItemInfo packInfo = LimitedTimeManager.GetPackPriceInfo();
		if(LimitedTimeManager.IsEnableStarterPack(packInfo)) {
			UpdateRemainingTime ();
		}else {
			// The flag is set before Destroy so that OnDestroy can tell expiry apart from other
			// ways the card is destroyed.
			isFinish = true;
			Destroy(this.gameObject);
		}
	}

	private void UpdateRemainingTime() {
		LimitedTimeManager.StarterPackItemInfo packInfo = LimitedTimeManager.GetPackPriceInfo();
		
		if(packInfo != null) {
			this.starterPackRemainingTime = LimitedTimeManager.GetStartPackRemainingTimeLeft (packInfo);
            this.reaminingTime.text = DinosaurLib.Util.StrRemainingTime(this.starterPackRemainingTime);
		}
	}
	
	void OnClick() {
		if(ActionManager.action){ return; }
		// The global action lock is taken here and not released in this class; the callback gets
		// the remaining seconds from the last refresh.
		ActionManager.Start();

		DebugPlayMode.Log("[Debug]ShopItemStarterPack:OnClick");
		
		this._callback(this.starterPackRemainingTime);
	}

	void OnDestroy() {
		if(this.isFinish) {
			// The root is asked to reset the grid only when the offer has expired.
			this._root.SendMessage ("GridReset");
		}
	}
} 

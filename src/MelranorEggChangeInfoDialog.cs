/*
 * Shows the details of one mansion item in a dialog and routes the request to exchange it. Init
 * looks up the master item by id and fills the labels, sprites and rarity stars, either from the
 * item's master dinosaur data or with placeholder text when the item id is not positive. It then
 * picks between the exchange button and a disabled COMING SOON button and starts the PopUp
 * scale-in coroutine. Button presses arrive through ButtonMessageReceiver, and Change calls Buy.
 * Buy checks the manager's exchange condition and nest capacity, then opens an upgrade dialog or
 * an alert, or forwards EggExchange to the root object through SendMessage. Init must run before
 * any button handling, because Buy, EggExchange and GetItemId use _root and _itemData, which Init
 * sets.
 */
using UnityEngine;
using System.Collections;

using DinosaurLib;
/// <summary>
/// Alanの卵変更 情報表示ダイアログ
/// アランの卵ショップに表示させるための部品
/// </summary>
public class MelranorEggChangeInfoDialog : Dialog {

	public  const string 		PREFAB_PATH = "Prefab/MelranorMansion/MelranorEggChangeInfoDialog";	//プレハブPATH
	/// <summary>
	/// Object handed to Init that receives the EggExchange, NestUpgrade and
	/// NestUpgradeJewelShortage messages; it stays null until Init runs.
	/// </summary>
	private GameObject          _root;

	public UILabel				_info;				//説明
	public UILabel				topAddInfoLabel;	//上の追加情報
	public UILabel				bottomAddInfolabel;	//下の追加情報
	public UILabel				itemName;			//アイテム名
	public UISprite				attributeIcon;		//属性アイコンの画像
	public UISprite				topLeftAttributeIcon;	//左上邸の属性アイコンの画像
	public UISprite				item;				//アイテムの画像
	/// <summary>
	/// SetRare turns on the first N entries in order, so the array must hold at least as many stars
	/// as the highest rarity passed in.
	/// </summary>
	public GameObject[]			_rareStars;			//レアリティの星の画像の配列
	public GameObject           _comingSoonButton;  //コメントの「COMING SOON」ボタン
	public GameObject           _changeButton;  	//コメントの「交換する」ボタン

	/// <summary>
	/// Pads the id to three digits, e.g. id 7 gives Card_Chr007 and the unreleased case, id 0,
	/// gives Card_Chr000.
	/// </summary>
	public const string 		ITEM_SPRITE_NAME = "Card_Chr{0:D3}";		//アイテムのスプライト保持先
	/// <summary>
	/// The attribute id goes in unpadded, so attribute 3 gives Card_IconElement3 and the unreleased
	/// case gives Card_IconElement0.
	/// </summary>
	public const string 		TOP_LEFT_ATTRIBUTE_SPRITE_NAME = "Card_IconElement{0}";	//属性アイコンのスプライト保持先
	/// <summary>
	/// Set in Init and passed to Buy when the Change button is pressed.
	/// </summary>
	public int                  _melranorMansionItemId; //アイテムIDを格納する．
	/// <summary>
	/// Result of GetItemData for the id given to Init; Init reads it for display and for the button
	/// choice, and GetItemId reads it too.
	/// </summary>
	private MasterMelranorMansionItem	_itemData;			//アランの館のアイテムマスターデータ取得
	/// <summary>
	/// Set only by CreateUpgradeDialog; IsUpGradeDialogOpen treats any live reference as open, and
	/// Unity's null check also reports a destroyed dialog as null.
	/// </summary>
	private UpgradeDialog		_upgradeDialog;		//アップグレードダイアログの取得用変数（巣がいっぱい用）

	/// <summary>
	/// Atlases the item sprite can switch to; Init uses index 1 when Util.GetEggsItemAtlasIndex
	/// returns 2 for the dinosaur id, and otherwise keeps the sprite's current atlas.
	/// </summary>
	[SerializeField]
	private UIAtlas[] EggsItemAtlasTextures;

	/// <summary>
	/// 開始時
	/// </summary>
	void Awake () {
		// Both action buttons start hidden so that Init can show exactly one of them once it knows
		// whether the item can be exchanged.
		_comingSoonButton.SetActive(false); //起動時は「COMING SOON」ボタンを隠す
		_changeButton.SetActive(false);		//起動時は「交換する」ボタンを隠す
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="root">親オブジェクト</param>
	/// <param name="melranorMansionItemId">アランの館アイテムID</param>
	public void Init (GameObject root, int melranorMansionItemId) {
		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
		_root = root;
		_melranorMansionItemId = melranorMansionItemId;
		_itemData     = GetItemData(melranorMansionItemId);
		// A positive itemId means the item is released and has dinosaur master data; zero or below
		// shows the placeholder content in the else branch.
		if (0 < _itemData.itemId) {
			//配布済
			MasterDinosaur masterDinosaur = Dinosaur.GetMasterData(_itemData.itemId);
			itemName.text       = masterDinosaur.name;
			if (Util.GetEggsItemAtlasIndex(masterDinosaur.id) == 2) {
				item.atlas = EggsItemAtlasTextures[1];
			}
			SetItemImage(string.Format(ITEM_SPRITE_NAME, masterDinosaur.id));
			// Rarity is truncated toward zero before stars are shown, e.g. 3.7 shows three stars.
			SetRare((int)System.Math.Truncate(masterDinosaur.rarity));
			SetTopLeftAttributeIcon(masterDinosaur.dinosaurAttributeId);
			// Only the first rate entry is shown; the empty string turns the number into text, so
			// 12 becomes "12" followed by the localized per-minute suffix.
			topAddInfoLabel.text =  "" + masterDinosaur.rateMinites[0] + Localization.Get("/min");
			SetAttributeIcon(masterDinosaur.dinosaurAttributeId);
			// Attribute ids start at one while the master attribute array starts at zero, hence
			// the minus one: attribute 1 reads element 0.
			bottomAddInfolabel.text = DinosaurLib.DApiReceiverData.masterDinosaurAttributes[masterDinosaur.dinosaurAttributeId - 1].name;
			_info.text          = masterDinosaur.info;
		}
		else {
			//未配布
			itemName.text       = Localization.Get("MelranorMansionUnknownItemName");
			SetItemImage(string.Format(ITEM_SPRITE_NAME, 0));
			SetRare(0);
			SetTopLeftAttributeIcon(0);
			topAddInfoLabel.text =  "?" + Localization.Get("/min");
			SetAttributeIcon(0);
			bottomAddInfolabel.text = "???";
			_info.text          = Localization.Get("MelranorMansionUnknownItemDetailInfo");
		}
		//アイテム変更処理へ行くロジック
		if (0 < _itemData.nesStoneIDs.Length && _itemData.nesStoneIDs[0] != 0) {
			if (_itemData.itemKind == 1) {
				_changeButton.SetActive(true);
			} else {
				ShowComingSoon();
			}
		} else {
			ShowComingSoon();
		}

		StartCoroutine(PopUp());
	}

	/// <summary>
	/// 「COMING SOON」ボタンを表示させる
	/// </summary>
	private void ShowComingSoon() {
		_comingSoonButton.SetActive(true);
		// Turning off the collider stops the button from taking taps, so it only serves as a
		// label.
		_comingSoonButton.GetComponent<Collider>().enabled = false;
		_comingSoonButton.GetComponent<ButtonBase>().InitColorRegister(Color.white);
		_comingSoonButton.GetComponent<ButtonBase>().ChangeColor(true);
	}

	/// <summary>
	/// ポップアップ
	/// </summary>
	/// <returns></returns>
	IEnumerator PopUp () {
		SetBusy(true);
		
		// Alpha is set before the first frame; the loop scales this color by the curve value, so
		// the backdrop fades up to it.
		_bgBlack.color = new Color(1f,1f,1f,0.6862745f);
		// The frame time is sampled once, before the one-frame wait, and reused for every step, so
		// the animation length depends on that first delta only.
		float dt = Time.deltaTime;
		
		//  1フレーム待つ（_rootObject.transform.localScaleにVector3(0f,0f,0f)が１フレーム描画されるのをふせぐ）
		yield return 0;
		float pi = 0.0f;
		Vector3 scl = new Vector3(1f,1f,1f);
		Vector3 loc = _rootObject.transform.localPosition;
		Vector3 bgScl = _bgBlack.transform.localScale;
		Vector3 bgPos = _bgBlack.transform.position;
		Color bgColor = _bgBlack.color;
		// pi climbs from 0 to a quarter turn by PI*dt/0.5 per step, so the loop takes about
		// 0.25/dt steps, e.g. about 15 frames at dt 1/60, while sin rises from near 0 to 1.
		while(pi < 0.5f*Mathf.PI){
			pi += Mathf.PI*dt/0.5f;
			float sin = Mathf.Sin(pi);
			// Skips the update when sin is not positive, which keeps the backdrop scale below from
			// dividing by zero.
			if(sin <= 0.0f){
			}else{
				_rootObject.transform.localScale = scl * sin;
				_bgBlack.color = bgColor * sin;
				_bgBlack.enabled = true;
				// Dividing by sin enlarges the backdrop by the inverse of the dialog's scale, e.g.
				// twice its size at sin 0.5, and its world position is put back each frame.
				_bgBlack.transform.localScale = bgScl / sin;
				_bgBlack.transform.position = bgPos;
				yield return 0;
			}
		}
		
		// Final values are written after the loop because the last step can pass PI/2 and leave
		// sin short of 1; the dialog then moves 5 units toward negative Z per dialogCount, e.g. 10
		// units for dialogCount 2.
		_rootObject.transform.localScale = scl;
		_rootObject.transform.localPosition = loc + Vector3.back * dialogCount * 5.0f;
		_bgBlack.color = bgColor;
		_bgBlack.transform.localScale = bgScl;
		_bgBlack.transform.position = bgPos;
		// Optional callback that runs only once the final transform is in place.
		if(null != endPopUp){
			endPopUp();
		}
		
		ActionManager.Finish();
		SetBusy(false);
	}

	/// <summary>
	/// アイテムのスプライトをセットする
	/// </summary>
	/// <param name="spriteName"></param>
	private void SetItemImage(string spriteName) {
		// MakePixelPerfect resizes the sprite to the new image's native size, so it has to follow
		// every change of sprite name.
		item.spriteName = spriteName;
		item.MakePixelPerfect();
	}

	/// <summary>
	/// 左上の属性アイコンのスプライトをセットする
	/// </summary>
	/// <param name="attributeId"></param>
	private void SetTopLeftAttributeIcon (int attributeId) {
		topLeftAttributeIcon.spriteName = string.Format(TOP_LEFT_ATTRIBUTE_SPRITE_NAME, attributeId);
		topLeftAttributeIcon.MakePixelPerfect();
	}

	/// <summary>
	/// 属性アイコンのスプライトをセットする
	/// </summary>
	/// <param name="attributeId"></param>
	private void SetAttributeIcon (int attributeId) {
		// Uses the MelranorMansion icon set; unreleased items pass attribute 0.
		attributeIcon.spriteName = Dinosaur.AttributeIconName(attributeId,Dinosaur.AttributeIconStatus.MelranorMansion);
		attributeIcon.MakePixelPerfect();
	}

	/// <summary>
	/// レアリティの星の画像表示用
	/// </summary>
	/// <param name="rare"></param>
	private void SetRare (int rare) {
		//init
		for (int i=0; i<_rareStars.Length; i++) {
			// All stars are hidden first so that a lower rarity shown after a higher one leaves no
			// stars from before.
			_rareStars[i].SetActive(false);
		}

		//set
		for (int i=0; i<rare; i++) {
			// Turns on stars from the front, e.g. rare 3 turns on elements 0 to 2; rare must not
			// exceed _rareStars.Length.
			_rareStars[i].SetActive(true);
		}
	}

	/// <summary>
	/// ButtonMessageReceiver
	/// </summary>
	/// <param name="val"></param>
	private void ButtonMessageReceiver (string val) {
		// Returns without acting while BusyDialog reports true.
		if (BusyDialog()) {
			return;
		}
		
		// The value is a button's GameObject name, as SendButtonMessage sends it; names other than
		// Close and Change do nothing.
		switch (val) {
		case "Close":
			CloseShopDialog(true);
			break;
		case "Change":
			Buy(_melranorMansionItemId);
			break;
		}
	}

	/// <summary>
	/// ダイアログを閉じる
	/// </summary>
	/// <param name="animation">アニメーションのOn Off</param>
	public void CloseShopDialog (bool animation=true) {
		CloseDialog (animation, true);
	}


	/// <summary>
	/// Androidの戻るボタンを押した場合の挙動
	/// </summary>
	protected override void AndroidBackButton () {
		// Closes on Escape on Android and on Backspace in the Windows or macOS editor.
		if ((Input.GetKeyDown(KeyCode.Escape) && Application.platform==RuntimePlatform.Android) || (Input.GetKeyDown(KeyCode.Backspace) && Application.platform==RuntimePlatform.WindowsEditor
			|| Input.GetKeyDown(KeyCode.Backspace) && Application.platform==RuntimePlatform.OSXEditor)) {
			// Keeps this dialog open while an upgrade dialog is showing, so the back key does not
			// close it underneath that one.
			if (IsUpGradeDialogOpen()) {
				return;
			}
			CloseShopDialog(true);
		}
	}

	/// <summary>
	/// ダイアログの位置整理
	/// </summary>
	/// <param name="setObject"></param>
	public void SetDialogPostion (GameObject setObject) {
		// Puts the object under this dialog with unit scale and zero local position.
		setObject.transform.parent        = gameObject.transform;
		setObject.transform.localScale    = new Vector3(1f, 1f, 1f);
		setObject.transform.localRotation = new Quaternion (0, 0, 0, 0);
		setObject.transform.localPosition = new Vector3(0f, 0f, 0f);
	}

	/// <summary>
	/// アランの館のアイテムマスターデータをalanMansionIdでさがして返却
	/// </summary>
	/// <returns></returns>
	public MasterMelranorMansionItem GetItemData(int melranorMansionId) {
		// Linear search over the master list that returns the first entry with a matching id, or
		// null when none matches.
		foreach (MasterMelranorMansionItem item in DApiReceiverData.masterMelranorMansionItems) {
            if (item.id == melranorMansionId) {
				return item;
			}
		}
        return null;
	}

	/// <summary>
	/// 購入
	/// </summary>
	/// <param name="melranorMansionItemId">アランの館アイテムID</param>
	public void Buy (int melranorMansionItemId) {
		DebugPlayMode.Log("交換");
		// IsBuy decides whether the exchange is allowed, and nest capacity is checked only after
		// that.
		if (SingletonMonoBehaviour<MelranorMansionManager>.Instance.IsBuy(melranorMansionItemId)) {   //交換できるならば
			DebugPlayMode.Log("交換できる");
			// A full nest blocks the exchange: the upgrade dialog opens if the nest can still
			// grow, otherwise an alert says the nest is full.
			if (IsNestFull()) {
				if (!IsNestMaxUpgrade()) {
					CreateUpgradeDialog();
				} else {
					SetOKDinalog(Dialog.ICON_TYPE.Cancel, Localization.Get("Sorry"), Localization.Get("OKDialogFullNestText"));
				}
			} else {
				EggExchange();
			}

		} else {
			DebugPlayMode.Log("交換できない");
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
			// Not enough stones: the alert's button calls RedirectToValuesStones to open the stone
			// shop page.
			SetOKDinalogRedirect(Dialog.ICON_TYPE.Cancel, Localization.Get("MelranorMansionInfoDialogBuy"), Localization.Get("StoneExchangeNotEnough"));
		}
	}

	/// <summary>
	/// OKダイアログを作成
	/// </summary>
	private void SetOKDinalog (ICON_TYPE type, string title, string ward) {
		// One-button alert built as a child of this dialog, with no button callback and an OK
		// label; SetOKDinalogRedirect builds the same alert with a callback.
		GameObject RootObj = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
		RootObj.transform.SetParent(this.gameObject.transform, false);
		RootObj.transform.localPosition = new Vector3(0f, 0f, 0f); //座標設定
		RootObj.transform.localRotation = Quaternion.identity;
		
		//4300=サブメニュー以上 4400=大会開始ダイアログの上記 4500=トースト以上
		UIPanel Panel = RootObj.GetComponent<UIPanel>();
		Panel.depth = 10;
		Panel.renderQueue = UIPanel.RenderQueue.Explicit;
		Panel.startingRenderQueue = 4300;
		Panel.sortingOrder = 1;

		//ここでインスタンスを取得しています
		RootObj.GetComponent<AlertBt1Dialog>().Initalize(type, title, ward, Page_Kind.MELRANOR_MANSION, null, true, "OK");
	}

	/// <summary>
	/// Shopにリダイレクトするダイアログを作成
	/// </summary>
	private void SetOKDinalogRedirect (ICON_TYPE type, string title, string ward) {
		GameObject RootObj = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
		RootObj.transform.SetParent(this.gameObject.transform, false);
		RootObj.transform.localPosition = new Vector3(0f, 0f, 0f); //座標設定
		RootObj.transform.localRotation = Quaternion.identity;
		
		//4300=サブメニュー以上 4400=大会開始ダイアログの上記 4500=トースト以上
		UIPanel Panel = RootObj.GetComponent<UIPanel>();
		Panel.depth = 10;
		Panel.renderQueue = UIPanel.RenderQueue.Explicit;
		Panel.startingRenderQueue = 4300;
		Panel.sortingOrder = 1;
		
		//ここでインスタンスを取得しています
        RootObj.GetComponent<AlertBt1Dialog>().Initalize(type, title, ward, Page_Kind.MELRANOR_MANSION, RedirectToValuesStones, true, Localization.Get("MelranorMansionStoneShortageButton"));
	}

    /// <summary>
    /// ストーンショップにダイアログを開いてもらうボタンを押した時のことを記述
    /// </summary>
	private void RedirectToValuesStones() {
        // The shop coroutine runs on this dialog's MonoBehaviour, so Unity stops it if this
        // dialog's GameObject is destroyed.
        StartCoroutine(SingletonMonoBehaviour<MelranorMansionManager>.Instance.MakeShopPage(SortUI.VALUE_ATTRIBUTE.STONE));
	}

	private void CreateUpgradeDialog() {
		// Built as a child of this dialog, with this GameObject passed in, and kept in
		// _upgradeDialog so the back key stays blocked while it exists.
		GameObject RootObj = Instantiate(Resources.Load("Prefab/AlertDialog/UpgradeDialog")) as GameObject;
		RootObj.transform.SetParent(this.gameObject.transform, false);
		RootObj.transform.localPosition = new Vector3(0f, 0f, 0f); //座標設定
		RootObj.transform.localRotation = Quaternion.identity;
		
		//4300=サブメニュー以上 4400=大会開始ダイアログの上記 4500=トースト以上
		UIPanel Panel = RootObj.GetComponent<UIPanel>();
		Panel.depth = 10;
		Panel.renderQueue = UIPanel.RenderQueue.Explicit;
		Panel.startingRenderQueue = 4300;
		Panel.sortingOrder = 1;
		
		//ここでインスタンスを取得しています
        RootObj.GetComponent<UpgradeDialog>().Initalize(UpgradeDialog.ValueType.Jewel, 0, this.gameObject, UpgradeDialog.UpgradeType.FullNest, Page_Kind.MELRANOR_MANSION);
		_upgradeDialog = RootObj.GetComponent<UpgradeDialog>();
	}

	/// <summary>
	/// アップグレードダイアログが開いているかどうか
	/// </summary>
	/// <returns>The up grade dialog open.</returns>
	public bool IsUpGradeDialogOpen() {
		if (_upgradeDialog == null) {
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// 巣の満杯チェック
	/// </summary>
	public bool IsNestFull () {
        // Reads only the first nest. Its masterId indexes masterNestLists from one, and the nest
        // counts as full once its dinosaur count reaches that entry's upgrade value, e.g. upgrade
        // 10 with 10 dinosaurs is full.
        if (DinosaurLib.DApiReceiverData.masterNestLists[DinosaurLib.DApiReceiverData.nestDataLists[0].masterId -1].upgrade <= DinosaurLib.DApiReceiverData.nestDataLists[0].dinosaurDatas.Count) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// 巣が最大で溢れた時のチェック
	/// </summary>
	public bool IsNestMaxUpgrade () {
        // True when the first nest's masterId equals the number of master nest entries, which
        // makes it the last entry under the one-based indexing IsNestFull uses, e.g. masterId 5 of
        // 5.
        return DinosaurLib.DApiReceiverData.nestDataLists[0].masterId == DinosaurLib.DApiReceiverData.masterNestLists.Length;
	}

	/// <summary>
	/// アイテム交換通信
	/// </summary>
	public void EggExchange () {
        // Sent by SendMessage, which by default needs a receiver, so _root must have an
        // EggExchange method; that method gets this dialog and can read the ids through the
        // getters below.
        _root.SendMessage("EggExchange",this);
	}
	
	/// <summary>
	/// きょうりゅうの巣 レベルアップ
	/// </summary>
	public void NestUpgrade () {
		// Same forwarding as EggExchange, with NestUpgrade as the method name.
		_root.SendMessage("NestUpgrade",this);
	}
	
	private void NestUpgradeJewelShortage () {
        _root.SendMessage("NestUpgradeJewelShortage", this);
	}

	/// <summary>
	/// アイテムアイコンのIDを引数なしでgetできる
	/// </summary>
	/// <returns>The item identifier.</returns>
	public int GetMelranorMansionItemId() {
		return _melranorMansionItemId;
	}

    /// <summary>
    /// アランの館のアイテムのアイテムの実体のIDを引数無しでgetできる
    /// </summary>
    /// <returns></returns>
	public int GetItemId() {
		// Zero or below for unreleased items, as the check in Init shows.
		return _itemData.itemId;
	}

}

/*
 * Builds a breeding screen with two mirrored scroll lists. Each list has one card per dinosaur,
 * ordered by experience from highest to lowest. Init must run after Awake, because Awake finds the
 * grids and loads the card prefab. Init fills both lists, then starts coroutines that reset the
 * grids, load the remaining icons in the background and enable the anchors. Cards report taps
 * through SetSelectedDinosaur, which relies on both lists sharing the same index order so that
 * choosing a dinosaur on one side locks the same dinosaur on the other. Close and the shop
 * coroutines show the loading overlay and destroy this screen, and a breed hands both chosen
 * dinosaur numbers to MainGUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DinosaurLib;

public class BreedingCave : MonoBehaviour
{
	/* GameObject Path */
	public const string PFB_PATH = "Prefab/BreedingCave/BreedingCave";
	/// <summary>
	/// Each grid's third ancestor (parent.parent.parent) is its ScrollView node; Reposition,
	/// BusyScroll and OpenBreedingCaveTutorial read the UIScrollView, position or UIPanel there.
	/// </summary>
	private const string GRID1_PATH = "Camera/ListInner1/Scroll/ScrollView/Anchor/GridParent/Grid";
	private const string GRID2_PATH = "Camera/ListInner2/Scroll/ScrollView/Anchor/GridParent/Grid";
	private const string STATUS_BAR_PATH = "Camera/StatusBg";
	/// <summary>
	/// Vertical movement, in local units, that counts as scrolling between two BusyScroll calls;
	/// for example, a move from y=100 to y=112 exceeds it.
	/// </summary>
	private const float BusyScrollDecision = 10.0f;
	private const int GRASS_DRAGON_MASTER_ID = 7;
	
	/// <summary>
	/// Sorted copy of the dinosaur data; index i here matches breedCardListLeft[i] and
	/// breedCardListRight[i].
	/// </summary>
	private List<DinosaurData> dinoReadingList = new List<DinosaurData> ();
	private UIGrid _grid1;
	private UIGrid _grid2;
	private GameObject _rootObject;

	private Lab _labObject;
	
	/// <summary>
	/// Both lists are filled in the same loop, so they share length and order; SetSelectedDinosaur
	/// and TutorialAction map a card to its mirror by index.
	/// </summary>
	private List<BreedCard> breedCardListLeft;
	private List<BreedCard> breedCardListRight;

	[SerializeField] private UISprite breedBtn;
	[SerializeField] private UILabel  breedBtnLabel;

	public UILabel underAnnounce;

	/// <summary>
	/// Null until a card is picked on that side; the checks use Unity's object-to-bool conversion.
	/// </summary>
	private BreedCard breedCardLeftSelected;
	private BreedCard breedCardRightSelected;

	/* BreedingCaveTutorial */
	public static BreedingCave instance;

	public GameObject _arrow;

	public enum Button_Kind
	{
		CLOSE,
		LEFT,
		RIGHT,
		BREED,
	}
	
	public enum DinosaurState
	{
		STATE_ACTIVE,
		STATE_DEACTIVE,
		STATE_BUSY,
		STATE_SELECTED,
		STATE_SELECTED_THE_OTHER,
	}
	
	public enum SelectListPosition
	{
		LEFT,
		RIGHT,
	}
	/// <summary>
	/// Only the first six cards on each side get icons in ReadDragon; BackReadDragon loads the
	/// rest.
	/// </summary>
	const int InitReadingCount = 6;
	private UnityEngine.Object cardPrb;
	/// <summary>
	/// Written by SetBreedCardPressInfo; while it is true, BackReadDragon stops loading icons.
	/// </summary>
	private bool cardPressStatus = false;
	/// <summary>
	/// While this reference compares non-null (Unity treats destroyed objects as null),
	/// AndroidBackButton ignores the back key.
	/// </summary>
	private AlertBt1Dialog _alertBt1Dialog;
	public UIAnchor[] _anchor;
	
	public enum OpenMode{
		Normal,
		HintOpen,
		FinishDialog,
	}
	private OpenMode _openMode;
	
	public UIPanel _panelLeft;
	public UIPanel _panelRight;
	
	/* Mono Behavier */
	void Awake()
	{
		// Find throws if a path no longer matches the prefab hierarchy. cardPrb has to be loaded
		// here, before Init calls ReadDragon.
		_grid1 = gameObject.transform.Find(GRID1_PATH).gameObject.GetComponent<UIGrid>();
		_grid2 = gameObject.transform.Find(GRID2_PATH).gameObject.GetComponent<UIGrid>();
		instance = this;
		_arrow.gameObject.SetActive(false);
		cardPrb = Resources.Load("Prefab/BreedingCave/BreedCard");
	}
	
	void OnDestroy()
	{
		instance = null;
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		AndroidBackButton ();
	}
	
	void OnEnable(){
	}
	
	/* Method */
	public static BreedingCave GetBreedCave()
	{
		return instance;
	}

	/// <summary>
	/// Keeps the loading overlay up until Reposition has finished, so it is removed only after the
	/// grids are reset.
	/// </summary>
	private IEnumerator DisableNowLoading()
	{
		yield return StartCoroutine (Reposition ());

		// Nowローディング解除
		yield return StartCoroutine (NowLoading.DisableNowLoading ());
	}
	
	// コーラー関数
	public void Init (GameObject root, Lab tmpL, OpenMode mode, SortUI.DINOSAUR_ATTRIBUTE sort, int dragonId)
	{
		// The order matters: _rootObject is needed by AddStatusPanel, and ReadDragon must fill the
		// card lists before OpenBreedingCaveTutorial and BackReadDragon index them.
		_openMode = mode;
		
		CameraRevise.Revise(GetComponent<UIRoot>());
		
		// 親Panel取得
		_rootObject = root;
		// 親Lab取得
		_labObject = tmpL;
		_labObject.isOpend = true;
		
		// 初期恐竜読み込み
		ReadDragon ();
		// 親Panelを非表示
		_rootObject.SetActive (false);
		// ステータスパネルの追加
		AddStatusPanel ();

		underAnnounce.text = Localization.Get ("BreedingCaveUnderDescription");

		// 繁殖場チュートリアルのオープン
		OpenBreedingCaveTutorial ();
		
		// These three coroutines run side by side rather than one after another.
		StartCoroutine (DisableNowLoading ());
		
		StartCoroutine (BackReadDragon());
		StartCoroutine (AnchorOn());
		
		// In HintOpen mode, the hint dialog opens at once with the caller's attribute and dragon
		// id.
		if (_openMode == OpenMode.HintOpen){
			SetBreedingBoostHintDialog(sort, dragonId);
		}

		// プレイスメントの取得＆登録
		TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.BreedingCaveInit, true);
	}
	
	// Gridを再配置する
	private IEnumerator Reposition()
	{
		//Grid初期化に不具合があるため再起動
		yield return null;
		// After the two-frame wait, each grid's ScrollView is reset before the grid itself is
		// repositioned.
		yield return null;
		_grid1.transform.parent.parent.parent.gameObject.GetComponent<UIScrollView>().ResetPosition();
		_grid2.transform.parent.parent.parent.gameObject.GetComponent<UIScrollView>().ResetPosition();

		_grid1.Reposition ();
		_grid2.Reposition ();
	}
	
	// ステータスパネルの追加
	private void AddStatusPanel ()
	{
		GameObject statusBg = gameObject.transform.Find (STATUS_BAR_PATH).gameObject;
		// The panel sits under StatusBg at the origin on this screen's layer. It receives the root
		// and CallBackShop, so its shop request comes back through MakeShopPage(VALUE_ATTRIBUTE).
		GameObject statusPanel = Instantiate (Resources.Load ("Prefab/Common/StatusPanel")) as GameObject;
		statusPanel.layer = gameObject.layer;
		statusPanel.transform.parent = statusBg.transform;
		statusPanel.transform.localPosition = new Vector3 (0, 0, 0);
		statusPanel.transform.localRotation = Quaternion.identity;
		statusPanel.transform.localScale = new Vector3 (1, 1, 1);
		StatusPanel statusPanelScript = statusPanel.GetComponent<StatusPanel> ();
		statusPanelScript.Initalize (_rootObject, CallBackShop);
	}
	
	// 恐竜のデータを読み込む
	private void ReadDragon ()
	{
		breedCardListLeft = new List<BreedCard> ();
		breedCardListRight = new List<BreedCard> ();
		
		dinoReadingList = new List<DinosaurData> ();
		
		// 恐竜の取得
		var query = DApiReceiverData.dinosaurDatas.OrderByDescending(p => string.Format("{0:D10}", p.exp));
		foreach (var var in query) {
			dinoReadingList.Add (var);
		}
		
		// Each dinosaur gets two cards with the same name, one per grid, built from the same data.
		// With 10 dinosaurs, this makes 20 cards, 12 of which get icons now.
		for (int i = 0; i < dinoReadingList.Count; i++) {
			DinosaurData tmpData = dinoReadingList [i] as DinosaurData;
			//LEFT
			GameObject por = Instantiate (cardPrb) as GameObject;
			por.name = "chara" + (i + 1);
			por.transform.parent = _grid1.transform;
			por.transform.localPosition = new Vector3 (0, 0, 0);
			por.transform.localRotation = Quaternion.identity;
			por.transform.localScale = new Vector3 (1, 1, 1);
			BreedCard bc = por.gameObject.GetComponent<BreedCard> ();
			breedCardListLeft.Add(bc);
			bc.Initalize (gameObject, tmpData, BreedingCave.SelectListPosition.LEFT, _panelLeft);
			if( i < InitReadingCount)
				bc.SetIcon();
			//RIGHT
			por = Instantiate (cardPrb) as GameObject;
			por.name = "chara" + (i + 1);
			por.transform.parent = _grid2.transform;
			por.transform.localPosition = new Vector3 (0, 0, 0);
			por.transform.localRotation = Quaternion.identity;
			por.transform.localScale = new Vector3 (1, 1, 1);
			bc = por.gameObject.GetComponent<BreedCard> ();
			breedCardListRight.Add(bc);
			bc.Initalize (gameObject, tmpData, BreedingCave.SelectListPosition.RIGHT, _panelRight);
			if( i < InitReadingCount) 
				bc.SetIcon();
		}
		
		_grid1.gameObject.transform.parent.gameObject.GetComponent<UIWidget> ().enabled = false;
		_grid2.gameObject.transform.parent.gameObject.GetComponent<UIWidget> ().enabled = false;
		
		_grid1.Reposition();
		_grid2.Reposition();
	}
	
	/// <summary>
	/// Loads icons from index 6 onward, alternating left then right, at most one per frame. Before
	/// each icon it waits while either list scrolls or a card is pressed. With six or fewer
	/// dinosaurs, the loop body never runs.
	/// </summary>
	private IEnumerator BackReadDragon()
	{
		for (int i = InitReadingCount; i < dinoReadingList.Count; i++) {
			// スクロールしていなければ読み込み
			while (this.BusyScroll () || cardPressStatus) {
				yield return null;
			}
			breedCardListLeft[i].SetIcon();
			yield return null;
			while (this.BusyScroll () || cardPressStatus) {
				yield return null;
			}
			breedCardListRight[i].SetIcon();
			yield return null;
		}
	}
	
	/// <summary>
	/// Last sampled y of each ScrollView, refreshed on every BusyScroll call. Both start at 0, so
	/// the first call reports busy if a view sits more than 10 units away from 0.
	/// </summary>
	private float oldScrollYG1;

	private float oldScrollYG2;
	
	// スクロール中かどうか
	private bool BusyScroll ()
	{
		// Both grids are always sampled, with no early return, so both baselines stay current. For
		// example, 100 then 105 is a difference of 5 and not busy, while 105 then 120 is busy.
		bool needWait = false;
		
		float idf;
		idf = Math.Abs (this._grid1.transform.parent.parent.parent.gameObject.transform.localPosition.y - oldScrollYG1);
		if (idf > BusyScrollDecision) {
			needWait = true;
		}
		oldScrollYG1 = this._grid1.transform.parent.parent.parent.gameObject.transform.localPosition.y;
		
		idf = Math.Abs (this._grid2.transform.parent.parent.parent.gameObject.transform.localPosition.y - oldScrollYG2);
		if (idf > BusyScrollDecision) {
			needWait = true;
		}
		oldScrollYG2 = this._grid2.transform.parent.parent.parent.gameObject.transform.localPosition.y;
		
		return needWait;
	}
	
	/// <summary>
	/// Any value other than LEFT returns the right list.
	/// </summary>
	public List<BreedCard> GetbreedCardLists (SelectListPosition pos)
	{
		List<BreedCard> returnValueList;
		if (pos == SelectListPosition.LEFT) {
			returnValueList = breedCardListLeft;
		} else {
			returnValueList = breedCardListRight;
		}
		
		return returnValueList;
	}
	
	public void Breed ()
	{
		// Both sides must hold a card whose state is still STATE_SELECTED; otherwise the breed
		// request does nothing.
		if (breedCardLeftSelected && breedCardRightSelected && breedCardLeftSelected.GetState () == BreedingCave.DinosaurState.STATE_SELECTED && breedCardRightSelected.GetState () == BreedingCave.DinosaurState.STATE_SELECTED) {
			StartCoroutine (Close (true));
		}
	}
	
	/// <summary>
	/// Receives GameObject names, such as those ChoiceButton.OnClick sends; names not listed below
	/// are only logged.
	/// </summary>
	public void ButtonMessageReceiver (string buttonName)
	{
		switch (buttonName) {
		case "close":
			if (!TutorialAction (Button_Kind.CLOSE)) { return; }
			StartCoroutine (Close ());
			break;
		case "BreedBtn":
			if (!TutorialAction (Button_Kind.BREED)) { return; }
			Breed ();
			break;
		case "BreedHitBtn":
			// The hint button is ignored for the whole tutorial, not only during the breed step.
			// Outside it, it opens the hint dialog on FIRE with dragon id 0.
			if (TutorialController.InTutorialNow()) return;
			//配合強化ヒントへのボタン
			SetBreedingBoostHintDialog(SortUI.DINOSAUR_ATTRIBUTE.FIRE);
			break;
		default:
			DebugPlayMode.LogError ("ERROR: BrddingCave.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
			break;
		}
	}
	
	// 恐竜が選択された際の処理
	public void SetSelectedDinosaur (BreedCard las)
	{
		Debug.Log (las);
		// Example: right[3] is selected and left[3] is locked. Tapping right[5] sets right[3] and
		// left[3] back to STATE_ACTIVE, marks right[5] STATE_SELECTED and locks left[5] as
		// STATE_SELECTED_THE_OTHER. The left branch mirrors this.
		if (las._selectPos == SelectListPosition.RIGHT) {
			if (!TutorialAction (Button_Kind.RIGHT, las)) { return; }
			// 現在選択中の恐竜情報を初期化
			if (breedCardRightSelected) {
				breedCardRightSelected.SetState (DinosaurState.STATE_ACTIVE);
				//反対側も押せるようにする
				BreedCard rcard = breedCardListLeft [breedCardListRight.IndexOf (breedCardRightSelected)];
				rcard.SetState (DinosaurState.STATE_ACTIVE);
			}
			// 選択情報セット
			breedCardRightSelected = las;
			breedCardRightSelected.SetState (DinosaurState.STATE_SELECTED);
			// 反対側の恐竜を選択ができないようにする
			int listId = breedCardListRight.IndexOf (las);
			BreedCard thisBc = breedCardListLeft [listId];
			thisBc.SetState (DinosaurState.STATE_SELECTED_THE_OTHER);
		} else if (las._selectPos == SelectListPosition.LEFT) {
			if (!TutorialAction (Button_Kind.LEFT, las)) { return; }
			// 現在選択中の恐竜情報を初期化
			if (breedCardLeftSelected) {
				breedCardLeftSelected.SetState (DinosaurState.STATE_ACTIVE);
				//反対側も押せるようにする
				BreedCard rcard = breedCardListRight [breedCardListLeft.IndexOf (breedCardLeftSelected)];
				rcard.SetState (DinosaurState.STATE_ACTIVE);
			}
			// 選択情報セット
			breedCardLeftSelected = las;
			breedCardLeftSelected.SetState (DinosaurState.STATE_SELECTED);
			// 反対側の恐竜を選択ができないようにする
			int listId = breedCardListLeft.IndexOf (las);
			BreedCard thisBc = breedCardListRight [listId];
			thisBc.SetState (DinosaurState.STATE_SELECTED_THE_OTHER);
	   }
	}
	
	//自分のステートによって配合ボタンの表示を変更する
	public void renewBreedBtnPicture()
	{
		// Uses the same condition as Breed, so the button turns red exactly when a breed request
		// would go ahead.
		if (breedCardLeftSelected && breedCardRightSelected && breedCardLeftSelected.GetState () == BreedingCave.DinosaurState.STATE_SELECTED && breedCardRightSelected.GetState () == BreedingCave.DinosaurState.STATE_SELECTED) {
			breedBtn.spriteName = "Btn_Cmm_Slice_Red1";
			breedBtnLabel.text = Localization.Get("BreedBtnPictureOK");
		}
		else
		{
			breedBtn.spriteName = "Btn_Cmm_Slice_Gray1";
			breedBtnLabel.text = Localization.Get("BreedBtnPictureNO");
		}
	}
	
	
	// 閉じる
	private IEnumerator Close (bool breed = false)
	{
		// Nowローディング開始
		yield return StartCoroutine (NowLoading.EnableNowLoading (false));

		// The parent screen is shown again before this one is destroyed.
		_rootObject.SetActive (true);
			if (breed) {
				SdkEvent.TutorialProgress (6);
				// The dinosaur numbers are read while the cards still exist. The coroutine runs on
				// MainGUI, so it is not stopped when this object is destroyed.
				MainGUI.GetMainGUI().StartCoroutine (MainGUI.GetMainGUI().Breed (_labObject, breedCardLeftSelected._dinosaurData.no, breedCardRightSelected._dinosaurData.no));
				/* プレイスメントの取得＆登録 */
				TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.BreedingCave, true);
			}
		Destroy (gameObject);

		// 再利用する予感はないけれど一応
		yield return new WaitForEndOfFrame();
		yield return Resources.UnloadUnusedAssets ();
	}

	private void SetDialogPostion (GameObject setObject)
	{
		// Parents the dialog under this screen at unit scale and the local origin.
		setObject.transform.parent = gameObject.transform;
		setObject.transform.localScale = new Vector3 (1, 1, 1);
		setObject.transform.localRotation = new Quaternion (0, 0, 0, 0);
		setObject.transform.localPosition = new Vector3 (0, 0, 0);
	}
	
	public void MakeAlertDialog (DinosaurState state)
	{
		GameObject bt2Dialog = Instantiate (Resources.Load ("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
		bt2Dialog.layer = gameObject.layer;
		SetDialogPostion (bt2Dialog);
		UIPanel uiPanel = bt2Dialog.GetComponent<UIPanel> ();
		// Explicit render queue starting at 4500 for the alert panel.
		uiPanel.renderQueue = UIPanel.RenderQueue.Explicit;
		uiPanel.startingRenderQueue = 4500;
		// STATE_ACTIVE and STATE_SELECTED match no case, which leaves the message empty.
		string returnMessage = string.Empty;
		switch (state) {
		case DinosaurState.STATE_BUSY:
				returnMessage = Localization.Get ("DinosaurIncompatibleText");
			break;
		case DinosaurState.STATE_DEACTIVE:
				returnMessage = Localization.Get ("LessLevel4Text");
			break;
		case DinosaurState.STATE_SELECTED_THE_OTHER:
				returnMessage = Localization.Get ("DinosaurSelectedErrorText");
			break;
		}
		bt2Dialog.GetComponent<AlertBt1Dialog> ().Initalize (Dialog.ICON_TYPE.Exclamation, Localization.Get ("NotAvailableTitle"), returnMessage, Dialog.Page_Kind.MAIN, null, true, "OK");
		// Stored so that the back key is blocked while the alert exists.
		_alertBt1Dialog = bt2Dialog.GetComponent<AlertBt1Dialog> ();
	}

	private IEnumerator MakeShopPage (SortUI.VALUE_ATTRIBUTE sort)
	{
		// Nowローディング開始
		yield return StartCoroutine (NowLoading.EnableNowLoading (false));

		// Every MakeShopPage variant does the same steps: overlay, Shop prefab, Init with the root
		// object, then destroy this screen. They differ only in what Init receives.
		GameObject shopGUI = Instantiate (Resources.Load ("Prefab/Shop/Shop")) as GameObject;
		shopGUI.transform.localPosition = Vector3.zero;
		shopGUI.transform.localRotation = Quaternion.identity;
		shopGUI.transform.localScale = Vector3.one;
		// Opens on the VALUES tab with the given sort and false as the fourth argument.
		shopGUI.GetComponent<ShopGUI> ().Init (CategoryTab.TAB.VALUES, sort, _rootObject.gameObject, false);
		
		Destroy (gameObject);
		
		// 再利用する予感はないけれど一応
		yield return new WaitForEndOfFrame();
		yield return Resources.UnloadUnusedAssets ();
	}

	private IEnumerator MakeShopPage (CategoryTab.TAB category = CategoryTab.TAB.EGG, SortUI.DINOSAUR_ATTRIBUTE sort = SortUI.DINOSAUR_ATTRIBUTE.NO)
	{
		// Nowローディング開始
		yield return StartCoroutine (NowLoading.EnableNowLoading (false));

		GameObject shopGUI = Instantiate (Resources.Load ("Prefab/Shop/Shop")) as GameObject;
		shopGUI.transform.localPosition = Vector3.zero;
		shopGUI.transform.localRotation = Quaternion.identity;
		shopGUI.transform.localScale = Vector3.one;
		shopGUI.GetComponent<ShopGUI> ().Init (category, sort, _rootObject.gameObject);

		Destroy (gameObject);

		// 再利用する予感はないけれど一応
		yield return new WaitForEndOfFrame();
		yield return Resources.UnloadUnusedAssets ();
	}

	private IEnumerator MakeShopPageEggDetail (int eggId, bool showDetail)
	{
		// Nowローディング開始
		yield return StartCoroutine (NowLoading.EnableNowLoading (false));

		GameObject shopGUI = Instantiate (Resources.Load ("Prefab/Shop/Shop")) as GameObject;
		shopGUI.transform.localPosition = Vector3.zero;
		shopGUI.transform.localRotation = Quaternion.identity;
		shopGUI.transform.localScale = Vector3.one;
		shopGUI.GetComponent<ShopGUI> ().Init (eggId, _rootObject.gameObject, showDetail);
		
		Destroy (gameObject);
		
		// 再利用する予感はないけれど一応
		yield return new WaitForEndOfFrame();
		yield return Resources.UnloadUnusedAssets ();
	}

	/// <summary>
	/// The started coroutine destroys this screen once the shop is created.
	/// </summary>
	public void GoShopPage (CategoryTab.TAB cate = CategoryTab.TAB.EGG, SortUI.DINOSAUR_ATTRIBUTE sort = SortUI.DINOSAUR_ATTRIBUTE.NO)
	{
		StartCoroutine (MakeShopPage (cate, sort));
	}

	public void GoShopPageEggDetail (int eggId, bool showDetail)
	{
		StartCoroutine (MakeShopPageEggDetail (eggId, showDetail));
	}

	/// <summary>
	/// Handed to the status panel in AddStatusPanel.
	/// </summary>
	private void CallBackShop (SortUI.VALUE_ATTRIBUTE sort)
	{
		StartCoroutine (MakeShopPage (sort));
	}
	
	// チュートリアル時にボタンアクションに制限をつける
	private bool TutorialAction (Button_Kind kind, BreedCard card = null)
	{
		// Returns true outside the tutorial or outside its EVENT_BREED step. In that step,
		// tutorialCount drives the sequence. At 2, only left[0] is accepted, the arrow moves to
		// right[1] and the count becomes 3. At 3, only right[1] is accepted, the breed arrow
		// appears and the count becomes 4. At 4, BREED advances to EVENT_BREED_PLACE. CLOSE is
		// always refused in this step.
		bool actionable = true;
		if (TutorialController.InTutorialNow ()) {
			int now = TutorialController.GetCurrentTutorialEvent ();
			if (now == (int)TutorialController.TutorialEvent.EVENT_BREED) {
				switch (kind) {
				case Button_Kind.CLOSE:
						// 近すぎてバグるかもしれないので、、、。
						actionable = false;
						break;
				case Button_Kind.LEFT:
						if (TutorialController.tutorialCount == 2) {
							int indexLeft = breedCardListLeft.IndexOf (card);
							if (indexLeft == 0) {
								foreach (BreedCard breedCard in breedCardListLeft) {
									breedCard.SetArrow (false);
								}
								breedCardListRight [1].SetArrow (true);
								TutorialController.tutorialCount += 1;
							} else {
								actionable = false;
							}
						} else {
							actionable = false;
						}
						break;
				case Button_Kind.RIGHT:
						if (TutorialController.tutorialCount == 3) {
							int indexRight = breedCardListRight.IndexOf (card);
							if (indexRight == 1) {
								foreach (BreedCard breedCard in breedCardListRight) {
									breedCard.SetArrow (false);
								}
								_arrow.gameObject.SetActive (true);
								
								TutorialController.tutorialCount += 1;
							} else {
								actionable = false;
							}
						} else {
							actionable = false;
						}
						
						break;
				case Button_Kind.BREED:
						// BREED never sets actionable to false, so Breed still runs at any count;
						// only its own selection check can stop it.
						if (TutorialController.tutorialCount == 4) {
							TutorialController.SetNextTutorialEvent ((int)TutorialController.TutorialEvent.EVENT_BREED_PLACE);
						}
						break;
				default:
						break;
				}
			}
		}
		return actionable;
	}
	
	private void OpenBreedingCaveTutorial ()
	{
		if (TutorialController.InTutorialNow ()) {
			// Both list panels get widgetsAreStatic off, and the arrow is placed on left[0], the
			// card TutorialAction expects first. This throws if there are no dinosaurs.
			UIPanel tmpP = _grid1.gameObject.transform.parent.parent.parent.gameObject.GetComponent<UIPanel> ();
			tmpP.widgetsAreStatic = false;
			tmpP = _grid2.gameObject.transform.parent.parent.parent.gameObject.GetComponent<UIPanel> ();
			tmpP.widgetsAreStatic = false;
			BreedCard bcLeft0 = breedCardListLeft [0];
			bcLeft0.SetArrow (true);
		}
	}
	
	public void SetBreedCardPressInfo(bool isDown){
		this.cardPressStatus = isDown;
	}
	
	protected void AndroidBackButton ()
	{
		// Escape counts on Android, and Backspace counts in the Windows and macOS editors.
		if ((Input.GetKeyDown (KeyCode.Escape) && (Application.platform == RuntimePlatform.Android))
			|| (Input.GetKeyDown(KeyCode.Backspace) && (Application.platform == RuntimePlatform.WindowsEditor))
			|| (Input.GetKeyDown(KeyCode.Backspace) && (Application.platform == RuntimePlatform.OSXEditor))) {
			
			if (!TutorialAction (Button_Kind.CLOSE)) { return; }
			if(_alertBt1Dialog != null){
				return;
			}
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
			StartCoroutine (Close (false));
		}
	}
	
	/// <summary>
	/// Anchors are enabled two frames after Init; a null array is skipped.
	/// </summary>
	private IEnumerator AnchorOn(){
		yield return null;
		yield return null;
		if(_anchor != null)
			foreach (UIAnchor var in _anchor){
				var.enabled = true;
			}
	}
	
	// 配合強化ヒントダイアログの生成
	public void SetBreedingBoostHintDialog (SortUI.DINOSAUR_ATTRIBUTE sort, int dragonId = 0){
		// Each dialog below is created under this screen at zero scale and passed
		// Page_Kind.BreedCave.
		GameObject dialogPrefab = Instantiate (Resources.Load ("Prefab/Dialog/BreedingBoostHintDialog")) as GameObject;
		dialogPrefab.transform.parent = transform;
		dialogPrefab.transform.localScale = new Vector3 (0, 0, 0);
		dialogPrefab.transform.localRotation = new Quaternion (0, 0, 0, 0);
		
		BreedingBoostHintDialog dialogScript = dialogPrefab.GetComponent <BreedingBoostHintDialog> ();
		dialogScript.Initalize (sort, Dialog.Page_Kind.BreedCave, dragonId);
	}
	
	// 配合強化ヒント説明ダイアログの生成
	public void SetBreedingBoostHintInfoDialog (){
		GameObject dialogPrefab = Instantiate (Resources.Load ("Prefab/Dialog/BreedingBoostHintInfoDialog")) as GameObject;
		dialogPrefab.transform.parent = transform;
		dialogPrefab.transform.localScale = new Vector3 (0, 0, 0);
		dialogPrefab.transform.localRotation = new Quaternion (0, 0, 0, 0);
		
		BreedingBoostHintInfoDialog dialogScript = dialogPrefab.GetComponent<BreedingBoostHintInfoDialog> ();
		dialogScript.Initalize ();
	}


	// 配合強化ヒント購入ダイアログの生成
	public void SetBuyBreedingBoostHintDialog (BreedingBoostHintCard hintCard, System.Action<int,int,int> callback = null)
	{
		GameObject dialogPrefab = Instantiate (Resources.Load ("Prefab/Dialog/BuyBreedingBoostHintDialog")) as GameObject;
		dialogPrefab.transform.parent = transform;
		dialogPrefab.transform.localScale = new Vector3 (0, 0, 0);
		dialogPrefab.transform.localRotation = new Quaternion (0, 0, 0, 0);
		
		BuyBreedingBoostHintDialog dialogScript = dialogPrefab.GetComponent <BuyBreedingBoostHintDialog> ();
		dialogScript.Initalize (hintCard ,Dialog.Page_Kind.BreedCave, callback);
	}
	
	// 不足ダイアログの生成
	public void SetShortageDialog (ShortageDialog.Value type, int needValue, GameObject dialog = null)
	{
		GameObject dialogPrefab = Instantiate (Resources.Load ("Prefab/AlertDialog/ShortageDialog")) as GameObject;
		dialogPrefab.transform.parent = transform;
		dialogPrefab.transform.localScale = new Vector3 (0, 0, 0);
		dialogPrefab.transform.localRotation = new Quaternion (0, 0, 0, 0);
		
		ShortageDialog dialogScript = dialogPrefab.GetComponent <ShortageDialog> ();
		// Passes this screen's GameObject and a null final argument to the dialog.
		dialogScript.Initalize(type, needValue, gameObject, Dialog.Page_Kind.BreedCave, null);
	}
}

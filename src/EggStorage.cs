/*
 * Drives a storage screen with three tabs for stored eggs, treasure chests and tickets, built from
 * the lists in DinosaurLib.DApiReceiverData.playerData. The first visit to a tab creates one
 * widget per stored entry and keeps the widgets in a private list in the same order as the player
 * data list, so every removal deletes the same index from both lists. Item actions (sell or hatch
 * an egg, open a chest into new tickets, use or discard a ticket) change player data, then either
 * refresh the tab in place or hand control back to the main screen and destroy this object. Before
 * leaving, lists that have become empty are set to null, which every check here reads as "nothing
 * stored".
 */
using UnityEngine;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Component on the screen's root object. Init must be called after the screen is created, because
/// Init builds the status panel and the tabs whose selection callback fills the lists.
/// </summary>
public class EggStorage : MonoBehaviour {

	public const string PREFAB_PATH = "Prefab/EggStorage/EggStorage";

	/// <summary>
	/// Init replaces this with a new semaphore (initial count 1, maximum 1) every time it runs.
	/// </summary>
	public static Semaphore _pool;

	/// <summary>
	/// The object passed to Init; Init hides it, and MakeShopPage hands it to the shop screen.
	/// </summary>
	private GameObject _rootObject;

	/// <summary>
	/// Child path under this object that receives the status panel prefab.
	/// </summary>
	private const string STATUS_PANEL_PATH = "Camera/StatusBg";
	private StatusPanel _statusPanel;

	public EggStorageCategoryTab tab;
	public UIGrid eggsGrid;
	public UIGrid treasureGrid;
	public UIGrid ticketGrid;
	public UILabel storageType;
	public UILabel storageCounter;
	public UILabel underAnnounce;
	public UILabel treasureValue;
	public UILabel ticketValue;
	
	public TreasureOpen treasureOpen;

	/// <summary>
	/// Found on this same GameObject in Awake; each ticket kind is checked and applied through it.
	/// </summary>
	private TicketManager _ticketManager;

	/// <summary>
	/// These scroll views are the direct parents of the grids. They are cached here because the
	/// grids themselves are destroyed and rebuilt when a tab is built.
	/// </summary>
	private UIScrollView _eggsView;
	private UIScrollView _treasureView;
	private UIScrollView _ticketView;

	/// <summary>
	/// Widget i is created from entry i of the matching player data list, so IndexOf on a widget
	/// gives the data index to remove. Each list stays null until its tab is first built.
	/// </summary>
	private List<EggStorageItem> _eggStorageItem;
	private List<TreasureStorageItem> _treasureStorageItem;
	private List<TicketStorageItem> _ticketStorageItem;

	private Tutorial _tutorial;
	/// <summary>
	/// A tab is built, and its view counts raised, only while its flag is false. OpenTreasureFinish
	/// clears the ticket flag so the next visit rebuilds the ticket tab.
	/// </summary>
	private bool _initEggsList;
	private bool _initTreasureList;
	private bool _initTicketList;

	/// <summary>
	/// Set by SellBtn and read again by SellDinosaur once the sale goes ahead.
	/// </summary>
	private EggStorageItem _sellItem;

	//孵化
	private EggStorageItem _item;

	//宝箱オープン
	private TreasureStorageItem _openTreasureItem;
	/// <summary>
	/// Ticket ids drawn by OpenTresure, read by OpenTreasureFinish to create the new ticket
	/// entries.
	/// </summary>
	private List<int> _selectTicketIdList;

	//チケット使用
	private TicketStorageItem _useTicketItem;
	/// <summary>
	/// Ticket awaiting the answer of the discard dialog; CallBackTrashTicket deletes it on a yes.
	/// </summary>
	private TicketStorageItem _trashTicketItem;

	//オーブ回復
	private DinosaurLib.MastermTicket _masterOrb;
	/// <summary>
	/// With _masterOrb, keeps the ticket across the orb recovery server call, whose callback
	/// receives only the call result.
	/// </summary>
	private TicketStorageItem _itemOrb;

	/// <summary>
	/// For example, 3 stored eggs with a limit of 10 show as "3/10".
	/// </summary>
	private const string COUNTER_FORMAT = "{0}/{1}";// 1001/3000

	private const int NEW_LIMIT = 1;//何回表示したら試行判定するか
	
	private void Awake()
	{
		// The grids must already be assigned here, since each scroll view is read from its grid's
		// parent.
		_ticketManager = gameObject.GetComponent<TicketManager>();

		_eggsView = eggsGrid.transform.parent.gameObject.GetComponent<UIScrollView>();
		_treasureView = treasureGrid.transform.parent.gameObject.GetComponent<UIScrollView>();
		_ticketView = ticketGrid.transform.parent.gameObject.GetComponent<UIScrollView>();
	}

	private void Start()
	{
		// Adjusts the camera against this UIRoot before anything is shown; a tutorial hint opens
		// only while the tutorial runs.
		CameraRevise.Revise(GetComponent<UIRoot>());

		if(TutorialController.InTutorialNow()){
			OpenTutorial();
		}
	}

	private void Update()
	{
		// Polled every frame because the back key is read with GetKeyDown, which is true only in
		// the frame of the press.
		AndroidBackButton();
	}

	private void OnEnable()
	{
		// Hides the loading overlay and listens for network error tips only while this screen is
		// active.
		StartCoroutine(DisableNowLoading());
		AccountManager.returnTips += ReturnTips;
	}
	
	private void OnDisable()
	{
		// This is the pair of the subscription in OnEnable. It stops network error tips from reaching
		// a disabled screen.
		AccountManager.returnTips -= ReturnTips;
	}

	/// <summary>
	/// Shows a one-button dialog for a network error; the dialog's action is ReturnTipsGo.
	/// </summary>
	void ReturnTips(AccountManager.ActionRetureKind kind)
	{
		//ネットワークエラーが発生しました
		//再度ログインしなおしてください
		SetOKDinalog(Dialog.ICON_TYPE.Cancel,
		             Localization.Get("ReturnTipsNetworkTitle"),
		             Localization.Get("ReturnTipsNetworkWord"),
		             false,
		             ReturnTipsGo);
	}
	
	void ReturnTipsGo()
	{
		// Brings up the tips screen, then removes this whole screen.
		TipsGUI.CreateTipsGui();
		Destroy(gameObject);
	}

	private IEnumerator DisableNowLoading()
	{
		// Waits for the overlay to be hidden, with no delay.
		yield return StartCoroutine(NowLoading.DisableNowLoading(0.0f));
	}

	public void Init(EggStorageCategoryTab.TAB catetab, GameObject rootObj)
	{
		// Init order: hide the caller's object, attach the status panel, hide both tab badges,
		// then set up the tabs. Setting up the tabs with ChangeTab as the callback builds the
		// first list.
		_pool = new Semaphore(1, 1);

		_rootObject = rootObj;
		_rootObject.SetActive(false);

		AddStatusPanel();

		treasureValue.transform.parent.gameObject.SetActive(false);
		ticketValue.transform.parent.gameObject.SetActive(false);

		//-- タブ生成
		tab.Initalize(catetab, new System.Action(ChangeTab));
	}

	private void AddStatusPanel()
	{
		// Instantiates the shared status panel under the STATUS_PANEL_PATH child with a zeroed
		// local transform. Its shop button routes through CallBackShop.
		GameObject parent = gameObject.transform.Find(STATUS_PANEL_PATH).gameObject;
		GameObject statusPanel = Instantiate(Resources.Load("Prefab/Common/StatusPanel")) as GameObject;
		statusPanel.transform.parent = parent.transform;
		statusPanel.transform.localPosition = new Vector3(0f,0f,0f);
		statusPanel.transform.localRotation = Quaternion.identity;
		statusPanel.transform.localScale = new Vector3(1f,1f,1f);
		_statusPanel = statusPanel.GetComponent<StatusPanel>();
		_statusPanel.Initalize(gameObject, CallBackShop);
	}

	public void ButtonMessageReceiver(string buttonName)
	{
		// Only "close" is handled. It is ignored while the tutorial runs, and any other name is
		// logged as an error.
		switch (buttonName)
		{
		case "close":
			if(TutorialController.InTutorialNow()){
				return;
			}
			
			StartCoroutine(PreClose());
			break;
		default:
			//登録されていないボタンからのメッセージング
			DebugPlayMode.LogError("ERROR: EggStorage.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
			break;
		}
	}

	//表示テイブが変更した時のコールバック処理
	private void ChangeTab()
	{
		// Badges are counted before the new tab's view counts are raised, so they reflect the
		// other tabs' entries still at viewCnt 0.
		SetBadgeNum();

		if(EggStorageCategoryTab.selectTab == EggStorageCategoryTab.TAB.EGGS){
			//左側のタブが変更された時！
			
			eggsGrid.transform.parent.parent.gameObject.SetActive(true);
			treasureGrid.transform.parent.parent.gameObject.SetActive(false);
			ticketGrid.transform.parent.parent.gameObject.SetActive(false);
			
			// First visit: build the widgets, then count this display. StartCoroutine runs
			// SetEggsList up to its first yield at once, so every widget is initialized before the
			// counts go up.
			if(!_initEggsList){
				_initEggsList = true;
				StartCoroutine(SetEggsList());
				UpdateEggsViewCount();
			}else{
				UpdateEggsNewIcon();
				StartCoroutine(RepositionEggsList(true));
			}
			SetEggsTabInfo();
			
		}else if(EggStorageCategoryTab.selectTab == EggStorageCategoryTab.TAB.TREASURE){
			//右側のタブが変更された時！
			
			eggsGrid.transform.parent.parent.gameObject.SetActive(false);
			treasureGrid.transform.parent.parent.gameObject.SetActive(true);
			ticketGrid.transform.parent.parent.gameObject.SetActive(false);
			
			if(!_initTreasureList){
				_initTreasureList = true;
				StartCoroutine(SetTreasureList());
				UpdateTreasureViewCount();
			}else{
				UpdateTreasureNewIcon();
				StartCoroutine(RepositionTreasureList(true));
			}
			SetTreasureTabInfo();
			
		}else if(EggStorageCategoryTab.selectTab == EggStorageCategoryTab.TAB.TICKET){
			//右側のタブが変更された時！
			
			eggsGrid.transform.parent.parent.gameObject.SetActive(false);
			treasureGrid.transform.parent.parent.gameObject.SetActive(false);
			ticketGrid.transform.parent.parent.gameObject.SetActive(true);
			
			if(!_initTicketList){
				_initTicketList = true;
				StartCoroutine(SetTicketList());
				UpdateTicketViewCount();
			}else{
				UpdateTicketNewIcon();
				StartCoroutine(RepositionTicketList(true));
			}
			SetTicketTabInfo();
		}

		storageType.text = tab.GetTabName();
	}

	//タマゴリストを生成
	private IEnumerator SetEggsList()
	{
		//-- キャッシュ
		_eggStorageItem = new List<EggStorageItem>();
		
		//-- キャッシュ
		Vector3 localpos = eggsGrid.transform.localPosition;
		// The grid's layout settings are saved so a fresh grid can be made with the same layout.
		// Destroying the old grid also removes any widgets left from an earlier build.
		float width = eggsGrid.cellWidth;
		float cellHeight = eggsGrid.cellHeight;
		int line = eggsGrid.maxPerLine;
		UIGrid.Arrangement arrangment = eggsGrid.arrangement;
		
		//-- 現在のグリッドを削除
		Destroy(eggsGrid.gameObject);
		
		//-- キャッシュを元にグリッドを再生成
		eggsGrid = new GameObject("Grid").AddComponent<UIGrid>();
		// The new grid goes under the same scroll view, which is why the views are cached in Awake
		// and not read from the grid.
		eggsGrid.transform.parent = _eggsView.transform;
		eggsGrid.transform.localScale = Vector3.one;
		eggsGrid.transform.localRotation = Quaternion.identity;
		eggsGrid.transform.localPosition = localpos;
		eggsGrid.arrangement = arrangment;
		eggsGrid.cellWidth = width;
		eggsGrid.cellHeight = cellHeight;
		eggsGrid.maxPerLine = line;

		//先にstatusbarにあるデータを生成
		if (DinosaurLib.DApiReceiverData.playerData.havingStorageEggs != null) {
			// Widgets are created in list order; this is what keeps _eggStorageItem index-aligned
			// with havingStorageEggs. A null list leaves the tab empty.
			foreach(int eggId in DinosaurLib.DApiReceiverData.playerData.havingStorageEggs) {
				GameObject instanceObj = Instantiate( Resources.Load("Prefab/EggStorage/EggStorageItem") ) as GameObject;
				instanceObj.transform.parent = eggsGrid.transform;
				instanceObj.transform.localPosition = new Vector3(0f,0f,0f);
				instanceObj.transform.localRotation = Quaternion.identity;
				instanceObj.transform.localScale = new Vector3(1f,1f,1f);
				EggStorageItem item = instanceObj.GetComponent<EggStorageItem>();

				// Each widget receives this screen's object so its buttons can call back into
				// methods such as SellBtn and UseBtn.
				item.Initalize(eggId, gameObject);
				_eggStorageItem.Add(item);
			}
		}
		// Passing true also resets the scroll view, so a freshly built list starts at its top.
		StartCoroutine(RepositionEggsList(true));
		yield return null;
	}

	//宝箱リストを生成
	private IEnumerator SetTreasureList()
	{
		//-- キャッシュ
		_treasureStorageItem = new List<TreasureStorageItem>();
		
		//-- キャッシュ
		Vector3 localpos = treasureGrid.transform.localPosition;
		float width = treasureGrid.cellWidth;
		float cellHeight = treasureGrid.cellHeight;
		int line = treasureGrid.maxPerLine;
		UIGrid.Arrangement arrangment = treasureGrid.arrangement;
		
		//-- 現在のグリッドを削除
		Destroy(treasureGrid.gameObject);
		
		//-- キャッシュを元にグリッドを再生成
		treasureGrid = new GameObject("Grid").AddComponent<UIGrid>();
		treasureGrid.transform.parent = _treasureView.transform;
		treasureGrid.transform.localScale = Vector3.one;
		treasureGrid.transform.localRotation = Quaternion.identity;
		treasureGrid.transform.localPosition = localpos;
		treasureGrid.arrangement = arrangment;
		treasureGrid.cellWidth = width;
		treasureGrid.cellHeight = cellHeight;
		treasureGrid.maxPerLine = line;

		if (DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures != null) {
			foreach(DinosaurLib.MapItemData treasure in DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures) {
				GameObject instanceObj = Instantiate( Resources.Load("Prefab/EggStorage/TreasureStorageItem") ) as GameObject;
				instanceObj.transform.parent = treasureGrid.transform;
				instanceObj.transform.localPosition = new Vector3(0f,0f,0f);
				instanceObj.transform.localRotation = Quaternion.identity;
				instanceObj.transform.localScale = new Vector3(1f,1f,1f);
				TreasureStorageItem item = instanceObj.GetComponent<TreasureStorageItem>();
				
				item.Initalize(treasure, gameObject);
				_treasureStorageItem.Add(item);
			}
		}
		StartCoroutine(RepositionTreasureList(true));
		yield return null;
	}

	//チケットリストを生成
	private IEnumerator SetTicketList()
	{
		//-- キャッシュ
		_ticketStorageItem = new List<TicketStorageItem>();
		
		//-- キャッシュ
		Vector3 localpos = ticketGrid.transform.localPosition;
		float width = ticketGrid.cellWidth;
		float cellHeight = ticketGrid.cellHeight;
		int line = ticketGrid.maxPerLine;
		UIGrid.Arrangement arrangment = ticketGrid.arrangement;
		
		//-- 現在のグリッドを削除
		Destroy(ticketGrid.gameObject);
		
		//-- キャッシュを元にグリッドを再生成
		ticketGrid = new GameObject("Grid").AddComponent<UIGrid>();
		ticketGrid.transform.parent = _ticketView.transform;
		ticketGrid.transform.localScale = Vector3.one;
		ticketGrid.transform.localRotation = Quaternion.identity;
		ticketGrid.transform.localPosition = localpos;
		ticketGrid.arrangement = arrangment;
		ticketGrid.cellWidth = width;
		ticketGrid.cellHeight = cellHeight;
		ticketGrid.maxPerLine = line;
		
		if (DinosaurLib.DApiReceiverData.playerData.havingStorageTickets != null) {
			foreach(DinosaurLib.MapItemData ticket in DinosaurLib.DApiReceiverData.playerData.havingStorageTickets) {
				GameObject instanceObj = Instantiate( Resources.Load("Prefab/EggStorage/TicketStorageItem") ) as GameObject;
				instanceObj.transform.parent = ticketGrid.transform;
				instanceObj.transform.localPosition = new Vector3(0f,0f,0f);
				instanceObj.transform.localRotation = Quaternion.identity;
				instanceObj.transform.localScale = new Vector3(1f,1f,1f);
				TicketStorageItem item = instanceObj.GetComponent<TicketStorageItem>();
				
				item.Initalize(ticket, gameObject);
				_ticketStorageItem.Add(item);
			}
		}
		StartCoroutine(RepositionTicketList(true));
		yield return null;
	}

	//タマゴリストを並び変える
	private IEnumerator RepositionEggsList(bool viewUpdate = false)
	{
		// All work happens before the single yield. Passing false keeps the scroll offset, which
		// is how the lists are laid out again after one item is removed.
		eggsGrid.Reposition();
		
		if(viewUpdate){
			_eggsView.ResetPosition();
		}
		
		yield return null;
	}
	
	//宝箱リストを並び変える
	private IEnumerator RepositionTreasureList(bool viewUpdate = false)
	{
		treasureGrid.Reposition();
		
		if(viewUpdate){
			_treasureView.ResetPosition();
		}

		yield return null;
	}

	//チケットリストを並び変える
	private IEnumerator RepositionTicketList(bool viewUpdate = false)
	{
		ticketGrid.Reposition();
		
		if(viewUpdate){
			_ticketView.ResetPosition();
		}
		
		yield return null;
	}

	//画面下のメッセージ類を設定
	private void SetEggsTabInfo()
	{
		// A null list counts as 0 stored eggs, and 0 chooses the "no eggs" message.
		int counter = 0;
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageEggs != null){
			counter = DinosaurLib.DApiReceiverData.playerData.havingStorageEggs.Count;
		}
		// The limit table is indexed by level minus one: a level 1 player reads element 0.
		DinosaurLib.MasterPlayerLevelLimit maxCount = DinosaurLib.DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv()-1];
		storageCounter.text = string.Format(COUNTER_FORMAT, counter, maxCount.eggStorageLimit);

		if(counter == 0){
			underAnnounce.text = Localization.Get("StorageNoEggUnderDescription");
		}else{
			underAnnounce.text = Localization.Get("StorageInEggUnderDescription");
		}
	}

	//画面下のメッセージ類を設定
	private void SetTreasureTabInfo()
	{
		int counter = 0;
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures != null){
			counter = DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures.Count;
		}
		DinosaurLib.MasterPlayerLevelLimit maxCount = DinosaurLib.DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv()-1];
		storageCounter.text = string.Format(COUNTER_FORMAT, counter, maxCount.treasureStorageLimit);
		
		if(counter == 0){
			underAnnounce.text = Localization.Get("StorageNoTreasureUnderDescription");
		}else{
			underAnnounce.text = Localization.Get("StorageInTreasureUnderDescription");
		}
	}

	//画面下のメッセージ類を設定
	private void SetTicketTabInfo()
	{
		int counter = 0;
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageTickets != null){
			counter = DinosaurLib.DApiReceiverData.playerData.havingStorageTickets.Count;
		}
		DinosaurLib.MasterPlayerLevelLimit maxCount = DinosaurLib.DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv()-1];
		storageCounter.text = string.Format(COUNTER_FORMAT, counter, maxCount.ticketStorageLimit);
		
		if(counter == 0){
			underAnnounce.text = Localization.Get("StorageNoTicketUnderDescription");
		}else{
			underAnnounce.text = Localization.Get("StorageInTicketUnderDescription");
		}
	}

	//新着卵：所持データからstorageタマゴの配列を抽出し、プレイヤービュー管理に何回表示したかをカウント
	private void UpdateEggsViewCount()
	{
		// Each stored egg id n raises the view count of eggStorage element n-1, for example id 5
		// uses element 4. Duplicate ids raise the same element more than once.
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageEggs != null){
			foreach(int eggId in DinosaurLib.DApiReceiverData.playerData.havingStorageEggs){
				DinosaurLib.DApiReceiverData.playerData.playerViewManege.eggStorage[eggId-1].referCount++;
			}
		}
	}

	//新着宝箱：所持データから宝箱の配列を抽出し、プレイヤービュー管理に何回表示したかをカウント
	private void UpdateTreasureViewCount()
	{
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures != null){
			foreach(DinosaurLib.MapItemData item in DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures){
				// Chests keep their view count on their own data entry. A chest still at 0 counts
				// toward the treasure badge.
				item.viewCnt++;
			}
		}
	}

	//新着チケット：所持データからチケットの配列を抽出し、プレイヤービュー管理に何回表示したかをカウント
	private void UpdateTicketViewCount()
	{
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageTickets != null){
			foreach(DinosaurLib.MapItemData item in DinosaurLib.DApiReceiverData.playerData.havingStorageTickets){
				item.viewCnt++;
			}
		}
	}

	//新着表示を更新
	public void UpdateEggsNewIcon()
	{
		// Does nothing when the tab has not been built yet or holds no widgets.
		if(_eggStorageItem != null && 0 < _eggStorageItem.Count){
			foreach(EggStorageItem item in _eggStorageItem){
				item.UpdateNewIcon();
			}
		}
	}

	//新着表示を更新
	public void UpdateTreasureNewIcon()
	{
		if(_treasureStorageItem != null && 0 < _treasureStorageItem.Count){
			foreach(TreasureStorageItem item in _treasureStorageItem){
				item.UpdateNewIcon();
			}
		}
	}
	
	//新着表示を更新
	public void UpdateTicketNewIcon()
	{
		if(_ticketStorageItem != null && 0 < _ticketStorageItem.Count){
			foreach(TicketStorageItem item in _ticketStorageItem){
				item.UpdateNewIcon();
			}
		}
	}

	//いまバッジを付ける必要がある数
	private void SetBadgeNum()
	{
		// The treasure badge is worked out only when another tab is selected; the same holds for
		// the ticket badge. For example, on the eggs tab with two chests never displayed, the
		// treasure badge shows 2.
		int num = 0;
		
		//宝箱右バッジ設定処理
		if(EggStorageCategoryTab.selectTab == EggStorageCategoryTab.TAB.EGGS || EggStorageCategoryTab.selectTab == EggStorageCategoryTab.TAB.TICKET){
			// A badge is shown only when at least one entry has viewCnt 0; otherwise it is hidden.
			num = GetBadgeNum(DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures);
			
			if(0 < num){
				treasureValue.transform.parent.gameObject.SetActive(true);
				treasureValue.text = num.ToString();
			}else{
				treasureValue.transform.parent.gameObject.SetActive(false);
			}
		}
		
		//チケット右バッジ設定処理
		if(EggStorageCategoryTab.selectTab == EggStorageCategoryTab.TAB.EGGS || EggStorageCategoryTab.selectTab == EggStorageCategoryTab.TAB.TREASURE){
			num = GetBadgeNum(DinosaurLib.DApiReceiverData.playerData.havingStorageTickets);
			
			if(0 < num){
				ticketValue.transform.parent.gameObject.SetActive(true);
				ticketValue.text = num.ToString();
			}else{
				ticketValue.transform.parent.gameObject.SetActive(false);
			}
		}
		
		//第３階層はどちらも表示させない
		if(EggStorageCategoryTab.selectTab == EggStorageCategoryTab.TAB.TREASURE){
			// The selected tab's own badge is always hidden, even if an earlier visit left it
			// showing.
			treasureValue.transform.parent.gameObject.SetActive(false);
		}else if(EggStorageCategoryTab.selectTab == EggStorageCategoryTab.TAB.TICKET){
			ticketValue.transform.parent.gameObject.SetActive(false);
		}
	}

	//必要なバッジ表示判定の数
	private int GetBadgeNum(List<DinosaurLib.MapItemData> havingStorages)
	{
		// Counts entries whose viewCnt is still 0; a null list gives 0.
		int num = 0;
		
		if(havingStorages != null){
			foreach(DinosaurLib.MapItemData obj in havingStorages){
				if(obj.viewCnt == 0){
					num++;
				}
			}
		}
		
		return num;
	}

	private IEnumerator PreClose()
	{
		// Shows the loading overlay and turns the main screen's camera root (the MainGUI object's
		// grandparent) back on before this screen goes away.
		yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0.0f));

		// The same grandparent lookup is used by every path that returns to the main screen.
		Transform cameraTransform = MainGUI.GetMainGUI().gameObject.transform.parent.parent;
		cameraTransform.gameObject.SetActive(true);

		StartCoroutine(Close());
	}
	
	private IEnumerator Close()
	{
		yield return null;

		// Empty lists are turned into null so other code that tests for null sees no stored items.
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageEggs != null && DinosaurLib.DApiReceiverData.playerData.havingStorageEggs.Count == 0){
			DinosaurLib.DApiReceiverData.playerData.havingStorageEggs = null;
		}
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures != null && DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures.Count == 0){
			DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures = null;
		}
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageTickets != null && DinosaurLib.DApiReceiverData.playerData.havingStorageTickets.Count == 0){
			DinosaurLib.DApiReceiverData.playerData.havingStorageTickets = null;
		}
		
		// After the destroy, waits for the end of the frame and then releases assets nothing uses
		// any more, such as the item prefabs loaded for this screen.
		Destroy(gameObject);
		
		yield return new WaitForEndOfFrame();
		yield return Resources.UnloadUnusedAssets();
	}




	//おたまごを売却
	public void SellBtn(EggStorageItem item)
	{
		// The egg is kept until SellDinosaur. The price shown is half of coinsToBuy with integer
		// division, so 25 coins gives 12.
		_sellItem = item;
		DinosaurLib.MasterDinosaur master = Dinosaur.GetMasterData(item.GetEggId());
		SetSellDialog(SellDialog.SellType.Egg, master.coinsToBuy/2, gameObject);
	}

	private void SetSellDialog(SellDialog.SellType type, int sellValue, GameObject sellObject)
	{
		GameObject go = Instantiate(Resources.Load("Prefab/AlertDialog/SellDialog")) as GameObject;
		SetDialogPostion(go);
		UIPanel panel = go.GetComponent<UIPanel>();
		// An explicit render queue starting at 4500 makes the dialog panel draw after this
		// screen's lower queued panels. Every dialog here uses the same value.
		panel.renderQueue = UIPanel.RenderQueue.Explicit;
		panel.startingRenderQueue = 4500;

		go.GetComponent<SellDialog>().Initalize(type, sellValue, sellObject);
	}
	
	//タマゴ売却
	public void SellDinosaur()
	{
		//コインを加算
		DinosaurLib.MasterDinosaur master = Dinosaur.GetMasterData(_sellItem.GetEggId());
		// Pays the same halved price the sell dialog showed, then plays the coin splash for that
		// amount.
		DinosaurLib.DApiReceiverData.playerData.statusInfo.coins += (master.coinsToBuy/2);
		MakeSplash(ObjectCollider.RewardType.TYPE_COIN, (master.coinsToBuy/2));

		//データから削除
		int index = _eggStorageItem.IndexOf(_sellItem);
		// The widget's index is also the data index, because both lists were built in the same
		// order and have lost entries only in pairs.
		_eggStorageItem.RemoveAt(index);
		DinosaurLib.DApiReceiverData.playerData.havingStorageEggs.RemoveAt(index);
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageEggs.Count == 0){
			DinosaurLib.DApiReceiverData.playerData.havingStorageEggs = null;
		}
		// Detaching first matters because Destroy takes effect only after the current frame's
		// update. Without it the grid laid out again below would still count this widget.
		_sellItem.gameObject.transform.parent = null;
		Destroy(_sellItem.gameObject);
		
		// false keeps the current scroll position after the removal; the counter and bottom
		// message are then refreshed.
		StartCoroutine(RepositionEggsList(false));

		SetEggsTabInfo();
	}

	private void MakeSplash(ObjectCollider.RewardType type, int value=0)
	{
		string prefab = "Prefab/EggStorage/StorageSplash";
		
		GameObject instanceObj = Instantiate( Resources.Load(prefab) ) as GameObject;
		instanceObj.transform.parent = this.gameObject.transform;
		// Placed at z -10 relative to this screen at half scale; the coin sound plays with it.
		instanceObj.transform.localPosition = new Vector3(0f,0f,-10f);
		instanceObj.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		instanceObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		SplashAnimation anim = instanceObj.GetComponent<SplashAnimation>();
		anim.Initalize(type, value, 1);

		SoundManager.PlaySE(SoundManager.SE_TYPE.COIN_COLLECT);
	}

	//おたまごを孵化する
	public void UseBtn(EggStorageItem item)
	{
		// Kept for NestUpgradeClose, which hatches this egg after the nest has been upgraded.
		_item = item;

		// A full nest offers an upgrade unless it is already at its last upgrade, in which case
		// only a "sorry" dialog appears. Either way nothing hatches now.
		if(IsNestFull()){
			if(!IsNestMaxUpgrade()){
				CreateUpgradeDialog();
			}else{
				//ネストがこれ以上強化出来ないので仕方なく孵化させないメッセージ
				SetOKDinalog(Dialog.ICON_TYPE.Cancel,
				             Localization.Get("Sorry"),
				             Localization.Get("OKDialogFullNestText"));
			}
			return;
		}
		// Hatching leaves this screen, so it runs as a coroutine behind the loading overlay.
		StartCoroutine(EggHatch(item));
	}

	//孵化処理
	private IEnumerator EggHatch(EggStorageItem item)
	{
		yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0.0f));

		Transform cameraTransform = MainGUI.GetMainGUI().gameObject.transform.parent.parent;
		cameraTransform.gameObject.SetActive(true);

		// Looks up the Nest on the shared nest object's "Collider" child and places the egg in it
		// by id.
		Nest nestLogic = GameObjectList.nest.transform.Find("Collider").GetComponent<Nest>();
		nestLogic.MSetEgg((uint)item.GetEggId(), DinosaurLib.EnumDataStatus.PLAYER_VIEW_FACTORY_EVOLUTION_TEMPLE_INDEX);

		//データから削除
		int index = _eggStorageItem.IndexOf(item);
		// The data entry at the widget's index is removed, then Close tidies the lists and
		// destroys the screen.
		DinosaurLib.DApiReceiverData.playerData.havingStorageEggs.RemoveAt(index);
		
		StartCoroutine(Close());
	}

	//現在のネストが満室か？
	private bool IsNestFull()
	{
		// Only the first nest is checked. It is full when its dinosaur count reaches the upgrade
		// value of its master entry, which is read at masterId minus one.
		if(DinosaurLib.DApiReceiverData.nestDataLists[0].dinosaurDatas.Count >= DinosaurLib.DApiReceiverData.masterNestLists[DinosaurLib.DApiReceiverData.nestDataLists[0].masterId-1].upgrade){
			return true;
		}

		return false;
	}

	public bool IsNestMaxUpgrade()
	{
		// True when the nest's masterId equals the number of master entries, meaning it uses the
		// last one.
		return (DinosaurLib.DApiReceiverData.nestDataLists[0].masterId == DinosaurLib.DApiReceiverData.masterNestLists.Length);
	}
	
	private void SetOKDinalog(Dialog.ICON_TYPE type, string title, string ward, bool fireworks=false, System.Action action=null)
	{
		// Shared helper for one-button dialogs. The optional action is passed on to the dialog,
		// and the fireworks flag is not used in this method.
		GameObject go = UnityEngine.Object.Instantiate( Resources.Load("Prefab/AlertDialog/AlertBt1Dialog") ) as GameObject;
		SetDialogPostion (go);
		
		UIPanel panel = go.GetComponent<UIPanel>();
		panel.renderQueue = UIPanel.RenderQueue.Explicit;
		panel.startingRenderQueue = 4500;
		go.GetComponent<AlertBt1Dialog>().Initalize(type, title, ward, Dialog.Page_Kind.MAIN, action);
	}

	private void CreateUpgradeDialog()
	{
		GameObject go = UnityEngine.Object.Instantiate( Resources.Load("Prefab/AlertDialog/UpgradeDialog") ) as GameObject;
		SetDialogPostion (go);
		
		UIPanel panel = go.GetComponent<UIPanel>();
		panel.renderQueue = UIPanel.RenderQueue.Explicit;
		panel.startingRenderQueue = 4500;
		// Jewel-priced upgrade dialog for a full nest, opened from the egg storage page with this
		// screen as its target.
		go.GetComponent<UpgradeDialog>().Initalize(UpgradeDialog.ValueType.Jewel, 0, gameObject, UpgradeDialog.UpgradeType.FullNest, Dialog.Page_Kind.EGG_STORAGE);
	}

	private void NestUpgradeJewelShortage()
	{
		// Leads to the shop on its jewel sort, closing this screen.
		StartCoroutine(MakeShopPage(SortUI.VALUE_ATTRIBUTE.JEWEL));
	}

	public void NestUpgrade()
	{
		StartCoroutine(NestUpgradeClose());
	}

	public IEnumerator NestUpgradeClose()
	{
		// Same exit steps as PreClose, then the nest found as in EggHatch is upgraded before the
		// stored egg in _item is placed.
		yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0.0f));
		
		Transform cameraTransform = MainGUI.GetMainGUI().gameObject.transform.parent.parent;
		cameraTransform.gameObject.SetActive(true);

		Nest nestLogic = GameObjectList.nest.transform.Find("Collider").GetComponent<Nest>();

		//-- 必要な数値を取得
		int needValue = DinosaurLib.DApiReceiverData.masterNestLists[nestLogic.cData.masterId].jewelsToBuy;
		
		yield return null;

		// The upgrade comes first so the egg placed next has room in the nest.
		nestLogic.Upgrade();
		nestLogic.MSetEgg((uint)_item.GetEggId(), DinosaurLib.EnumDataStatus.PLAYER_VIEW_FACTORY_EVOLUTION_TEMPLE_INDEX);

		//データから削除
		int index = _eggStorageItem.IndexOf(_item);
		// Removes the hatched egg's data entry at its widget index, then makes empty lists null
		// before this screen is destroyed.
		DinosaurLib.DApiReceiverData.playerData.havingStorageEggs.RemoveAt(index);
		
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageEggs != null && DinosaurLib.DApiReceiverData.playerData.havingStorageEggs.Count == 0){
			DinosaurLib.DApiReceiverData.playerData.havingStorageEggs = null;
		}
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures != null && DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures.Count == 0){
			DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures = null;
		}
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageTickets != null && DinosaurLib.DApiReceiverData.playerData.havingStorageTickets.Count == 0){
			DinosaurLib.DApiReceiverData.playerData.havingStorageTickets = null;
		}

		Destroy(gameObject);
		yield return new WaitForEndOfFrame();
		yield return Resources.UnloadUnusedAssets();
	}




	//宝箱を開ける
	public void OpenTreasureBtn(TreasureStorageItem item)
	{
		//チケットがストレージは満タンかどうかチェック
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageTickets != null){
			// Chests can be opened only while the stored ticket count is below the level limit.
			// For example, with a limit of 20 and 20 tickets held, a shortage dialog appears and
			// the item's open button is turned off. A null ticket list skips the check.
			DinosaurLib.MasterPlayerLevelLimit limit = DinosaurLib.DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv()-1];
			if(limit.ticketStorageLimit <= DinosaurLib.DApiReceiverData.playerData.havingStorageTickets.Count){
				//チケットの保管数制限のため宝箱開けられないよ
				CreateShortageDialog(ShortageDialog.Value.ticketStorage, Dialog.Page_Kind.TICKET_STORAGE);
				item.SetIsOpenButton(false);
				return;
			}
		}

		// Kept for OpenTreasureFinish, which removes this chest once the animation ends.
		_openTreasureItem = item;
		StartCoroutine(OpenTresure());
	}

	private IEnumerator OpenTresure()
	{
		// The opening view is shown, the draw happens before the animation starts, and the drawn
		// ids are given to the animation.
		treasureOpen.SetActive(true);

		//当選しているチケットIDを判定させる
		_selectTicketIdList = JudgmentTicket(_openTreasureItem.GetItemId());

		//宝箱から
		yield return StartCoroutine(treasureOpen.StartOpenAnimation(_selectTicketIdList, _openTreasureItem.GetItemId()));
		// Finishes one frame after the animation coroutine returns.
		yield return null;
	}

	//宝箱ＩＤを元にチケットを当選判定
	private List<int> JudgmentTicket(int id)
	{
		// Uses the chest master at id minus one. The number of draws is picked from
		// 1..ticketMaxCount with each count weighted 1. For example, a max of 3 gives counts
		// {1,2,3} with rates {1,1,1}.
		List<int> openList = new List<int>();
		
		//--宝箱IDからマスタの情報を元に引く
		DinosaurLib.MastermTreasure mMastermT = DinosaurLib.DApiReceiverData.mastermTreasureLists[id-1];

		
		//--獲得チケットの枚数を取得する
		
		//-獲得候補枚数リストを作る
		List<int> drawTicketCountList = new List<int>();
		List<int> drawTicketRateCountList = new List<int>();
		// A ticketMaxCount of 0 or less leaves both candidate lists empty.
		for(int i = 1; i <= mMastermT.ticketMaxCount; i++){
			drawTicketCountList.Add(i);
			drawTicketRateCountList.Add(1);
		}
		
		//-確率から引き出す
		int ticketCount = DinosaurLib.Util.MultipleJudgmentProbability(drawTicketCountList.ToArray(), drawTicketRateCountList.ToArray());
		DebugPlayMode.Log("[JudgmentTicket]宝箱マスタID:" + mMastermT.id);
		DebugPlayMode.Log("[JudgmentTicket]獲得候補の枚数リスト:" + DinosaurLib.Util.ConvertIntArrayToStr(drawTicketCountList.ToArray()));
		DebugPlayMode.Log("[JudgmentTicket]各枚数の確率:" + DinosaurLib.Util.ConvertIntArrayToStr(drawTicketRateCountList.ToArray()));
		DebugPlayMode.Log("[JudgmentTicket]獲得チケット枚数:" + ticketCount);
		
		
		
		//--獲得チケットのチケットIDを取得する
		DebugPlayMode.Log("[JudgmentTicket]獲得候補のチケットIDリスト:" + DinosaurLib.Util.ConvertIntArrayToStr(mMastermT.ticketIds));
		DebugPlayMode.Log("[JudgmentTicket]各チケットの確率:" + DinosaurLib.Util.ConvertIntArrayToStr(mMastermT.ticketRates));
		int[] ticketIds = mMastermT.ticketIds;//デフォルト
		int[] ticketRates = mMastermT.ticketRates;

		// Below level 8, every candidate whose ticket master kind is ORB_RECOVERY is dropped,
		// along with its rate. For example, ids {3,7,9} with rates {50,30,20}, where 7 is an orb
		// ticket, become {3,9} and {50,20}.
		if(CalcPlayerLv.CalcLv() < 8){//特定のレベルよりも下か？
			//オーブ回復チケットを除去する
			List<int> removeOrbIds = new List<int>();
			List<int> removeOrbRates = new List<int>();
			// Ticket masters are also read at id minus one.
			for(int i = 0; i < mMastermT.ticketIds.Length; i++){
				DinosaurLib.MastermTicket mMastermTick = DinosaurLib.DApiReceiverData.mastermTicketLists[mMastermT.ticketIds[i]-1];
				if(mMastermTick.kind != (int)EnumPickData.Ticket.ORB_RECOVERY){
					removeOrbIds.Add(mMastermT.ticketIds[i]);
					// A rate is copied only when the rates array has an entry at that index.
					if(i < mMastermT.ticketRates.Length){
						removeOrbRates.Add(mMastermT.ticketRates[i]);
					}
				}
			}
			
			ticketIds = removeOrbIds.ToArray();
			ticketRates = removeOrbRates.ToArray();

			DebugPlayMode.Log("[JudgmentTicket]レベル8未満のためオーブ回復チケットを除外");
			DebugPlayMode.Log("[JudgmentTicket]オーブ回復除外後の獲得候補のチケットIDリスト:" + DinosaurLib.Util.ConvertIntArrayToStr(ticketIds));
			DebugPlayMode.Log("[JudgmentTicket]オーブ回復除外後の各チケットの確率:" + DinosaurLib.Util.ConvertIntArrayToStr(ticketRates));
		}
		
		int selectTicketId = 0;
		// One draw per ticket picked above. A draw returning 0 adds nothing, so the list can end
		// up shorter than ticketCount.
		for(int i = 0; i < ticketCount; i++){
			selectTicketId = DinosaurLib.Util.MultipleJudgmentProbability(ticketIds, ticketRates);
			
			//0は抽選なし
			if(selectTicketId != 0){
				// The same id may be drawn more than once; each draw adds its own entry.
				openList.Add(selectTicketId);
			}
		}
		DebugPlayMode.Log("[JudgmentTicket]獲得チケットID:" + DinosaurLib.Util.ConvertIntArrayToStr(openList.ToArray()));

		return openList;
	}

	public void OnOpenTresureFinish()
	{
		// Public entry point that runs the finishing steps as a coroutine.
		StartCoroutine(OpenTreasureFinish());
	}
	
	private IEnumerator OpenTreasureFinish()
	{
		// The ticket list may be null when no tickets are stored, so it is created before the new
		// entries are added.
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageTickets == null){
			DinosaurLib.DApiReceiverData.playerData.havingStorageTickets = new List<DinosaurLib.MapItemData>();
		}
		
		//新規取得したチケットをリストに追加
		foreach(int id in _selectTicketIdList){
			//データに追加
			DinosaurLib.MapItemData itemData = new DinosaurLib.MapItemData();
			// New tickets start at viewCnt 0, so they count toward the ticket badge until the
			// ticket tab is next built.
			itemData.masterId = id;
			itemData.viewCnt = 0;
			
			DinosaurLib.DApiReceiverData.playerData.havingStorageTickets.Add(itemData);
		}
		
		//情報に更新をかけておく
		_initTicketList = false;

		//データから削除
		int index = _treasureStorageItem.IndexOf(_openTreasureItem);
		// Chest widget and data entry are removed at the same index. An emptied data list becomes
		// null.
		_treasureStorageItem.RemoveAt(index);
		DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures.RemoveAt(index);
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures.Count == 0){
			DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures = null;
		}
		// Detached before Destroy so the relayout in this frame no longer sees it.
		_openTreasureItem.gameObject.transform.parent = null;
		Destroy(_openTreasureItem.gameObject);
		
		// The scroll is kept, then the counter, message and badges are refreshed before the
		// opening view closes.
		StartCoroutine(RepositionTreasureList(false));
		SetTreasureTabInfo();
		SetBadgeNum();
		treasureOpen.SetActive(false);
		
		yield return null;
	}




	//チケット画面に強制移動
	public void ToTicketStoragePage()
	{
		// Setting up the tabs again with TICKET selected goes through ChangeTab, like a tab press
		// would.
		tab.Initalize(EggStorageCategoryTab.TAB.TICKET, new System.Action(ChangeTab));
	}

	//チケットを使用
	public void UseTicketBtn(TicketStorageItem item)
	{
		DebugPlayMode.Log("[Ticket]チケットの使うボタン押下");
		// Ticket masters are read at item id minus one. The kind picks how the ticket is used.
		DinosaurLib.MastermTicket master = DinosaurLib.DApiReceiverData.mastermTicketLists[item.GetItemId()-1];

		//ミニオンスロットに加えるミニオン（チケット）
		GameObjectList.ticketUseObjects.Clear();

		// Only the speed-up and breed rate kinds report use here. The energy and orb kinds record
		// their use later, after the player confirms in their own dialog.
		bool useTicket = false;
		switch(master.kind){
		case (int)EnumPickData.Ticket.HATCH_SPEED_UP://1 ふ化スピードアップ
			useTicket = HatchSpeedUp(master, item);
			break;
		case (int)EnumPickData.Ticket.BREED_SPEED_UP://2 しゅうたいスピードアップ
			useTicket = BreedSpeedUp(master, item);
			break;
		case (int)EnumPickData.Ticket.IMPROVEMENT_SPEED_UP://3 ぞうせつスピードアップ
			useTicket = BuildSpeedUp(master, item);
			break;
		case (int)EnumPickData.Ticket.ENERGY_UP://4 たいりょくかいふく
			EnergyUp(master, item);
			break;
		case (int)EnumPickData.Ticket.ORB_RECOVERY://5 オーブかいふくアイテム
			OrbUp(master, item);
			break;
		case (int)EnumPickData.Ticket.BREED_RATE_UP://6 しゅうたいアップチケット
			useTicket = BreedRateUp(master, item);
			break;
		default:
			break;
		}
		// Records the used ticket's id and kind only when the handler reported it as used.
		if(useTicket){
			EffectMeasureManager.AddTicketData(master.id, master.kind);
		}
	}

	//ふ化スピードアップの使用
	public bool HatchSpeedUp(DinosaurLib.MastermTicket master, TicketStorageItem item)
	{
		bool usedTicket = false;
		
		// When usable, the effect is applied and the screen hands over to the main page, where the
		// ticket data is removed.
		if(_ticketManager.CanUseHatchSpeedUp()){
			_ticketManager.HatchSpeedUp(master);
			
			StartCoroutine(ToMainPage(master, item));

			usedTicket = true;//チケット使用

		}else{
			SetOKDinalog(Dialog.ICON_TYPE.Cancel,
			             Localization.Get("HatchNoDataTitle"), 
			             Localization.Get("HatchNoData") );
			// On failure the item's use button is turned off and a dialog explains why.
			item.SetIsUseButton(false);
		}
		
		return usedTicket;
	}
	
	//しゅうたいスピードアップの使用
	public bool BreedSpeedUp(DinosaurLib.MastermTicket master, TicketStorageItem item)
	{
		bool usedTicket = false;
		
		if(_ticketManager.CanUseBreedSpeedUp()){
			_ticketManager.BreedSpeedUp(master);
			
			StartCoroutine(ToMainPage(master, item));
			
			usedTicket = true;//チケット使用

		}else{
			SetOKDinalog(Dialog.ICON_TYPE.Cancel,
			             Localization.Get("BreedNoDataTitle"), 
			             Localization.Get("BreedNoData") );
			item.SetIsUseButton(false);
		}
		
		return usedTicket;
	}
	
	//ぞうせつスピードアップの使用
	public bool BuildSpeedUp(DinosaurLib.MastermTicket master, TicketStorageItem item)
	{
		bool usedTicket = false;
		
		// The habitat and temple checks are independent: a single ticket speeds up either one or
		// both of them when both apply.
		if(_ticketManager.CanUseBuildHabitatSpeedUp()){
			_ticketManager.BuildHabitatSpeedUp(master);
			
			usedTicket = true;//チケット使用
		}
		
		if(_ticketManager.CanUseBuildMagicTempleSpeedUp()){
			_ticketManager.BuildMagicTempleSpeedUp(master);
			
			usedTicket = true;//チケット使用
		}
		
		// Leaves for the main page only if at least one of them was applied.
		if(usedTicket){
			StartCoroutine(ToMainPage(master, item));
		}else{
			SetOKDinalog(Dialog.ICON_TYPE.Cancel,
			             Localization.Get("BuildNoDataTitle"), 
			             Localization.Get("BuildNoData") );
			item.SetIsUseButton(false);
		}
		
		return usedTicket;
	}
	
	//たいりょくかいふくの使用
	public void EnergyUp(DinosaurLib.MastermTicket master, TicketStorageItem item)
	{
		if(_ticketManager.CanUseEnergyUp()){
			// Energy is restored only after the player confirms in the ticket use dialog, which
			// calls CallBackEnergyUp.
			CreateTicketUseDialog(master, item, CallBackEnergyUp);
		}else{
			SetOKDinalog(Dialog.ICON_TYPE.Cancel,
			             Localization.Get("Sorry"), 
			             Localization.Get("EnergyFull"));
			item.SetIsUseButton(false);
		}
	}

	private void CallBackEnergyUp(DinosaurLib.MastermTicket master, TicketStorageItem item)
	{
		StartCoroutine(UseEnergyUp(master, item));
	}
	
	private IEnumerator UseEnergyUp(DinosaurLib.MastermTicket master, TicketStorageItem item)
	{
		// A short 0.15 second pause comes before the effect, sound, record and removal of the
		// ticket.
		yield return new WaitForSeconds(0.15f);
		_ticketManager.EnergyUp(master);

		SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_EGG_GET);

		// Energy tickets are recorded here, not in UseTicketBtn.
		EffectMeasureManager.AddTicketData(master.id, master.kind);

		DeleteTicket(item);
	}

	//オーブ回復ダイアログ完了時、チケット使用ダイアログを表示する
	public void OrbUp(DinosaurLib.MastermTicket master, TicketStorageItem item)
	{
		// The orb ticket goes through the server first; the confirmation dialog opens only after
		// the call succeeds.
		if(_ticketManager.CanUseOrbUp()){
			StartCoroutine(SetOrbRecovery(master, item));
		}else{
			SetOKDinalog(Dialog.ICON_TYPE.Cancel,
			             Localization.Get("Sorry"), 
			             Localization.Get("OrbFull"));
			item.SetIsUseButton(false);
		}
	}
	
	//オーブ回復
	private IEnumerator SetOrbRecovery(DinosaurLib.MastermTicket master, TicketStorageItem item)
	{
		// The loading dragon stays up while the request runs; both outcomes of the callback hide
		// it.
		NowLoading.SetLoadingDragon(true, true);
		
		_masterOrb = master;
		_itemOrb = item;
		
		//API送信開始
		DinosaurLib.DApiAccess api = gameObject.GetComponent<DinosaurLib.DApiAccess>();
		// Reuses the DApiAccess component on this object, adding one if none exists.
		if (api == null) { api = gameObject.AddComponent<DinosaurLib.DApiAccess>(); }
		
		// The callback is named as a string, so it must stay equal to the CallBackSetOrbRecovery
		// method name.
		api.SetSendMsg(gameObject, "CallBackSetOrbRecovery");
		StartCoroutine(api.SetOrbRecovery(DinosaurLib.DApiReceiverData.playerData.playerNo, 1, master.aValue));
		yield return null;
	}
	private void CallBackSetOrbRecovery(DinosaurLib.DApiAccessResult p)
	{
		DebugPlayMode.Log("[Debug]CallBackSetOrbRecovery:" + p.code);
		// Only RECEV_OK goes on to the ticket use dialog, using the ticket kept in _masterOrb and
		// _itemOrb. Any other result just hides the loading dragon and keeps the ticket.
		if (p.code == DinosaurLib.DApiAccessResult.EnumResult.RECEV_OK) {
			NowLoading.SetLoadingDragon(false, true);
			
			CreateTicketUseDialog(_masterOrb, _itemOrb, CallBackOrbUp);
			
		}else{
			NowLoading.SetLoadingDragon(false, true);
		}
	}

	private void CallBackOrbUp(DinosaurLib.MastermTicket master, TicketStorageItem item)
	{
		StartCoroutine(OrbUpCoroutine(master, item));
	}
	
	private IEnumerator OrbUpCoroutine(DinosaurLib.MastermTicket master, TicketStorageItem item)
	{
		yield return new WaitForSeconds(0.15f);

		// Applied after the same 0.15 second pause as energy. After the ticket is removed, the
		// recorded ticket data is sent with a null argument.
		_ticketManager.OrbUp(master);

		SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_EGG_GET);

		EffectMeasureManager.AddTicketData(master.id, master.kind);

		DeleteTicket(item);

		AccountManager.SendEffectMeasureData(null);
	}

	//しゅうたいアップの使用
	//しゅうたい率アップチケットは『ひとつだけ』しか使用できない。
	public bool BreedRateUp(DinosaurLib.MastermTicket master, TicketStorageItem item)
	{
		bool usedTicket = false;
		
		// The ticket manager decides whether this master can be used now. When it cannot, an
		// "already boosting" dialog is shown.
		if(_ticketManager.CanUseBreedRateUp(master)){
			_ticketManager.BreedRateUp(master);
			
			StartCoroutine(ToMainPage(master, item));

			usedTicket = true;//チケット使用
		}else{
			SetOKDinalog(Dialog.ICON_TYPE.Cancel,
			             Localization.Get("BreedRateAlreadyBoostingTitle"), 
			             Localization.Get("BreedRateAlreadyBoosting") );
			item.SetIsUseButton(false);
		}
		
		return usedTicket;
	}

	//チケットを捨てる
	public void TrashTicketBtn(TicketStorageItem item)
	{
		_trashTicketItem = item;

		// Asks for confirmation and puts the ticket's name label text into the message. The answer
		// arrives in CallBackTrashTicket.
		CreateAlert2Dialog(Dialog.ICON_TYPE.TicketGarbage,
		               Localization.Get("StorageTrashTicketTitle"),
		               string.Format(Localization.Get("StorageTrashTicketText"), item.name.text),
		               CallBackTrashTicket);
	}
	
	private void CallBackTrashTicket(bool result)
	{
		// Only a yes answer deletes the ticket; a no keeps it.
		if(result){
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
			DeleteTicket(_trashTicketItem);
		}
	}

	//メインページに戻る（特殊処理）
	private IEnumerator ToMainPage(DinosaurLib.MastermTicket master, TicketStorageItem item)
	{
		// Shows the loading overlay, marks the main GUI as loading and turns its camera root back
		// on.
		yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0.0f));
		
		MainGUI.GetMainGUI().loading = true;

		Transform cameraTransform = MainGUI.GetMainGUI().gameObject.transform.parent.parent;
		cameraTransform.gameObject.SetActive(true);
		
		//データから削除
		int index = _ticketStorageItem.IndexOf(item);
		// Both the widget and the data entry are removed at the same index. The widget object
		// itself is not destroyed here, because the main GUI receives this screen's object below.
		_ticketStorageItem.RemoveAt(index);
		DinosaurLib.DApiReceiverData.playerData.havingStorageTickets.RemoveAt(index);
		
		// Empty lists become null before control leaves this screen.
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageEggs != null && DinosaurLib.DApiReceiverData.playerData.havingStorageEggs.Count == 0){
			DinosaurLib.DApiReceiverData.playerData.havingStorageEggs = null;
		}
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures != null && DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures.Count == 0){
			DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures = null;
		}
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageTickets != null && DinosaurLib.DApiReceiverData.playerData.havingStorageTickets.Count == 0){
			DinosaurLib.DApiReceiverData.playerData.havingStorageTickets = null;
		}
		
		//画面に移動
		StartCoroutine(MainGUI.GetMainGUI().MainPageEnabled(false));
		// Re-enables the main page and has it continue the ticket use for this kind, passing this
		// screen's object.
		StartCoroutine(MainGUI.GetMainGUI().UseTicketFromEggStorage( gameObject, master.kind ));
	}
	
	//アイテムを削除
	private void DeleteTicket(TicketStorageItem item)
	{
		// Removes the widget and data entry at the same index; an emptied data list becomes null.
		int index = _ticketStorageItem.IndexOf(item);
		_ticketStorageItem.RemoveAt(index);

		DinosaurLib.DApiReceiverData.playerData.havingStorageTickets.RemoveAt(index);
		
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageTickets.Count == 0){
			DinosaurLib.DApiReceiverData.playerData.havingStorageTickets = null;
		}
		
		// Detached before Destroy so the relayout in this frame skips it. The counter and message
		// are then refreshed.
		item.gameObject.transform.parent = null;
		Destroy(item.gameObject);

		StartCoroutine(RepositionTicketList(false));
		SetTicketTabInfo();
	}

	//足りないよ
	private void CreateShortageDialog(ShortageDialog.Value type, Dialog.Page_Kind kind)
	{
		// Opens a shortage dialog for the given value and page kind, with this screen as its
		// target.
		GameObject go = Instantiate(Resources.Load("Prefab/AlertDialog/ShortageDialog")) as GameObject;
		SetDialogPostion(go);

		UIPanel panel = go.GetComponent<UIPanel>();
		panel.renderQueue = UIPanel.RenderQueue.Explicit;
		panel.startingRenderQueue = 4500;
		
		// The amount argument is passed as 0.
		go.GetComponent<ShortageDialog>().Initalize(type, 0, gameObject, kind);
	}

	//二択ダイアログ作成
	private void CreateAlert2Dialog(Dialog.ICON_TYPE type, string title, string ward, System.Action<bool> callback)
	{
		GameObject go = UnityEngine.Object.Instantiate( Resources.Load("Prefab/AlertDialog/AlertBt2Dialog") ) as GameObject;
		SetDialogPostion (go);
		
		UIPanel panel = go.GetComponent<UIPanel>();
		panel.renderQueue = UIPanel.RenderQueue.Explicit;
		panel.startingRenderQueue = 4500;
		// The dialog receives null where other callers can pass an action; the yes or no answer is
		// delivered through callback.
		go.GetComponent<AlertBt2Dialog>().Initalize(type, title, ward, Dialog.Page_Kind.EGG_STORAGE, null, callback);
	}

	private void CreateTicketUseDialog(DinosaurLib.MastermTicket master, TicketStorageItem item, System.Action<DinosaurLib.MastermTicket, TicketStorageItem> callback)
	{
		GameObject go = Instantiate(Resources.Load("Prefab/Dialog/TicketUseDialog")) as GameObject;
		SetDialogPostion(go);
		
		// The dialog gets the ticket and item, and calls callback with them when the player
		// confirms.
		go.GetComponent<TicketUseDialog>().Initalize(Dialog.Page_Kind.EGG_STORAGE, master, item, callback);
	}

	private void SetDialogPostion(GameObject setObject)
	{
		// Every dialog and popup here is made a child of this screen at its origin with unit
		// scale, so it goes away when the screen is destroyed.
		setObject.transform.parent = this.gameObject.transform;
		setObject.transform.localScale = new Vector3(1, 1, 1);
		setObject.transform.localRotation = new Quaternion(0, 0, 0, 0);
		setObject.transform.localPosition = new Vector3(0,0,0);
	}



	private IEnumerator MakeShopPage(SortUI.VALUE_ATTRIBUTE sort)
	{
		yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0.0f));
		
		// The shop opens on its values tab with the given sort and the object kept from Init, then
		// this screen is destroyed and unused assets are released.
		GameObject go = Instantiate(Resources.Load("Prefab/Shop/Shop")) as GameObject;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		go.GetComponent<ShopGUI>().Init(CategoryTab.TAB.VALUES, sort, _rootObject.gameObject);
		
		Destroy(gameObject);
		yield return new WaitForEndOfFrame();
		yield return Resources.UnloadUnusedAssets();
	}

	private void CallBackShop(SortUI.VALUE_ATTRIBUTE sort)
	{
		// Given to the status panel in AddStatusPanel; the panel passes the sort to use.
		StartCoroutine(MakeShopPage(sort));
	}

	private void OpenTutorial()
	{
		// Places the tutorial hint at this screen-local position and sets its text.
		Vector3 pos = new Vector3(-320.0f, -200.0f, 0.0f);
		_tutorial = Tutorial.OpenTutorial(pos, gameObject);
		
		_tutorial.SetInfo(Localization.Get("TutorialEggStoregeChoose"));
	}

	//バックキー関係
	protected void AndroidBackButton()
	{
		// && binds tighter than ||, so this is three pairs: Escape on Android, and Backspace in
		// the Windows or macOS editor.
		if (Input.GetKeyDown(KeyCode.Escape) &&
		    Application.platform == RuntimePlatform.Android ||
		    Input.GetKeyDown(KeyCode.Backspace) &&
		    Application.platform == RuntimePlatform.WindowsEditor ||
		    Input.GetKeyDown(KeyCode.Backspace) &&
		    Application.platform == RuntimePlatform.OSXEditor) {

			// The back key does nothing during the tutorial or while any Dialog component exists
			// under this screen, so an open dialog is never left without its screen.
			if(TutorialController.InTutorialNow()){
				return;
			}

			//既に子階層にダイアログがあるかどうか
			if(gameObject.GetComponentInChildren<Dialog>() != null){
				return;
			}
			
			// Otherwise it plays the select sound and closes the screen the same way the close
			// button does.
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
			StartCoroutine(PreClose());
		}
	}
}

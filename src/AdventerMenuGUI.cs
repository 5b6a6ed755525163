/*
 * Runs the adventure menu that is shown before a battle. It switches between a friend-select
 * panel, an organize-confirm panel and a spawned item page. Every button press and the back key
 * pass through tutorial gating first. The battle button runs a chain of checks, then spends energy
 * and instantiates the battle prefab. Awake stores this instance in a static reference and
 * OnDestroy clears it. Init must supply the root object before Close can leave the first page, and
 * SetMassInfo must run before a battle starts, because GoBattlePage and MakeBattlePage read that
 * stored stage data.
 */
using UnityEngine;
using System.Collections;

public class AdventerMenuGUI : MonoBehaviour {

	/// <summary>
	/// SetTitle indexes this array with (int)OpenMenuItem, so its order must match the enum:
	/// FriendSelect is 0, OrganizeConfirm is 1 and ItemPage is 2. A new enum member without a key
	/// here throws IndexOutOfRangeException.
	/// </summary>
	static string[] MenuTitle = new string[]{ "BattleMapSelectHelperTitle" , 
											  "BattleMapStartAdventureTitle" ,
											  "ItemPage"};
	public enum OpenMenuItem{
		FriendSelect,
		OrganizeConfirm,
		ItemPage,
	}
	static AdventerMenuGUI _adventerMenuGUI = null;
	/// <summary>
	/// The page currently shown. OpenMenu sets it directly, and Close moves it back one level.
	/// </summary>
	OpenMenuItem openMenuItem;
	/// <summary>
	/// Receives MenuCloseMessageReceiver when Close runs on the first page. It stays null until
	/// Init is called.
	/// </summary>
	GameObject _rootObject = null;

	//
	// Pages
	//
	public GameObject friendSelectPanel;
	public GameObject organizeConfirmPanel;

	// - Battle params -

	//Stage№
	MassItem _massItem;

	//
	//Information
	//
	public UILabel title;
	public UILabel underAnnounce;

	/// <summary>
	/// Set when a battle start begins and cleared by each check that aborts it. While set, it
	/// blocks back, manage, organize and a second start. It is not cleared after a successful
	/// start.
	/// </summary>
	bool busyBattlePage = false;
	
	void Awake(){
		_adventerMenuGUI = this;
	}

	public void SetTitle(OpenMenuItem item){
		title.text = Localization.Get(MenuTitle[(int)item]);
	}

	public void SetMassInfo(MassItem item){
		_massItem = item;
	}

	public MassItem GetMassInfo(){
		return _massItem;
	}

	public void Init(GameObject obj){
		_rootObject = obj;
	}
		
		// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// The back key is polled every frame rather than driven by an event.
		AndroidBackButton();
	}

	void OnDestroy(){
		_adventerMenuGUI = null;
		// Destroying the menu during the battle-item tutorial resets that phase to NONE.
		if(TutorialController.GetTutorialBattleItemSetPhase() != TutorialController.TutorialBattleItemSetPhase.NONE){
			TutorialController.SetTutorialBattleItemSetPhase(TutorialController.TutorialBattleItemSetPhase.NONE);
		}
	}

	//==========================

	public static AdventerMenuGUI GetAdventerMenuGUI(){
		return _adventerMenuGUI;
	}

	//
	//Button event
	//
	public void ButtonMessageReceiver(string buttonName){
		// Every case asks TutorialAction first, and a false result silently drops the press.
		// BattleBtn skips the busyBattlePage check here because GoBattlePage checks it itself.
		switch(buttonName){
			case "back":
				if(!TutorialAction(AdventureGUI.Button_Kind.Close)){return;}
				if(busyBattlePage){return;}
				StartCoroutine(Close());
			break;
			case "ManageBtn":
				if(!TutorialAction(AdventureGUI.Button_Kind.ManageBtn)){return;}
				if(busyBattlePage){return;}
				StartCoroutine(GoManagePage());
			break;
			case "BattleBtn":
				if(!TutorialAction(AdventureGUI.Button_Kind.BattleBtn)){return;}
				StartCoroutine(GoBattlePage());
			break;
			case "OrganizeBtn":
				if(!TutorialAction(AdventureGUI.Button_Kind.OrganizeBtn)){return;}
				if(busyBattlePage){return;}
				OpenMenu(OpenMenuItem.ItemPage);
				break;
		}
	}

	/// <summary>
	/// With the menu on ItemPage, this steps back to the organize-confirm panel.
	/// </summary>
	public void ItemPageMessageReceiver(){
		StartCoroutine(Close());
	}

	//
	//GoManagePage
	//
	IEnumerator GoManagePage(){
		yield return StartCoroutine(AdventureGUI.GetAdventureGUI().SetManagePage(ManageCategoryTab.TAB.EditTeam));
	}
	
	//
	//GoBattlePage
	//
	IEnumerator GoBattlePage(){
		// The guard and the flag are set before the first yield, so a second press in the same
		// frame exits here.
		if(busyBattlePage){yield break;}
		busyBattlePage = true;
		yield return null;
		Battle.BattleInfo info = new Battle.BattleInfo();
		info.battleAreaInfoData = _massItem.battleAreaInfoData;
		info.masterBattleAreaInfo = _massItem.masterBattleAreaInfo;
		info.no = _massItem.no;

		if(TutorialController.InTutorialBattleItemSetPhaseNow()){
			DinosaurLib.DApiReceiverData.playerData.battleItemtutorialEnd = 3;
		}

		// The limit row is chosen by player level minus one, so level 1 reads index 0. A count
		// equal to the limit already blocks: 20 eggs against a limit of 20 shows the dialog. Each
		// abort clears the busy flag so the player can retry.
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageEggs != null){
			DinosaurLib.MasterPlayerLevelLimit item
				= DinosaurLib.DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv()-1];

			if(DinosaurLib.DApiReceiverData.playerData.havingStorageEggs.Count >= item.eggStorageLimit)
			{
				CreateShortageDialog(ShortageDialog.Value.eggStorage,0,Dialog.Page_Kind.ADVENTER_EGG_STORAGE);
				busyBattlePage = false;
				yield break;
			}
		}
		// Same check as the egg storage, against the treasure limit.
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures != null){
			DinosaurLib.MasterPlayerLevelLimit item
				= DinosaurLib.DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv()-1];

			if(DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures.Count >= item.treasureStorageLimit)
			{
				CreateShortageDialog(ShortageDialog.Value.treasureStorage,0,Dialog.Page_Kind.ADVENTER_TREASURE_STORAGE);
				busyBattlePage = false;
				yield break;
			}
		}
		//エネルギー不足
		if(info.masterBattleAreaInfo.consumptionEnergy
			> DinosaurLib.DApiReceiverData.playerData.nowEnergy)
		{
			// The shortfall goes to the shop dialog. A cost of 10 with 7 energy gives 3.
			int LackEnergy = info.masterBattleAreaInfo.consumptionEnergy
				- DinosaurLib.DApiReceiverData.playerData.nowEnergy;
			CreateShortageDialog(ShortageDialog.Value.energy,LackEnergy,Dialog.Page_Kind.ADVENTER_TO_SHOP);
			busyBattlePage= false;
			yield break;
		}
		
		//仲間の足りないB地点
		if( _massItem.no == 2
			&& DinosaurLib.DApiReceiverData.playerData.clearAreaId < 2 
			&& !AdventureGUI.eventFlag)
		{
			if(Dinosaur.GetBattleMemberCount() < 5){
				string labelText = string.Format(
						Localization.Get("ShortageBattleMemberMsg"),5);
				CreateAlert2Dialog(Dialog.ICON_TYPE.Exclamation,
									Localization.Get("Sorry"),
									labelText,
									CallbackShortageBattleMember);
				busyBattlePage= false;
				yield break;
			}
		}

		//リーダー使用不可
		if(CheckBusyDragon()){
			busyBattlePage = false;
			yield break;
		}

		DinosaurLib.MasterPlayerLevelLimit playerLevelLimit
			= DinosaurLib.DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv()-1];
		//减体力
		if(DinosaurLib.DApiReceiverData.playerData.nowEnergy == playerLevelLimit.energyLimit)
		{
			MainEnergy.ResetTimer();
		}
		
		// Energy is deducted locally, then the spend is logged and the local energy notification
		// is rescheduled.
		DinosaurLib.DApiReceiverData.playerData.nowEnergy -= info.masterBattleAreaInfo.consumptionEnergy;
		SdkEvent.EnergyConsumptionHistory(info.no,info.masterBattleAreaInfo.consumptionEnergy);
		MainEnergy.SetLocalEnegyNotification();

		// Started without waiting on it; busyBattlePage stays true from here on.
		StartCoroutine(MakeBattlePage());
	}

	/// <summary>
	/// Returns true when battle members are busy, after showing an OK dialog whose callback opens
	/// team editing.
	/// </summary>
	bool CheckBusyDragon(){
		bool busy = Dinosaur.GetBattleMemberBusy();
		if(busy){
			SetOKDinalog(Dialog.ICON_TYPE.Exclamation,
					Localization.Get("AdventureDragonBreedingEvoTitle"),
					Localization.Get("AdventureDragonBreedingEvoBusy"),
					CallbackLeaderDragonBusy);
		}
		return busy;
	}

	void CallbackLeaderDragonBusy(){
		StartCoroutine(AdventureGUI.GetAdventureGUI().SetManagePage(ManageCategoryTab.TAB.EditTeam));
	}

	/// <summary>
	/// One-button alert with an "OK" label, placed through SetDialogPostion. The callback may be
	/// null.
	/// </summary>
	void SetOKDinalog(Dialog.ICON_TYPE type , string title,string ward,System.Action callback = null){

		GameObject dialog = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
		SetDialogPostion(dialog);
		AlertBt1Dialog diagScript = dialog.GetComponent<AlertBt1Dialog>();
		diagScript.Initalize(type,title,ward, Dialog.Page_Kind.BATTLE,callback,true,"OK");

	}

	/// <summary>
	/// Two-button alert; the callback receives the player's yes/no choice as a bool.
	/// </summary>
	void CreateAlert2Dialog(Dialog.ICON_TYPE type, string title, string ward, System.Action<bool> callback){
		GameObject diag = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt2Dialog")) as GameObject;
		SetDialogPostion (diag);
		AlertBt2Dialog script = diag.GetComponent<AlertBt2Dialog> ();
		script.Initalize (type, title, ward, Dialog.Page_Kind.BATTLE, null, callback);
	}

	void CallbackShortageBattleMember(bool yes){
		if (yes) {
			StartCoroutine (AdventureGUI.GetAdventureGUI ().SetManagePage (ManageCategoryTab.TAB.EditTeam));
		}
	}

	//AdventerBattlePage作成
	IEnumerator MakeBattlePage(){
		// BattleInfo is rebuilt from _massItem because GoBattlePage does not pass its own copy
		// along.
		Battle.BattleInfo info = new Battle.BattleInfo();
		info.battleAreaInfoData = _massItem.battleAreaInfoData;
		info.masterBattleAreaInfo = _massItem.masterBattleAreaInfo;
		info.no = _massItem.no;
		SoundManager.StopBGM ();
		SoundManager.PlaySE (SoundManager.SE_TYPE.BATTLE_BEGIN, false, 1.0f, false);
		// The battle-start sound plays for 1.5 seconds before loading begins.
		yield return new WaitForSeconds (1.5f);
		
		yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0f));
		GameObject battlePage 
		= Instantiate(Resources.Load("Prefab/Battle/Battle")) 
			as GameObject;

		// The battle prefab is not parented here. Its transform is reset, and the ancestor three
		// levels up is handed to the manager instead.
		battlePage.transform.localPosition = Vector3.zero;
		battlePage.transform.localRotation = Quaternion.identity;
		battlePage.transform.localScale = Vector3.one;
		
		//tutorialのチェック
		SdkEvent.TutorialProgress(4);
	
		// Friend data comes from the FriendSelectPage static accessor, so that page must exist
		// when the battle starts.
		battlePage.GetComponent<Battle.Manager>().
			Initalize(info,FriendSelectPage.GetFriendSelectPage().GetPlayerFriendData(),
					gameObject.transform.parent.parent.parent.gameObject);
	}

	/// <summary>
	/// needValue carries the energy shortfall, and the storage checks pass 0. This menu's
	/// gameObject is handed to the dialog.
	/// </summary>
	public void CreateShortageDialog(ShortageDialog.Value type,int needValue,Dialog.Page_Kind kind){
		GameObject diag = Instantiate(Resources.Load("Prefab/AlertDialog/ShortageDialog")) as GameObject;
		SetDialogPostion(diag);
		ShortageDialog script = diag.GetComponent<ShortageDialog>();
		script.Initalize(type , needValue , gameObject , kind, null);
	}

	/// <summary>
	/// Parents the dialog to this object's grandparent and zeroes its local position, scale and
	/// rotation so it sits at that layer's origin.
	/// </summary>
	public void SetDialogPostion(GameObject setObject){
		setObject.transform.parent 
			= gameObject.transform.parent.parent.gameObject.transform;
		setObject.transform.localScale = new Vector3(1f,1f,1f);
		setObject.transform.localRotation = new Quaternion(0f,0f,0f,0f);
		setObject.transform.localPosition = new Vector3(0f,0f,0f);
	}
	
	public void AdventerToShopPage(SortUI.VALUE_ATTRIBUTE attribute){
		StartCoroutine(AdventureGUI.AdventerToShopPage(attribute));
	}
	
	//タマゴ
	public void ToEggStoragePage(){
		StartCoroutine(AdventureGUI.ToEggStoragePage());
	}
	//お宝
	public void ToTreasureStoragePage(){
		StartCoroutine(AdventureGUI.ToTreasureStoragePage());
	}

	
	//
	//Menu Pages
	//

	IEnumerator Close(){
		// Close is a one-step back. ItemPage goes to OrganizeConfirm and OrganizeConfirm goes to
		// FriendSelect. FriendSelect hides both panels, deactivates this object and messages the
		// root. The title is then set for whichever page is now current.
		switch(openMenuItem){
		case OpenMenuItem.FriendSelect:
			friendSelectPanel.SetActive(false);
			organizeConfirmPanel.SetActive(false);
			gameObject.SetActive(false);
			_rootObject.SendMessage("MenuCloseMessageReceiver");
			break;
		case OpenMenuItem.OrganizeConfirm:
			friendSelectPanel.SetActive(true);
			organizeConfirmPanel.SetActive(false);
			openMenuItem = OpenMenuItem.FriendSelect;
			break;
		case OpenMenuItem.ItemPage:
			friendSelectPanel.SetActive(false);
			organizeConfirmPanel.SetActive(true);
			// This case does not remove any item page instance itself.
			underAnnounce.text = Localization.Get("OriganizeConfirmUnderDescription");
			openMenuItem = OpenMenuItem.OrganizeConfirm;
			break;
		}
		SetTitle(openMenuItem);
		yield return 0;
	}
	/// <summary>
	/// Defaults to FriendSelect. The title is set before the panels switch.
	/// </summary>
	public void OpenMenu(OpenMenuItem menuItem = OpenMenuItem.FriendSelect){
		openMenuItem = menuItem;
		SetTitle(openMenuItem);
		switch(menuItem){
		case OpenMenuItem.FriendSelect:
			friendSelectPanel.SetActive(true);
			organizeConfirmPanel.SetActive(false);
			underAnnounce.text = Localization.Get("AttackFriendUnderDescription");
			break;
		case OpenMenuItem.OrganizeConfirm:
			friendSelectPanel.SetActive(false);
			organizeConfirmPanel.SetActive(true);
			underAnnounce.text = Localization.Get("OriganizeConfirmUnderDescription");
			break;
		case OpenMenuItem.ItemPage:
			friendSelectPanel.SetActive(false);
			organizeConfirmPanel.SetActive(false);
			underAnnounce.text = Localization.Get("ItemPageUnderDescription");
			// Only at PHASE_1_START of the battle-item tutorial: the tutorial overlay is hidden
			// and trial quantity is added to the first held item. The phase then advances to
			// PHASE_2_ITEM_PAGE_OPEN.
			if(TutorialController.InTutorialBattleItemSetPhaseNow()
				&& TutorialController.GetTutorialBattleItemSetPhase()
			    	== TutorialController.TutorialBattleItemSetPhase.PHASE_1_START)
			{
				if(AdventureGUI.GetAdventureGUI()._tutorial != null){
					AdventureGUI.GetAdventureGUI()._tutorial.gameObject.SetActive(false);
				}
				DinosaurLib.HavingItem potionItem = DinosaurLib.DApiReceiverData.playerData.itemData.having[0];
				potionItem.value += TutorialController.BATTLE_ITEM_TUTORIAL_ADD_VALUE;

				//お試し回復薬が手元にあるのでユーザーに回復薬を使うよう促す
				TutorialController.SetTutorialBattleItemSetPhase(TutorialController.TutorialBattleItemSetPhase.PHASE_2_ITEM_PAGE_OPEN);

			}
			// Each call spawns a new item page, and ItemPageOpend detects it afterwards.
			OpenItemPage();
			break;
		}
	}

	void OpenItemPage(){
		// Parenting under this object lets ItemPageOpend find the page with
		// GetComponentInChildren.
		GameObject itemPageObject= Instantiate (Resources.Load ("Prefab/Adventure/ItemPage"))as GameObject;
		itemPageObject.transform.parent = gameObject.transform;
		itemPageObject.transform.localPosition = Vector3.zero;
		itemPageObject.transform.localRotation = Quaternion.identity;
		itemPageObject.transform.localScale = Vector3.one;
		ItemPage itemPage = itemPageObject.GetComponent<ItemPage> ();
		itemPage.Init (gameObject);
	}

	void AndroidBackButton()
	{
		// The back key is Escape on Android and Backspace in the Windows or macOS editor.
		if((Input.GetKeyDown( KeyCode.Escape) && Application.platform == RuntimePlatform.Android) 
		|| (Input.GetKeyDown( KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor)
		|| (Input.GetKeyDown( KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor))
		{
				if(!TutorialAction(AdventureGUI.Button_Kind.Close)){return;}
				if(busyBattlePage){return;}
				// Back is ignored while an item page child exists.
				if(ItemPageOpend()){return;}
				SoundManager.PlaySE (SoundManager.SE_TYPE.OBJECT_SELECT, false, 1.0f, false);
				StartCoroutine(Close());
		}
	}

	/// <summary>
	/// This GetComponentInChildren overload skips inactive objects, so a deactivated item page
	/// counts as closed.
	/// </summary>
	bool ItemPageOpend(){
		bool result = false;
		ItemPage itemPage=gameObject.GetComponentInChildren<ItemPage>();
		if(itemPage != null){
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Allows by default. During the main tutorial, only event EVENT_BATTLE_ATTACK_AREA_1 changes
	/// anything: Close, Manage and Organize are denied there and Battle is allowed. During the
	/// battle-item phase, Close, FriendSelect and Manage are denied. Battle passes only at
	/// PHASE_6_ITEM_PAGE_CLOSE, and Organize passes only at PHASE_1_START.
	/// </summary>
	bool TutorialAction(AdventureGUI.Button_Kind kind){
		bool hit = true;
		if(TutorialController.InTutorialNow()){
			int tutorialEvent = TutorialController.GetCurrentTutorialEvent();
			switch(kind){
				case AdventureGUI.Button_Kind.Close:
					if(tutorialEvent == (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1){
						hit = false;
					}
					break;
				case AdventureGUI.Button_Kind.FriendSelect:
					if(tutorialEvent == (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1){
						hit = true;
					}
					break;
				case AdventureGUI.Button_Kind.ManageBtn:
					if(tutorialEvent == (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1){
						hit = false;
					}
					break;
				case AdventureGUI.Button_Kind.BattleBtn:
					if(tutorialEvent == (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1){
						// Counted on each press, even if GoBattlePage later aborts the start.
						TutorialController.tutorialCount++;
						hit = true;
					}
					break;
				case AdventureGUI.Button_Kind.OrganizeBtn:
					if(tutorialEvent == (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1){
						hit = false;
					}
					break;
			}
		}else if(TutorialController.InTutorialBattleItemSetPhaseNow()){
			TutorialController.TutorialBattleItemSetPhase now = TutorialController.GetTutorialBattleItemSetPhase();
			switch(kind){
			case AdventureGUI.Button_Kind.Close:
					hit = false;
					break;
			case AdventureGUI.Button_Kind.FriendSelect:
					hit = false;
					break;
			case AdventureGUI.Button_Kind.ManageBtn:
				hit = false;
				break;
			case AdventureGUI.Button_Kind.BattleBtn:
					switch(now){
						case TutorialController.TutorialBattleItemSetPhase.PHASE_1_START:
						hit = false;
						break;
						case TutorialController.TutorialBattleItemSetPhase.PHASE_6_ITEM_PAGE_CLOSE:
							hit = true;
							break;
						default:
							hit = false;
							break;
					}
				break;
			case AdventureGUI.Button_Kind.OrganizeBtn:
					if(now == TutorialController.TutorialBattleItemSetPhase.PHASE_1_START){
						hit = true;
					}else{
						hit = false;
					}
					break;
			}
		}
		return hit ;
	}


}

/*
 * Drives the social screen: it hides the caller's root object on Init, switches among four friend
 * panels as the category tab changes, keeps the friend counter and request badge current, and
 * opens alert, gift and reward dialogs. A static reference to the live instance is set in Awake
 * and cleared in OnDestroy. Leaving through Close or the back key re-enables the stored root and
 * destroys this screen; the shop path hands the root to the new shop instead.
 */
using UnityEngine;
using System.Collections;

public class SocialMainGUI : MonoBehaviour
{
	public const string PFB_PATH = "Prefab/Social/Social";
	public SocialCategoryTab tab;
	/// <summary>
	/// Screen that was active before this one; Init hides it, Close shows it again and MakeShopPage
	/// passes it on to the shop.
	/// </summary>
	private GameObject _rootObject;
	private static string[] MenuTitle = new string[]{
	"FriendList",
	"AddFriend",
	"FriendRequest",
	"FriendSearch"
		};
	
	private const string STATUS_BAR_PATH = "StatusBg";
	public UILabel underAnnounce;
	
	public enum OpenMenuItem
	{
		FriendList,
		AddFriend,
		FriendRequest,
		FriendSearch,
	}
	private OpenMenuItem openMenuItem;
	public GameObject _friendList;
	public GameObject _friendSearch;
	public GameObject _friendRequest;
	public GameObject _friendAddFriend;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so GetSocialMainGUI returns null whenever no social
	/// screen is alive.
	/// </summary>
	public static SocialMainGUI socialMainGUI = null;
	[SerializeField]
	private UILabel friendCnt;
	[SerializeField]
	private Camera particleCamera;
	public GameObject jewelArea;
	public UILabel refillLabel;
	public UILabel _friendRequestBadge;
	[SerializeField]
	private UIPanel _alertPanel;
	[SerializeField]
	private UILabel _alertMsg;


	/// <summary>
	/// Instantiates the shared status panel under the StatusBg child and resets its local transform
	/// so it sits on that anchor. It receives the root object and CallBackShop, so a shop request
	/// from the panel replaces this screen with the shop.
	/// </summary>
	private void AddStatusPanel(){
		GameObject areaGameObject = gameObject.transform.Find(STATUS_BAR_PATH).gameObject;
		
		GameObject Object = Instantiate(Resources.Load("Prefab/Common/StatusPanel")) as GameObject;
		Object.layer = gameObject.layer;

		Object.transform.parent = areaGameObject.transform;
		Object.transform.localPosition = new Vector3(0f, 0, 0f);
		Object.transform.localRotation = Quaternion.identity;
		Object.transform.localScale    = new Vector3(1f, 1f, 1f);
		
		//初期化
		StatusPanel statusPanel = Object.GetComponent<StatusPanel>();
		statusPanel.Initalize(_rootObject, CallBackShop);
	}

	/// <summary>
	/// The jewel reward area and the request badge start hidden; EnergyAnimation and SetBadge are
	/// the only code here that turns them back on.
	/// </summary>
	private void Awake(){

		socialMainGUI = this;
		jewelArea.SetActive(false);

		_friendRequestBadge.gameObject.transform.parent.gameObject.SetActive(false);
	}
	
	private void OnDestroy ()
	{
		socialMainGUI = null;
	}

	/// <summary>
	/// Hides the caller's root for as long as this screen is open, and wires the category tab to
	/// ChangeTab, opening on tabInit (the friend list by default).
	/// </summary>
	public void Init(GameObject root ,SocialCategoryTab.TAB tabInit = SocialCategoryTab.TAB.FrinedList){
		_rootObject = root;
		_rootObject.SetActive(false);

		tab.Initalize(tabInit, ChangeTab);

		UnityFriendInvite.InitFriendInvite();

		_alertPanel.startingRenderQueue = 3600;
	}
	/// <summary>
	/// Needs Init to have stored _rootObject before this runs, since the status panel is handed
	/// that object.
	/// </summary>
	private void Start(){
		CameraRevise.Revise (gameObject.transform.parent.gameObject.GetComponent<UIRoot> ());
		AddStatusPanel();

		// With no friends at all, a content placement for the empty-friends case is requested.
		if(FriendUtil.GetFriendCount() == 0)
		{
			TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.SocialFriendNothing, true, null);
			Debug.Log("SocialMainGUI Start Friend No");
		}
	}

	public static SocialMainGUI GetSocialMainGUI()
	{
		return socialMainGUI;
	}

	/// <summary>
	/// Handler for AccountManager.returnTips, subscribed only while enabled. It ignores kind and
	/// shows the same network message every time; its OK button runs ReturnTipsGo.
	/// </summary>
	private void ReturnTips(AccountManager.ActionRetureKind kind)
	{
		SetOKDinalog(Dialog.ICON_TYPE.Cancel, Localization.Get("ReturnTipsNetworkTitle"), Localization.Get("ReturnTipsNetworkWord"), false, ReturnTipsGo);
	}

	/// <summary>
	/// Opens the tips screen first, then destroys the top-level object of this hierarchy, which
	/// takes this screen with it.
	/// </summary>
	private void ReturnTipsGo()
	{
		//TipsGUIを呼ぶ
		TipsGUI.CreateTipsGui();

		//自信を削除
		Destroy(gameObject.transform.root.gameObject);
	}

	/// <summary>
	/// Builds a one-button alert positioned under this object; action, when given, is passed to the
	/// dialog with the OK label.
	/// </summary>
	private void SetOKDinalog(Dialog.ICON_TYPE type, string title, string ward, bool fireworks = false ,System.Action action = null){

		GameObject Object = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
		
		Dialog.SetDialogPostion(Object, gameObject.transform);
		Object.GetComponent<AlertBt1Dialog>().Initalize(type, title, ward, Dialog.Page_Kind.MAIN, action, true, "OK");
	}

	public void SetGiftMovieDialog(){
		GameObject Object = Instantiate(Resources.Load ("Prefab/Dialog/GiftMovieDialog")) as GameObject;
		
		//設置
		Object.transform.parent = gameObject.transform;
		Object.transform.localScale    = new Vector3(0f, 0f, 0f);
		Object.transform.localRotation = new Quaternion(0,0,0,0);
		
		Object.GetComponent<GiftMovieDialog>().Initalize(Dialog.Page_Kind.Social);

	}

	/// <summary>
	/// The reward dialog uses this screen's particle camera and reports back through
	/// CallbackMovieRewardDialogForGift.
	/// </summary>
	public void SetMovieRewardDialogForGift(int acqCount, MovieRewardDialog.RewardKind rewardKind, int masterId)
	{
		GameObject Object  = Instantiate(Resources.Load ("Prefab/Dialog/MovieRewardDialog")) as  GameObject;
		
		Dialog.SetDialogPostion(Object, gameObject.transform);
		Object.GetComponent<MovieRewardDialog>().SetParticleCamera(particleCamera);
		Object.GetComponent<MovieRewardDialog>().Initalize(acqCount, Dialog.Page_Kind.MAIN, CallbackMovieRewardDialogForGift, rewardKind, masterId);
	}

	/// <summary>
	/// Only a jewel reward plays the jewel animation, but player data is saved for every reward
	/// kind.
	/// </summary>
	private void CallbackMovieRewardDialogForGift(int jewel, MovieRewardDialog.RewardKind rewardKind)
	{
		if(MovieRewardDialog.RewardKind.Jewel == rewardKind)
		{
			SetMovieEndJewelGet(jewel);
		}
		
		// Saving is skipped while the tutorial is running.
		if (!TutorialController.InTutorialNow ()) {
			AccountManager.SendPlayerData(null, AccountManager.PlayerDataSaveMode.Normal);
		}
	}

	private void OnDisable(){
		// Paired with the subscription in OnEnable so the handler is never registered twice across
		// disable and enable cycles.
		AccountManager.returnTips -= ReturnTips;
	}
	private void Update(){
		//アンドロイドの戻るボタン
		AndroidBackButton();
	}

	/// <summary>
	/// Runs on every activation, so the counter and badge are refreshed and any leftover alert text
	/// is cleared each time the screen reappears.
	/// </summary>
	void OnEnable()
	{
		StartCoroutine (DisableNowLoading());
		AccountManager.returnTips += ReturnTips;

		SetFriendCnt();
		SetBadge();
		_alertMsg.text = string.Empty;
	}
	
	private void ChangeTab()
	{
		// Tab and menu names differ: FriendApplication opens FriendRequest and FriendInvite opens
		// AddFriend.
		switch(SocialCategoryTab.selectTab){
		case SocialCategoryTab.TAB.FrinedList: 
			OpenMenu(OpenMenuItem.FriendList);
			// Only the list and application tabs switch the counter's container on; the other tabs
			// leave it as it was.
			friendCnt.transform.parent.parent.gameObject.SetActive(true);
			underAnnounce.text = Localization.Get("SocialFrinedListUnderDescription");
			break;
		case SocialCategoryTab.TAB.FriendSearch: 
			OpenMenu(OpenMenuItem.FriendSearch);
			underAnnounce.text = Localization.Get("SocialFriendSearchUnderDescription");
			break;
		case SocialCategoryTab.TAB.FriendApplication:
			OpenMenu(OpenMenuItem.FriendRequest);
			friendCnt.transform.parent.parent.gameObject.SetActive(true);
			underAnnounce.text = Localization.Get("SocialFriendApplicationUnderDescription");
			break;
		case SocialCategoryTab.TAB.FriendInvite: 
			OpenMenu(OpenMenuItem.AddFriend);
			underAnnounce.text = Localization.Get("SocialFriendInviteUnderDescription");
			break;

		}

		SetFriendCnt();
		SetBadge();
	}

	IEnumerator DisableNowLoading()
	{
		yield return StartCoroutine(NowLoading.DisableNowLoading());
	}

	public void ButtonMessageReceiver(string buttonName)
	{
		switch(buttonName)
		{

		case "close":
		{
			StartCoroutine (Close());
			break;
		}
		case "GiftButton":
		{
			SetGiftMovieDialog();
			break;
		}
		default:
		{
			DebugPlayMode.LogError("ERROR: SocialMainGUI.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
			break;
		}
		}
	}

	/// <summary>
	/// Shows the loading overlay, restores the root screen and removes this one.
	/// </summary>
	private IEnumerator Close()
	{
		yield return StartCoroutine (NowLoading.EnableNowLoading (false));
		_rootObject.SetActive(true);

		// Destroying the parent removes the whole social prefab, not just this component's object.
		Destroy(transform.parent.gameObject);

		// Destroy takes effect at the end of the frame, so waiting here lets UnloadUnusedAssets
		// free this screen's assets.
		yield return new WaitForEndOfFrame();
		yield return Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// After a call exactly one of the four panels is active; a value outside the four cases
	/// changes nothing.
	/// </summary>
	public void OpenMenu(OpenMenuItem menuItem = OpenMenuItem.FriendList)
	{
		openMenuItem = menuItem;
		switch (menuItem)
		{
		case OpenMenuItem.FriendList:
			_friendList.SetActive(true);
			_friendSearch.SetActive(false);
			_friendRequest.SetActive(false);
			_friendAddFriend.SetActive(false);

			break;
			
		case OpenMenuItem.FriendSearch:
			_friendList.SetActive(false);
			_friendSearch.SetActive(true);
			_friendRequest.SetActive(false);
			_friendAddFriend.SetActive(false);

			break;
			
		case OpenMenuItem.FriendRequest:
			_friendList.SetActive(false);
			_friendSearch.SetActive(false);
			_friendRequest.SetActive(true);
			_friendAddFriend.SetActive(false);
			break;
			
		case OpenMenuItem.AddFriend:
			_friendList.SetActive(false);
			_friendSearch.SetActive(false);
			_friendRequest.SetActive(false);
			_friendAddFriend.SetActive(true);
			break;
		}
	}

	public void SetFriendCnt()
	{
		// For example, 12 friends and a level-based maximum of 50 show "12/50".
		friendCnt.text = string.Format ("{0}/{1}", FriendUtil.GetFriendCount(), FriendUtil.GetMaxFriendCount (CalcPlayerLv.CalcLv()));
	}

	public void SetBadge()
	{
		// The badge is shown only on the application tab and only when a new request exists; on
		// any other tab it is hidden.
		bool badgeActive = false;
		switch ( SocialCategoryTab.selectTab )
		{
		case SocialCategoryTab.TAB.FriendApplication:	badgeActive = FriendUtil.ExistsNewFriendRequest();	break;
		}
		_friendRequestBadge.gameObject.transform.parent.gameObject.SetActive(badgeActive);
	}

	/// <summary>
	/// Swaps this screen for the shop on its value tab with the chosen sort, passing the root
	/// object on so the shop can restore it later.
	/// </summary>
	IEnumerator MakeShopPage (SortUI.VALUE_ATTRIBUTE sort)
	{
		yield return StartCoroutine (NowLoading.EnableNowLoading (false));
		GameObject Object = Instantiate (Resources.Load ("Prefab/Shop/Shop")) as GameObject;
		Object.transform.localPosition = Vector3.zero;
		Object.transform.localRotation = Quaternion.identity;
		Object.transform.localScale = Vector3.one;
		Object.GetComponent<ShopGUI> ().Init (CategoryTab.TAB.VALUES, sort, _rootObject.gameObject, false);
		
		Destroy (transform.parent.gameObject);
		
		yield return new WaitForEndOfFrame ();
		yield return Resources.UnloadUnusedAssets ();
	}

	private void CallBackShop(SortUI.VALUE_ATTRIBUTE sort)
	{
		StartCoroutine (MakeShopPage (sort));
	}

	private void SetMovieEndJewelGet(int jewel = 1)
	{
		// For example, jewel 3 shows "+3Jewel".
		refillLabel.text = string.Format("+{0}Jewel", jewel);
		EnergyAnimation();
	}

	/// <summary>
	/// Resets the tween to its start each time, so repeated rewards replay the whole animation.
	/// </summary>
	void EnergyAnimation()
	{
		UITweener tweener = jewelArea.GetComponent<UITweener>();
		tweener.gameObject.SetActive(true);
		tweener.ResetToBeginning();
		tweener.PlayForward();
		
	}

	public void AlertMsgPlay(string msg, string title = null,  Dialog.ICON_TYPE type = Dialog.ICON_TYPE.ClanDefault )
	{
		if(title == null) title = Localization.Get("Confirmation");
		
		SetOKDinalog ( type, title , msg );

	}

	protected void AndroidBackButton(){
		// Escape counts only on Android devices; Backspace stands in for it in the Windows and
		// macOS editors.
		if((Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android) 
			|| (Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor)
			|| (Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor) ){
			// While an active dialog exists under this object, the key does nothing and the screen
			// stays open.
			if((gameObject.GetComponentInChildren<Dialog>() != null)) {
				return;
			}
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
			//閉じる処理
			StartCoroutine(Close());
		}
	}
}

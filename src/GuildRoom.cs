/*
 * Hosts the guild screen: it hides the caller's root object on entry, builds every guild dialog as
 * a child positioned through SetDialogPostion, and restores that root when the room closes. A
 * static instance lets other code reach the room through GetGUI while it exists. For chat,
 * NoAnchorKeyBoardUp records the resting heights of the configured objects, and Update then shifts
 * them by the on-screen keyboard height each frame. While enabled, it listens for
 * AccountManager.returnTips and turns that event into a dialog that leads back to the tips screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GuildRoom : MonoBehaviour
{
		public const string PB_PATH = "Prefab/Guild/GuildRoom";
		/// <summary>
		/// Set in Awake and cleared in OnDestroy only when it still refers to this object.
		/// </summary>
		private static GuildRoom instance;

		/// <summary>
		/// The screen hidden by Initalize; Close reactivates it and MakeShopPage hands it to the
		/// shop.
		/// </summary>
		private GameObject _rootObject;
		[SerializeField]
		private GameObject[] _keyboardUpObject;
		/// <summary>
		/// Filled by NoAnchorKeyBoardUp with one entry per _keyboardUpObject, so ChatCommentUpDown
		/// needs that call first.
		/// </summary>
		private float[] _preKeyboardYPos;
		/// <summary>
		/// Stays false until NoAnchorKeyBoardUp runs, so Update moves nothing before the resting
		/// heights exist.
		/// </summary>
		private bool anchorKeyBoardUpFlag;

	[SerializeField]
	private UIScrollView _chatScrollView;


	public void Initalize ( GuildCategoryTab.TAB catetab, GameObject rootObj )
		{
				GetComponentInChildren<GuildDialog> ().Initialize (catetab);
				_rootObject = rootObj;
				_rootObject.SetActive (false);
		}

		public GameObject notificationArea;
		public UILabel notificationLabel;

		void Awake ()
		{
				instance = this;
				notificationArea.gameObject.SetActive (false);
		}

		// Use this for initialization
		void Start ()
		{
				CameraRevise.Revise (GetComponent<UIRoot> ());
		TapjoyPlacementManager.RequestContent( TapjoyPlacementManager.PlacementTag.ClanOpenInfo , true, null );
		}

		void OnDisable ()
		{
				// Pairs with the subscription in OnEnable so a disabled or destroyed room no
				// longer receives the event.
				AccountManager.returnTips -= ReturnTips;
		}

		// TIPSに返す
		void ReturnTips (AccountManager.ActionRetureKind kind)
		{
				// The kind argument is not used; every notification gives the same network dialog.
				SetOKDialog (Dialog.ICON_TYPE.Cancel , Localization.Get ("ReturnTipsNetworkTitle"), Localization.Get ("ReturnTipsNetworkWord"), ReturnTipsGo);
		}

		private void ReturnTipsGo ()
		{
				TipsGUI.CreateTipsGui ();
				// The room goes away without Close, so the chat connection is not closed here and
				// the hidden root object is not reactivated.
				Destroy (gameObject);
		}




		void Update ()
		{
				// Runs only once NoAnchorKeyBoardUp has stored the resting heights and only while
				// the chat view is active in the hierarchy.
				if (anchorKeyBoardUpFlag && _chatScrollView.gameObject.activeInHierarchy) {
						if (TouchScreenKeyboard.visible) {
								GetGUI ().ChatCommentUpDown (PlatformManager.GetKeyboardSize ());
						} else {
								// Passing 0 puts each object back at its stored height once the
								// keyboard is hidden.
								GetGUI ().ChatCommentUpDown (0);
						}
				}
		}




		public static GuildRoom GetGUI ()
		{
				return instance;
		}

		void OnEnable ()
		{
				AccountManager.returnTips += ReturnTips;
		}



		void OnDestroy ()
		{
				if (instance == this)
						instance = null;
		}

		IEnumerator DisableNowLoading ()
		{
				yield return StartCoroutine (NowLoading.DisableNowLoading (0f));
		}

		public void CloseGuildRoom ()
		{
				StartCoroutine (Close ());

		}

		IEnumerator Close ()
		{
				// The loading overlay stays up for the rest of the teardown.
				yield return StartCoroutine (NowLoading.EnableNowLoading (false, 0f));

				ChatManager.GetChatManager ().Disconnect ();

				// Waits until the chat manager's isWaitDisconnect flag becomes true before the
				// root screen comes back.
				yield return new WaitForDisconnect ();

				_rootObject.SetActive (true);

				// Waits one frame after the root is reactivated, then destroys this room and
				// unloads assets that are no longer referenced.
				yield return null;
				Destroy (gameObject);
				yield return new WaitForEndOfFrame ();
				yield return Resources.UnloadUnusedAssets ();
		}


		// メッセージボックスのダイアログを呼び出す
		public void SetGuildMessageBoxDialog (GameObject _root, int playerId)
		{
				GameObject obj = Instantiate (Resources.Load ("Prefab/Guild/GuildMessageBoxDialog")) as GameObject;
				SetDialogPostion (obj);
				obj.GetComponent<GuildMessageBoxDialog> ().Initalize (_root, Dialog.Page_Kind.GUILD , playerId);
		}

	// ギルド情報のダイアログを呼び出す
	public void SetGuildInfoDialog ( GameObject _root, GuildInfoDialog.Parent_Kind parentKind, bool isJoinGuild, DinosaurLib.GuildBaseInfo guilds, DinosaurLib.GuildSettingParam.GuildTreasureState state, GameObject subRoot = null, DinosaurLib.FriendMessageInfo info = null )
	{
		GameObject obj = Instantiate (Resources.Load ("Prefab/Guild/GuildInfoTreasureDialog")) as GameObject;
		SetDialogPostion (obj);
		
		// When the shown guild is the player's own, its base info is stored in GuildManager before
		// the dialog is built, and the dialog is told which case applies.
		bool isUserGuild = GuildManager.IsUserGuild( guilds.id );
		if( isUserGuild )
		{
			GuildManager.SetGuildBaseInfo( guilds );
		}

		obj.GetComponent<GuildInfoTreasureDialog> ().Initialize ( _root, Dialog.Page_Kind.GUILD, parentKind, isJoinGuild, isUserGuild, guilds, state, subRoot, info );


	}

	// ギルドリクエストのダイアログを呼び出す
	public void SetGuildRequestDialog( Dialog.ICON_TYPE type , string title , string message , Action<bool,string> callBack = null )
	{
		GameObject obj = Instantiate (Resources.Load ("Prefab/Guild/GuildRequestDialog")) as GameObject;
		SetDialogPostion (obj);

		GuildRequestDialog dlg = obj.GetComponent<GuildRequestDialog> ();

		dlg.Initalize ( type, title, message, Dialog.Page_Kind.GUILD, callBack );
	}


		// ギルドプロフィール編集のダイアログを呼び出す
		public void SetGuildEditDialog (GameObject _root)
		{
				GameObject obj = Instantiate (Resources.Load ("Prefab/Guild/GuildEditDialog")) as GameObject;
				SetDialogPostion (obj);
				obj.GetComponent<GuildEditDialog> ().Initalize (_root, Dialog.Page_Kind.GUILD);
		}

		// ギルドメンバーの詳細
		public void SetGuildUserInfoDetailDialog (GameObject _root, int playerId, int guildId , int screenChoosean , bool isJoinGuild )
		{
				GameObject obj = Instantiate (Resources.Load ("Prefab/Guild/GuildUserInfoDetailDialog")) as GameObject;
				SetDialogPostion (obj);
				obj.GetComponent<GuildUserInfoDetailDialog> ().Initalize (_root, Dialog.Page_Kind.GUILD, playerId, guildId , screenChoosean , isJoinGuild );
		}

		// 国家競争ダイアログを呼び出す
		public void SetGuildInfoCardsCountryDialog (GameObject _root, int screenChoosean)
		{
				GameObject obj = Instantiate (Resources.Load ("Prefab/Guild/GuildCountryCodeDialog")) as GameObject;
				SetDialogPostion (obj);
				obj.GetComponent<GuildInfoCardsCountryDialog> ().Initalize (_root, Dialog.Page_Kind.GUILD, screenChoosean);
		}

		// ギルドCoatArmsボードのダイアログを呼び出す
		public void SetGuildCoatArmsDialog ( GameObject _root , Action<int> callBack )
		{
				GameObject obj = Instantiate (Resources.Load ("Prefab/Guild/GuildCoatArmsDialog")) as GameObject;
				SetDialogPostion (obj);
				obj.GetComponent<GuildCoatArmsDialog> ().Initalize (_root, Dialog.Page_Kind.GUILD , callBack );
		}

		// ギルド退会のダイアログを呼び出す
		public void SetKickDialog (Dialog.ICON_TYPE type, string title, string word, Action callBack = null)
		{
				GameObject obj = Instantiate (Resources.Load ("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
				SetDialogPostion (obj);
				UIPanel panel = obj.GetComponent<UIPanel> ();
				// Unlike SetOKDialog, which loads the same prefab, this panel gets an explicit
				// starting render queue of 6500.
				panel.renderQueue = UIPanel.RenderQueue.Explicit;
				panel.startingRenderQueue = 6500;
				obj.GetComponent<AlertBt1Dialog> ().Initalize (type, title, word, Dialog.Page_Kind.GUILD, callBack, true, "OK");
		}


		// ギルドトレジャー宝箱開封ダイアログを呼び出す
		public void SetGuildTreasureOpenDialog (DinosaurLib.MasterGuildTreasureItem[] treasureItems, int level, DinosaurLib.GuildTreasureResultData treasureResultData, Action callBack = null)
		{
				GameObject obj = Instantiate (Resources.Load ("Prefab/Guild/GuildTreasureOpenDialog")) as GameObject;
				SetDialogPostion (obj);

		// The background music is replaced with the clan treasure track before the opening dialog
		// is set up.
		SoundManager.bgmObject.Stop();
		SoundManager.bgmObject.clip = Resources.Load<AudioClip>("Music/bgm_clan_treasure");
		SoundManager.bgmObject.Play();

				obj.GetComponent<GuildTreasureOpenDialog> ().Initalize ( Dialog.Page_Kind.GUILD, treasureItems, level, treasureResultData, callBack);
		}


		// OKダイアログを呼び出す
		public void SetOKDialog (Dialog.ICON_TYPE type, string title, string word, Action callBack = null)
		{
				GameObject obj = Instantiate (Resources.Load ("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
				SetDialogPostion (obj);
				obj.GetComponent<AlertBt1Dialog> ().Initalize (type, title, word, Dialog.Page_Kind.GUILD, callBack, true, "OK");
		}

		// yes no ダイアログを呼び出す
		public void SetYesNoDialog (Dialog.ICON_TYPE type, string title, string word, Action<bool> callBack = null)
		{
				GameObject obj = Instantiate (Resources.Load ("Prefab/AlertDialog/AlertBt2Dialog")) as GameObject;
				SetDialogPostion (obj);
				AlertBt2Dialog dialog = obj.GetComponent<AlertBt2Dialog> ();
				dialog.Initalize (type, title, word, Dialog.Page_Kind.GUILD, null, callBack);
		}

		// ShortageDialog
		public void SetShortageDialog (ShortageDialog.Value type, int needValue)
		{
				GameObject obj = Instantiate (Resources.Load ("Prefab/AlertDialog/ShortageDialog")) as GameObject;
				SetDialogPostion (obj);
				obj.GetComponent<ShortageDialog> ().Initalize (type, needValue, gameObject, Dialog.Page_Kind.GUILD, null);
		}


	/////////////////////////////////////////////////////////////////////////
	///////////////////settting//////////////////////////////////////////////
	// Shopへ戻る
	void CallBackShop (SortUI.VALUE_ATTRIBUTE sort)
	{
		// Leaves the guild room for the shop page, showing the given sort.
		StartCoroutine(MakeShopPage(sort));
	}

	// Shopページ作成
	private IEnumerator MakeShopPage(SortUI.VALUE_ATTRIBUTE sort)
	{
		// The shop is built behind the loading overlay; the guild room is destroyed straight
		// after, and assets no longer referenced are unloaded.
		yield return StartCoroutine(NowLoading.EnableNowLoading(false));

		GameObject go = Instantiate (Resources.Load ("Prefab/Shop/Shop")) as GameObject;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		// The root object hidden when the room opened is passed on to the shop instead of being
		// reactivated here.
		go.GetComponent<ShopGUI>().Init (CategoryTab.TAB.VALUES , sort , _rootObject.gameObject, false);
		
		Destroy(gameObject);

		yield return new WaitForEndOfFrame();
		yield return Resources.UnloadUnusedAssets();
	}
	
	// 画面の位置を設定する
	private void SetDialogPostion (GameObject setObject)
	{
		// Each dialog becomes a child of the room with scale zero and local z of 10.
		setObject.transform.parent = transform;
		setObject.transform.localScale = new Vector3 (0, 0, 0);
		setObject.transform.localRotation = new Quaternion (0, 0, 0, 0);
		setObject.transform.localPosition = new Vector3 (0, 0, 10);
	}


		/// <summary>
		/// Sets each object's y to its stored resting y plus height, keeping x and z. For example,
		/// a resting y of -200 with a keyboard height of 300 gives 100, and a later height of 0
		/// returns it to -200.
		/// </summary>
		public void ChatCommentUpDown (int height)
		{
				for (int i = 0; i < _keyboardUpObject.Length; i++) {
						float setHeight = _preKeyboardYPos [i] + height;
						_keyboardUpObject [i].gameObject.transform.localPosition = new Vector3 (_keyboardUpObject [i].gameObject.transform.localPosition.x, setHeight, _keyboardUpObject [i].gameObject.transform.localPosition.z);
				}
		}

		/// <summary>
		/// Must run before keyboard tracking: it records each object's current y, clears the edge
		/// anchors on the object's sprite and on every child's panel and sprite, disables child
		/// UIAnchor components, and only then sets the flag that Update checks.
		/// </summary>
		public void NoAnchorKeyBoardUp ()
		{
				UISprite sprite = null;
				UIPanel panel = null;
				int length = _keyboardUpObject.Length;
				_preKeyboardYPos = new float[length];
				int count = 0;
				foreach (GameObject obj in _keyboardUpObject) {
						_preKeyboardYPos [count] = obj.gameObject.transform.localPosition.y;
						count++;
						sprite = obj.GetComponent<UISprite> ();
						if (sprite != null) {
								// The four anchors are cleared because a sprite still anchored
								// would keep being placed by its anchors, not by the y that
								// ChatCommentUpDown writes.
								sprite.leftAnchor = new UIRect.AnchorPoint ();
								sprite.rightAnchor = new UIRect.AnchorPoint ();
								sprite.bottomAnchor = new UIRect.AnchorPoint ();
								sprite.topAnchor = new UIRect.AnchorPoint ();
						}

						// Children are taken with GetChildren(true); each child's panel and sprite
						// also get ResetAnchors and UpdateAnchors after clearing.
						GameObject[] children = obj.GetChildren (true);
						foreach (GameObject child in children) {

								panel = child.GetComponent<UIPanel> ();
								if (panel != null) {
										panel.leftAnchor = new UIRect.AnchorPoint ();
										panel.rightAnchor = new UIRect.AnchorPoint ();
										panel.bottomAnchor = new UIRect.AnchorPoint ();
										panel.topAnchor = new UIRect.AnchorPoint ();
										panel.ResetAnchors ();
										panel.UpdateAnchors ();
								}
								sprite = child.GetComponent<UISprite> ();
								if (sprite != null) {
										sprite.leftAnchor = new UIRect.AnchorPoint ();
										sprite.rightAnchor = new UIRect.AnchorPoint ();
										sprite.bottomAnchor = new UIRect.AnchorPoint ();
										sprite.topAnchor = new UIRect.AnchorPoint ();
										sprite.ResetAnchors ();
										sprite.UpdateAnchors ();
								}
								UIAnchor anchor = child.GetComponent<UIAnchor> ();
								if (anchor != null) {
										anchor.enabled = false;
								}
						}
				}
				anchorKeyBoardUpFlag = true;
		}

		public void NotificationAnimation (string message)
		{
				// Shows the message and restarts the area's tween from the beginning, so a new
				// notification replays the animation even if the last one was still playing.
				notificationLabel.text = message;
				UITweener tweener = notificationArea.GetComponent<UITweener> ();
				tweener.gameObject.SetActive (true);
				tweener.ResetToBeginning ();
				tweener.PlayForward ();
		}


	// WaitForDisconnect
	public class WaitForDisconnect : CustomYieldInstruction {

		// 続けるか
		public override bool keepWaiting{
			get{
				// keepWaiting is true while the flag is false, so the coroutine resumes on the
				// first frame the flag reads true.
				return !ChatManager.GetChatManager().isWaitDisconnect;
			}
		}
	}
}

/*
 * Drives the battle pause menu as a single scene-wide instance that hides itself in Start and is
 * shown again by the static Initalize or ReMenuOpen. Initalize resets the give-up dialog and the
 * stage progress bar, then shows the button area. Button names arrive as strings in
 * ButtonMessageReceiver, which either switches between the button area and the acquired-items
 * area, opens the give-up dialog, or hands off to Help or the option screen and hides itself. The
 * close button and the back key share the same two-step behaviour, which depends on menuKind.
 */
using UnityEngine;

namespace Battle
{
	public class Menu : MonoBehaviour
	{
		/// <summary>
		/// Assigned in Awake, and every static method reaches the menu through it, so they can only
		/// run after Awake.
		/// </summary>
		public static Menu instance;
		public UISprite close;

		public GameObject gameOverDialog;
		
		public GameObject bottomRight;
		private UIAnchor _bottomRightAnchor;
		private const string BOTTOM_RIGHT_ANCHOR_PATH = "bottomRight";
		
		private UIAnchor _topLeftAnchor;
		private const string TOP_LEFT_ANCHOR_PATH = "topLeft";
		
		public StageInfoProgress stageInfoProgress;

		public GameObject _menuButtonArea;
		public  GameObject _getInfoArea;
	
		public MenuKind menuKind;
		public enum MenuKind
		{
			OpenMenu,
			OpenHelp,
			OpenGetInfo,
		}
		public UILabel title;
		/// <summary>
		/// Indexed by (int)MenuKind in SetTitle, so the entries must stay in enum order: OpenMenu
		/// uses index 0 and OpenGetInfo uses index 2.
		/// </summary>
		private static readonly string[] MenuTitle = new string[]
		{
			"BattleMene",
			"BattleMeneHelp",
			"BattleMeneItemsAcquired",
		};

		void Awake()
		{
			instance = this;
			
			// Both named children must exist directly under this object, or the lookup fails when
			// the menu wakes.
			GameObject obj = gameObject.transform.Find(BOTTOM_RIGHT_ANCHOR_PATH).gameObject;
			_bottomRightAnchor = obj.GetComponent<UIAnchor>();
			
			obj = gameObject.transform.Find(TOP_LEFT_ANCHOR_PATH).gameObject;
			_topLeftAnchor = obj.GetComponent<UIAnchor>();
		}

		void Start()
		{
			// The menu starts hidden and stays hidden until Initalize or ReMenuOpen activates it.
			gameObject.SetActive(false);
			_bottomRightAnchor.enabled = true;
			_topLeftAnchor.enabled = true;
		}

		void Update()
		{
			AndroidBackButton();
		}
		
		public static void Initalize(int totalStage,int areaNo,int nowStage)
		{
			instance.gameObject.SetActive(true);
			instance.gameOverDialog.SetActive(false);
			// No action is passed: the menu's bar calls nothing when it finishes filling.
			instance.stageInfoProgress.Initialize(totalStage, areaNo, null);
			instance.stageInfoProgress.SetNowStage(nowStage, false);
			instance.stageInfoProgress.Show();

			instance.menuKind = MenuKind.OpenMenu;
			instance.UpDateMenuActive(instance.menuKind);
		}
		
		/// <summary>
		/// Only reactivates the menu and restores the close sprite; menuKind, the areas, the dialog
		/// and the progress bar keep their previous state, unlike in Initalize.
		/// </summary>
		public static void ReMenuOpen()
		{
			instance.gameObject.SetActive(true);
			instance.close.spriteName = "Btn_Battle_Adv_Close";
		}

		public void ButtonMessageReceiver(string buttonName)
		{
			switch (buttonName) {
			case "get":
				menuKind = MenuKind.OpenGetInfo; 
				UpDateMenuActive(menuKind);
			
				GetInfo.Initalize();
				close.spriteName = "Btn_Battle_Adv_Back";
				break;

			case "giveup":
				// Opens the confirmation, whose answers arrive here as "giveupYes" or "giveupNo".
				gameOverDialog.SetActive(true);
				break;
			
			case "giveupYes":
				Manager.GiveUp(false);
				break;
			
			case "giveupNo":
				gameOverDialog.SetActive(false);
				break;
			
			case "help":
				Help.Initalize();
				// The menu hides while Help or the option screen covers it.
				instance.gameObject.SetActive(false);
				break;
	
			case "option":
				OptionUIManager.Initalize();
				instance.gameObject.SetActive(false);
				break;
			
			case "close":
				// From the acquired-items view, close goes back to the button area. From the
				// button area, it hides the menu. It has no effect in OpenHelp.
				switch (menuKind)
				{
					case MenuKind.OpenMenu:
						instance.gameObject.SetActive(false); 
						break;
					
					case MenuKind.OpenGetInfo:
						menuKind = MenuKind.OpenMenu; 
						UpDateMenuActive(menuKind);
						break;
				}
				break;
			}
		}

		private void UpDateMenuActive(MenuKind kind)
		{
			switch (kind)
			{
				case MenuKind.OpenMenu:
					_menuButtonArea.SetActive(true);
					_getInfoArea.SetActive(false);
					// Restores the close sprite that the "get" case swapped to the back sprite.
					instance.close.spriteName = "Btn_Battle_Adv_Close";
					break;
				case MenuKind.OpenGetInfo:
					_getInfoArea.SetActive(true);
					_menuButtonArea.SetActive(false);
					break;
			}

			SetTitle(kind);
		}

		private void SetTitle(MenuKind kind)
		{
			title.text = Localization.Get(MenuTitle[(int) kind]);
		}
		
		protected void AndroidBackButton()
		{
			// Escape or Backspaceでもどる
				if ((Input.GetKeyDown (KeyCode.Escape) && Application.platform == RuntimePlatform.Android) ||
				    (Input.GetKeyDown (KeyCode.Backspace) && (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor))){
					// The back key is ignored while the give-up dialog is open, so that dialog can
					// only be answered with its own buttons.
					if (gameOverDialog.gameObject.activeSelf)
					{
						return;
					}
					SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT, false, 1f, false);
					// This repeats the "close" button's two-step back behaviour and adds a select
					// sound.
					switch (menuKind)
					{
						case MenuKind.OpenMenu:
							instance.gameObject.SetActive(false); 
							break;
						
						case MenuKind.OpenGetInfo:
							menuKind = MenuKind.OpenMenu; 
							UpDateMenuActive(menuKind);
							break;
					}
						
				}
			}
		
	}
}

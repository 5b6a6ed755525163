/*
 * Shows the battle help panel with a language-specific correlation diagram. Awake caches the
 * top-left anchor and sets the sprite, and Start publishes the static instance and hides the
 * panel. Initalize shows the panel again, and the close button or back key hides it and reopens
 * the menu.
 */
using UnityEngine;
using DinosaurLib;

namespace Battle
{
	public class Help : MonoBehaviour
	{
		public static Help insatacne;
		UIAnchor _topLeftAnchor;

		const string TOP_LEFT_ANCHOR_PATH = "topLeft";

		[SerializeField]
		UISprite correlationDiagram;

		void Awake()
		{
			GameObject topLeftObj = transform.Find(TOP_LEFT_ANCHOR_PATH).gameObject;
			_topLeftAnchor = topLeftObj.GetComponent<UIAnchor>();

			correlationDiagram.spriteName = Util.SetImageLanguage("Icon_Battle_Help_CorrelationDiagram");

			correlationDiagram.MakePixelPerfect();
		}

		void Start()
		{
			// Initalize goes through this static, so calling it before Start has run leaves it
			// null.
			insatacne = this;
			// Update runs only while the object is active, so the back key is checked only while
			// the panel is shown.
			gameObject.SetActive(false);
			_topLeftAnchor.enabled = true;
		}

		void Update()
		{
			AndroidBackButton();
		}

		#region publicnメソッド
		/// <summary>
		/// ヘルプの初期化
		/// </summary>
		public static void Initalize()
		{
			insatacne.gameObject.SetActive(true);
		}
		#endregion

		#region イベントレシーバー
		public void ButtonMessageReceiver( string buttonName )
		{
			switch( buttonName )
			{
			case "close":
				gameObject.SetActive(false);
				Menu.ReMenuOpen();
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// AndroidのBackボタンを押したときの処理
		/// </summary>
		protected void AndroidBackButton()
		{
			// The back action comes from Escape on Android, or Backspace in the Windows or macOS
			// editor.
			if( ( Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android )
				|| ( Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor )
				|| ( Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor ) )
			{
				SoundManager.PlaySE( SoundManager.SE_TYPE.OBJECT_SELECT );
				gameObject.SetActive(false);
				Menu.ReMenuOpen();
			}
		}
		#endregion
	}
}

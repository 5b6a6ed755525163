/*
 * Runs the battle option panel, which pairs On/Off buttons for five settings. The static instance
 * is assigned in Start, so Initalize and OnActive work only once Start has run. The skill,
 * battle-animation and stage-background flags are saved through Battle.Option, and the BGM and SE
 * flags through the top-level Option. Each button press stores one setting, and then SetButton
 * reads all five back and repaints every pair.
 */
using UnityEngine;

namespace Battle
{
	public class OptionUIManager : MonoBehaviour
	{

		/// <summary>
		/// Each array is an On/Off pair: index 0 is the On button and index 1 the Off button, and
		/// the orange sprite marks the current choice.
		/// </summary>
		public UISprite[] skill;
		public UISprite[] buttle;
		public UISprite[] stage;
		public UISprite[] bgm;
		public UISprite[] se;
		
		public static OptionUIManager instance;
		
		private UIAnchor _topLeftAnchor;
		private const string TOP_LEFT_ANCHOR_PATH = "topLeft";
		
		public const string ON_SPRITE_NAME = "Btn_Battle_Slice_Orange1";
		public const string OFF_SPRITE_NAME = "Btn_Battle_Slice_Gray1";

		void Awake()
		{
			GameObject obj = gameObject.transform.Find(TOP_LEFT_ANCHOR_PATH).gameObject;
			_topLeftAnchor = obj.GetComponent<UIAnchor>();
		}

		public void OnActive()
		{
			instance.gameObject.SetActive(true);
		}

		void Start()
		{
			instance = this;
			// The panel starts hidden, but its buttons are already painted from the saved
			// settings.
			gameObject.SetActive(false);
			_topLeftAnchor.enabled = true;
			SetButton();
		}
		
		public static void Initalize()
		{
			instance.gameObject.SetActive(true);
		}

		private static void SetButtonSprite(UISprite[] sprite, bool on)
		{
			// For example, on=true paints [0] orange and [1] gray, and on=false swaps them, so
			// each array needs at least two elements.
			sprite[0].spriteName = on ? ON_SPRITE_NAME : OFF_SPRITE_NAME;
			sprite[1].spriteName = on ? OFF_SPRITE_NAME : ON_SPRITE_NAME;
		}
		
		private void SetButton()
		{
			SetButtonSprite(buttle,Option.GetOption(Option.BUTTLE_EFFECT.BUTTLE));
			SetButtonSprite(skill,Option.GetOption(Option.BUTTLE_EFFECT.SKILL));
			SetButtonSprite(stage,Option.GetOption(Option.BUTTLE_EFFECT.STAGE));
			// global:: picks the top-level Option for the sound settings instead of Battle.Option
			// in this namespace.
			SetButtonSprite(bgm,global::Option.GetOption(global::Option.OPTION_TYPE.BGM_ENABLED));
			SetButtonSprite(se,global::Option.GetOption(global::Option.OPTION_TYPE.SE_ENABLED));
		}

		public void ButtonMessageReceiver(string buttonName)
		{
			switch (buttonName)
			{
				case "BattleOn":
					Option.SetOption(Option.BUTTLE_EFFECT.BUTTLE,true);
					break;
				
				case "BattleOff":
					Option.SetOption(Option.BUTTLE_EFFECT.BUTTLE,false);
					break;
				
				case "BgOn":
					Option.SetOption(Option.BUTTLE_EFFECT.STAGE,true);
					break;
				
				case "BgOff":
					Option.SetOption(Option.BUTTLE_EFFECT.STAGE,false);
					break;
				
				case "SkillOn":
					Option.SetOption(Option.BUTTLE_EFFECT.SKILL,true);
					break;
				
				case "SkillOff":
					Option.SetOption(Option.BUTTLE_EFFECT.SKILL,false);
					break;
				
				case "bgmOn":
					global::Option.SetOption(global::Option.OPTION_TYPE.BGM_ENABLED, true);
					break;
				
				case "bgmOff":
					global::Option.SetOption(global::Option.OPTION_TYPE.BGM_ENABLED, false);
					break;
				
				case "seOn":
					global::Option.SetOption(global::Option.OPTION_TYPE.SE_ENABLED, true);
					break;
					
				case "seOff":
					global::Option.SetOption(global::Option.OPTION_TYPE.SE_ENABLED, false);
					break;
				
				case "close":
					instance.gameObject.SetActive(false);
					// "close" and unknown names return early, so SetButton is skipped and nothing
					// changes.
					return;

				default:
					return;
			}

			// All five pairs are repainted from stored values, not only the one just pressed, so
			// the sprites always reflect what was saved.
			SetButton();
		}
	}
}

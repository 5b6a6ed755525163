/*
 * Toggles one stored on/off option per button. The GameObject's name picks the Option entry, and
 * Init reads that entry into _active and shows the matching sprite, so the type must be resolved
 * first. Each click flips the entry, saves it, redraws the sprite and passes the new state to the
 * MainSettingUI on _root.
 */
using UnityEngine;

public class OptionButton : ButtonBase
{
	public enum ButtonStatus
	{
		OFF,
		ON
	}

	bool _active;

	public Option.OPTION_TYPE type;

  //画像設定はstart
  protected readonly string[] BTN_NAME =
    new string[]{
      "Btn_Cmm_Slice_Gray2",//OFF
      "Btn_Cmm_Slice_Orange5"//ON
    };

  void Start ()
  {
    Init();
  }
  void OnClick ()
  {
    // Clicks are ignored while ActionManager.action is true, so then no option changes and no
    // sound plays.
    if (ActionManager.action == true) {
      return;
    }
		ChangeActive ();
		SoundManager.PlaySE( SoundManager.SE_TYPE.OBJECT_SELECT);
  }
	void Init() {
    CheakType ();
		CheckONOFF ();
    SetButtonImage ();
	}

	/// <summary>
	/// An unmatched name only logs an error and leaves type at whatever the serialized field
	/// already held.
	/// </summary>
	void CheakType() {
		switch (this.name) {
		case "Gift":
			type = Option.OPTION_TYPE.GIFT_NOTIFICATION_ENABLED;
			break;
		case "Explore":
			type = Option.OPTION_TYPE.EXPLORE_NOTIFICATION_ENABLED;
			break;
		case "Eggs":
			type = Option.OPTION_TYPE.EGGS_NOTIFICATION_ENABLED;
			break;
		case "Habitats":
			type = Option.OPTION_TYPE.HABITATS_NOTIFICATION_ENABLED;
			break;
		case "Breed":
			type = Option.OPTION_TYPE.BREED_NOTIFICATION_ENABLED;
			break;
		case "Music":
			type = Option.OPTION_TYPE.BGM_ENABLED;
			break;
		case "SE":
			type = Option.OPTION_TYPE.SE_ENABLED;
			break;
		default:
			DebugPlayMode.LogError("Can't find Settings");
			break;
		}
	}

	void CheckONOFF() {
		_active = Option.GetOption (type);
	}

	void SetButtonImage ()
	{
		UISprite uiSprite = this.GetComponent<UISprite> ();
		if (_active) {
			uiSprite.spriteName = BTN_NAME [1];
		} else {
			uiSprite.spriteName = BTN_NAME [0];
		}
	}

	void ChangeActive ()
	{
		// The flipped value is saved through Option.SetOption before the sprite and player
		// settings are updated, so anything reading the option afterwards sees the new state.
		_active = !_active;
		Option.SetOption (type, _active);

		SetButtonImage ();
		//プレイヤー設定
    _root.GetComponent<MainSettingUI>().SetPlayerSettings(this.name, _active);
  }
  //色の設定updateMode
  void ChangeColor (bool isDown)
  {
    // imageColor is indexed in the order of these widgets, so it needs at least as many entries as
    // there are child widgets. An inactive button applies pushColor one extra time in both the
    // pressed and released state.
    UIWidget[] widgets = this.GetComponentsInChildren<UIWidget> ();
    if (_active) {
      int index = 0;
      foreach (UIWidget w in widgets) {
        if (isDown) {
          w.color = imageColor [index] * pushColor;
        } else {
          w.color = imageColor [index] * normalColor;
        }
        index++;
			}
		} else {
      int index = 0;
      foreach (UIWidget w in widgets) {
        if (isDown) {
          w.color = imageColor [index] * pushColor * pushColor;
        } else {
          w.color = imageColor [index] * pushColor;
        }
        index++;
			}

		}
  }
}

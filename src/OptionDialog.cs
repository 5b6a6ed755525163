/*
 * Sets up the options dialog for the current platform and applies toggled settings. Notification
 * options are copied into the player data as 1 or 0, the music option mutes or unmutes the BGM
 * source, and button messages open the logout flow or the Facebook page. Initalize hides the
 * logout section and the player ID label when PlatformManager reports no social platform.
 */
using UnityEngine;
using System.Collections;

public class OptionDialog : Dialog
{
  public GameObject logoutRoot;
  public UILabel playerId;

  public UILabel[] notificationLabel;
  private const int NOTIFICATION_LABEL_SIZE = 110;
  public UILabel[] bgmLabel;
  private const int BGM_LABEL_SIZE = 155;

  public void Initalize()
  {
    SetAnchorCamera(Page_Kind.MAIN);

    if (!PlatformManager.UsedSocial())
    {
      logoutRoot.SetActive( false);
    }
    if (PlatformManager.UsedSocial())
    {
      playerId.text = "YOUR ID:"+DinosaurLib.DApiReceiverData.playerData.playerNo;
    }
    else
    {
      playerId.enabled = false;
    }
    StartCoroutine(SetButtonLabelSize());
  }
  IEnumerator SetButtonLabelSize()
  {
    // yield return 0 resumes the coroutine on the next frame, so the label loops run after this
    // frame's setup.
    yield return 0;
    foreach (UILabel label in notificationLabel)
    {
    }
    foreach (UILabel label in bgmLabel)
    {
    }
  }


  //playerdataの設定変更
  public void SetPlayerSettings(string settingName,bool on)
	{
		AudioSource audio;

    switch (settingName)
		{
		case "Gift":
			// Each notification case reads Option.GetOption rather than the on argument, so the
			// option must already be saved when this is called.
			DinosaurLib.DApiReceiverData.playerData.playerNotification.gift = Option.GetOption(Option.OPTION_TYPE.GIFT_NOTIFICATION_ENABLED) == true ? 1 : 0;
			break;
		case "Explore":
			DinosaurLib.DApiReceiverData.playerData.playerNotification.explore = Option.GetOption(Option.OPTION_TYPE.EXPLORE_NOTIFICATION_ENABLED) == true ? 1 : 0;
			break;
		case "Eggs":
			DinosaurLib.DApiReceiverData.playerData.playerNotification.eggs = Option.GetOption(Option.OPTION_TYPE.EGGS_NOTIFICATION_ENABLED) == true ? 1 : 0;
			break;
		case "Habitats":
			DinosaurLib.DApiReceiverData.playerData.playerNotification.habitats = Option.GetOption(Option.OPTION_TYPE.HABITATS_NOTIFICATION_ENABLED) == true ? 1 : 0;
			break;
		case "Breed":
			DinosaurLib.DApiReceiverData.playerData.playerNotification.breed = Option.GetOption(Option.OPTION_TYPE.BREED_NOTIFICATION_ENABLED) == true ? 1 : 0;
			break;

		case "Music":
			// The BGM source is looked up by the object name BGMObject on every call and is muted
			// whenever the BGM option is off.
			audio = GameObject.Find("BGMObject").GetComponent<AudioSource>();
			audio.mute = !Option.GetOption(Option.OPTION_TYPE.BGM_ENABLED);
			break;
		case "SE":
			break;

		default:
      DebugPlayMode.LogError("Can't find Settings");
      break;
		}
  }

  void ButtonMessageReceiver( string buttonName)
  {
    // Button messages are dropped while BusyDialog reports true.
    if (BusyDialog())
    {
      return;
    }
    switch ( buttonName)
    {
    case "logout":
      MakeStartLogoutDialog();
      break;
      
    case "facebook":
      PlatformManager.OpenFBPage();
      break;
    }
	}

  void MakeStartLogoutDialog()
  {
  // The logout coroutine is started on MainGUI, so its run is tied to MainGUI rather than to this
  // dialog.
  MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SetLogoutDialog());
  }
}

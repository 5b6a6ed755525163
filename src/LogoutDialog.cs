/*
 * Asks the user to confirm logout, checks the network, sends the logout through AccountManager and
 * reacts to the result. The sendData flag blocks further button presses once OK starts the
 * sequence. A failed network check leaves SendLogout hooked to NetworkChecker.tryAgainEvent, so a
 * retry resumes it.
 */
using DinosaurLib;
using UnityEngine;

public class LogoutDialog : AlertBt2Dialog
{
	private bool sendData;

	private const string LOGOUT_FINISH_TITLE = "Finish";

	public const string PREFAB_PATH = "Prefab/AlertDialog/LogoutDialog";

	public void Initalize()
	{
		SetAnchorCamera(Dialog.Page_Kind.BATTLE);
		SetParame();
	}

	private void SetParame()
	{
		_title.text = Localization.Get("LogoutTitle");
		_word.text = Localization.Get("LogoutText");
	}

	private void ButtonMessageReceiver(string buttonName)
	{
		if (sendData)
		{
			return;
		}
		if (Dialog.BusyDialog())
		{
			return;
		}
		switch (buttonName)
		{
		case "OKButton":
			CheckNetwork();
			break;
		case "NoButton":
			CloseDialog(true);
			break;
		}
	}

	private void CheckNetwork()
	{
		// Set before the network check so repeated taps during the request are ignored; nothing in
		// this class clears it.
		sendData = true;
		// Hooked before the check so a retry from the network alert reaches SendLogout, which
		// unhooks itself.
		NetworkChecker.tryAgainEvent += SendLogout;
		if (NetworkChecker.CheckNetwork())
		{
			SendLogout();
		}
		else
		{
			NetworkChecker.AppearAlertView();
		}
	}

	private void SendLogout()
	{
		NetworkChecker.tryAgainEvent -= SendLogout;
		// Subscribes before calling Logout so the result is not missed.
		AccountManager.logoutEvent += LogoutReceiver;
		AccountManager.Logout();
	}

	private void LogoutReceiver(DApiAccessResult result)
	{
		if (result.code == DApiAccessResult.EnumResult.RECEV_OK)
		{
			MainSettingUI.instance.SetLogoutFinishDialog(Localization.Get("LogoutFinishTitle"), string.Format(Localization.Get("LogoutFinishText"), Util.GetOtherOsString()));
			CloseDialog(true);
			AccountManager.already = false;
		}
		else
		{
			// On failure, a database error alert is shown, routed to this object's
			// DBConnectionReceiver, and an application quit is registered.
			TipsGUI.dbError = true;
			PlatformManager.DBErrorAlert(base.gameObject.name, "DBConnectionReceiver");
			AccountManager.accountManager.RegistApplicationQuit();
		}
		// Unhooked on both outcomes, so each logout result is handled once.
		AccountManager.logoutEvent -= LogoutReceiver;
	}
}

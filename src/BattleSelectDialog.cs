/*
 * Shows the choice between a league battle and an attack. The league button is disabled in
 * Initalize when the player is below level 8 or no league info has been received. Update then
 * re-checks it every frame against the league's begin and end times. Each button opens its page
 * and closes this dialog.
 */
using System;
using UnityEngine;

public class BattleSelectDialog : Dialog
{
	public const string PB_PATH = "Prefab/Dialog/BattleSelectDialog";

	/// <summary>
	/// Compared with CalcPlayerLv.CalcLv(); level 7 disables the league button and level 8 passes.
	/// </summary>
	private const int LEAGUE_MIN_LEVEL = 8;

	[SerializeField]
	private GameObject _leagueBtn;

	[SerializeField]
	private GameObject _attackBtn;


	/// <summary>
	/// Set by LeagueEntryCheck; Update re-enables the league button only when this is true.
	/// </summary>
	bool isEntry;


	public void Initalize()
	{
		this.SetAnchorCamera(Page_Kind.MAIN, null);

		LeagueEntryCheck();
	}

	void Update()
	{
		LeagueEntryCheckForUpdate();
	}

	private void LeagueEntryCheck()
	{
		isEntry = true;

		if (CalcPlayerLv.CalcLv() < BattleSelectDialog.LEAGUE_MIN_LEVEL ){
			isEntry = false;
		}else if(DinosaurLib.DApiReceiverData.leagueInfo == null || DinosaurLib.DApiReceiverData.leagueInfo.infoBase == null){
			isEntry = false;
		}

		if(!isEntry){
			_leagueBtn.GetComponent<Collider>().enabled = false;

			// ChangeColor receives true when the button is disabled and false when it is
			// re-enabled.
			_leagueBtn.SendMessage("ChangeColor",true);
		}
	}

	private void LeagueEntryCheckForUpdate()
	{
		if (DinosaurLib.DApiReceiverData.leagueInfo != null && DinosaurLib.DApiReceiverData.leagueInfo.infoBase != null) {
			DateTime nowTime	= DinoDateTime.GetDinosaurPstTime();
			DateTime beginTime	= DinosaurLib.DApiReceiverData.leagueInfo.infoBase.beginDatetime;
			DateTime endTime	= DinosaurLib.DApiReceiverData.leagueInfo.infoBase.endDatetime;

			// The collider's enabled flag serves as the current state, so the collider and colour
			// change only on a transition, not every frame.
			if(nowTime < beginTime || endTime < nowTime ){
				if(_leagueBtn.GetComponent<Collider>().enabled){
					_leagueBtn.GetComponent<Collider>().enabled = false;
					_leagueBtn.SendMessage("ChangeColor",true);
				}
			}else{
				if(isEntry && !_leagueBtn.GetComponent<Collider>().enabled){
					_leagueBtn.GetComponent<Collider>().enabled = true;	
					_leagueBtn.SendMessage("ChangeColor",false);
				}
			}
		}
	}

	void ButtonMessageReceiver(string val)
	{
		if (BusyDialog ()) {
			return;
		}

		switch (val) {
		case "Close":
			if (TutorialController.InTutorialNow ()) {
				return;
			}
			CloseDialog(true, true);
			break;
			
		case "LeagueBtn":
			if (TutorialController.InTutorialNow ()) {
				return;
			}
			MainGUI.GetMainGUI ().OpenLeagueBattlePage ();

			CloseDialog (false, true);

			break;

		// Unlike Close and LeagueBtn, this works during the tutorial.
		case "AttackBtn":
			MainGUI.GetMainGUI ().OpenAdventurePage ();
				
			CloseDialog (false, true);
			break;

		}
	}

	/// <summary>
	/// The back key closes the dialog even during the tutorial, unlike the Close button.
	/// </summary>
	protected override void AndroidBackButton()
	{
		if ((Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android) ||
		    (Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.Android) ||
		    (Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor))
		{
			CloseDialog(true, true);
		}
	}
}

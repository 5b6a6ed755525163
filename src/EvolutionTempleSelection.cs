/*
 * Builds the action buttons for the evolution temple and handles their clicks. MakeButton picks
 * buttons from the temple's status and its evolution flag, and names each GameObject with the
 * string that ButtonMessageReceiver switches on. Every handled click first passes the busy-dialog
 * check and then TutorialAction, which refuses it while a tutorial is running.
 */
using System;
using UnityEngine;
using DinosaurLib;

public class EvolutionTempleSelection : MainSelection {

	public EvolutionTemple _evolutionTemple;

	public void Initalize(EvolutionTemple selection) {
		_evolutionTemple = selection;
		SetTitle(_evolutionTemple.cMaster.name);
		MakeButton();
	}

  void MakeButton() {
		GameObject baseObj = Resources.Load(buttonPrefabPath) as GameObject;
		GameObject obj;
    // Status 2 gives info, hint, and then either an evolution button (when the evolution flag is
    // 1) or a finish button timed by the result dinosaur's evolving time. Any other status gets
    // only a finish button timed by the temple's build time.
    if (_evolutionTemple.cData.status == 2) { 
		//info
		obj = Instantiate(baseObj) as GameObject;
		SetButtonImage(obj,_prefab,"Icon_Sim_Main_ObjectInfo",false,false);
		obj.name = "info";
		SetButtonName(obj, Localization.Get("MainPageInfoButton"));
		SetButtonPostion(obj, _buttonNo);

		//evolveHint
		obj = Instantiate(baseObj) as GameObject;
		SetButtonImage(obj,_prefab,"Icon_Sim_Main_ObjectBreedingHint",false,false);
		obj.name = "evolveHint";
		SetButtonName(obj, Localization.Get("MainEvoHint"));
		SetButtonPostion(obj, _buttonNo);

	    if (_evolutionTemple.cData.evolution == 1) {
				//evolution
				obj = Instantiate(baseObj) as GameObject;
				SetButtonImage(obj,_prefab,"Icon_Sim_Main_ObjectEvolution",false,false);
				obj.name = "evolution";
				SetButtonName(obj, Localization.Get("MainPageEvolutionButton"));
				SetButtonPostion(obj, _buttonNo);
	    } else {
				//finish
				obj = Instantiate(baseObj) as GameObject;
				SetButtonImage(obj,_prefab,"Icon_Sim_Main_ObjectSpeedUP",false,false);
				obj.name = "finish";
				SetButtonName(obj, Localization.Get("MainPageFinishButton"));
				SetButtonPostion(obj, _buttonNo);
	    // dinosaurMasters is indexed by the master id minus one, so id 5 reads element 4.
	    SetUpFinishButton(obj, DApiReceiverData.dinosaurMasters[_evolutionTemple.cData.resultDinosaurMasId - 1].evolvingTime,
	                      _evolutionTemple.cData.evolutionBeginDateTime, 0);
	    }
    } else {
			//finish
			obj = Instantiate(baseObj) as GameObject;
			SetButtonImage(obj,_prefab,"Icon_Sim_Main_ObjectSpeedUP",false,false);
			obj.name = "finish";
			SetButtonName(obj, Localization.Get("MainPageFinishButton"));
			SetButtonPostion(obj, _buttonNo);
      SetUpFinishButton(obj, _evolutionTemple.cMaster.buildTime, _evolutionTemple.cData.buildBeginDateTime, 0);
    }
	}

	void ButtonMessageReceiver(string buttonName) {
		if (Dialog.BusyDialog ()) {
			return;
		}
		switch(buttonName) {
				case "move":
						break;
				case "info":
						if(!TutorialAction(Button_Kind.Other))
							return;
			          MainGUI.GetMainGUI().SetInfoDialog(_evolutionTemple.cMaster, 0);
						break;
				case "evolveHint":
						if(!TutorialAction(Button_Kind.Other))
							return;
						// The busy flag is set before the hint coroutine starts, so further clicks
						// return at the BusyDialog check for as long as it stays set.
						Dialog.SetBusy (true);
			      MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SetBreedingHintDialog(SortUI.DINOSAUR_ATTRIBUTE.FIRE));
						break;
				case "evolution":
						if(!TutorialAction(Button_Kind.Evolution))
							return;
						MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SetEvolutionTemplePage(_evolutionTemple));
						break;

				case "finish":
						if(!TutorialAction(Button_Kind.Finish))
							return;
						// speedUpTime holds the full duration (evolving time or build time), not
						// the time left. The dialog receives it together with the matching begin
						// time.
						DateTime beginTime;
						int speedUpTime;
						// This status test matches the one in MakeButton, so the dialog uses the
						// same timer the finish button was set up with.
						if(_evolutionTemple.cData.status == 2) {
							beginTime = _evolutionTemple.cData.evolutionBeginDateTime;
							speedUpTime = DApiReceiverData.dinosaurMasters[_evolutionTemple.cData.resultDinosaurMasId - 1].evolvingTime;
						MainGUI.GetMainGUI().SetFinishDialog(FinishDialog.ObjectType.Evolution, speedUpTime, beginTime, _evolutionTemple.gameObject, 0);
						} else {
							beginTime = _evolutionTemple.cData.buildBeginDateTime;
							speedUpTime = _evolutionTemple.cMaster.buildTime;
						MainGUI.GetMainGUI().SetFinishDialog(FinishDialog.ObjectType.Building, speedUpTime, beginTime, _evolutionTemple.gameObject, 0);
					}
						break;
			default:
				DebugPlayMode.Log(buttonName);
				break;
		}
	}
		
	enum Button_Kind{
		Evolution,
		Finish,
		Other,
	}
	/// <summary>
	/// チュートリアル中の処理
	/// </summary>
	/// <returns><c>true</c>, if the action is allowed, <c>false</c> otherwise.</returns>
	/// <param name="kind">Kind.</param>
	bool TutorialAction(Button_Kind kind){
		bool result = true;
		if (TutorialController.InTutorialNow ()) {
			int current_tutorial = TutorialController.GetCurrentTutorialEvent ();
			switch (kind) {
			case Button_Kind.Evolution:
			case Button_Kind.Finish:
			case Button_Kind.Other:
				result = false;
				break;
			default:
				return false;

			}

		}
		return result;
	}
}

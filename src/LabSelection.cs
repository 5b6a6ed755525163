/*
 * Builds and handles the selection menu for a lab. Initalize stores the lab, sets the title and
 * adds buttons by state: move always, then at status 2 info, breeding hint and either breed or a
 * breeding finish timer, and at any other status a construction finish timer.
 * ButtonMessageReceiver dispatches on those names after a busy-dialog check, and TutorialAction
 * decides which actions the tutorial allows, advancing its counter on the breed and finish steps
 * it lets through.
 */
using DinosaurLib;
using System;
using UnityEngine;

public class LabSelection : MainSelection
{
	/// <summary>
	/// Kinds checked by TutorialAction; every button other than breed and finish counts as Other.
	/// </summary>
	private enum Button_Kind
	{
		Breed,
		Finish,
		Other
	}

	private Lab _lab;

	public void Initalize(Lab lab)
	{
		_lab = lab;
		UIPanel[] componentsInChildren = GetComponentsInChildren<UIPanel>();
		SetTitle(lab.cMaster.name);
		MakeButton();
	}

	private void MakeButton()
	{
		GameObject prefab = Resources.Load(buttonPrefabPath) as GameObject;
		GameObject button = UnityEngine.Object.Instantiate(prefab) as GameObject;
		SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectMove");
		button.name = "move";
		SetButtonName(button, Localization.Get("MainPageMoveButton"));
		SetButtonPostion(button, _buttonNo);
		// Status 2 shows the breeding controls; breeding == 1 offers breed, any other value a
		// finish timer for the current breeding result.
		if (_lab.cData.status == 2)
		{
			button = (UnityEngine.Object.Instantiate(prefab) as GameObject);
			SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectInfo");
			button.name = "info";
			SetButtonName(button, Localization.Get("MainPageInfoButton"));
			SetButtonPostion(button, _buttonNo);
			button = (UnityEngine.Object.Instantiate(prefab) as GameObject);
			SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectBreedingHint");
			button.name = "breedHint";
			SetButtonName(button, Localization.Get("MainBreedingHint"));
			SetButtonPostion(button, _buttonNo);
			if (_lab.cData.breeding == 1)
			{
				button = (UnityEngine.Object.Instantiate(prefab) as GameObject);
				SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectBreed");
				button.name = "breed";
				SetButtonName(button, Localization.Get("MainPageBreedButton"));
				SetButtonPostion(button, _buttonNo);
			}
			else
			{
				button = (UnityEngine.Object.Instantiate(prefab) as GameObject);
				SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectSpeedUP");
				button.name = "finish";
				SetButtonName(button, Localization.Get("MainPageFinishButton"));
				SetButtonPostion(button, _buttonNo);
				// dinosaurMasters is indexed by master id minus one, so resultDinosaurMasId 3
				// reads element 2.
				SetUpFinishButton(button, DApiReceiverData.dinosaurMasters[_lab.cData.resultDinosaurMasId - 1].breedingTime, _lab.cData.breedingBeginDateTime, _lab.cData.breedingSpeedUpTime);
			}
		}
		else
		{
			button = (UnityEngine.Object.Instantiate(prefab) as GameObject);
			SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectSpeedUP");
			button.name = "finish";
			SetButtonName(button, Localization.Get("MainPageFinishButton"));
			SetButtonPostion(button, _buttonNo);
			// Build countdown here uses buildBeginDateTime with zero speed-up, matching the finish
			// click.
			SetUpFinishButton(button, _lab.cMaster.buildTime, _lab.cData.buildBeginDateTime, 0);
		}
	}

	private void ButtonMessageReceiver(string buttonName)
	{
		if (Dialog.BusyDialog())
		{
			return;
		}
		if (buttonName != null)
		{
			if (buttonName == "move")
			{
				if (!TutorialAction(Button_Kind.Other))
				{
					return;
				}
				_lab.MMoveObject(true);
				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectLabObject(_lab));
				return;
			}
			if (buttonName == "info")
			{
				if (!TutorialAction(Button_Kind.Other))
				{
					return;
				}
				MainGUI.GetMainGUI().SetInfoDialog(_lab.cMaster);
				return;
			}
			if (buttonName == "breedHint")
			{
				if (!TutorialAction(Button_Kind.Other))
				{
					return;
				}
				// Set busy before the coroutine so further taps are ignored while the hint dialog
				// opens.
				Dialog.SetBusy(true);
				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SetBreedingBoostHintDialog(SortUI.DINOSAUR_ATTRIBUTE.FIRE));
				return;
			}
			if (buttonName == "breed")
			{
				if (!TutorialAction(Button_Kind.Breed))
				{
					return;
				}
				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SetBreedingCavePage(_lab, BreedingCave.OpenMode.Normal, SortUI.DINOSAUR_ATTRIBUTE.FIRE, 0));
				return;
			}
			if (buttonName == "finish")
			{
				if (!TutorialAction(Button_Kind.Finish))
				{
					return;
				}
				// Same split as MakeButton: status 2 finishes breeding with its speed-up time, any
				// other status finishes construction with speed-up 0.
				if (_lab.cData.status == 2)
				{
					DateTime breedingBeginDateTime = _lab.cData.breedingBeginDateTime;
					int breedingSpeedUpTime = _lab.cData.breedingSpeedUpTime;
					int breedingTime = DApiReceiverData.dinosaurMasters[_lab.cData.resultDinosaurMasId - 1].breedingTime;
					MainGUI.GetMainGUI().SetFinishDialog(FinishDialog.ObjectType.Breed, breedingTime, breedingBeginDateTime, _lab.gameObject, breedingSpeedUpTime);
				}
				else
				{
					DateTime buildBeginDateTime = _lab.cData.buildBeginDateTime;
					int buildTime = _lab.cMaster.buildTime;
					MainGUI.GetMainGUI().SetFinishDialog(FinishDialog.ObjectType.Building, buildTime, buildBeginDateTime, _lab.gameObject, 0);
				}
				return;
			}
		}
		// A null or unrecognised name is only logged.
		DebugPlayMode.Log(buttonName);
	}

	/// <summary>
	/// Outside the tutorial every kind passes. Inside it Other is always refused, Finish passes
	/// only at event 23 and Breed only at event 22, each advancing tutorialCount when it passes.
	/// </summary>
	private bool TutorialAction(Button_Kind kind)
	{
		bool result = true;
		if (TutorialController.InTutorialNow())
		{
			int currentTutorialEvent = TutorialController.GetCurrentTutorialEvent();
			switch (kind)
			{
			case Button_Kind.Other:
				result = false;
				break;
			case Button_Kind.Finish:
				if (currentTutorialEvent != 23)
				{
					result = false;
				}
				else
				{
					TutorialController.tutorialCount++;
					result = true;
				}
				break;
			case Button_Kind.Breed:
				if (currentTutorialEvent != 22)
				{
					result = false;
				}
				else
				{
					TutorialController.tutorialCount++;
				}
				break;
			default:
				return false;
			}
		}
		return result;
	}
}

using DinosaurLib;
using System;
using UnityEngine;

/// <summary>
/// Breeding lab menu: a finished lab (status 2) offers info, hint and either breed or
/// finish-breeding; otherwise only a build finish.
/// </summary>
public class LabSelection : MainSelection
{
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
		GameObject gameObject = Resources.Load(buttonPrefabPath) as GameObject;
		GameObject gameObject2 = UnityEngine.Object.Instantiate(gameObject) as GameObject;
		SetButtonImage(gameObject2, _prefab, "Icon_Sim_Main_ObjectMove");
		gameObject2.name = "move";
		SetButtonName(gameObject2, Localization.Get("MainPageMoveButton"));
		SetButtonPostion(gameObject2, _buttonNo);
		if (_lab.cData.status == 2)
		{
			gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
			SetButtonImage(gameObject2, _prefab, "Icon_Sim_Main_ObjectInfo");
			gameObject2.name = "info";
			SetButtonName(gameObject2, Localization.Get("MainPageInfoButton"));
			SetButtonPostion(gameObject2, _buttonNo);
			gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
			SetButtonImage(gameObject2, _prefab, "Icon_Sim_Main_ObjectBreedingHint");
			gameObject2.name = "breedHint";
			SetButtonName(gameObject2, Localization.Get("MainBreedingHint"));
			SetButtonPostion(gameObject2, _buttonNo);
			if (_lab.cData.breeding == 1)
			{
				gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
				SetButtonImage(gameObject2, _prefab, "Icon_Sim_Main_ObjectBreed");
				gameObject2.name = "breed";
				SetButtonName(gameObject2, Localization.Get("MainPageBreedButton"));
				SetButtonPostion(gameObject2, _buttonNo);
			}
			else
			{
				gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
				SetButtonImage(gameObject2, _prefab, "Icon_Sim_Main_ObjectSpeedUP");
				gameObject2.name = "finish";
				SetButtonName(gameObject2, Localization.Get("MainPageFinishButton"));
				SetButtonPostion(gameObject2, _buttonNo);
				// resultDinosaurMasId is a 1-based id into dinosaurMasters; it is read only when
				// breeding is not 1.
				SetUpFinishButton(gameObject2, DApiReceiverData.dinosaurMasters[_lab.cData.resultDinosaurMasId - 1].breedingTime, _lab.cData.breedingBeginDateTime, _lab.cData.breedingSpeedUpTime);
			}
		}
		else
		{
			gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
			SetButtonImage(gameObject2, _prefab, "Icon_Sim_Main_ObjectSpeedUP");
			gameObject2.name = "finish";
			SetButtonName(gameObject2, Localization.Get("MainPageFinishButton"));
			SetButtonPostion(gameObject2, _buttonNo);
			// Build countdown here uses buildBeginDateTime with zero speed-up, matching the finish
			// click.
			SetUpFinishButton(gameObject2, _lab.cMaster.buildTime, _lab.cData.buildBeginDateTime, 0);
		}
	}

	private void ButtonMessageReceiver(string buttonName)
	{
		if (Dialog.BusyDialog())
		{
			return;
		}
		string text = buttonName;
		if (text != null)
		{
			if (text == "move")
			{
				if (!TutorialAction(Button_Kind.Other))
				{
					return;
				}
				_lab.MMoveObject(true);
				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectLabObject(_lab));
				return;
			}
			if (text == "info")
			{
				if (!TutorialAction(Button_Kind.Other))
				{
					return;
				}
				MainGUI.GetMainGUI().SetInfoDialog(_lab.cMaster);
				return;
			}
			if (text == "breedHint")
			{
				if (!TutorialAction(Button_Kind.Other))
				{
					return;
				}
				Dialog.SetBusy(true);
				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SetBreedingBoostHintDialog(SortUI.DINOSAUR_ATTRIBUTE.FIRE));
				return;
			}
			if (text == "breed")
			{
				if (!TutorialAction(Button_Kind.Breed))
				{
					return;
				}
				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SetBreedingCavePage(_lab, BreedingCave.OpenMode.Normal, SortUI.DINOSAUR_ATTRIBUTE.FIRE, 0));
				return;
			}
			if (text == "finish")
			{
				if (!TutorialAction(Button_Kind.Finish))
				{
					return;
				}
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
		DebugPlayMode.Log(buttonName);
	}

	/// <summary>
	/// During the tutorial only breed at event 22 and finish at event 23 pass, each bumping
	/// tutorialCount; everything else is blocked.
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

/*
 * Menu shown while an object is being moved, with cancel and OK buttons. A click finishes or
 * cancels the move on the selected object's ObjectCollider. Update keeps the OK button clickable
 * only while that collider's boNoTouchOther is true. Initalize must run before Update can use _ok
 * and _selectScript.
 */
using UnityEngine;
using DinosaurLib;

public class MoveSelection : MainSelection
{
	public enum BuildType
	{
		HABITAT,
		LAB,
		EXPLORE_CAMP,
		FOODHOUSE,
		DECORATION,
		NEST,
		COINPOT,
		JEWEL_MINE,
		STORAGE,
		SUMMONER,
		EVOLUTION_TEMPLE,
		MAGIC_TEMPLE,
	};

	GameObject 				_select;
	ObjectCollider 			_selectScript;
	BuildType		 		_type;		// Can`t Null...
	MainSelectButton 		_ok;
	bool					atfirst = true;


	void Update()
	{
		CheckTouched ();
	}
	
	public void Initalize(GameObject selection, BuildType type)
	{
		_select = selection;
		_selectScript = _select.GetComponent<ObjectCollider>();
		_type = type;
		SetTitle(Localization.Get("MainPageMoveTitle"));
		MakeButton();
	}
	
	void MakeButton()
	{
		GameObject prefab = Resources.Load(buttonPrefabPath) as GameObject;
		
		GameObject button;
		
		// Cancel
		button = GameObject.Instantiate(prefab) as GameObject;
		SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectCancel");
		button.name = "cancel";
		SetButtonName(button, Localization.Get("MainPageCancelButton"));
		SetButtonPostion(button,_buttonNo);

		//OK
		button = GameObject.Instantiate(prefab) as GameObject;
		SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectOk");
		button.name = "ok";
		SetButtonName(button, Localization.Get("MainPageOkButton"));
		SetButtonPostion (button, _buttonNo);
		_ok = button.GetComponent<MainSelectButton>();
	}
	
	public void ButtonMessageReceiver(string buttonName)
	{
		// Unlike the other menus, this has no busy-dialog or tutorial check.
		switch (buttonName)
		{
		case "ok":
			_select.GetComponent<ObjectCollider>().MDoneMove();
			break;
			
		case "cancel":
			_select.GetComponent<ObjectCollider>().MCancelMove();
			break;
			
		default:
			DebugPlayMode.LogError("Can't action!");
			break;
		}
	}

	void CheckTouched()
	{
		// Acts only on a change. When boNoTouchOther turns true, the collider is enabled and the
		// colour switched; when it turns false, the reverse happens. Nothing is redone on
		// unchanged frames.
		if (!_ok.GetComponent<Collider> ().enabled) {
			if (_selectScript.boNoTouchOther) {
				_ok.MoveChnageButtonColor(false);
				_ok.GetComponent<Collider> ().enabled = true;
			}
		} else {
			if(!_selectScript.boNoTouchOther) {
				_ok.MoveChnageButtonColor(true);
				_ok.GetComponent<Collider> ().enabled = false;
			}
		}
	}
}

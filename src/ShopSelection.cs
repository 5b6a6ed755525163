/*
 * Pop-up shown while placing a bought facility, offering cancel and OK. Initalize stores the
 * object and builds both buttons, and Update then keeps the OK collider in step with the object's
 * boNoTouchOther flag on each frame, so Initalize has to run before the first Update. OK finishes
 * the shopping on the object and cancel aborts it, both after the five-dragon check on MainGUI,
 * and CheakTutorial steers tutorials.
 */
using UnityEngine;

/// <summary>
/// ポップアップUI（施設購入系）
/// </summary>
public class ShopSelection : MainSelection 
{
	//設置する施設オブジェクト
	GameObject _select;
	//そのスクリプト
	ObjectCollider _selectScript;
	//OKボタンのコライダーを切る
	MainSelectButton _ok;

	void Update()
	{
		 CheckTouched();
	}
	
	public void Initalize(GameObject selection)
	{		
		_select = selection;
		_selectScript = _select.GetComponent<ObjectCollider>();
		SetTitle(Localization.Get("MainPageMoveTitle"));
		MakeButton();
	}
	
	private void MakeButton()
	{
		GameObject prefab = Resources.Load(buttonPrefabPath) as GameObject;
		GameObject pb = GameObject.Instantiate(prefab) as GameObject;
		SetButtonImage(pb, _prefab, "Icon_Sim_Main_ObjectCancel");
		pb.name = "cancel";
		SetButtonName(pb, Localization.Get("MainPageCancelButton"));
		SetButtonPostion(pb, _buttonNo);

		pb = GameObject.Instantiate(prefab) as GameObject;
		SetButtonImage(pb, _prefab, "Icon_Sim_Main_ObjectOk");
		pb.name = "ok";
		SetButtonName(pb, Localization.Get("MainPageOkButton"));
		SetButtonPostion(pb, _buttonNo);

		// Kept so that CheckTouched can toggle its collider and colour.
		_ok = pb.GetComponent<MainSelectButton>();

	}

	public void ButtonMessageReceiver(string buttonName)
	{
		switch(buttonName)
		{
			//移動先を決定
			case "ok":
				if (!CheakTutorial(Button_Kind.OK)) return;
				MainGUI.GetMainGUI().CallbackCheckFiveDragonCollectDialog();
					ObjectCollider oc = _select.GetComponent<ObjectCollider>();
				oc.MDoneShopping();
				break;
			//ポップアップUIを閉じる
			case "cancel":
				if (!CheakTutorial(Button_Kind.CANCEL)) return;
				MainGUI.GetMainGUI().CallbackCheckFiveDragonCollectDialog();
				_select.GetComponent<ObjectCollider>().MCancelShopping();
				break;
			default:
				DebugPlayMode.LogError("Can't action!");
				break;
		}
	}

	private void CheckTouched()
	{
		// Changes happen only on a mismatch. With the collider off and boNoTouchOther true, OK is
		// enabled and, in tutorial events 1, 24 or 8, the arrow points at it. With the collider on
		// and the flag false, OK is disabled and the arrow is hidden.
		if (!_ok.GetComponent<Collider>().enabled) {
			if (_selectScript.boNoTouchOther) {
				_ok.MoveChnageButtonColor(false);

				if (TutorialController.InTutorialNow()) {
					switch(TutorialController.GetCurrentTutorialEvent())
					{
					case 1: //チュートリアル1
					case 24: //チュートリアル2
					case 8: //チュートリアル３
						MainGUI.GetMainGUI().SetTutorialArrow(MainGUI.OBJECT_BUTTON_ARROW_POSITION2, 0, MainGUI.ArrowBase.BottomRight);
						MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive(true);
						break;
					}
				}

				_ok.GetComponent<Collider>().enabled = true;
			}
		} else {
			if (!_selectScript.boNoTouchOther) {
				_ok.MoveChnageButtonColor(true);

				if (TutorialController.InTutorialNow()) {
					switch(TutorialController.GetCurrentTutorialEvent())
					{
					case 1: //チュートリアル1
					case 24: //チュートリアル2
					case 8: //チュートリアル３
						MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive(false);
						break;
					}
				}

				_ok.GetComponent<Collider>().enabled = false;
			}
		}

	}

	private bool CheakTutorial(Button_Kind type)
	{
		// In a tutorial, cancel is always refused while OK always passes. For events 1, 24 and 8,
		// OK also advances the tutorial to 2, 25 and 9 and hides the arrow.
		if (TutorialController.InTutorialNow()) {
			if (type == Button_Kind.OK) {
				switch(TutorialController.GetCurrentTutorialEvent())
				{
				case 1: //チュートリアル1
					TutorialController.SetNextTutorialEvent(2);
					MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive(false);
					break;
				case 24: //チュートリアル2
					TutorialController.SetNextTutorialEvent(25);
					MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive(false);
					break;
				case 8: //チュートリアル３
					TutorialController.SetNextTutorialEvent(9);
					MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive(false);
					break;
				}
				return true;
			} else {
				return false;
			}
		}

		return true;
	}

}

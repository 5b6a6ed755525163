/*
 * Builds the action buttons for a selected food house and carries out their clicks. MakeButton
 * works out which buttons exist from the house's making and status values and from master data,
 * and names each GameObject with the string that ButtonMessageReceiver switches on. Handlers check
 * the busy dialog and then CheckTutorial, then open MainGUI dialogs for selling, upgrading,
 * finishing and making food. The upgrade path consults CheckResearch and the player level. The
 * seed path either opens the seed facility or offers the shop's expand tab.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DinosaurLib;

public class FoodHouseSelection : MainSelection {

	public FoodHouse _foodHouse;
	/// <summary>
	/// A separate atlas used only for the creating-seed icon; every other button uses _prefab.
	/// </summary>
	[SerializeField]protected UIAtlas _prefabAttributeFood;
  static Dictionary<string,int> feq;

	public void Initalize(FoodHouse selection) {
		_foodHouse = selection;
		SetTitle (_foodHouse.cMaster.name);
		MakeButton ();
	}

  void MakeButton() {
    // When making is 4, no buttons are created at all.
    if(_foodHouse.cData.making == 4) { return; }

		GameObject baseObj = Resources.Load(buttonPrefabPath) as GameObject;
		GameObject obj;
		//move
		obj = Instantiate(baseObj) as GameObject;
		SetButtonImage(obj,_prefab, "Icon_Sim_Main_ObjectMove",false,false);
		obj.name = "move";
		SetButtonName(obj, Localization.Get("MainPageMoveButton"));
		SetButtonPostion(obj, _buttonNo);
		//sell
		obj = Instantiate(baseObj) as GameObject;
		SetButtonImage(obj,_prefab, "Icon_Sim_Main_ObjectSell",false,false);
		obj.name = "sell";
		SetButtonName(obj, Localization.Get("MainPageSellButton"));
		SetButtonPostion(obj, _buttonNo);
		//upgrade
		if((_foodHouse.cMaster.id < DApiReceiverData.masterFoodHouseLists.Length) &&
       (_foodHouse.cData.making == 1) && (DApiReceiverData.playerData.clearAreaId >= DApiReceiverData.masterFoodHouseLists[_foodHouse.cMaster.id].releaseArea)) {
			obj = Instantiate(baseObj) as GameObject;
			SetButtonImage(obj,_prefab,"Icon_Sim_Main_ObjectUpgrade",false,false);
			obj.name = "upgrade";
			SetButtonName(obj,Localization.Get("MainPageUpgradeButton"));
			SetButtonPostion(obj, _buttonNo);
		}
		//info
		obj = Instantiate(baseObj) as GameObject;
		SetButtonImage(obj,_prefab,"Icon_Sim_Main_ObjectInfo",false,false);
		obj.name = "info";
		SetButtonName(obj, Localization.Get("MainPageInfoButton"));
		SetButtonPostion(obj, _buttonNo);
		//finish or make food
		if(_foodHouse.cData.status != 4) {
			switch (_foodHouse.cData.making) {
				case 1:
					obj = Instantiate(baseObj) as GameObject;
					SetButtonImage(obj,_prefab,"Icon_Sim_Main_ObjectMakeFood",false,false);
					obj.name = "make foods";
					SetButtonName(obj, Localization.Get("MainPageMakeFoodsButton"));
					SetButtonPostion(obj, _buttonNo);
					break;
				default:
					int timer = (int)_foodHouse.fGrowthTime;
					obj = Instantiate(baseObj) as GameObject;
					SetButtonImage(obj,_prefab,"Icon_Sim_Main_ObjectSpeedUP",false,false);
					obj.name = "finish";
					SetButtonName(obj, Localization.Get("MainPageFinishButton"));
					SetButtonPostion(obj, _buttonNo);
          SetUpFinishButton(obj, timer, _foodHouse.cData.makingBeginDateTime, 0);
					break;
			}
		}

    //seed
    if(_foodHouse.cMaster.attributeFood == 1 && _foodHouse.cData.making == 1) {
      obj = Instantiate(baseObj) as GameObject;
      SetButtonImage(obj,_prefabAttributeFood, "Icon_Sim_Main_ObjectCreatingSeed",false,false);
      obj.name = "creatingSeed";
      SetButtonName(obj, Localization.Get("FoodHouseSelectionCreatingSeed"));
      SetButtonPostion(obj, _buttonNo);
    }
	}
  
  void ButtonMessageReceiver(string buttonName) {
		if (Dialog.BusyDialog ()) {
			return;
		}
		switch(buttonName) {
				case "move":
						if(!CheckTutorial(Button_Kind.MOVE))
							return;
						_foodHouse.MMoveObject(true);
						MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectFoodHouseObject(_foodHouse));
						break;
				case "sell":
						if(!CheckTutorial(Button_Kind.SELL))
							return;
						MainGUI.GetMainGUI().SetSellDialog(SellDialog.SellType.Building, _foodHouse.cMaster.coinsToBuy / 2, _foodHouse.gameObject);
						break;
				case "info":
						if(!CheckTutorial(Button_Kind.INFO))
							return;
						MainGUI.GetMainGUI().SetInfoDialog(_foodHouse.cMaster, _foodHouse.cData.research);
						break;
				case "upgrade":
						if(!CheckTutorial(Button_Kind.UPGRADE))
							return;
						// Pending research refuses the upgrade. Otherwise the player level must
						// reach the entry's level; with needLv 10 and level 8, the alert is shown
						// with 10 filled in.
						if(!CheckResearch()) {
							int needLv = DApiReceiverData.masterFoodHouseLists[_foodHouse.cMaster.id].level;
							if(CalcPlayerLv.CalcLv() >= needLv) {
								int coinsToBuy = DApiReceiverData.masterFoodHouseLists[_foodHouse.cMaster.id].coinsToBuy;
	    				MainGUI.GetMainGUI().SetUpgradeDialog(UpgradeDialog.ValueType.Coin, coinsToBuy, _foodHouse.gameObject, UpgradeDialog.UpgradeType.Normal);
							} else {
	                      MainGUI.GetMainGUI().SetOKDinalog(Dialog.ICON_TYPE.Cancel,
							Localization.Get("FoodHouseUpgradeAlertTitle"), string.Format(Localization.Get("FoodHouseUpgradeLessLevelText"), needLv), false);
							}
						} else {
	                      MainGUI.GetMainGUI().SetOKDinalog(Dialog.ICON_TYPE.Cancel,
							Localization.Get("FoodHouseUpgradeAlertTitle"), Localization.Get("FoodHouseUpgradeLessUnlockText"), false);
						}
						break;
				case "finish":
						if(!CheckTutorial(Button_Kind.FINISH))
							return;
						int currentTime = 0;
						int speedUpTime = 0;
						int timer = (int)_foodHouse.fGrowthTime;
						// Elapsed seconds since making began. speedUpTime is what is left of
						// fGrowthTime: 300 s of growth with 120 s elapsed leaves 180 s and opens a
						// dialog, while zero or less only marks the house selected.
						currentTime = (int)(DinoDateTime.GetDinosaurPstTime(false) - _foodHouse.cData.makingBeginDateTime).TotalSeconds;
						speedUpTime = ((int)_foodHouse.fGrowthTime) - currentTime;
						timer = (int)_foodHouse.fGrowthTime;
						
						if(speedUpTime > 0) {
							//食料
							if(_foodHouse.cData.foodType == 0 || (_foodHouse.cData.foodType == 1 && _foodHouse.cData.making == 2)) {
								MainGUI.GetMainGUI().SetFinishDialog(FinishDialog.ObjectType.Food, timer, _foodHouse.cData.makingBeginDateTime, _foodHouse.gameObject, 0);
							} else if(_foodHouse.cData.foodType == 1 && _foodHouse.cData.making == 5) {
								MasterAttributeFood masterAttributeFood = Dinosaur.GetMasterAttributeFood(_foodHouse.cData.foodMasId);
								MasterAttributeFoodDetail amasterAttributeFoodDetail = masterAttributeFood.items[0];
								MainGUI.GetMainGUI().SetAttributeFoodAgingDialog(timer, _foodHouse.cData.makingBeginDateTime, _foodHouse.gameObject, AttributeFoodAgingDialog.SelectMode.AgingSpeedUp);	
							}
						} else {
							_foodHouse.MSetStatus(ObjectCollider.State.STATE_SELECTED);
						}
						break;
				case "make foods":
						if(!CheckTutorial(Button_Kind.MAKE_FOOD))
							return;
						MainGUI.GetMainGUI().SetMakeFoodDialog(_foodHouse);
						break;
				case "research":
						// Only one food house may have status 4 at a time; this house itself is
						// left out of the check.
						if(DApiReceiverData.foodHouseDataLists.Exists(fdd => (fdd.status == 4 && (fdd != _foodHouse.cData)))) {
							MainGUI.GetMainGUI().SetOKDinalog(Dialog.ICON_TYPE.Cancel, "Sorry", "Other food is already undergoing in Research Center. Complete its  research to make room for the next research.", false);
						} else {
							int researchTime = (int)(DinoDateTime.GetDinosaurPstTime(false) - _foodHouse.cData.makingBeginDateTime).TotalSeconds;
							int researchRemainTime = ((int)_foodHouse.fGrowthTime) - researchTime;
							if(researchRemainTime > 0) {
								MainGUI.GetMainGUI().SetFinishDialog(FinishDialog.ObjectType.Research, (int)_foodHouse.fGrowthTime, _foodHouse.cData.makingBeginDateTime, _foodHouse.gameObject, 0);
							}
						}
						break;
				case "creatingSeed":
						if(!CheckTutorial(Button_Kind.CREATING_SEED))
							return;
						CreatingSeed();
						break;
				default:
						DebugPlayMode.Log(buttonName);
						break;
		}
	}

  /// <summary>
  /// Judge Research
  /// </summary>
  bool CheckResearch() {
                // Food house master 1 never counts as having research pending.
                if (_foodHouse.cMaster.id == 1) {
                              return false;
                }
		int MaxResearch = 0;
                // Finds the highest food id whose upgrade value is at most this house's master id.
                // With house id 2 and foods (1, upgrade 1), (3, upgrade 2) and (4, upgrade 3), the
                // maximum is 3, so a research value of 2 returns true.
                foreach (MasterFood amasterFood in DApiReceiverData.masterFoods) {
                             if (amasterFood.upgrade <= _foodHouse.cMaster.id) {
                                       MaxResearch = MaxResearch < amasterFood.id? amasterFood.id : MaxResearch;
                             }
		}

		return MaxResearch > _foodHouse.cData.research;
  }
	/// <summary>
	/// 種の生成を開始する
	/// </summary>
	void CreatingSeed() {
    // Without a seed facility, the player gets an alert whose callback opens the shop's expand
    // tab.
    if (GameObjectList.seineGeneration != null) {
      SeineGeneratingFacility sgf = GameObjectList.seineGeneration.GetComponentInChildren<SeineGeneratingFacility>();
      
      // The food house is put to sleep before the facility dialog opens; the callback path does
      // the same after opening the shop.
      _foodHouse.MSleepObject(true);
      StartCoroutine(OpenSeineGeneratingFacility(sgf));
    } else {
      MainGUI.GetMainGUI().SetOKDinalog(Dialog.ICON_TYPE.Exclamation, 
        Localization.Get ("AttributeFoodNoSeineGenerationgTitle"), Localization.Get ("AttributeFoodNoSeineGenerationgText"), false, CallBackToShopExpand);
    }
  }

  /// <summary>
  /// 海の発電所のDialogを開く
  /// </summary>
  /// <returns>The seine generating facility.</returns>
  /// <param name="sgf">Sgf.</param>
  IEnumerator OpenSeineGeneratingFacility(SeineGeneratingFacility sgf) {
    // Waiting one frame defers the MainGUI call until after the current click has been handled.
    yield return null;
    
    MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SeineGeneratingFromMainGui(sgf, SortUI.DINOSAUR_ATTRIBUTE.NO));
  }

  /// <summary>
  /// 海の発電所が無いので、Shopの拡張タブを開く
  /// </summary>
  void CallBackToShopExpand() {
    MainGUI.GetMainGUI().GoShopPage(CategoryTab.TAB.EXPAND, SortUI.DINOSAUR_ATTRIBUTE.NO);
    _foodHouse.MSleepObject(true);
  }
	//チュートリアル時の処理
	bool CheckTutorial(Button_Kind kind){
		// Outside a tutorial every kind is allowed. Inside one, only MAKE_FOOD and FINISH can
		// pass, and every other kind returns false.
		if (TutorialController.InTutorialNow ()) {
			int current_tutorial = TutorialController.GetCurrentTutorialEvent ();
			switch (kind) {
			case Button_Kind.INFO:
			case Button_Kind.SELL:
			case Button_Kind.MOVE:
			case Button_Kind.UPGRADE:
			case Button_Kind.CANCEL:
			case Button_Kind.GENERATING_SEED:
				return false;
			case Button_Kind.MAKE_FOOD:
				// Making food passes only once at tutorial event 9: tutorialCount 1 becomes 2, so
				// a second press returns false.
				if(current_tutorial == 9){
					if(TutorialController.tutorialCount == 1){//食料タスク①で　FoodAssetの製造を開始する
						TutorialController.tutorialCount +=1;
						return true;
					}else{
						return false;//食料タスク①のレスポンスを受け取る前は強制修了する為false
					}
				}else{
					return false;
				}
				
			case Button_Kind.FINISH:
				if(current_tutorial == 10){
					// At event 10, finishing is allowed and the tutorial arrow is hidden.
					MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive(false);
					return true;
				}else{
					return false;
				}
			default:
				return false;
				
			}
			
		}
		return true;
	}
}

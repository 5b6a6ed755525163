/*
 * Offers to finish a timed task at once for jewels, for buildings, eggs, food, breeding,
 * evolution, seeds, obstacles, expansions and goals. An Initalize overload records the task type,
 * target object, total seconds and start time. FixedUpdate then recomputes the remaining seconds
 * each step and hands them to SetTimerInfo, which writes the text and sets the jewel price in
 * _needJewel. Pressing OK with enough jewels deducts the price locally, runs OnOk, tells the
 * target object to complete through SendFinishMessage, and closes. CheckTutorial keeps the
 * tutorial step counter in line with the buttons, and every close through the private CloseDialog
 * passes through it.
 */
using System;
using DinosaurLib;
using UnityEngine;

public class FinishDialog : AlertBt2Dialog {

	/// <summary>
	/// Selects the message text, the finish action and where a jewel shortage is reported; Check
	/// and JewelMine show only an OK button.
	/// </summary>
	public enum ObjectType {
		Building = 0,
		Egg,
		Food,
		Research,
		Breed,
		Expansion,
		Check,
		Eliminate,
		JewelMine,
		SlotAgain,
        Goal,
        Evolution,
        Seed,
	}
	
	[SerializeField] protected GameObject _yes;
	[SerializeField] protected GameObject _no;
	/// <summary>
	/// SendFinishMessage reads components from this object and sends it messages.
	/// </summary>
	protected GameObject _selectObject;              // when finish 
	/// <summary>
	/// Jewel price, recomputed by SetTimerInfo or set directly for goals; it is also recorded with
	/// each speed-up.
	/// </summary>
	protected int _needJewel;
	protected  ObjectType _type;
    [SerializeField]
    private GameObject _okArrow;
    /// <summary>
    /// Total seconds of the task; while it is 0 or less, FixedUpdate does nothing and no countdown
    /// runs.
    /// </summary>
    protected int _nesSec;
    protected DateTime _beginData;
    /// <summary>
    /// Seconds already skipped, added to the elapsed time so the countdown ends that much sooner.
    /// </summary>
    protected int _speedUpTime;

	public const string PREFAB_PATH = "Prefab/AlertDialog/FinishDialog";
    
	/// <summary>
	/// Shared by all instances: where the lone OK button moves once the yes button is removed.
	/// </summary>
	static private Vector3 _position_ok = new Vector3(-112, -168, 0);

    /// <summary>
    /// Set on the first automatic close so later steps don't close again.
    /// </summary>
    private bool isAutoClose = false;

    private static Action fdu;
    /// <summary>
    /// Starts as an empty action so it can be invoked without a null check; callers may replace it
    /// to run extra work after jewels are deducted.
    /// </summary>
    public Action OnOk = () => { };

	/// <summary>
	/// For goals, time is the jewel price itself, not seconds, and _nesSec is set to 0 so no
	/// countdown starts. Other types only get the anchor, arrow and title set here, and _word is
	/// left as it was. The dialog is returned so calls can be chained.
	/// </summary>
	public FinishDialog Initalize(int time, GameObject selectObject, ObjectType selectType)
	{
        _type = selectType;
		if (time < 0) time = 0;
		
		SetAnchorCamera( Page_Kind.MAIN );
        if (!TutorialController.InTutorialNow())
        {
            // The OK arrow stays visible only while a tutorial runs.
            this._okArrow.SetActive(false);
        }

		_selectObject = selectObject;
        
		_title.text = Localization.Get("FinishDialogCommonTitle");
		_nesSec = 0;

        switch (selectType)
        {
            case ObjectType.Goal:
                {
                    _needJewel = time;
                    _word.text = string.Format(Localization.Get("FinishDialogGoalFormat"), _needJewel);
                   
                    this._icon.MakePixelPerfect();

                    return (this);
                }
        }

        return this;
	}
    
	// food or egg or dead
	public FinishDialog Initalize(int nesSec, DateTime beginData, GameObject selectObject, ObjectType selectType, int speedUpTime = 0)
	{
		_type = selectType;
		_nesSec = nesSec;
		_beginData = beginData;
		_speedUpTime = speedUpTime;
		if (nesSec < 0) nesSec = 0;
		
		SetAnchorCamera( Page_Kind.MAIN );
        if (!TutorialController.InTutorialNow())
        {
            this._okArrow.SetActive(false);
        }
		_selectObject = selectObject;
        
		_title.text = Localization.Get("FinishDialogCommonTitle");
		

		// Fills the text once; the first FixedUpdate with a positive _nesSec replaces it with the
		// real remaining time.
		SetTimerInfo(0);

		return this;
	}

	// every update
	void FixedUpdate()
	{
		if (_nesSec > 0) {
			// finish food update
			var fixTime = (int)((DinoDateTime.GetDinosaurPstTime(false) - _beginData).TotalSeconds) + _speedUpTime;

			var nesTime = (float)_nesSec;
			var nowTime = (float)(DinoDateTime.GetDinosaurPstTime(false) - _beginData).TotalSeconds + _speedUpTime;
            
			// Once the elapsed time passes the total, the task has finished by itself: the
			// tutorial advances as if OK had been pressed, and the dialog closes without charging
			// jewels.
			if (nowTime > nesTime) {
				CheckTutorial( Button_Kind.YES );
                if (!isAutoClose)
                {
                    isAutoClose = true;
                    CloseDialog();
                }
			} else {
				// Example: with _nesSec 600, a start 100 seconds ago and _speedUpTime 50, elapsed
				// is 150, so 450 seconds remain.
				var time = _nesSec - fixTime;
				SetTimerInfo(time);
			}
		}
	}

	public virtual void SetTimerInfo(int time)
	{
		// Check and JewelMine change the title, remove the yes button and turn the no button into
		// a green OK at _position_ok. They then return before any price is computed or appended.
		// Research uses built-in English text rather than a localized key.
		switch (_type) {
			case ObjectType.Building:
				_word.text = string.Format(Localization.Get("FinishDialogBilldingFormat"), CalcDateTime.IntToString(time));
				break;
			case ObjectType.Expansion:
				_word.text = string.Format(Localization.Get("FinishDialogExpansionFormat"), CalcDateTime.IntToString(time));
				break;
			case ObjectType.Food:
				_word.text = string.Format(Localization.Get("FinishDialogFoodFormat"), CalcDateTime.IntToString(time));
				break;
			case ObjectType.Research:
				_word.text = "Research must be done when food house is empty. The food  will finish growing in " + CalcDateTime.IntToString(time) + ".\n ";
				break;
			case ObjectType.Egg:
				_word.text = string.Format(Localization.Get("FinishDialogEggFormat"), CalcDateTime.IntToString(time));
				break;
			case ObjectType.Eliminate:
				_word.text = string.Format(Localization.Get("FinishDialogObstacleFormat"), CalcDateTime.IntToString(time));
				break;
			case ObjectType.Check:
				_title.text = Localization.Get("FinishDialogCheckTitle");
				_word.text = string.Format(Localization.Get("FinishDialogExploreFormat"), CalcDateTime.IntToString(time));
				Destroy(_yes);
				_no.GetComponentInChildren<UISprite>().spriteName = "btn_dlg_green";
				_no.GetComponentInChildren<UILabel>().text = "OK";
				_no.transform.localPosition = _position_ok;
				return;
			case ObjectType.JewelMine:
				_title.text = Localization.Get("FinishDialogJewelMineTitle");
				_word.text = string.Format(Localization.Get("FinishDialogJewelMineFormat"), CalcDateTime.IntToString(time));
				Destroy(_yes);
				_no.GetComponentInChildren<UISprite>().spriteName = "btn_dlg_green";
				_no.GetComponentInChildren<UILabel>().text = "OK";
				_no.transform.localPosition = _position_ok;
				return;
			case ObjectType.Breed:
				_word.text = string.Format(Localization.Get("FinishDialogBreedFormat"), CalcDateTime.IntToString(time));
				break;
            case ObjectType.Evolution:
                _word.text = string.Format(Localization.Get("FinishDialogEvolutionFormat"), CalcDateTime.IntToString(time));
                break;
            case ObjectType.Seed:
                _word.text = string.Format(Localization.Get("FinishDialogSeedFormat"), CalcDateTime.IntToString(time));
                break;
			default:
				break;
		}
		
		// Rounds up to whole hours: 0 seconds costs 0, 3600 costs 1 and 3601 costs 2.
		_needJewel = time % 3600 > 0 ? 1 : 0;
		_needJewel += time / 3600;
		// A price of 0 or 1 uses the singular format; 2 and above use the plural.
		if (_needJewel<2)	_word.text +=string.Format(Localization.Get("FinishDialogSuffixFormat1"), _needJewel);//			" The jewel required is " + _needJewel + ".";
		else				_word.text +=string .Format(Localization.Get("FinishDialogSuffixFormat2"),_needJewel);// " The jewels required are " + _needJewel + ".";
		_icon.MakePixelPerfect();

	}//	func end

	void ButtonMessageReceiver (string buttonName) {
		// Input is ignored while an action is running or another dialog is busy.
		if(ActionManager.action) return;
		if (BusyDialog()) {
			return;
		}
		if (buttonName == "OKButton") {
			// During a tutorial this also advances the step counter; outside one it always passes.
			if (!CheckTutorial(Button_Kind.YES )) return;

			// Started before the jewel check, so it also applies when the shortage dialog is shown
			// instead.
			ActionManager.Start();		// prohibit action

			// The order matters here. The goal counter is credited, jewels are taken from the
			// local player data, OnOk runs, and only then is the target told to finish, with
			// _needJewel still holding the charged price for the record.
			if (_needJewel <= DApiReceiverData.playerData.statusInfo.jewels ) {
				GoalsDirector.CheckGoal( GoalsDirector.GOAL_TYPE.NUM_SPEEDUP, 0, 1 );
				
				//when onece jewel decreased
				DApiReceiverData.playerData.statusInfo.jewels -= _needJewel;
                OnOk();
				// send finish nessage 
				SendFinishMessage();
				CloseDialog();
			}else{
				// Expansions report the shortage through the shop screen and goals through the
				// goal screen; every other type goes to the main screen with this dialog passed
				// along.
				switch (_type) {
				case ObjectType.Expansion:
					ShopGUI.GetShopGUI().CreateShortageDialog(ShortageDialog.Value.jewel , _needJewel); 
					break;
                case ObjectType.Goal:
                    GoalGUI.GetGoalGUI().CreateShortageDialog(ShortageDialog.Value.jewel, _needJewel);
                    break;
				default:
					MainGUI.GetMainGUI().SetShortageDialog (ShortageDialog.Value.jewel , _needJewel, gameObject);
					break;
				}

			}
		}else if (buttonName == "NoButton") {
			CloseDialog();
		}
	}
	
	void SendFinishMessage () {
		// Each case completes the task on the target object and records the jewels spent. Seed
		// only completes, and Check, JewelMine and unlisted types do nothing.
		switch (_type) {
			case ObjectType.Building:
				Habitat habitat = _selectObject.GetComponent<Habitat>();
				CoinPot cpot = _selectObject.GetComponent<CoinPot>();
				Storage stor = _selectObject.GetComponent<Storage>();
                var evoTemple = _selectObject.GetComponent<EvolutionTemple>();
				// Components are tested in this order and only the first one found is recorded;
				// status 1 is recorded as a build, any other status as an upgrade.
				if (habitat) {
					if (habitat.cData.status == 1) {
						EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.HABITATS_BUILD,
                                                              EnumEffectMeasureCategory2.SPEEDUP,
                                                              EnumMasterDataParam.DINO_KIND_MEAT,
                                                              habitat.cMaster.id,
                                                              _needJewel, 0);
					} else {
						EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.HABITATS_UPGRADE,
                                                              EnumEffectMeasureCategory2.SPEEDUP,
                                                              EnumMasterDataParam.DINO_KIND_MEAT,
                                                              habitat.cMaster.id,
                                                              _needJewel, 0);
					}
				} else if (cpot) {
					if (cpot.cData.status == 1) {
						EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.COINPOT_BUILD,
                                                              EnumEffectMeasureCategory2.SPEEDUP,
                                                              EnumMasterDataParam.DINO_KIND_MEAT,
                                                              cpot.cMaster.id,
                                                              _needJewel, 0);
					} else {
						EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.COINPOT_UPGRADE,
                                                              EnumEffectMeasureCategory2.SPEEDUP,
                                                              EnumMasterDataParam.DINO_KIND_MEAT,
                                                              cpot.cMaster.id,
                                                              _needJewel, 0);
					}
                } else if (stor)
                {
					if (stor.cData.status == 1) {
						EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.STORAGE_BUILD,
                                                              EnumEffectMeasureCategory2.SPEEDUP,
                                                              EnumMasterDataParam.DINO_KIND_MEAT,
                                                              stor.cMaster.id,
                                                              _needJewel, 0);
					} else {
						EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.STORAGE_UPGRADE,
                                                              EnumEffectMeasureCategory2.SPEEDUP,
                                                              EnumMasterDataParam.DINO_KIND_MEAT,
                                                              stor.cMaster.id,
                                                              _needJewel, 0);
					}
				} else if (evoTemple && evoTemple.cData.status == 1) {
                    // An evolution temple is recorded only at status 1; with another status
                    // nothing is recorded, but the finish message below is still sent.
                    EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.EVOLUTION_TEMPLE_BUILD,
                                                          EnumEffectMeasureCategory2.SPEEDUP,
                                                          EnumMasterDataParam.DINO_KIND_MEAT,
                                                          evoTemple.cMaster.id,
                                                          _needJewel, 0);
                }
				
				// Sent for every building, whether or not a record was written.
				_selectObject.SendMessage("FinishBuilding", true);
				break;
			case ObjectType.Expansion:
				_selectObject.SendMessage("SpeedupExpansion");
				break;
			case ObjectType.Food:
            // Research shares the food house path.
            case ObjectType.Research:
				FoodHouse foodHouse = _selectObject.GetComponent<FoodHouse>();
				foodHouse.FinishAction();
				EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.MAKE_FOODS, EnumEffectMeasureCategory2.SPEEDUP, EnumMasterDataParam.DINO_KIND_MEAT, foodHouse.cMaster.id, _needJewel, 0);
				break;
			case ObjectType.Egg:
				var egg = _selectObject.GetComponent<Egg>();
                // The speed-up is registered with EggGoalManager before the hatch is finished.
                EggGoalManager.SetSpeedUpHatch(egg.cMaster.id);
				egg.FinishHatch();
				EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.HATCH, EnumEffectMeasureCategory2.SPEEDUP, EnumMasterDataParam.DINO_KIND_MEAT, egg.cMaster.id, _needJewel, 0);
				break;
			case ObjectType.Eliminate:
				var obstacle = _selectObject.GetComponent<Obstacle>();
				obstacle.MFinishEliminate();
				EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.OBSTACLE, EnumEffectMeasureCategory2.SPEEDUP, EnumMasterDataParam.DINO_KIND_MEAT, obstacle.cMaster.id, _needJewel, 0);
				break;
            case ObjectType.Goal:
                // Goals have no target object, so id 0 is recorded.
                EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.GOAL, EnumEffectMeasureCategory2.SPEEDUP, EnumMasterDataParam.DINO_KIND_MEAT, 0, _needJewel, 0);
                break;
			case ObjectType.Breed:
				var lab = _selectObject.GetComponent<Lab>();
                // Recorded under the result dinosaur's master id rather than the lab's.
                BreedingSpeedUpGoalManager.SetSpeedUpBreed(lab.cData.resultDinosaurMasId);
				lab.FinishBreeding();
				EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.BREED, EnumEffectMeasureCategory2.SPEEDUP, EnumMasterDataParam.DINO_KIND_MEAT, lab.cData.resultDinosaurMasId, _needJewel, 0);
				break;
            case ObjectType.Evolution:
                var evo = _selectObject.GetComponent<EvolutionTemple>();
                evo.FinishEvolution();
                EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.EVOLUTION_BREED, EnumEffectMeasureCategory2.SPEEDUP, EnumMasterDataParam.DINO_KIND_MEAT, evo.cData.resultDinosaurMasId, _needJewel, 0);
                break;
            case ObjectType.Seed:
                var ss = this._selectObject.GetComponent<Seed>();
                ss.FinishGenerating();
                break;
			default:
				break;
		}//	switch end
	}//	func end
	
	bool CheckTutorial ( Button_Kind kind ) {
		
		// check tutorial
		if (TutorialController.InTutorialNow()) {
			switch (kind) {
				case Button_Kind.CLOSE:
					// The close button is refused during a tutorial.
					return  false;
				case Button_Kind.YES:
					switch (TutorialController.GetCurrentTutorialEvent ()) {
						// Trace for event 2 at step 3: OK moves the counter to 4 and hides the
						// arrow. The close that follows calls this with NO, sees 4 and changes
						// nothing. Pressing No at step 3 instead moves the counter back to 2 and
						// shows the arrow again.
						case 2:
							if ( TutorialController.tutorialCount == 3 ) {
								// next tutorial
								TutorialController.tutorialCount++;
								// off  select finish button arrow
								MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive( false );
							}
							break;
						// Event 23 works the same way at step 2, except that the NO side only
						// steps back and leaves the arrow alone.
						case 23:
							if ( TutorialController.tutorialCount == 2 ) {
								// next tutorial
								TutorialController.tutorialCount++;
								MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive( false );
							}
							break;
						default:
							break;
					}//	switch end
					return  true;
				case Button_Kind.NO:
					switch (TutorialController.GetCurrentTutorialEvent ()) {
						case 2:
							if ( TutorialController.tutorialCount == 3 ) {
								TutorialController.tutorialCount--;
								// on  select finish button arrow
								MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive( true );
							}
							break;
						case 23:
							if ( TutorialController.tutorialCount == 2 ) {
								TutorialController.tutorialCount--;
							}
							break;
						default:
							break;
					}//	switch end
					return  true;
				// Any other button kind is refused during a tutorial.
				default:
					return  false;
			}//	switch end
		}
		// Outside a tutorial every button is allowed and no counter changes.
		return  true;
	}//	func end
	
	/// <summary>
	/// Lets other code close the dialog through the same tutorial check.
	/// </summary>
	public void CloseFinishDialog()
	{
		CloseDialog();
	}


	private void CloseDialog()
	{
        // CheckTutorial returns true for NO in every case, so this call only rolls back a matching
        // tutorial step before the dialog closes.
        if (!CheckTutorial(Button_Kind.NO))
        {
            return;
        }       
        CloseDialog(true, true);
    }

}

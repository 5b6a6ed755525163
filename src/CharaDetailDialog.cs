/*
 * Runs a detail dialog for one dinosaur. Initalize stores the caller's DinosaurButton, its
 * Dinosaur component and that component's data, then works out the highest level that can be
 * reached, and SetParam fills every label from the player's data and the 1-based master tables.
 * Feeding takes food from either the shared pool or the pool for the dinosaur's attribute and adds
 * one exp. Every fourth exp runs the level-up chain: stat growth, collection records, effects and
 * reward checks. Each frame, Update moves the shown food count toward the live value. Button
 * messages pass through the tutorial gate, and each path that leaves the dialog calls the private
 * CloseDialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

public class CharaDetailDialog : Dialog
{

	#region CONST_FIELD
	public const string PREFAB_PATH = "Prefab/Dialog/CharaDetailDialog";
	public const string STATUS_UP_VALUE = "Prefab/Dialog/StatusUpValue";
	/// <summary>
	/// Formatted with an attribute id, for example 3 gives "Card_IconElement3".
	/// </summary>
	public const string SPRITE_NAME_DRAGON_ICON_ELEMENT = "Card_IconElement{0}";		// 属性名を追加するのはCardの下
	#endregion

	#region EDIT_FIELD
	public SsSprite _animationFile;
	public SsSprite _effectFile;
	public UILabel _nickName;
	public UILabel _dragonKindName;
	public UILabel _habitatName;
	public UILabel _lv;
	public UILabel _hp;
	public UILabel _def;
	public UILabel _rec;
	public UILabel _atk;
	public UISprite _elementUpIcon;
	public UISprite _elementIcon;
	public UILabel _coinMin;
	public UILabel _feedAmount;
	public UISprite _normalFoodIcon;
	public UISprite _attributeFoodIcon;
	public GameObject _normalFoodInfo;
	public GameObject _attributeFoodInfo;
	public UILabel _foodInfoValue;
	public UISprite _attributeFoodInfoIcon;
	public UILabel _attributeFoodInfoValue;
	public UIProgressBar progress;
	public Transform _cardCenter;
	#endregion

	#region PRIVATE_PROPERTY
	DinosaurLib.DinosaurData _dinosaurData;
	Dinosaur _dinosaurStatus;
	DinosaurButton _dinosaurButton;
	public GameObject _feedBtn;
	public GameObject _evolutionBtn;
	#endregion

	#region PRIVATE_FIELD
	UISprite _bg;
	const string BG_PATH = "Anchor/bg";
	DinosaurAnimation _dinosaurAnimation;
	GameObject _root;
	Habitat _habitat;
	public GameObject _closeArrow;
	public GameObject _FeedArrow;
	/// <summary>
	/// The two arrow placements used by FeedArrowSetting: the Up pair for levels 1 and 3, the Down
	/// pair for every other level.
	/// </summary>
	readonly Vector3 FeedArrowPosUp   = new Vector3(3, 0, 0);
	readonly Vector3 FeedArrowPosDown = new Vector3(3, -80, 0);
	readonly Vector3 FeedArrowDegreeUp = new Vector3(0, 0, 75);
	readonly Vector3 FeedArrowDegreeDown = new Vector3(0, 0, 110);
	public Transform _hpUpPos;
	public Transform _atkUpPos;
	public Transform _defUpPos;
	public Transform _recUpPos;
	const string STATUS_UP_ANIM = "StatusUpEffect";
	/// <summary>
	/// Seconds between each stat's count-up effect in StatusUpValueEffect.
	/// </summary>
	const float EffectDelay = 0.09f;
	DinosaurLib.FoodKind _foodKind = DinosaurLib.FoodKind.Normal;
	/// <summary>
	/// Divisors for each frame's step in SetFoods: 2 for changes below _speedPoint and 3 for larger
	/// ones. A change therefore takes about 2 or 3 seconds to count through at a steady frame rate.
	/// </summary>
	float _speed2 = 2.0f;
	float _speed3 = 3.0f;
	#endregion

	public UIInput inputDragonName;

	#region RARITY
	[SerializeField]
	UISprite raritySprite;
	/// <summary>
	/// Filled with the master rarity value to pick the rarity line sprite.
	/// </summary>
	private const string RaritySpriteStringFormat = "Icon_Sim_Dlg_LineRarity{0}";
	#endregion

	#region PRIVATE_MEMBER_VARIABLE

	/// <summary>
	/// The highest level feeding can reach: the smallest of the master maxLevel, the length of
	/// rateMinites and the attribute cap. For example, maxLevel 10, 8 rate entries and cap 12 give
	/// 8.
	/// </summary>
	int _dragonMaxLv;
	/// <summary>
	/// Thresholds checked by FA against a roll of 1 to 99. The last band is the else branch there,
	/// so PECULIAR_PERCENT is never read.
	/// </summary>
	private const int MOVE_PERCENT = 40;			// Moveする確率
	private const int STAY_PERCENT = 40;			// Stayする確率
	private const int PECULIAR_PERCENT = 20;		// Peculiar確率

	/// <summary>
	/// The last accepted nickname, restored when an input is empty or fails validation.
	/// </summary>
	private string _berforeKeyboard;
	/// <summary>
	/// True while UpdateCollectionReward is checking or showing a reward dialog; the evolution
	/// button is ignored during that time.
	/// </summary>
	private bool busyUpdateCollectionReward = false;
	private System.Action _callback;
	/// <summary>
	/// Passed on to the reward transition dialog, and then back into CallBackRewardTransition.
	/// </summary>
	private bool _isHatch = false;
	#endregion

	MainValue mainValue;

	#region MONO_BEHAVIOR_METHOD
	/// <summary>
	/// Food icons and panels start hidden, and SetParam shows only the pair that matches the
	/// dinosaur's food kind.
	/// </summary>
	void Awake() {
		GameObject bg = this.gameObject.transform.Find(BG_PATH).gameObject;
		_bg = bg.GetComponent<UISprite>();

		_closeArrow.SetActive(false);
		_FeedArrow.SetActive(false);

		// The monitor object for the lock around feeding in ButtonMessageReceiver.
		lockObj = new Object();

		_normalFoodIcon.gameObject.SetActive(false);
		_attributeFoodIcon.gameObject.SetActive(false);
		_normalFoodInfo.SetActive(false);
		_attributeFoodInfo.SetActive(false);
	}

	void Start() {
		// The level-up effect sprite stays hidden until LvUpEffect first plays it.
		_effectFile.gameObject.SetActive( false );
	}

	void Update() {
		AndroidBackButton();

		// mainValue stays null until Initalize runs, so this guard covers frames before it is
		// called.
		if( mainValue != null ) {
			mainValue.SetValue();
		}
		// Runs every frame so the shown food count keeps moving toward the real value.
		SetFoods();
	}
	#endregion

	#region CALLBACK_METHOD
	/// <summary>
	/// Counts toward the name-change goal when the nickname is tapped, whether or not
	/// OnsubmitDragonName later accepts a name.
	/// </summary>
	void ShowKeyBoard() {
		// 名前変更目標
		GoalsDirector.CheckGoal( GoalsDirector.GOAL_TYPE.NUM_CHANGE_NAME, _dinosaurStatus.cMaster.id, 1, false, true );
	}
	#endregion

	#region OVERRIDE_FIELD
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="root">呼び出し元の設置施設</param>
	public void Initalize( DinosaurButton dino, GameObject root = null, System.Action callback = null, bool isHatch = false ) {
		// Needs a scene object named "Value" carrying MainValue; if that object is missing, Find
		// returns null and this line throws.
		mainValue = GameObject.Find( "Value" ).GetComponent<MainValue>();
		_root = root;
		_callback = callback;
		_isHatch = isHatch;

		// These fields must be set before SetParam and every later handler, because they all read
		// them.
		_dinosaurStatus = dino._dinosaur;
		_dinosaurData = dino._dinosaur.cData;
		_dinosaurAnimation = _dinosaurStatus.GetComponent<DinosaurAnimation>();


		SetAnchorCamera( Page_Kind.MAIN, null, false );

		// The next two checks keep rateMinites[level - 1] inside the array, because feeding is
		// switched off once the level reaches this cap.
		_dragonMaxLv = _dinosaurStatus.cMaster.maxLevel;

		if( _dinosaurStatus.cMaster.rateMinites.Length < _dragonMaxLv ) {
			_dragonMaxLv = _dinosaurStatus.cMaster.rateMinites.Length;
		}

		int cap = Dinosaur.GetCapDragonLv( _dinosaurStatus.cMaster.dinosaurAttributeId );

		if( cap < _dragonMaxLv ) {
			_dragonMaxLv = cap;
		}

		// Without a root there is no habitat, and the callbacks skip their coin-production and
		// wake steps.
		if( _root != null ) {
			_habitat = _root.GetComponentInChildren<Habitat>();
		}

		_dinosaurButton = dino;

		// SetParam must run before CheckTutorial, which reads the exp and shows the tutorial
		// arrows.
		SetParam();
		CheckTutorial();
	}
	/// <summary>
	/// パラメータセット
	/// </summary>
	void SetParam() {
		// 値取得
		DinosaurLib.MasterDinosaur masDinosaur = DinosaurLib.DApiReceiverData.dinosaurMasters[_dinosaurData.dinosaurMasId - 1];
		// The master record is looked up with dinosaurMasId - 1 because ids start at 1.
		_elementUpIcon.spriteName = string.Format( SPRITE_NAME_DRAGON_ICON_ELEMENT, masDinosaur.dinosaurAttributeId );
		_nickName.text = _dinosaurData.dinosaur_name;
		_berforeKeyboard = _dinosaurData.dinosaur_name;
		_dragonKindName.text = masDinosaur.name;
		_hp.text = _dinosaurData.dinosaurBattleData.strength.ToString();
		_def.text = _dinosaurData.dinosaurBattleData.def.ToString();
		_rec.text = _dinosaurData.dinosaurBattleData.heal.ToString();
		_atk.text = _dinosaurData.dinosaurBattleData.attack.ToString();
		// The habitat name is the name of the dinosaur's attribute, looked up by 1-based attribute
		// id.
		_habitatName.text = DApiReceiverData.masterDinosaurAttributes[_dinosaurStatus.cMaster.dinosaurAttributeId - 1].name;
		// 属性アイコンをセット
		_elementIcon.spriteName = Dinosaur.AttributeIconName( Dinosaur.GetAttributeId( _dinosaurData.dinosaurMasId ),
			Dinosaur.AttributeIconStatus.BigIcon );

		// 更新値
		int level = Dinosaur.CalcDinosaurLv( _dinosaurData.exp );

		_lv.text = string.Format( "Lv. {0}", level );
		// The "#,0" format adds group separators, so 12345 is shown as "12,345" in cultures that
		// use a comma.
		_coinMin.text = string.Format( "{0:#,0}", masDinosaur.rateMinites[level - 1] ) + Localization.Get("/min");
		
		// レアリティを設定する;
		raritySprite.spriteName = string.Format( RaritySpriteStringFormat, Dinosaur.GetMasterData( _dinosaurData.dinosaurMasId ).rarity );

		// Starts the idle motion; SetMotionData hooks FA so later motions are chosen at random.
		SetMotionData( DinosaurLib.EnumMotionDinosaur.SimDiaWait );

		_feedAmount.text = string.Format( "{0:#,0}", Dinosaur.NeedFood( masDinosaur, level ) );

		// Four exp make one bar. For example, exp 6 gives 6 % 4 = 2, so the bar starts at 0.5.
		progress.value = 0.25f * (_dinosaurData.exp % 4);

		// A dinosaur that is already at the cap gets either the evolution button or a disabled
		// feed button, the same check DinosaurLvUp makes after each level-up.
		if( level >= _dragonMaxLv ) {
			string kind = EvolutionTemple.CheckEvolutionTemple( 1 ); // 神殿の種類を確認
			// 同族進化
			if( DinosaurLib.DinosaurCombination.IsDinosaurEvolution( _dinosaurStatus.cMaster.id ) && kind.Length == 0 ) {
				NonActiveFeedButton( true );
			} else {
				NonActiveFeedButton( false );
			}
		}
		// The food kind picks which pool, icon and label are used here, in FeedDinosaur and in
		// SetFoods.
		_foodKind = (DinosaurLib.FoodKind)masDinosaur.foodKind;

		if( _foodKind != DinosaurLib.FoodKind.Attribute ) {
			_normalFoodIcon.gameObject.SetActive( true );
			_normalFoodInfo.SetActive( true );
			// Setting the animated value equal to the real stock means the counter opens at the
			// right number without counting up from zero.
			_foodsValue = DApiReceiverData.playerData.statusInfo.foods;
			_fixedDiffFoods = 0;
			_animationValue = _foodsValue;
			OutValue( _foodInfoValue, _animationValue );
		} else {
			_attributeFoodIcon.gameObject.SetActive( true );
			_attributeFoodInfo.SetActive( true );
			_attributeFoodIcon.spriteName = Dinosaur.AttributeIconName( _dinosaurStatus.cMaster.dinosaurAttributeId,
				Dinosaur.AttributeIconStatus.Food );
			_attributeFoodInfoIcon.spriteName = Dinosaur.AttributeIconName( _dinosaurStatus.cMaster.dinosaurAttributeId,
				Dinosaur.AttributeIconStatus.Food );
			// Attribute foods are stored in an array indexed by attribute id - 1.
			_foodsValue = DApiReceiverData.playerData.attributeFoods[_dinosaurStatus.cMaster.dinosaurAttributeId - 1];
			_fixedDiffFoods = 0;
			_animationValue = _foodsValue;
			OutValue( _attributeFoodInfoValue, _animationValue );
		}
	}

	#endregion

	#region PRIVATE_METHOD
	/// <summary>
	/// コールバック
	/// </summary>
	/// <param name="val"></param>
	void ButtonMessageReceiver( string val ) {
		// Every button is ignored while another dialog is busy.
		if( Dialog.BusyDialog() ) {
			return;
		}

		// Each case except EvolutionBtn first asks TutorialAction, which can veto the press during
		// the tutorial.
		switch( val ) {
		case "MoveBtn":
			if( !TutorialAction( Button_Kind.MOVE ) ) {
				return;
			}
			MoveDinosaur();
			break;
		case "SellBtn":
			if( !TutorialAction( Button_Kind.SELL ) ) {
				return;
			}
			MakeSellDialog();
			break;
		case "FoodBtn":
			if( !TutorialAction( Button_Kind.FEED ) ) {
				return;
			}
			// The busy check is repeated inside the lock. Its break leaves the whole switch, so
			// CheckTutorial is skipped when feeding is refused.
			lock( lockObj ) {
				if( Dialog.BusyDialog() ) {
					break;
				}
				FeedDinosaur();
			}
			CheckTutorial();
			break;
		case "EvolutionBtn":
			// Evolution is not gated by the tutorial; it only waits for the collection-reward
			// check to finish.
			if( !busyUpdateCollectionReward ) {
				SetEvolutionTemple();
			}
			break;
		case "NickName":
			if( !TutorialAction( Button_Kind.NAME ) ) {
				return;
			}
			ShowKeyBoard();
			break;
		case "AddFoodButton":
			if( !TutorialAction( Button_Kind.FOOD_LINK ) ) {
				return;
			}
			AddFood();
			break;
		case "AddAttributeFoodButton":
			if( !TutorialAction( Button_Kind.FOOD_LINK ) ) {
				return;
			}
			AddAttributeFood();
			break;
		case "Close":
			if( !TutorialAction( Button_Kind.CLOSE ) ) {
				return;
			}
			this.CloseDialog();
			break;
		}
	}
	/// <summary>
	/// Spends the food needed at the current level, or opens a shortage dialog if there is too
	/// little. Only the attribute pool is checked for attribute eaters.
	/// </summary>
	void FeedDinosaur() {
		int level = Dinosaur.CalcDinosaurLv( _dinosaurData.exp );
		int need = Dinosaur.NeedFood( _dinosaurData.dinosaurMasId, level );
		bool enough = false;

		if( _foodKind != DinosaurLib.FoodKind.Attribute ) {
			enough = need <= DApiReceiverData.playerData.statusInfo.foods;
		} else {
			enough = need <= DApiReceiverData.playerData.attributeFoods[_dinosaurStatus.cMaster.dinosaurAttributeId - 1];
		}

		if( enough ) {
			// The food sprite is parented to the background at the feed button and flies to the
			// dinosaur's animation sprite.
			GameObject obj = Instantiate( Resources.Load( "Prefab/Item/feedAnimation" ) ) as GameObject;
			obj.transform.parent = _bg.gameObject.transform;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
			obj.transform.localPosition = _feedBtn.transform.localPosition;
			FeedAnimation feedAnim = obj.GetComponent<FeedAnimation>();
			feedAnim.Initialize( (int)_foodKind, _dinosaurStatus.cMaster.dinosaurAttributeId );
			feedAnim.MoveFood( obj.transform.localPosition, _animationFile.gameObject.transform.localPosition );

			SoundManager.PlaySE( SoundManager.SE_TYPE.FEED_BUTTON );
			// The exp and the progress bar move together here. For example, exp 7 becomes 8, and 8
			// % 4 == 0 triggers the level-up.
			_dinosaurData.exp++;
			progress.value += 0.25f;

			if( _dinosaurStatus.cData.exp % 4 == 0 ) {
				DinosaurLvUp();
				SetMotionData( DinosaurLib.EnumMotionDinosaur.SimDiaChara );
			}

			// The exp and analytics calls that follow use the level after the feed.
			DApiReceiverData.playerData.totalExp += need;

			if( _foodKind != DinosaurLib.FoodKind.Attribute ) {
				DApiReceiverData.playerData.statusInfo.foods -= need;
				// 属性別エサやり目標
				GoalsDirector.CheckGoal( GoalsDirector.GOAL_TYPE.NUM_FEED_DINOSAUR_ATTRIBUTE, _dinosaurStatus.cMaster.dinosaurAttributeId, 1, false, true );
			} else {
				DApiReceiverData.playerData.attributeFoods[_dinosaurStatus.cMaster.dinosaurAttributeId - 1] -= need;
				// 属性種エサ消費目標
				GoalsDirector.CheckGoal( GoalsDirector.GOAL_TYPE.NUM_ATTRIBUTE_FOOD_FEED, _dinosaurStatus.cMaster.dinosaurAttributeId, 1, false, true );
			}

			EffectMeasureManager.AddFoodInfo( _dinosaurData.dinosaurMasId, Dinosaur.CalcDinosaurLv( _dinosaurData.exp ), need );
			SdkEvent.FoodConsumptionHistory( _dinosaurData.dinosaurMasId, Dinosaur.CalcDinosaurLv( _dinosaurData.exp ), need );
		} else {
			// Normal food opens the generic shortage dialog. Attribute food sends the player to
			// the facility if one exists, otherwise to the shop expand tab.
			if( _foodKind != DinosaurLib.FoodKind.Attribute ) {
				MainGUI.GetMainGUI().SetShortageDialog( ShortageDialog.Value.food, need );
			} else {
				if( GameObjectList.seineGeneration != null ) {
					string attributeName = DinosaurLib.DApiReceiverData.masterDinosaurAttributes
												[_dinosaurStatus.cMaster.dinosaurAttributeId - 1].name;
					// The localized template takes the needed amount as {0} and the attribute name
					// as {1}.
					string logText = string.Format( Localization.Get( "AttributeFoodShortageText" ),
												   need, attributeName );
					MainGUI.GetMainGUI().SetOKDinalog( ICON_TYPE.AttributeFoodExclamation,
													  Localization.Get( "AttributeFoodShortageTitle" ),
													  logText, false, CallBackToSeineGenerating );
				} else {
					MainGUI.GetMainGUI().SetOKDinalog( ICON_TYPE.Exclamation,
													  Localization.Get( "AttributeFoodShortageTitle" ),
													  Localization.Get( "AttributeFoodNoSeineGenerationgText" ), false, CallBackToShopExpand );
				}
			}
		}
	}

	/// <summary>
	/// Static, so every instance of this dialog shares the number being shown.
	/// </summary>
	static long _animationValue = 0;
	/// <summary>
	/// The real stock seen on the last change. A new change is detected by comparing against this
	/// value.
	/// </summary>
	long _foodsValue = 0;
	/// <summary>
	/// The gap from the shown value to the target, taken when the change was detected. It sets the
	/// step size and direction until the next change.
	/// </summary>
	long _fixedDiffFoods = 0;
	float _foodsSpeed = 0;
	Object lockObj;
	/// <summary>
	/// Gaps below this use _speed2 and gaps at or above it use _speed3. Negative gaps always count
	/// as below.
	/// </summary>
	const long _speedPoint = 100000;

	/// <summary>
	/// Moves _animationValue toward the live stock and writes it to the label of the active food
	/// kind.
	/// </summary>
	void SetFoods() {
		long value = 0;
		long diff = 0;

		if( _foodKind != DinosaurLib.FoodKind.Attribute ) {
			value = DApiReceiverData.playerData.statusInfo.foods;
			diff = value - _animationValue;
		} else {
			value = DApiReceiverData.playerData.attributeFoods[_dinosaurStatus.cMaster.dinosaurAttributeId - 1];
			diff = value - _animationValue;
		}

		// When the counter already matches the stock, the label is rewritten only if its text
		// differs.
		if( diff == 0 ) {
			if( _foodKind != DinosaurLib.FoodKind.Attribute ) {
				if( _animationValue.ToString() != _foodInfoValue.text ) {
					OutValue( _foodInfoValue, _animationValue );
				}
			} else {
				if( _animationValue.ToString() != _attributeFoodInfoValue.text ) {
					OutValue( _attributeFoodInfoValue, _animationValue );
				}
			}
			return;
		}

		if( _foodsValue != value ) {
			int anim = (int)(value - _foodsValue);

			// The gap is taken once per change, so each frame's step stays fixed rather than
			// shrinking as the counter gets closer.
			_fixedDiffFoods = value - _animationValue;
			_foodsValue = value;

			if( _fixedDiffFoods < _speedPoint ) {
				_foodsSpeed = _speed2;
			} else {
				_foodsSpeed = _speed3;
			}
		}
		float move;
		// The frame time is capped at 0.1 s so a long frame cannot jump too far in one step.
		if( Time.deltaTime < 0.1f ) {
			move = _fixedDiffFoods * Time.deltaTime;
		} else {
			move = _fixedDiffFoods * 0.1f;
		}

		// For example, a gap of 1000 at 0.016 s per frame with speed 2 gives a step of 8.
		move /= _foodsSpeed;

		// Steps of one unit or less become a single ±1, so small gaps still finish. For example,
		// spending 50 food gives a step of -0.4, which counts down by one each frame.
		if( 1 < Mathf.Abs( move ) ) {
			_animationValue += (long)move;
		} else if( move < 0 ) {
			_animationValue--;
		} else if( 0 < move ) {
			_animationValue++;
		}

		// Clamps any overshoot past the target in the direction of the gap.
		if( _fixedDiffFoods < 0 && _animationValue < value ) {
			_animationValue = value;
		} else if( 0 < _fixedDiffFoods && value < _animationValue ) {
			_animationValue = value;
		}

		if( _foodKind != DinosaurLib.FoodKind.Attribute ) {
			OutValue( _foodInfoValue, _animationValue );
		} else {
			OutValue( _attributeFoodInfoValue, _animationValue );
		}
	}
	/// <summary>
	/// Util.ChangeUnit formats the number for display.
	/// </summary>
	void OutValue( UILabel label, long value ) {
		label.text = Util.ChangeUnit( value, true );
	}

	/// <summary>
	/// Recalculates habitat coins, then opens the facility one frame later through a coroutine.
	/// </summary>
	void CallBackToSeineGenerating() {
		if( GameObjectList.seineGeneration != null ) {
			GameObject facility = GameObjectList.seineGeneration;
			SeineGeneratingFacility constant = facility.GetComponentInChildren<SeineGeneratingFacility>();

			if( _habitat != null ) {
				_habitat.MCalcCoinProduction();
				_habitat.MSleepObject( true ); // スリープスレッドを起こす
			}

			StartCoroutine( OpenSeineGeneratingFacility( constant ) );
		}
	}
	/// <summary>
	/// Waits one frame, then runs the facility flow as a coroutine on MainGUI. That coroutine
	/// belongs to MainGUI, so it does not depend on this dialog, which closes right after.
	/// </summary>
	IEnumerator OpenSeineGeneratingFacility( SeineGeneratingFacility sgf ) {
		yield return null;
		// The dinosaur's attribute id is cast straight to the sort enum, so the facility opens
		// filtered to that attribute.
		SortUI.DINOSAUR_ATTRIBUTE sort = (SortUI.DINOSAUR_ATTRIBUTE)_dinosaurStatus.cMaster.dinosaurAttributeId;
		MainGUI.GetMainGUI().StartCoroutine( MainGUI.GetMainGUI().SeineGeneratingFromCharaDetailDialog( sgf, sort ) );
		this.CloseDialog();
	}
	/// <summary>
	/// Opens the expand tab of the shop and closes this dialog.
	/// </summary>
	void CallBackToShopExpand() {
		MainGUI.GetMainGUI().GoShopPage( CategoryTab.TAB.EXPAND, SortUI.DINOSAUR_ATTRIBUTE.NO );
		if( _habitat != null ) {
			_habitat.MCalcCoinProduction();
			_habitat.MSleepObject( true ); // スリープスレッドを起こす
		}
		this.CloseDialog();
	}

	/// <summary>
	/// Opens the food section of the shop, updates the habitat and closes.
	/// </summary>
	void AddFood() {
		MainGUI.GetMainGUI().StartCoroutine( MainGUI.GetMainGUI().MakeShopPage( CategoryTab.TAB.VALUES, SortUI.VALUE_ATTRIBUTE.FOOD ) );
		if( _habitat != null ) {
			_habitat.MCalcCoinProduction();
			_habitat.MSleepObject( true ); // スリープスレッドを起こす
		}
		this.CloseDialog();
	}

	/// <summary>
	/// Goes to the facility if it exists; otherwise an explanation dialog leads to the shop expand
	/// tab.
	/// </summary>
	void AddAttributeFood() {
		if( GameObjectList.seineGeneration != null ) {
			CallBackToSeineGenerating();
		} else {
			MainGUI.GetMainGUI().SetOKDinalog( ICON_TYPE.Exclamation,
											  Localization.Get( "AttributeFoodNoSeineGenerationgTitle" ),
											  Localization.Get( "AttributeFoodNoSeineGenerationgText" ), false, CallBackToShopExpand );
		}
	}

	/// <summary>
	/// With a temple, opens it on the next frame through OpenEvolutionTemple. Without one, offers
	/// to buy it.
	/// </summary>
	void SetEvolutionTemple() {
		if( GameObjectList.evolutionTemple != null ) {
			GameObject facility = GameObjectList.evolutionTemple;
			EvolutionTemple constant = facility.GetComponentInChildren<EvolutionTemple>();
			if( _habitat != null ) {
				_habitat.MCalcCoinProduction();
				_habitat.MSleepObject( true );
			}

			StartCoroutine( OpenEvolutionTemple( constant ) );
		} else {
			MainGUI.GetMainGUI().SetEvolutionTempleBuyDialog( CallBackEvolutionTempleBuy );
		}
	}
	/// <summary>
	/// As in OpenSeineGeneratingFacility, the evolution flow runs on MainGUI so it outlives this
	/// dialog.
	/// </summary>
	IEnumerator OpenEvolutionTemple( EvolutionTemple et ) {
		yield return null;
		MainGUI.GetMainGUI().StartCoroutine( MainGUI.GetMainGUI().EvolutionFromCharaDetailDialog( et ) );
		this.CloseDialog();
	}

	/// <summary>
	/// The shop is opened only when the buy dialog returns true; otherwise this dialog stays open.
	/// </summary>
	void CallBackEvolutionTempleBuy( bool result ) {
		if( result ) {
			MainGUI.GetMainGUI().GoShopPage( CategoryTab.TAB.BUILDING, SortUI.DINOSAUR_ATTRIBUTE.NO );
			if( _habitat != null ) {
				_habitat.MSleepObject( true ); // スリープスレッドを起こす
			}
			this.CloseDialog();
		}
	}

	/// <summary>
	/// isHatch is the flag handed to SetRewardTransitionDialog. When it is set, MainGUI delays the
	/// collection dialog flag.
	/// </summary>
	void CallBackRewardTransition( bool isHatch ) {
		MainGUI.GetMainGUI().GoCollectionPage( CollectionCategoryTab.TAB.REWARD );
		if( isHatch ) {
			MainGUI.GetMainGUI().SetDelayFiveDragonCollectDialogFlag( true );
		}
		if( _habitat != null ) {
			_habitat.MSleepObject( true ); // スリープスレッドを起こす
		}
		this.CloseDialog();
	}

	/// <summary>
	/// Called when the progress dialog ends; clears the busy flag that UpdateCollectionReward set.
	/// </summary>
	void CallBackCollectionRewardProgDialog( GameObject root ) {
		busyUpdateCollectionReward = false;
		MainGUI.GetMainGUI().SetCollectionNumber();
	}

	/// <summary>
	/// Runs after the exp reaches a multiple of four: it resets the bar, refreshes the level, rate
	/// and cost labels, grows the stats, and records a new highest level in the collection.
	/// </summary>
	void DinosaurLvUp() {
		progress.value = 0f;
		int level = Dinosaur.CalcDinosaurLv( _dinosaurData.exp );
		_lv.text = string.Format( "Lv. {0}", level );
		DinosaurLib.MasterDinosaur masDinosaur = DinosaurLib.DApiReceiverData.dinosaurMasters[_dinosaurData.dinosaurMasId - 1];
		_coinMin.text = string.Format( "{0:#,0}", masDinosaur.rateMinites[level - 1] ) + Localization.Get( "/min" );
		_feedAmount.text = string.Format( "{0:#,0}", Dinosaur.NeedFood( masDinosaur, level ) );
		// Filled by CharaBattleParameUp, then read by StatusUpValueEffect for the count-up
		// animation.
		CharaStatus status = new CharaStatus();
		CharaBattleParameUp( status );
		bool isUpdateCollection = false;
		// The collection keeps the highest level reached per master id, so only a new record
		// updates it and starts the reward check.
		if( level > DinosaurLib.DApiReceiverData.playerData.dinosaurCollections[_dinosaurStatus.cMaster.id - 1] ) {
			DinosaurLib.DApiReceiverData.playerData.dinosaurCollections[_dinosaurStatus.cMaster.id - 1] = level;
			// A separate snapshot of the data at this level, so later stat changes on
			// _dinosaurData do not alter the stored collection details.
			DinosaurLib.DinosaurData tmpData = new DinosaurLib.DinosaurData();
			tmpData.dinosaurMasId = this._dinosaurData.dinosaurMasId;
			tmpData.exp = this._dinosaurData.exp;
			tmpData.dinosaurBattleData = new DinosaurLib.DinosaurBattleData();
			tmpData.dinosaurBattleData.strength = this._dinosaurData.dinosaurBattleData.strength;
			tmpData.dinosaurBattleData.def = this._dinosaurData.dinosaurBattleData.def;
			tmpData.dinosaurBattleData.heal = this._dinosaurData.dinosaurBattleData.heal;
			tmpData.dinosaurBattleData.attack = this._dinosaurData.dinosaurBattleData.attack;
			DinosaurLib.DApiReceiverData.playerData.dinosaurCollectionDetails[_dinosaurStatus.cMaster.id - 1] = tmpData;
			isUpdateCollection = true;
		}

		// Level 4 switches the dinosaur to its next generation and plays the character motion.
		if( level == 4 ) {
			SetMotionData( DinosaurLib.EnumMotionDinosaur.SimDiaChara );
			_dinosaurStatus.ChangeGeneration();
			// Lv4以上目標
			GoalsDirector.CheckGoal( GoalsDirector.GOAL_TYPE.NUM_OVER_LV4_SPECIFIC_DINOSUAR, _dinosaurData.dinosaurMasId, 1, false, true );
		}
		_dinosaurButton.UpgradeIcon( level );
		LvUpEffect( _dinosaurStatus.cMaster.dinosaurAttributeId, level );
		StartCoroutine( StatusUpValueEffect( status ) );

		// Counts toward the level-10 goal once this level is reached.
		if( level == 10 ) {
			GoalsDirector.CheckGoal( GoalsDirector.GOAL_TYPE.NUM_LV10_DINOSUAR, _dinosaurData.dinosaurMasId, 1, false, true );
		}
		
		// 図鑑の報酬を獲得可能か確認する
		StartCoroutine( UpdateCollectionReward( isUpdateCollection ) );
		// Reaching the cap swaps the feed button for evolution or disables it, as in SetParam.
		if( level >= _dragonMaxLv ) {
			string kind = EvolutionTemple.CheckEvolutionTemple( 1 ); // 神殿の種類を確認
			// 同族進化
			if( DinosaurLib.DinosaurCombination.IsDinosaurEvolution( _dinosaurStatus.cMaster.id ) && kind.Length == 0 ) {
				NonActiveFeedButton( true );
			} else {
				NonActiveFeedButton( false );
			}
		}
	}
	/// <summary>
	/// Each stat grows by its master base times its own random factor in the range lvUpParamRateMin
	/// to lvUpParamRateMax, truncated to an int. For example, base 10 with a factor of 1.27 adds
	/// 12. The new totals and increments go into status.
	/// </summary>
	void CharaBattleParameUp( CharaStatus status ) {
		DinosaurLib.MasterDinosaur master = DinosaurLib.DApiReceiverData.dinosaurMasters[_dinosaurData.dinosaurMasId - 1];
		float rand = UnityEngine.Random.Range( (float)master.lvUpParamRateMin, (float)master.lvUpParamRateMax );
		float fstrength = master.lvUpStrength;
		fstrength *= rand;
		_dinosaurData.dinosaurBattleData.strength += (int)fstrength;
		status.hp = _dinosaurData.dinosaurBattleData.strength;
		status.hpUp = (int)fstrength;
		
		fstrength = master.lvUpDef;
		rand = UnityEngine.Random.Range( (float)master.lvUpParamRateMin, (float)master.lvUpParamRateMax );
		fstrength *= rand;
		_dinosaurData.dinosaurBattleData.def += (int)fstrength;
		status.def = _dinosaurData.dinosaurBattleData.def;
		status.defUp = (int)fstrength;
		
		fstrength = master.lvUpHeal;
		rand = UnityEngine.Random.Range( (float)master.lvUpParamRateMin, (float)master.lvUpParamRateMax );
		fstrength *= rand;
		_dinosaurData.dinosaurBattleData.heal += (int)fstrength;
		status.rec = _dinosaurData.dinosaurBattleData.heal;
		status.recUp = (int)fstrength;
		
		fstrength = master.lvUpAttack;
		rand = UnityEngine.Random.Range( (float)master.lvUpParamRateMin, (float)master.lvUpParamRateMax );
		fstrength *= rand;
		_dinosaurData.dinosaurBattleData.attack += (int)fstrength;
		status.atk = _dinosaurData.dinosaurBattleData.attack;
		status.atkUp = (int)fstrength;
	}

	/// <summary>
	/// Closes the dialog first, then hands this dinosaur to the selected habitat's move mode.
	/// </summary>
	void MoveDinosaur() {
		this.CloseDialog();
		ObjectCollider.goSelectedObject.GetComponent<Habitat>().MStartMoveDinosaur( _dinosaurStatus );
	}

	/// <summary>
	/// The leader cannot be sold. Other dinosaurs sell for half of coinsToBuy using integer
	/// division, so 1001 gives 500.
	/// </summary>
	void MakeSellDialog() {
		if( Dinosaur.IsLeaderDragon( _dinosaurStatus.cData ) ) {
			MainGUI.GetMainGUI().SetOKDinalog( ICON_TYPE.Cancel, Localization.Get( "Sorry" ), Localization.Get( "NotSellLeader" ), false, null );
			return;
		}
		// This gameObject is passed to the sell dialog along with the price.
		MainGUI.GetMainGUI().SetSellDialog( SellDialog.SellType.Dinosaur, _dinosaurStatus.cMaster.coinsToBuy / 2, this.gameObject );
	}

	/// <summary>
	/// Closes the dialog, then has the selected habitat sell this dinosaur by reference.
	/// </summary>
	void SellDinosaur() {
		this.CloseDialog();
		ObjectCollider.goSelectedObject.GetComponent<Habitat>().MSellDragon( ref _dinosaurStatus );
	}


	/// <summary>
	/// Builds the effect key: level 4 adds the two-digit attribute id, so attribute 3 gives
	/// "effect/assets/eff_lvup03_ssa". Every other level uses "00".
	/// </summary>
	void LvUpEffect( int attriId, int lv ) {
		string ssaKeyName = "effect/assets/eff_lvup";
		if( lv == 4 ) {
			ssaKeyName += string.Format( "{0:d2}", attriId );
		} else {
			ssaKeyName += "00";
		}
		ssaKeyName += "_ssa";

		_effectFile.gameObject.SetActive( true );
		// The sprite is paused before its animation is swapped and rewound, then played once from
		// frame 0.
		_effectFile.Pause();
		_effectFile.Animation = Util.MakeSsAnimation( ssaKeyName );
		_effectFile.AnimFrame = 0;
		_effectFile.ResetAnimationStatus();
		_effectFile.PlayCount = 1;
		ChangeRenderQueue sortEffect = _effectFile.GetComponent<ChangeRenderQueue>();
		sortEffect._Change = true;
		_effectFile.Play();
	}

	/// <summary>
	/// The AnimationFinished handler. It rolls 1 to 99, because the int Random.Range excludes its
	/// maximum. Rolls 1–39 pick Move, 40–79 pick Wait and 80–99 pick Character, so motions keep
	/// cycling.
	/// </summary>
	void FA( SsSprite sprite ) {
		// ロールプレイング版では　ランダムでモーションをセットする
		int rand = Random.Range( 1, 100 );
		EnumMotionDinosaur enumMotion;

		if( rand < MOVE_PERCENT ) {
			enumMotion = EnumMotionDinosaur.SimDiaMove;
		} else if( rand < MOVE_PERCENT + STAY_PERCENT ) {
			enumMotion = EnumMotionDinosaur.SimDiaWait;
		} else {
			enumMotion = EnumMotionDinosaur.SimDiaChara;
		}

		SetMotionData( enumMotion );
	}

	/// <summary>
	/// 恐竜のアニメーションを設定
	/// </summary>
	/// <param name="number">再生するモーション</param>
	public void SetMotionData( DinosaurLib.EnumMotionDinosaur number ) {
		// Sets the play count for the motion: Move plays 3 to 5 times, Wait 1 or 2 times, and
		// Character once. An unknown motion is logged but still played.
		switch( number ) {
		case EnumMotionDinosaur.SimDiaMove:
			_animationFile.PlayCount = Random.Range( 3, 6 );
			break;
		case EnumMotionDinosaur.SimDiaWait:
			_animationFile.PlayCount = Random.Range( 1, 3 );
			break;
		case EnumMotionDinosaur.SimDiaChara:
			_animationFile.PlayCount = 1;
			break;
		default:
			DebugPlayMode.LogError( "motionError" );
			break;
		}
		_animationFile.Pause();
		// The generation comes from exp, so the sprite set changes after the level-4 generation
		// change.
		Dinosaur.Generation gen = Dinosaur.CalcGenerationFromExp( _dinosaurData.exp );
		_animationFile.Animation = Util.MakeCharaSsAnimation( Util.SSFileKind.DragonRGBA, _dinosaurData.dinosaurMasId, gen );
		_animationFile.AnimFrame = 0;
		// The frame ranges come from the master motion tables, indexed by the enum's integer
		// value.
		_animationFile._startAnimeFrame = DinosaurLib.DApiReceiverData.dinosaurMasters[_dinosaurData.dinosaurMasId - 1].motion.startFlame[(int)number];
		_animationFile._endAnimeFrame = DinosaurLib.DApiReceiverData.dinosaurMasters[_dinosaurData.dinosaurMasId - 1].motion.endFlame[(int)number];
		_animationFile.ResetAnimationStatus();
		_animationFile.Play();
		ChangeRenderQueue sortEffect = _animationFile.GetComponent<ChangeRenderQueue>();
		sortEffect._Change = true;
		// Chaining FA here keeps a random motion starting each time one finishes.
		_animationFile.AnimationFinished = FA;
	}

	/// <summary>
	/// エサボタンを無効化する
	/// </summary>
	/// <param name="evolution">進化済みならばエボボタンを表示させるTrue</param>
	void NonActiveFeedButton( bool evolution ) {
		// true hides the feed button and shows the evolution button. false leaves the feed button
		// visible but turns off its collider, clears the cost text and greys it out through a
		// ChangeColor message.
		if( evolution ) {
			this._feedBtn.SetActive( false );
			this._evolutionBtn.SetActive( true );
		} else {
			this._feedBtn.GetComponent<Collider>().enabled = false;
			this._feedAmount.text = string.Empty;
			this._feedBtn.SendMessage( "ChangeColor", true );
		}
	}

	/// <summary>
	/// Submit handler for the name input. An empty name falls back to the last accepted name before
	/// validation. An invalid name opens an error dialog that restores it. A valid name is applied
	/// and remembered.
	/// </summary>
	public void OnsubmitDragonName() {
		if( _nickName.text.Length == 0 ) {
			this._nickName.text = _berforeKeyboard;
			this.inputDragonName.value = _berforeKeyboard;
		}

		if( !Util.UserInputErrorcheck( _nickName.text ) ) {
			MainGUI.GetMainGUI().SetOKDinalog( ICON_TYPE.Exclamation, Localization.Get( "UserErrorInputTitle" ), Localization.Get( "UserErrorInputInfo" ), false, CallbackDragonNameDialog );
		} else {
			ChangeDinosaurName( _nickName.text );
			_berforeKeyboard = _nickName.text;
		}
	}
	/// <summary>
	/// Restores both the input field and the label to the last accepted name.
	/// </summary>
	void CallbackDragonNameDialog() {
		this.inputDragonName.value = this._berforeKeyboard;
		this._nickName.text = this._berforeKeyboard;
	}
	/// <summary>
	/// Writes the name to the label, to the dinosaur's data and to its button.
	/// </summary>
	void ChangeDinosaurName( string changeName ) {
		this._nickName.text = changeName;
		this._dinosaurStatus.cData.dinosaur_name = changeName;
		_dinosaurButton.SettingDinosaurName( changeName );
	}

	/// <summary>
	/// In two phases. If the collection record changed, it grants every unclaimed reward whose
	/// required dragons all meet their levels and shows the first one. Otherwise, outside the
	/// tutorial, it shows progress on the first reward involving this dinosaur whose met count
	/// rose.
	/// </summary>
	private IEnumerator UpdateCollectionReward( bool isUpdateCollection ) {
		MasterCollectionReward getCollectionReward = null;
        // レベルの上がった恐竜に応じて、付与してない報酬はないか確認する
		if( isUpdateCollection ) {
			busyUpdateCollectionReward = true;
            IEnumerable<MasterCollectionReward> m_viewItems = DinosaurLib.DApiReceiverData.masterCollectionRewards;
            
            // The yields spread these reads over several frames.
            yield return null;
			int[] dc = DinosaurLib.DApiReceiverData.playerData.dinosaurCollections;
            yield return null;
            int[] cr = DinosaurLib.DApiReceiverData.playerData.collectionReward;
            yield return null;
            if (m_viewItems != null) {
				foreach (MasterCollectionReward crw in m_viewItems) {
                    // A value of 0 in collectionReward marks a reward as not yet granted. Rewards
                    // are indexed by id - 1.
                    if (cr[crw.id - 1] == 0) {
                        int max = crw.needDragons.Length;
                        int have = 0;
                        int dragonLvl = 0;
                        for (int j = 0; j < crw.needDragons.Length; j++) {
                            dragonLvl = dc[crw.needDragons[j].dragonId - 1];
                            // A dragon counts only if it has been recorded (level above 0) and has
                            // reached the required level.
                            if (0 < dragonLvl && crw.needDragons[j].level <= dragonLvl) {
                                have++;
                            }
                        }
                        // All required dragons met: the reward is marked granted. Several rewards
                        // can be granted in one pass, but only the first is shown.
                        if (have == max) {
                            DinosaurLib.DApiReceiverData.playerData.collectionReward[crw.id - 1] = 1;
							if( getCollectionReward == null ) {
								getCollectionReward = crw;
							}
                        }
                    }
                }
            }
			MainGUI.GetMainGUI().SetCollectionNumber();

			// 取得可能な報酬がある場合はダイアログを表示する
			if( getCollectionReward != null ) {
				// The busy flag stays set while the transition dialog is open.
				MainGUI.GetMainGUI().SetRewardTransitionDialog( getCollectionReward, CallBackRewardTransition, _isHatch );
			} else {
				// Nothing new was granted, so the flag is cleared here and phase two can set it
				// again.
				busyUpdateCollectionReward = false;
			}
		}
		// 取得可能な報酬がなかったらバーが進んだ報酬を表示する
		if( !TutorialController.InTutorialNow() && getCollectionReward == null ) {
			busyUpdateCollectionReward = true;
			MasterCollectionReward[] master = DinosaurLib.DApiReceiverData.masterCollectionRewards;
			yield return null;
			int[] dc = DinosaurLib.DApiReceiverData.playerData.dinosaurCollections;
			yield return null;
			int[] crc = DinosaurLib.DApiReceiverData.playerData.collectionRewardComp;
			yield return null;
			MasterCollectionReward progCollectionReward = null;
			// master[i] and collectionRewardComp[i] are read with the same index, so the two
			// arrays are taken to be aligned.
			for( int i = 0; i < crc.Length; ++i ) {
				int have = 0;
				int dragonLvl = 0;
				bool isTarget = false;
				for( int j = 0; j < master[i].needDragons.Length; j++ ) {
					dragonLvl = dc[master[i].needDragons[j].dragonId - 1];
					if( 0 < dragonLvl && master[i].needDragons[j].level <= dragonLvl ) {
						have++;
					}
					if( master[i].needDragons[j].dragonId == _dinosaurData.dinosaurMasId ) {
						isTarget = true;
					}
				}

				// For example, a reward needs 3 dragons and 2 now meet their levels while the
				// stored progress is 1: since 1 < 2, that reward's progress dialog is shown.
				if( isTarget && crc[i] < have ) {
					progCollectionReward = master[i];
					break;
				}
			}

			// The busy flag is cleared by CallBackCollectionRewardProgDialog, or right here if
			// there is nothing to show.
			if( progCollectionReward != null ) {
				MainGUI.GetMainGUI().SetCollectionRewardProgDialog( progCollectionReward, CallBackCollectionRewardProgDialog );
			} else {
				busyUpdateCollectionReward = false;
			}
		}

	}

	/// <summary>
	/// Order: update the habitat's coins, send player data (skipped during the tutorial), run the
	/// caller's callback, then close through the base Dialog.
	/// </summary>
	private void CloseDialog() {
		if( _habitat != null ) {
			_habitat.MCalcCoinProduction();
		}
		if( !TutorialController.InTutorialNow() ) {
			AccountManager.SendPlayerData();
		}
		if( _callback != null ) {
			_callback();
		}
		base.CloseDialog( true, true );
	}

    /// <summary>
    /// チュートリアル中のボタン操作を調べる
    /// </summary>
    /// <param name="kind"></param>
    /// <returns>処理を続けるならTrue</returns>
    private bool TutorialAction( Button_Kind kind ) {
		// Outside the tutorial every press is allowed. Kinds not listed below are also allowed.
		bool ret = true;
		if( TutorialController.InTutorialNow() ) {
			int eve = TutorialController.GetCurrentTutorialEvent();
			switch( kind ) {
			case Button_Kind.SELL:	// 売
			case Button_Kind.NAME:	// Dragon名変更
			case Button_Kind.MOVE:	// 移動
			case Button_Kind.FOOD_LINK:	// エサリンク
				// Sell, rename, move and food-shop links are always blocked during the tutorial.
				ret = false;
				break;

			case Button_Kind.FEED:	// エサ
				switch( eve ) {
				case 12:
				case 20:
					// During feeding events 12 and 20, feeding is allowed only until level 4.
					if( Dinosaur.CalcDinosaurLv( _dinosaurData.exp ) < 4 ) {
						ret = true;
					} else {
						ret = false;
					}
					break;
				default:
					ret = false;
					break;
				}
				break;

			case Button_Kind.CLOSE:	// 閉じる
				switch( eve ) {
				case 13:
				case 21:
					// During events 13 and 21 the close press is allowed, and the tutorial
					// window's render queue is reset first.
					MainGUI.GetMainGUI()._tutorialWindow.GetComponent<Tutorial>().ResetRenderQueue();
					ret = true;
					break;
				default:
					ret = false;
					break;
				}
				break;
			}
		}
		return ret;
	}
	/// <summary>
	/// Runs after Initalize and after each feed. In feeding events it points the arrow at the feed
	/// button, and once level 4 is reached it moves to event 13 or 21 and switches to the close
	/// arrow.
	/// </summary>
	private void CheckTutorial() {
		if( TutorialController.InTutorialNow() ) {
			switch( TutorialController.GetCurrentTutorialEvent() ) {
			case 12: // 頑張ってキャラを育てよう！
				_FeedArrow.SetActive( true );
				FeedArrowSetting( Dinosaur.CalcDinosaurLv( _dinosaurData.exp ) );
				_closeArrow.SetActive( false );
				if( Dinosaur.CalcDinosaurLv( _dinosaurData.exp ) >= 4 ) {
					TutorialController.SetNextTutorialEvent( 13 );
					_FeedArrow.SetActive( false );
					_closeArrow.SetActive( true );
					MainGUI.GetMainGUI()._tutorialWindow.SetActive( false );
				}
				break;
			case 20:
				_FeedArrow.SetActive( true );
				_closeArrow.SetActive( false );
				FeedArrowSetting( Dinosaur.CalcDinosaurLv( _dinosaurData.exp ) );
				if( Dinosaur.CalcDinosaurLv( _dinosaurData.exp ) >= 4 ) {
					TutorialController.SetNextTutorialEvent( 21 );
					_FeedArrow.SetActive( false );
					_closeArrow.SetActive( true );
					MainGUI.GetMainGUI()._tutorialWindow.SetActive( false );
				}
				break;
			case 13:
			case 21:
				_FeedArrow.SetActive( false );
				_closeArrow.SetActive( true );
				break;
			}
		}
	}
	/// <summary>
	/// Levels 1 and 3 use the upper placement; every other level uses the lower one.
	/// </summary>
	private void FeedArrowSetting( int lv ) {
		switch( lv ) {
		case 1:
		case 3:
			_FeedArrow.gameObject.transform.localPosition = FeedArrowPosUp;
			_FeedArrow.gameObject.transform.eulerAngles = FeedArrowDegreeUp;
			break;
		default:
			_FeedArrow.gameObject.transform.localPosition = FeedArrowPosDown;
			_FeedArrow.gameObject.transform.eulerAngles = FeedArrowDegreeDown;
			break;
		}
	}
	/// <summary>
	/// Plays each stat in turn, 0.09 s apart: HP, attack, defence, recovery. Each one gets its
	/// label's count-up and a floating "+n" at its marker.
	/// </summary>
	private IEnumerator StatusUpValueEffect( CharaStatus status ) {
		PlayStatusUpValueEffect( _hp, status.hp );
		PlayStatusUpValueEffect( _hpUpPos, status.hpUp );
		yield return new WaitForSeconds( EffectDelay );
		PlayStatusUpValueEffect( _atk, status.atk );
		PlayStatusUpValueEffect( _atkUpPos, status.atkUp );
		yield return new WaitForSeconds( EffectDelay );
		PlayStatusUpValueEffect( _def, status.def );
		PlayStatusUpValueEffect( _defUpPos, status.defUp );
		yield return new WaitForSeconds( EffectDelay );
		PlayStatusUpValueEffect( _rec, status.rec );
		PlayStatusUpValueEffect( _recUpPos, status.recUp );
	}
	/// <summary>
	/// Restarts the label's animator state from time 0 and counts from the label's current number
	/// up to the new total. The label must hold a plain integer, as SetParam writes.
	/// </summary>
	private void PlayStatusUpValueEffect( UILabel lb, int value ) {
		Animator anim = lb.gameObject.GetComponent<Animator>();
		anim.Play( STATUS_UP_ANIM, 0, 0f );
		StartCoroutine( increaseValue( int.Parse( lb.text.ToString() ), value, 0.1f, lb ) );
	}
	/// <summary>
	/// Creates a "+n" label next to the marker transform, under the same parent.
	/// </summary>
	private void PlayStatusUpValueEffect( Transform pos, int value ) {
		GameObject statusUpObj = Instantiate( Resources.Load( STATUS_UP_VALUE ) ) as GameObject;
		statusUpObj.transform.parent = pos.parent.transform;
		statusUpObj.transform.localPosition = pos.localPosition;
		statusUpObj.transform.localScale = Vector3.one;
		UILabel upValue = statusUpObj.GetComponent<UILabel>();
		upValue.text = string.Format( "+{0}", value );
	}
	/// <summary>
	/// Each frame moves 10% of the way toward target + 1. Aiming one past the target means the
	/// truncated value reaches the target even though the lerp only approaches it. For example, 100
	/// to 110 shows 101 first.
	/// </summary>
	IEnumerator increaseValue( int origin, int target, float speed, UILabel label ) {
		if( origin > target ) {
			yield return null;
		}
		float originf = (float)origin;
		do {
			originf = Mathf.Lerp( originf, target + 1, speed );
			label.text = string.Format( "{0}", ((int)originf).ToString() );
			yield return label.text;
		} while( originf < target );
		yield return null;
	}

	/// <summary>
	///  Androidの物理バックキー
	/// </summary>
	protected override void AndroidBackButton() {
		// Escape on Android or Backspace in the Windows or macOS editor counts as Close, with the
		// same tutorial gate.
		if( ( (Input.GetKeyDown( KeyCode.Escape ) && Application.platform == RuntimePlatform.Android)
			|| (Input.GetKeyDown( KeyCode.Backspace ) &&
				(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)) ) ) {
			if( !TutorialAction( Button_Kind.CLOSE ) ) {
				return;
			}
			this.CloseDialog();
		}
	}
	#endregion

	/// <summary>
	/// Carries the new totals and the increments from CharaBattleParameUp to StatusUpValueEffect.
	/// </summary>
	public class CharaStatus {
		public int hp;
		public int atk;
		public int def;
		public int rec;
		public int hpUp;
		public int atkUp;
		public int defUp;
		public int recUp;
	}
}

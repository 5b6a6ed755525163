/*
 * Renders one breeding hint card. The card shows a target dinosaur, two parent slots, a
 * probability band, a jewel cost and a boost duration, or else it is a shop link. Awake hides the
 * optional widgets. Initialize stores the root and the HintData, sets sprites and texts, and then
 * SetResourceActive turns on the widgets that apply. Each FixedUpdate picks a rate-up ticket
 * boost, a hint boost or no boost: it switches the card's look once when the progress bar's
 * visibility changes, and updates the countdown every frame. Button presses are forwarded to the
 * root object.
 */
using UnityEngine;
using System;
using DinosaurLib;

public class BreedingBoostHintCard : MonoBehaviour
{
	public const string PFB_PATH = "Prefab/Dialog/BreedingBoostHintCard";
	/// <summary>
	/// Filled by the caller. id is used as a one-based position into dinosaurMasters and
	/// breedHintBoosts. unitDragonId holds two slot codes, and ratio picks the probability band. A
	/// maxBoostUp of 0 hides the boost button, and a viewCount of 0 shows the new icon.
	/// </summary>
	public class HintData
	{
		public int id;
		public bool enable;
		public int[] unitDragonId;
		public int nesJewel;
		public HintKind kind;
		public int boostRemainTime;
		public int boostUpRate;
		public int maxBoostUp;
		public int boostUpgradeRate;
		public int boostUp;
		public int ratio;

		public int viewCount;
	}

	/// <summary>
	/// Evolution replaces the heart sprite with the evolve sprite; Breed keeps the prefab's sprite.
	/// </summary>
	public enum HintKind
	{
		Breed = 1,
		Evolution
	}

	[SerializeField ]
	private UILabel _dragonKind;

	[SerializeField]
	private UILabel _compoundLabel;

	[SerializeField]
	private UILabel _jewelLabel;

	[SerializeField]
	private UILabel _remainLabel;

	[SerializeField]
	private UILabel _boostLabel;

	[SerializeField]
	private UILabel _shopLinkLabel;

	[SerializeField]
	private UILabel _parentsMinLvLabel;

	[SerializeField]
	private UISprite _bg;

	[SerializeField]
	private UISprite _resultIcon;

	[SerializeField]
	private UISprite _rarity;

	[SerializeField]
	private UISprite _leftIcon;

	[SerializeField]
	private UISprite _rightIcon;

	[SerializeField]
	private UISprite _leftIconElement;

	[SerializeField]
	private UISprite _rightIconElement;

	[SerializeField]
	private UISprite _leftIconQuestion;

	[SerializeField]
	private UISprite _rightIconQuestion;

	[SerializeField]
	private UISprite _heartIcon;

	[SerializeField]
	private UISprite _compound;

	[SerializeField]
	private UISprite _breedLeague;

	[SerializeField]
	private UISprite _epicIcon;

	[SerializeField]
	private UISprite _parentsMinLv;

	[SerializeField]
	private UISprite _parentsLv1;

	[SerializeField]
	private UISprite _parentsLv2;

	[SerializeField]
	private GameObject _pt1Element;

	[SerializeField]
	private GameObject _boostBtn;

	[SerializeField]
	private GameObject _shopLinkBtn;

	[SerializeField]
	private GameObject _newIcon;

	[SerializeField]
	private GameObject _parentsLv;

	public UIProgressBar progressBar;
	public UILabel progressTime;
	/// <summary>
	/// Slot codes: 1001 to 1008 show an element icon, 2001 in the first slot turns the card into a
	/// shop link, and 3001 shows an unknown parent. Any other value is treated as a dinosaur id.
	/// </summary>
	private const int ICON_ELEMENT_START = 1001;
	private const int ICON_ELEMENT_END = 1008;
	private const int SHOP_LINK = 2001;
	private const int QUESTION_MARK = 3001;
	private const int COMPOUNDING_VERY_HIGH = 0;
	/// <summary>
	/// Indexed by GetCompoundIndex, so the entry at index i of masterBreedBoostCompounds maps to
	/// label i.
	/// </summary>
	private string[] COMPOUNDING = new string[]{"VERY HIGH", "HIGH", "MEDIUM", "LOW", "VERY LOW"};
	private const string SPRITE_NAME_RARITY = "Icon_Sim_Brd_Rarity{0}";
	/// <summary>
	/// Only an allowLeagueClass of 3 or more shows the league badge.
	/// </summary>
	private const int BREED_LEAGUE_CLASS_MIN = 3;
	[SerializeField]
	private GameObject _shopWaku;
	private const string SPRITE_NAME_BREED_LEAGUE = "Icon_Sim_BrdH_BreedLeague{0}";
	private const string SPRITE_NAME_PARENTS_MIN_LV_ICON_15 = "Icon_Sim_BrdH_BreedParentsLevel15";
	private const string SPRITE_NAME_PARENTS_MIN_LV_ICON_20 = "Icon_Sim_BrdH_BreedParentsLevel20";
	private const int BREED_PARENTS_MIN_LV_15 = 15;
	private const int BREED_PARENTS_MIN_LV_20 = 20;
	private const string SPRITE_NAME_PARENTS_MIN_LV = "Icon_BrdH_Parents";

	public HintData _hintData { get; set; }
	GameObject _root;
	/// <summary>
	/// Only stores the value; nothing on the card is redrawn here.
	/// </summary>
	public void UpdateBoostUp(int boostUp)
	{
		_hintData.boostUp = boostUp;
	}

	public void Initialize(GameObject root, HintData data)
	{
		_root = root;
		_hintData = data;

		// Looked up by position, so id 1 reads element 0.
		var masterDino = DApiReceiverData.dinosaurMasters[_hintData.id - 1];
		_dragonKind.text = masterDino.name;

		var status = Dinosaur.DinoStatus.Sim2nd;
		_resultIcon.spriteName = Dinosaur.DinosaurIconName(_hintData.id, status);

		_rarity.spriteName = string.Format(SPRITE_NAME_RARITY, (int)masterDino.rarity);
		_rarity.MakePixelPerfect();

		if(BREED_LEAGUE_CLASS_MIN <= masterDino.allowLeagueClass) {
			_breedLeague.gameObject.SetActive(true);
			_breedLeague.spriteName = string.Format(SPRITE_NAME_BREED_LEAGUE, masterDino.allowLeagueClass);
		} else {
			_breedLeague.gameObject.SetActive(false);
		}

		_epicIcon.gameObject.SetActive(true);
		_epicIcon.spriteName = Dinosaur.AttributeIconName(masterDino.dinosaurAttributeId, Dinosaur.AttributeIconStatus.Breeding);
		// With no league badge, the epic icon takes the badge's place, and its label is widened to
		// 244 and moved to x 288.
		if (!_breedLeague.gameObject.activeSelf) {
			_epicIcon.transform.localPosition = _breedLeague.transform.localPosition;

			var epicLabel = _epicIcon.GetComponentInChildren<UILabel>();
			epicLabel.width = 244;
			var textPos = epicLabel.gameObject.transform.localPosition;
			epicLabel.gameObject.transform.localPosition = new Vector3(288, textPos.y, textPos.z);
		}

		if(IsShopLink(_hintData.unitDragonId[0]) == false)
		{
			if(IsIconElement(_hintData.unitDragonId[0]) == true)
			{
				// The sprite suffix is the last digit of the code, so 1003 gives
				// Card_IconElement3.
				_leftIconElement.spriteName = "Card_IconElement" + GetElementId(_hintData.unitDragonId[0]);
			}
			else if(IsQuestionMark(_hintData.unitDragonId[0]) == true)
			{
				_leftIconQuestion.spriteName = "Icon_Sim_BrdH_ParentsUnknown";
			}
			else
			{
				_leftIcon.spriteName = Dinosaur.DinosaurIconName(_hintData.unitDragonId[0], status);
			}

			if(IsIconElement(_hintData.unitDragonId[1]) == true)
			{
				_rightIconElement.spriteName = "Card_IconElement" + GetElementId(_hintData.unitDragonId[1]);
			}
			else if(IsQuestionMark(_hintData.unitDragonId[1]) == true)
			{
				_rightIconQuestion.spriteName = "Icon_Sim_BrdH_ParentsUnknown";
			}
			else
			{
				_rightIcon.spriteName = Dinosaur.DinosaurIconName(_hintData.unitDragonId[1], status);
			}

			if(_hintData.kind == HintKind.Evolution)
			{
				_heartIcon.spriteName = "Icon_Sim_BrdH_Evolv";
			}

			_compound.spriteName = "Icon_Sim_BrdH_Probability" + GetGetCompoundImageId(_hintData.ratio);
			_compoundLabel.text = GetCompound(_hintData.ratio);
			_jewelLabel.text = _hintData.nesJewel.ToString();
			_remainLabel.text = FormatBoostRemainTime(_hintData.boostRemainTime);

			// Only parent levels 15 and 20 show the parent-level panel; any other value leaves it
			// hidden from Awake.
			if (masterDino.spBreedDragonLv == BREED_PARENTS_MIN_LV_15) {
				_parentsLv.SetActive(true);
				_parentsMinLvLabel.text = masterDino.spBreedDragonLv.ToString();
				_parentsMinLv.spriteName = Util.SetImageLanguage(SPRITE_NAME_PARENTS_MIN_LV);
				_parentsLv1.spriteName = SPRITE_NAME_PARENTS_MIN_LV_ICON_15;
				_parentsLv2.spriteName = SPRITE_NAME_PARENTS_MIN_LV_ICON_15;
			} else if (masterDino.spBreedDragonLv == BREED_PARENTS_MIN_LV_20) {
				_parentsLv.SetActive(true);
				_parentsMinLvLabel.text = masterDino.spBreedDragonLv.ToString();
				_parentsMinLv.spriteName = Util.SetImageLanguage(SPRITE_NAME_PARENTS_MIN_LV);
				_parentsLv1.spriteName = SPRITE_NAME_PARENTS_MIN_LV_ICON_20;
				_parentsLv2.spriteName = SPRITE_NAME_PARENTS_MIN_LV_ICON_20;
			}
		}
		else
		{
			// A shop link card skips all slot, ratio and cost setup.
			_shopLinkLabel.text = Localization.Get("BreedHintShop");
		}

		SetResourceActive();
	}

	/// <summary>
	/// For each slot, this activates exactly one of the normal, element and question icons,
	/// matching the branch Initialize used to set that slot's sprite.
	/// </summary>
	private void SetResourceActive()
	{
		if(IsShopLink(_hintData.unitDragonId[0]) == false)
		{
			_pt1Element.SetActive(true);

			if(IsIconElement(_hintData.unitDragonId[0]) == true)
			{
				_leftIcon.gameObject.SetActive(false);
				_leftIconElement.gameObject.SetActive(true);
				_leftIconQuestion.gameObject.SetActive(false);
			}
			else if(IsQuestionMark(_hintData.unitDragonId[0]) == true)
			{
				_leftIcon.gameObject.SetActive(false);
				_leftIconElement.gameObject.SetActive(false);
				_leftIconQuestion.gameObject.SetActive(true);
			}
			else
			{
				_leftIcon.gameObject.SetActive(true);
				_leftIconElement.gameObject.SetActive(false);
				_leftIconQuestion.gameObject.SetActive(false);
			}

			if(IsIconElement(_hintData.unitDragonId[1]) == true)
			{
				_rightIcon.gameObject.SetActive(false);
				_rightIconElement.gameObject.SetActive(true);
				_rightIconQuestion.gameObject.SetActive(false);
			}
			else if(IsQuestionMark(_hintData.unitDragonId[1]) == true)
			{
				_rightIcon.gameObject.SetActive(false);
				_rightIconElement.gameObject.SetActive(false);
				_rightIconQuestion.gameObject.SetActive(true);
			}
			else
			{
				_rightIcon.gameObject.SetActive(true);
				_rightIconElement.gameObject.SetActive(false);
				_rightIconQuestion.gameObject.SetActive(false);
			}

			_compound.gameObject.SetActive(true);

			if(_hintData.maxBoostUp == 0)
			{
				_boostBtn.SetActive(false);
			}
			else
			{
				_boostBtn.SetActive(true);
			}
		}
		else
		{
			_shopLinkLabel.gameObject.SetActive(true);
			_shopLinkLabel.text = Localization.Get("BreedHintShop");
			_shopLinkBtn.SetActive(true);
			_shopWaku.SetActive(true);
			_compound.gameObject.SetActive(true);
		}

		// A viewCount of 0 marks the hint as new.
		if(_hintData.viewCount == 0)
		{
			_newIcon.SetActive(true);
		}
		else
		{
			_newIcon.SetActive(false);
		}
	}

	/// <summary>
	/// Hides the optional widgets so that only those SetResourceActive chooses become visible.
	/// </summary>
	private void Awake()
	{
		_pt1Element.SetActive(false);
		_compound.gameObject.SetActive(false);
		_boostBtn.SetActive(false);
		_shopLinkLabel.gameObject.SetActive(false);
		_shopLinkBtn.SetActive(false);
		_shopWaku.SetActive(false);
		_parentsLv.SetActive(false);
	}


	/// <summary>
	/// A ticket boost takes precedence over a hint boost. Shop link cards have no boost display.
	/// </summary>
	private void FixedUpdate()
	{
		if(IsShopLink(_hintData.unitDragonId[0]) == false)
		{
			if(Dinosaur.IsBreedRateUpTicketBoost(_hintData.id) == true){
				SetBoostByBreedRateUpTicket();
			}
			else if(Dinosaur.IsBreedHintBoost(_hintData.id) == true){
				SetBoost();	
			}else{
				SetNoneBoost();	
			}
		}
	}

	/// <summary>
	/// The progress bar's visibility marks whether the boost look has already been applied. On the
	/// first boosted frame, it hides the remain label, adds GetBoostUpRate to the ratio, tints the
	/// background and disables the boost button. For example, a ratio of 40 with a boost rate of 20
	/// shows the band that contains 60.
	/// </summary>
	private void SetBoost()
	{
		if(progressBar.gameObject.activeSelf == false)
		{
			progressBar.gameObject.SetActive(true);
			_remainLabel.gameObject.SetActive(false);
			_compound.spriteName = "Icon_Sim_BrdH_Probability" + GetGetCompoundImageId(_hintData.ratio + (int)Dinosaur.GetBoostUpRate(_hintData.id));
			_compoundLabel.text = GetCompound(_hintData.ratio + (int)Dinosaur.GetBoostUpRate(_hintData.id));
			_bg.color = new Color(255/255.0f, 241/255.0f, 25/255.0f, 255/255.0f);

			if(_boostBtn.gameObject.activeSelf == true)
			{
				_boostBtn.GetComponent<Collider>().enabled = false;
				_boostBtn.SendMessage("ChangeColor",true);
			}
		}

		DateTime nowTime = DinoDateTime.GetDinosaurPstTime();
		// The boost start time comes from breedHintBoosts at position id - 1.
		DateTime boostBeginDateTime = DApiReceiverData.playerData.breedHintBoosts[_hintData.id - 1].boostBeginDateTime;

		int passedTime = (int)(nowTime - boostBeginDateTime).TotalSeconds;
		float boostProgressRatio = (float)passedTime / _hintData.boostRemainTime;
		float boostRemainTimeSeconds = _hintData.boostRemainTime - (float)(nowTime - boostBeginDateTime).TotalSeconds;

		// The bar shows the fraction left: with 3600 s total and 900 s passed, it shows 2700 /
		// 3600 = 0.75. After time runs out, the bar and text keep their last values.
		if(0 <= boostRemainTimeSeconds){
			progressBar.value = boostRemainTimeSeconds / _hintData.boostRemainTime;
		}

		int hour_min_sec = _hintData.boostRemainTime;

		if( 0 < hour_min_sec && passedTime <= hour_min_sec)
		{
			int time = hour_min_sec - passedTime;

			progressTime.text = CalcDateTime.IntToString(time);
		}
	}

	private void SetBoostByBreedRateUpTicket()
	{
		// The ticket rate replaces the ratio only when it is higher: a ratio of 30 with a ticket
		// rate of 50 shows 50, while a ratio of 70 keeps 70.
		int rate = _hintData.ratio;
		int ticketRate = (int)Dinosaur.GetBreedRateUpTicketBoostRate(_hintData.id);
		if (rate < ticketRate) {
			rate = ticketRate;
		}

		if(progressBar.gameObject.activeSelf == false)
		{
			progressBar.gameObject.SetActive(true);
			_remainLabel.gameObject.SetActive(false);
			_compound.spriteName = "Icon_Sim_BrdH_Probability" + GetGetCompoundImageId(rate);
			_compoundLabel.text = GetCompound(rate);
			_bg.color = new Color(255/255.0f, 241/255.0f, 25/255.0f, 255/255.0f);

			if(_boostBtn.gameObject.activeSelf == true)
			{
				_boostBtn.GetComponent<Collider>().enabled = false;
				_boostBtn.SendMessage("ChangeColor",true);
			}
		}

		int dinosaurId = _hintData.id;
		MasterDinosaur masterDino = DApiAccess.getMasterDinosaurFromId(dinosaurId, DApiReceiverData.dinosaurMasters);

		// Ticket boosts are keyed by the master's rareLevel as a string. If there is no entry, the
		// method returns after the look has already switched, leaving the bar as it was.
		if (DApiReceiverData.playerData.breedRateUpTicketBoosts == null || !DApiReceiverData.playerData.breedRateUpTicketBoosts.ContainsKey(masterDino.rareLevel.ToString())) {
			return;
		}

		var boost = DApiReceiverData.playerData.breedRateUpTicketBoosts[masterDino.rareLevel.ToString()];

		DateTime nowTime = DinoDateTime.GetDinosaurPstTime();
		DateTime boostBeginDateTime = boost.boostBeginDateTime;

		int passedTime = (int)(nowTime - boostBeginDateTime).TotalSeconds;
		float boostProgressRatio = (float)passedTime / boost.remainingTime;
		float boostRemainTimeSeconds = boost.remainingTime - (float)(nowTime - boostBeginDateTime).TotalSeconds;

		if(0 <= boostRemainTimeSeconds){
			progressBar.value = boostRemainTimeSeconds / boost.remainingTime;
		}

		int hour_min_sec = boost.remainingTime;

		if( 0 < hour_min_sec && passedTime <= hour_min_sec)
		{
			int time = hour_min_sec - passedTime;

			progressTime.text = CalcDateTime.IntToString(time);
		}
	}

	/// <summary>
	/// Undoes the boost look only while the bar is visible. It restores the base ratio and the
	/// white background, and re-enables the boost button if it is shown.
	/// </summary>
	private void SetNoneBoost()
	{
		if(progressBar.gameObject.activeSelf == true)
		{
			progressBar.gameObject.SetActive(false);
			_remainLabel.gameObject.SetActive(true);
			_compound.spriteName = "Icon_Sim_BrdH_Probability" + GetGetCompoundImageId(_hintData.ratio);
			_compoundLabel.text = GetCompound(_hintData.ratio);
			_bg.color = new Color(255/255.0f, 255/255.0f, 255/255.0f, 255/255.0f);

			if(_boostBtn.activeSelf == true)
			{
				_boostBtn.GetComponent<Collider>().enabled = true;
				_boostBtn.SendMessage("ChangeColor",false);
			}
		}
	}

	private bool IsIconElement(int dragonId)
	{
		if(ICON_ELEMENT_START <= (dragonId) && dragonId <= ICON_ELEMENT_END)
		{
			return true;
		}

		return false;
	}

	private bool IsShopLink(int dragonId)
	{
		if(dragonId == SHOP_LINK)
		{
			return true;
		}

		return false;
	}

	private bool IsQuestionMark(int dragonId)
	{
		if(dragonId == QUESTION_MARK)
		{
			return true;
		}

		return false;
	}

	private int GetElementId(int value)
	{
		return value % 10;
	}

	/// <summary>
	/// Returns the first master band with startRatio &lt;= ratio &lt;= endRatio, or 0 when none
	/// matches. For example, a ratio of 55 in band 2 gives MEDIUM and the sprite suffix 3.
	/// </summary>
	private int GetCompoundIndex(int ratio)
	{
		int index = 0;

		for(int i = 0; i < DApiReceiverData.masterBreedBoostCompounds.Length; i++)
		{
			MasterBreedBoostCompound masterData = DApiReceiverData.masterBreedBoostCompounds[i];

			if( masterData.startRatio <= ratio && ratio <= masterData.endRatio)
			{
				index = i;
				break;
			}
		}

		return index;
	}

	/// <summary>
	/// Gets the compound.
	/// </summary>
	/// <returns>The compound.</returns>
	/// <param name="ratio">Number.</param>
	private string GetCompound(int ratio)
	{
		return COMPOUNDING[GetCompoundIndex(ratio)];
	}

	/// <summary>
	/// Band index plus one, used as the probability sprite suffix.
	/// </summary>
	private string GetGetCompoundImageId(int ratio)
	{
		return (GetCompoundIndex(ratio) + 1).ToString();
	}

	/// <summary>
	/// When there is at least one day, shows the day text plus the hour text only if leftover hours
	/// are above 0. Otherwise it shows hours alone, truncated and possibly 0.
	/// </summary>
	private string FormatBoostRemainTime(int boostRemainTime)
	{
		string formatTime = string.Empty;
		int day = (int)(boostRemainTime / DinoDateTime.OneDaySec);

		if(0 < day)
		{
			formatTime = string.Format(Localization.Get("BreedBoostDay"), day);

			int hour = (int)((boostRemainTime - (day * DinoDateTime.OneDaySec))) / 3600;

			if( 0 < hour){
				formatTime += string.Format(Localization.Get("BreedBoostHour"), hour);
			}
		}
		else
		{
			int hour = (int)(boostRemainTime / 3600);

			formatTime = string.Format(Localization.Get("BreedBoostHour"), hour);
		}

		return formatTime;
	}

	/// <summary>
	/// Passes this card to the root object through SendMessage, so the root needs matching
	/// OnBoostBtn and OnShopLinkBtn handlers.
	/// </summary>
	void ButtonMessageReceiver(string val)
	{
		if (Dialog.BusyDialog ()) {
			return;
		}

		switch (val) {
		case "BoostBtn":
			_root.SendMessage ("OnBoostBtn", this);
			break;

		case "ShopLinkBtn":
			_root.SendMessage ("OnShopLinkBtn", this);
			break;

		}
	}
}

/*
 * Draws one breeding hint card: the result dragon's icon, rarity, league and attribute, two parent
 * slots, and either the recipe panel or a jewel cost panel. Initialize reads the dinosaur master
 * for the hint's id, fills the sprites, chooses the panel in drawHint and then activates the
 * parent slot variants. SetHintData redraws a reused card but does not update the league or
 * attribute sprites, and only relabels the level badge when the level is 15. Each parent slot
 * shows an element icon for ids 1001 to 1008, an unknown-parent icon for 3001, or that dragon's
 * icon otherwise. Button presses go by SendMessage to the root given to Initialize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DinosaurLib;

/// <summary>
/// ブリードヒントのカード.
/// </summary>
public class BreedingHintCard : MonoBehaviour
{
	public const string PFB_PATH = "Prefab/Dialog/BreedingHintCard";

	/// <summary>
	/// Receives this card's button messages via SendMessage.
	/// </summary>
	private GameObject _root;

	[SerializeField]		private UILabel _dragonKind;
	[SerializeField] private UILabel costValue;
	[SerializeField] private UILabel _parentsMinLvLabel;

	[SerializeField]		private UISprite _resultIcon;
	[SerializeField]		private UISprite _rarity;
	[SerializeField]		private UISprite _leftIcon;
	[SerializeField]		private UISprite _rightIcon;
	[SerializeField]		private UISprite _leftIconElement;
	[SerializeField]		private UISprite _rightIconElement;
	[SerializeField]		private UISprite _leftIconQuestion;
	[SerializeField]		private UISprite _rightIconQuestion;
	[SerializeField]		private UISprite LeftWaku;
	[SerializeField]		private UISprite _heartIcon;
	[SerializeField]		private UISprite _evoLeague;
	[SerializeField] private UISprite _epicIcon;
	[SerializeField] private UISprite _parentsMinLv;
	[SerializeField] private UISprite _parentsLv1;
	[SerializeField] private UISprite _parentsLv2;
	[SerializeField]		private GameObject PT1Element;					// エレメント
	[SerializeField]		private GameObject PT2Jewel;						// ジュエル
	[SerializeField]		private GameObject PT3Battle;						// バトル
	/// <summary>
	/// Copied from the dinosaur master by Initialize and SetHintData; drawHint reads both, so they
	/// must be set before it runs.
	/// </summary>
	private int dragonMasterId;
	private int evoAllowDragonLv;
	[SerializeField] UILabel iKo;

	private const string GRID_PATH = "RaraContainer/Grid";

	/// <summary>
	/// Star objects built by InitRareArea; SetRare indexes into them, so InitRareArea must run
	/// first.
	/// </summary>
	private RareStar[] _rareStar;
	private UIGrid _grid;
	private const float RareScall = 0.24f;

	/// <summary>
	/// Parent ids from 1001 to 1008 are drawn as element icons, and 3001 as the unknown-parent
	/// icon, instead of as dragons.
	/// </summary>
	private const int ICON_ELEMENT_START = 1001;
	private const int ICON_ELEMENT_END = 1008;
	private const int QUESTION_MARK = 3001;
	private const string SPRITE_NAME_RARITY = "Icon_Sim_Brd_Rarity{0}";

	/// <summary>
	/// The league sprite is shown only for allowLeagueClass 3 or above; class 4, for example,
	/// selects the BreedLeague4 sprite.
	/// </summary>
	private const int EVO_LEAGUE_CLASS_MIN = 3;
	private const string SPRITE_NAME_EVO_LEAGUE = "Icon_Sim_BrdH_BreedLeague{0}";

	private const string SPRITE_NAME_PARENTS_MIN_LV_ICON_10 = "Icon_Sim_BrdH_BreedParentsLevel10";
	private const string SPRITE_NAME_PARENTS_MIN_LV_ICON_15 = "Icon_Sim_BrdH_BreedParentsLevel15";
	private const string SPRITE_NAME_PARENTS_MIN_LV_ICON_20 = "Icon_Sim_BrdH_BreedParentsLevel20";
	private const int EVO_PARENTS_MIN_LV_10 = 10;
	private const int EVO_PARENTS_MIN_LV_15 = 15;
	private const int EVO_PARENTS_MIN_LV_20 = 20;
	private const string SPRITE_NAME_PARENTS_MIN_LV = "Icon_Sim_EvlH_Parents";


	/// <summary>
	/// ヒントのデータ.
	/// </summary>
	public class HintData
	{
		public int id;									//ヒントで表示する恐竜のｵﾘｼﾞﾝID
		public bool enable;
		public int[] unitDragonId;						//ブリード時の素材になる恐竜のオリジンID（0から配列）
		public HintKind kind;							//ヒントで育成するか、進化かの種類
		public HintBuy buy;								//購入条件
		public int nesJewel;							//ヒントに必要なジュエル数
		public bool isBought;							// ヒントの購入
	}

	/// <summary>
	/// ヒントの種類は2種類.
	/// 1.通常ブリード
	/// 2.進化ドラゴンブリード
	/// </summary>
	public enum HintKind
	{
		Breed = 1,
		Evolution = 2
	}

	/// <summary>
	/// ジュエル解放は2種類
	/// </summary>
	public enum HintBuy
	{
		Off = 0,
		On = 1
	}

	void Start()
	{
	}


	void Update()
	{
	}


	public HintData _hintData {
		get;
		set;
	}


	/// <summary>
	/// Initialize the specified data and gameObj.
	/// </summary>
	public void Initialize(GameObject root, HintData data)
	{
		// The dinosaur master is looked up at id - 1, so hint ids start at 1.
		this._root = root;
		this._hintData = data;

		DinosaurLib.MasterDinosaur dragonMaster = DinosaurLib.DApiReceiverData.dinosaurMasters[_hintData.id - 1];
		this.dragonMasterId = dragonMaster.id;
		this.evoAllowDragonLv = dragonMaster.evoAllowDragonLv;
		Dinosaur.DinoStatus status = Dinosaur.DinoStatus.Sim2nd;
		_resultIcon.spriteName = Dinosaur.DinosaurIconName (_hintData.id, status);
		_rarity.spriteName = string.Format (SPRITE_NAME_RARITY, (int)dragonMaster.rarity);
		_rarity.MakePixelPerfect ();

		if (EVO_LEAGUE_CLASS_MIN <= dragonMaster.allowLeagueClass) {
			_evoLeague.gameObject.SetActive(true);
			_evoLeague.spriteName = string.Format (SPRITE_NAME_EVO_LEAGUE, dragonMaster.allowLeagueClass);
		}
		else {
			_evoLeague.gameObject.SetActive(false);
		}

		_epicIcon.spriteName = Dinosaur.AttributeIconName(dragonMaster.dinosaurAttributeId, Dinosaur.AttributeIconStatus.Breeding);
		// With no league sprite, the attribute icon moves into the league sprite's position so no
		// gap is left.
		if (!_evoLeague.gameObject.activeSelf) {
			_epicIcon.transform.localPosition = _evoLeague.transform.localPosition;
		}

		// Element ids map to a sprite suffix through GetElementId, e.g. 1003 becomes
		// Card_IconElement3.
		if (IsIconElement(_hintData.unitDragonId[0])) {
			_leftIconElement.spriteName = "Card_IconElement" + GetElementId(_hintData.unitDragonId[0]).ToString();
		} else if (IsQuestionMark(_hintData.unitDragonId[0])) {
			_leftIconQuestion.spriteName = "Icon_Sim_BrdH_ParentsUnknown";
		} else {
			_leftIcon.spriteName = Dinosaur.DinosaurIconName(_hintData.unitDragonId[0], status);
		}
		if (IsIconElement(_hintData.unitDragonId[1])) {
			_rightIconElement.spriteName = "Card_IconElement" + GetElementId(_hintData.unitDragonId[1]).ToString();
		} else if (IsQuestionMark(_hintData.unitDragonId[1])) {
			_rightIconQuestion.spriteName = "Icon_Sim_BrdH_ParentsUnknown";
		} else {
			_rightIcon.spriteName = Dinosaur.DinosaurIconName(_hintData.unitDragonId[1], status);
		}

		_dragonKind.text = dragonMaster.name;
		// Finds the star grid by child path; InitRareArea and SetRare need it.
		_grid = base.gameObject.transform.Find(GRID_PATH).gameObject.GetComponent<UIGrid>();

		// The level badge is hidden by default and shown only for a minimum parent level of 15 or
		// 20; level 10 shows none.
		_parentsMinLv.gameObject.SetActive(false);
		if(dragonMaster.evoAllowDragonLv == EVO_PARENTS_MIN_LV_15 || dragonMaster.evoAllowDragonLv == EVO_PARENTS_MIN_LV_20){
			_parentsMinLv.gameObject.SetActive(true);
			_parentsMinLvLabel.text = dragonMaster.evoAllowDragonLv.ToString();
			_parentsMinLv.spriteName = Util.SetImageLanguage(SPRITE_NAME_PARENTS_MIN_LV);
		}

		// drawHint runs after dragonMasterId and evoAllowDragonLv are set because it reads both;
		// ResourceDataActive then turns on one sprite per parent slot.
		this.drawHint();

		ResourceDataActive();
	}



	/// <summary>
	/// For each parent slot, activates exactly one of the dragon, element and unknown sprites,
	/// using the same id tests that chose their sprite names; the other card parts are simply
	/// switched on.
	/// </summary>
	private void ResourceDataActive(){
		// 初回表示
		iKo.gameObject.SetActive(true);
		_resultIcon.gameObject.SetActive(true);
		_rarity.gameObject.SetActive(true);
		if (IsIconElement(_hintData.unitDragonId[0])) {
			_leftIcon.gameObject.SetActive(false);
			_leftIconElement.gameObject.SetActive(true);
			_leftIconQuestion.gameObject.SetActive(false);
		} else if (IsQuestionMark(_hintData.unitDragonId[0])) {
			_leftIcon.gameObject.SetActive(false);
			_leftIconElement.gameObject.SetActive(false);
			_leftIconQuestion.gameObject.SetActive(true);
		} else {
			_leftIcon.gameObject.SetActive(true);
			_leftIconElement.gameObject.SetActive(false);
			_leftIconQuestion.gameObject.SetActive(false);
		}
		if (IsIconElement(_hintData.unitDragonId[1])) {
			_rightIcon.gameObject.SetActive(false);
			_rightIconElement.gameObject.SetActive(true);
			_rightIconQuestion.gameObject.SetActive(false);
		} else if (IsQuestionMark(_hintData.unitDragonId[1])) {
			_rightIcon.gameObject.SetActive(false);
			_rightIconElement.gameObject.SetActive(false);
			_rightIconQuestion.gameObject.SetActive(true);
		} else {
			_rightIcon.gameObject.SetActive(true);
			_rightIconElement.gameObject.SetActive(false);
			_rightIconQuestion.gameObject.SetActive(false);
		}
		_epicIcon.gameObject.SetActive(true);
		_dragonKind.gameObject.SetActive(true);
		LeftWaku.gameObject.SetActive(true);
	}



	/// <summary>
	/// Sets the hint data.
	/// </summary>
	/// <param name="data">Data.</param>
	public void SetHintData(HintData data)
	{
		// Visibility is set first, then sprite names, using the Sim1St icon status rather than the
		// Sim2nd used by Initialize.
		this._hintData = data;

		this.ResourceDataActive();

		MasterDinosaur dragonMaster = DApiReceiverData.dinosaurMasters[_hintData.id - 1];
		this.dragonMasterId = dragonMaster.id;
		this.evoAllowDragonLv = dragonMaster.evoAllowDragonLv;
		Dinosaur.DinoStatus status = Dinosaur.DinoStatus.Sim1St;
		_resultIcon.spriteName = Dinosaur.DinosaurIconName (_hintData.id, status);
		_rarity.spriteName = string.Format (SPRITE_NAME_RARITY, (int)dragonMaster.rarity);
		_rarity.MakePixelPerfect ();
		if (IsIconElement(_hintData.unitDragonId[0])) {
			_leftIconElement.spriteName = "Card_IconElement" + GetElementId(_hintData.unitDragonId[0]).ToString();
		} else if (IsQuestionMark(_hintData.unitDragonId[0])) {
			_leftIconQuestion.spriteName = "Icon_Sim_BrdH_ParentsUnknown";
		} else {
			_leftIcon.spriteName = Dinosaur.DinosaurIconName(_hintData.unitDragonId[0], status);
		}
		if (IsIconElement(_hintData.unitDragonId[1])) {
			_rightIconElement.spriteName = "Card_IconElement" + GetElementId(_hintData.unitDragonId[1]).ToString();
		} else if (IsQuestionMark(_hintData.unitDragonId[1])) {
			_rightIconQuestion.spriteName = "Icon_Sim_BrdH_ParentsUnknown";
		} else {
			_rightIcon.spriteName = Dinosaur.DinosaurIconName(_hintData.unitDragonId[1], status);
		}

		_dragonKind.text = dragonMaster.name;
		// Checks the level of the new data's master, so a card reused for another dragon follows
		// that dragon's rule.
		if (this.evoAllowDragonLv == EVO_PARENTS_MIN_LV_15) {
			_parentsMinLvLabel.text = dragonMaster.evoAllowDragonLv.ToString();
			_parentsMinLv.spriteName = Util.SetImageLanguage(SPRITE_NAME_PARENTS_MIN_LV);
		}
	
		this.drawHint();
	}


	/// <summary>
	/// Inits the rare area.
	/// </summary>
	private void InitRareArea()
	{
		// Creates ten hidden stars (the count comes from EVO_PARENTS_MIN_LV_10) at 0.24 scale
		// under the star grid.
		_rareStar = new RareStar[EVO_PARENTS_MIN_LV_10];
		for (int i = 0; i < EVO_PARENTS_MIN_LV_10; i++)
		{
			GameObject gi = (GameObject)Instantiate(Resources.Load("Prefab/Icon/RareStar"));
			gi.name = string.Format("{0}", i);
			gi.transform.parent = _grid.transform;
			gi.transform.localPosition = new Vector3(0f, 0f, 0f);
			gi.transform.localRotation = Quaternion.identity;
			gi.transform.localScale = new Vector3(RareScall, RareScall, 1f);
			_rareStar[i] = gi.GetComponent<RareStar>();
			gi.SetActive(false);
		}
	}


	/// <summary>
	/// Sets the rare.
	/// </summary>
	/// <param name="rare">Rare.</param>
	private void SetRare(double rare)
	{
		// The whole part of rare gives full stars, and any fraction, however small, adds one half
		// star. E.g. 3.5 and 3.2 both give three full stars and one half, leaving index at 4. The
		// total must not exceed the ten stars built.
		Int32 round_num = (int)(Math.Truncate(rare));
		Int32 index = 0;

		float star_cnt_pos = 12f;
		
		for (int i = 0; i < round_num; i++)
		{
			_rareStar[index].gameObject.SetActive(true);
			_rareStar[index].SetStar(RareStar.RareKind.Normal);
			index++;
		}
		
		// 端数があれば半分の星を表示
		float half_remain = (float)(rare % 1);
		if (half_remain > 0)
		{
			_rareStar[index].gameObject.SetActive(true);
			_rareStar[index].SetStar(RareStar.RareKind.Half);
			index++;
		}

		// 残りの星を非表示
		for (int k = index; k < _rareStar.Length; k++)
		{
			_rareStar[k].gameObject.SetActive(false);
		}

		// 星が中央に来るように調整をする
		float width = star_cnt_pos;
		if(index > 1){
			width += _grid.cellWidth * (index - 1);
		}
		Vector3 star_pos = _grid.gameObject.transform.localPosition;
		float star_cnt_pos1 = -(width / 2);
		
		_grid.gameObject.transform.localPosition = new Vector3(star_cnt_pos1, star_pos.y, star_pos.z);
		// Repositions the grid a frame later, after the star activations.
		StartCoroutine(scrollReset());
	}


	private IEnumerator scrollReset()
	{
		yield return null;
		_grid.Reposition();
	}


	/// <summary>
	/// Draws the hint.
	/// </summary>
	private void drawHint()
	{
		// Hides all three panels, then shows the recipe panel if the hint is bought, needs no
		// purchase, or the player owns at least one of the result dragon. Otherwise it shows the
		// jewel panel with nesJewel as the cost. PT3Battle stays hidden.
		PT1Element.SetActive(false);
		PT2Jewel.SetActive(false);
		PT3Battle.SetActive(false);
	
		// ヒントが購入済みであるか
		if(_hintData.isBought == true || _hintData.buy == BreedingHintCard.HintBuy.Off || DApiReceiverData.playerData.dinosaurCollections[dragonMasterId - 1] >= 1) {
			if(_hintData.kind == HintKind.Breed) {
				PT1Element.SetActive(true);
			} else if(_hintData.kind == HintKind.Evolution) {
				PT1Element.SetActive(true);
				// Evolution hints swap the heart sprite; Breed hints leave it as it is.
				_heartIcon.spriteName = "Icon_Sim_BrdH_Evolv";
			}

			// Both parent level sprites show the minimum level 10, 15 or 20; any other level
			// leaves them unchanged.
			if(this.evoAllowDragonLv == EVO_PARENTS_MIN_LV_10){
				_parentsLv1.spriteName = SPRITE_NAME_PARENTS_MIN_LV_ICON_10;
				_parentsLv2.spriteName = SPRITE_NAME_PARENTS_MIN_LV_ICON_10;
			} else if(this.evoAllowDragonLv == EVO_PARENTS_MIN_LV_15){
				_parentsLv1.spriteName = SPRITE_NAME_PARENTS_MIN_LV_ICON_15;
				_parentsLv2.spriteName = SPRITE_NAME_PARENTS_MIN_LV_ICON_15;
			} else if(this.evoAllowDragonLv == EVO_PARENTS_MIN_LV_20){
				_parentsLv1.spriteName = SPRITE_NAME_PARENTS_MIN_LV_ICON_20;
				_parentsLv2.spriteName = SPRITE_NAME_PARENTS_MIN_LV_ICON_20;
			}
		}
		else {
			PT2Jewel.SetActive(true);
			costValue.text = _hintData.nesJewel.ToString();
		}
	}


	private bool IsIconElement(int dragonId)
	{
		if (ICON_ELEMENT_START <= dragonId && dragonId <= ICON_ELEMENT_END) {
			return true;
		}
		return false;
	}


	private bool IsQuestionMark(int dragonId)
	{
		if (dragonId == QUESTION_MARK) {
			return true;
		}
		return false;
	}


	private int GetElementId(int value)
	{
		// Keeps the last decimal digit, e.g. 1005 gives 5.
		return value % EVO_PARENTS_MIN_LV_10;
	}


	/// <summary>
	/// Boughts the hint.
	/// </summary>
	public void boughtHint()
	{
		// Marks the hint bought locally and in the player's purchase array at id - 1, and advances
		// the hint-buying goal by one. It then redraws, so the recipe panel replaces the cost.
		_hintData.isBought = true;
		DApiReceiverData.playerData.breedHintPurchase[_hintData.id - 1] = 1;
		
		// クエストの進行度を更新
		GoalsDirector.GOAL_TYPE goalType = GoalsDirector.GOAL_TYPE.NUM_BUY_HINT;
		GoalsDirector.CheckGoal(goalType, _hintData.id, 1L, false, true);
			
		// ラベルなど表示
		drawHint();
	}

	////////////////////////////////////////////////////////////////
	/// ボタン処理
	///////////////////////////////////////////////////////////////

	private void ButtonMessageReceiver(string val)
	{
		// CostBtn sends OnJewelBtn with this card to the root, and GoBtn sends OnAdventureMap;
		// other names do nothing.
		switch (val)
		{
		case "CostBtn":
			// ジュエル確認
			this._root.SendMessage("OnJewelBtn",this);
			break;
		// アドベンチャーへのジャンプ
		case "GoBtn":
			// アドベンチャーマップ移動
			this._root.SendMessage("OnAdventureMap");
			break;
		}
	}
}

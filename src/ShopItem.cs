/*
 * Wraps one shop entry, either a purchase pack or one of twelve other record types, and flattens
 * it into the prices, labels, sprites, limits and state the shop screens read. The constructor
 * picks a ClassType from the record's runtime type name. InitProperty then runs the matching Init
 * method, which fills fields from the record and from the global DinosaurLib.DApiReceiverData.
 * InitState runs last because it reads the _id, _level, _clearAreaId and _expansionFlag those
 * methods set. After construction, the public checks combine these fields with live player data,
 * and UpdateViewManage bumps the same view counters InitState read so the entry stops showing as
 * NEW.
 */
using System;
using System.Collections.Generic;

public class ShopItem
{
	public const string METHOD_NAME_PURCHASE = "Purchase";

	public const string METHOD_NAME_CREATE_INFO_DIALOG = "MakeShopInfoDialog";

	public const int PERMITTED_LV = 5;

	public const int PERMITTED_AREAID = 2;

	/// <summary>
	/// Coin price forced onto dinosaur id 1 while CheckTutorialFireDragon is true; see
	/// InitMasterDinosaur.
	/// </summary>
	public const int FireDragonCoin = 200;

	/// <summary>
	/// Fixed sort priorities written to _priority by InitMasterMelranorMansion, InitExpandCondition
	/// and InitMasterSeinegeneration, which take no order from their record.
	/// </summary>
	private const int PRIORITY_MELRANOR_MANSION = 1;

	private const int PRIORITY_EXPAND = 2;

	private const int PRIORITY_SEINE_GENERATION = 3;

	public const float VALUES_RATE = 1.056f;

	/// <summary>
	/// The record passed to the constructor; each Init method and InitState cast it back to the
	/// concrete type chosen by _classType, so the two must stay in step.
	/// </summary>
	public object _item;

	public ShopItem.ClassType _classType;

	/// <summary>
	/// Only InitState in this class assigns it, so lock and NEW flags reflect player data as it was
	/// when the entry was built.
	/// </summary>
	public ShopItem.State _state;

	public SortUI.DINOSAUR_ATTRIBUTE dinosaurType;

	public SortUI.DINOSAUR_ATTRIBUTE dinosaurType2nd;

	public const int NEW_LIMIT = 1;

	/// <summary>
	/// Record id; many lookups use _id - 1 as a zero-based index, so ids are expected to start at
	/// 1.
	/// </summary>
	public int _id;

	/// <summary>
	/// Expansion sequence number for expansion entries and, for purchase buy kind 5, the integer
	/// parsed from the item's aValue.
	/// </summary>
	public int _no;

	public int _coinsToBuy;

	public int _jewelsToBuy;

	/// <summary>
	/// _level and _clearAreaId are the player level and cleared area the entry needs; InitState
	/// turns a shortfall into LV_LOCK or AREA_LOCK, and SubIsPermitted uses them with a margin.
	/// </summary>
	public int _level;

	public int _clearAreaId;

	/// <summary>
	/// League class id the player must have reached; only dinosaurs set it, so other entries keep 0
	/// and pass AllowLeagueClass.
	/// </summary>
	public int _allowLeagueClass;

	public int _shrineAttributeId;

	public int _releaseDragonLv;

	/// <summary>
	/// Amount in the currency named by _buyKind: coins for 1, jewels for 2. For purchase items it
	/// is the amount received rather than a cost; the cost sits in _jewelsToBuy.
	/// </summary>
	public long _price;

	public string _prefabPath;

	public string _productID;

	/// <summary>
	/// Buy kind codes: 1 coin, 2 jewel, 3 food, 5 magic stone, and 4 plus anything else map to
	/// energy in ChangeValueKindToSortAttribute; IsShortage and CurrentShortage only handle 1 and
	/// 2.
	/// </summary>
	public int _buyKind;

	/// <summary>
	/// Defaults to 1 so an entry stays sellable unless its record sets 0, which makes IsPermitted
	/// return false before any other check.
	/// </summary>
	public int _sellFlag = 1;

	public int _amount;

	public int _attributeId;

	public int _attributeId2nd;

	public int _expandTime;

	/// <summary>
	/// A value of 3 routes an expansion to the expansionSpecial view list and to
	/// expansionSpecialData instead of the single expansionInfo.
	/// </summary>
	public int _expansionFlag;

	public int _exp;

	/// <summary>
	/// _limit_bunshi and _limit_bunbo are the owned count and the cap, shown as "bunshi/bunbo" in
	/// _labeltext_salelimit; IsSaleLimit is true once the count reaches the cap.
	/// </summary>
	public int _limit_bunshi;

	public int _limit_bunbo;

	public int _hatchingTime;

	public int _priority;

	public int _bonus;

	public int _sale;

	/// <summary>
	/// Must be 1 for a purchase item to pass IsPermitted.
	/// </summary>
	public int _appKind;

	public string _spritename_item;

	/// <summary>
	/// Default card icon kept by entries whose Init method sets none, such as a decoration with
	/// attribute id 0.
	/// </summary>
	public string _spritename_card_icon = "card_icon_beast";

	public string _labeltext_name;

	public string _labeltext_price;

	public string _labeltext_level;

	public string _labeltext_info;

	public string _labeltext_rateOrCapacityTitle;

	public string _labeltext_habitatOrCashTitle;

	public string _labeltext_rateOrCapacityValue;

	public string _labeltext_habitatOrCashValue;

	public string _labeltext_salelimit;

	public UIAtlas _atlas;

	public double _rarity;

	/// <summary>
	/// Defaults mark the entry as a dinosaur sort with no value attribute; only InitPurchaseItem
	/// switches them to VALUE and a currency attribute.
	/// </summary>
	public SortUI.SORT_TYPE sortType = SortUI.SORT_TYPE.DINOSAUR;

	public SortUI.VALUE_ATTRIBUTE valueType = SortUI.VALUE_ATTRIBUTE.NO;

	/// <summary>
	/// Matches on Type.Name, the simple name without namespace. A null argument returns at once and
	/// leaves every field at its initializer or default.
	/// </summary>
	public ShopItem(object dataObject)
	{
		if (dataObject == null)
		{
			return;
		}
		this._item = dataObject;
		Type type = this._item.GetType();
		switch (type.Name)
		{
		case "PurchaseItem":
			this._classType = ShopItem.ClassType.PURCHASEITEM;
			break;
		case "MasterDinosaur":
			this._classType = ShopItem.ClassType.MASTERDINOSAUR;
			break;
		case "MasterHabitat":
			this._classType = ShopItem.ClassType.MASTERHABITAT;
			break;
		case "MasterDecoration":
			this._classType = ShopItem.ClassType.MASTESRDECORATION;
			break;
		case "MasterFoodHouse":
			this._classType = ShopItem.ClassType.MASTERFOODHOUSE;
			break;
		case "ExpandCondition":
			this._classType = ShopItem.ClassType.EXPANDCONDITION;
			break;
		case "MasterCoinPot":
			this._classType = ShopItem.ClassType.MASTERCOINPOT;
			break;
		case "MasterJewelMine":
			this._classType = ShopItem.ClassType.MASTERJEWELMINE;
			break;
		case "MasterBreedingCave":
			this._classType = ShopItem.ClassType.MASTERBREEDINGCAVE;
			break;
		case "MasterEvolutionTemple":
			this._classType = ShopItem.ClassType.MASTEREVOLUTIONTEMPLE;
			break;
		case "MasterMagicTemple":
			this._classType = ShopItem.ClassType.MASTERMAGICTEMPLE;
			break;
		case "MasterMelranorMansion":
			this._classType = ShopItem.ClassType.MASTERALANMANSION;
			break;
		case "MasterSeinegeneration":
			this._classType = ShopItem.ClassType.MASTERSEINEGENERATION;
			break;
		default:
			DebugPlayMode.LogError("Error: Unknown Type of Class = " + this._item.GetType().Name);
			break;
		}
		// InitProperty must run before InitState, which reads _id, _level, _clearAreaId and
		// _expansionFlag filled by the Init methods.
		this.InitProperty();
		this.InitState();
	}

	/// <summary>
	/// Dispatches to the Init method for _classType; each casts _item and fills the price, label,
	/// sprite and limit fields for its type.
	/// </summary>
	private void InitProperty()
	{
		switch (this._classType)
		{
		case ShopItem.ClassType.PURCHASEITEM:
			this.InitPurchaseItem();
			break;
		case ShopItem.ClassType.MASTERDINOSAUR:
			this.InitMasterDinosaur();
			break;
		case ShopItem.ClassType.MASTERHABITAT:
			this.InitMasterHabitat();
			break;
		case ShopItem.ClassType.MASTESRDECORATION:
			this.InitMasterDecoration();
			break;
		case ShopItem.ClassType.MASTERFOODHOUSE:
			this.InitMasterFoodHouse();
			break;
		case ShopItem.ClassType.EXPANDCONDITION:
			this.InitExpandCondition();
			break;
		case ShopItem.ClassType.MASTERCOINPOT:
			this.InitMasterCoinPot();
			break;
		case ShopItem.ClassType.MASTERJEWELMINE:
			this.InitMasterJewelMine();
			break;
		case ShopItem.ClassType.MASTERBREEDINGCAVE:
			this.InitMasterBreedingCave();
			break;
		case ShopItem.ClassType.MASTEREVOLUTIONTEMPLE:
			this.InitMasterEvolutionTemple();
			break;
		case ShopItem.ClassType.MASTERMAGICTEMPLE:
			this.InitMasterMagicTemple();
			break;
		case ShopItem.ClassType.MASTERALANMANSION:
			this.InitMasterMelranorMansion();
			break;
		case ShopItem.ClassType.MASTERSEINEGENERATION:
			this.InitMasterSeinegeneration();
			break;
		default:
			DebugPlayMode.LogError("Error: This class is not permitted in Shop." + this._classType);
			break;
		}
	}

	/// <summary>
	/// Maps a purchase buy kind to its sort attribute: 1 COIN, 2 JEWEL, 3 FOOD, 5 STONE, and every
	/// other value, including 4, ENERGY.
	/// </summary>
	private SortUI.VALUE_ATTRIBUTE ChangeValueKindToSortAttribute(int buyKind)
	{
		SortUI.VALUE_ATTRIBUTE result;
		switch (buyKind)
		{
		case 1:
			result = SortUI.VALUE_ATTRIBUTE.COIN;
			break;
		case 2:
			result = SortUI.VALUE_ATTRIBUTE.JEWEL;
			break;
		case 3:
			result = SortUI.VALUE_ATTRIBUTE.FOOD;
			break;
		default:
			if (buyKind != 5)
			{
				result = SortUI.VALUE_ATTRIBUTE.ENERGY;
			}
			else
			{
				result = SortUI.VALUE_ATTRIBUTE.STONE;
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// Returns the 1-based position of id among master purchase items of the same kind, walking the
	/// list in order. For kinds [1, 2, 1, 1] and the fourth item's id, the two earlier kind-1 items
	/// give rank 3. An id not in the list yields one more than the count of that kind.
	/// </summary>
	private int CalRankAndValue(int id, int kind)
	{
		int rank = 1;
		foreach (DinosaurLib.PurchaseItem purchaseItem in DinosaurLib.DApiReceiverData.masterPurchaseLists.items)
		{
			if (id == purchaseItem.id)
			{
				break;
			}
			if (purchaseItem.buyKind == kind)
			{
				rank++;
			}
		}
		return rank;
	}

	private void InitPurchaseItem()
	{
		DinosaurLib.PurchaseItem purchaseItem = (DinosaurLib.PurchaseItem)this._item;
		this._id = purchaseItem.id;
		// The rank picks the sprite variant, so packs of one kind get sprites numbered 1, 2, 3 in
		// master list order.
		int rank = this.CalRankAndValue(purchaseItem.id, purchaseItem.buyKind);
		this._atlas = ShopGUI.instance.VALUES_ITEMATLAS_TEXTURE;
		// Kind 5 has its own prefix entry. Kinds 1 to 4 index SPRITE_PREFIX at buyKind - 1, which
		// lines up with COINS, JEWELS, FOODS and ENERGY.
		if (purchaseItem.buyKind == 5)
		{
			this._spritename_item = string.Format(ShopItem.SPRITE_PREFIX[(int)ShopItem.SpritePrefix.VLS_MAGIC_STONE], rank);
		}
		else
		{
			this._spritename_item = string.Format(ShopItem.SPRITE_PREFIX[purchaseItem.buyKind - 1], rank);
		}
		this._buyKind = purchaseItem.buyKind;
		this._labeltext_name = purchaseItem.name;
		this._amount = purchaseItem.amount;
		this._productID = purchaseItem.productID;
		// Stores the pack's price as its jewel cost; the switch below clears it for jewel packs.
		this._jewelsToBuy = (int)purchaseItem.price;
		this._sellFlag = purchaseItem.sellFlag;
		this._priority = purchaseItem.order;
		this._bonus = purchaseItem.bonus;
		this._sale = purchaseItem.sale;
		this._appKind = purchaseItem.appkind;
		// Coin and food amounts grow with player level via ValueFromPlayerLv, floored to multiples
		// of 100 and 10; jewel, energy and stone packs keep their raw amount.
		switch (this._buyKind)
		{
		case 1:
			this._price = ShopItem.ValueFromPlayerLv(purchaseItem, 100, -1);
			break;
		case 3:
			this._price = ShopItem.ValueFromPlayerLv(purchaseItem, 10, -1);
			break;
		case 2:
			// A jewel pack gets its jewel cost zeroed, leaving _price as the number of jewels
			// received.
			this._jewelsToBuy = 0;
			this._price = (long)purchaseItem.amount;
			break;
		case 4:
			this._price = (long)purchaseItem.amount;
			break;
		case 5:
			this._price = (long)purchaseItem.amount;
			// int.Parse throws a FormatException if aValue is not an integer string.
			this._no = int.Parse(purchaseItem.aValue);
			break;
		default:
			DebugPlayMode.LogError("Error: Unknown Buykind = " + this._buyKind);
			break;
		}
		this.sortType = SortUI.SORT_TYPE.VALUE;
		this.valueType = this.ChangeValueKindToSortAttribute(this._buyKind);
	}

	private void InitMasterDinosaur()
	{
		DinosaurLib.MasterDinosaur masterDinosaur = (DinosaurLib.MasterDinosaur)this._item;
		this._id = masterDinosaur.id;
		this._coinsToBuy = masterDinosaur.coinsToBuy;
		this._jewelsToBuy = masterDinosaur.jewelsToBuy;
		this._hatchingTime = masterDinosaur.hatchingTime;
		this._priority = masterDinosaur.order;
		this._rarity = masterDinosaur.rarity;
		this._allowLeagueClass = masterDinosaur.allowLeagueClass;
		// Any nonzero jewel cost makes the entry a jewel purchase; only a zero jewel cost falls
		// back to coins. InitMasterHabitat and InitMasterMagicTemple use the same rule.
		if (this._jewelsToBuy == 0)
		{
			this._buyKind = 1;
			this._price = (long)this._coinsToBuy;
		}
		else
		{
			this._buyKind = 2;
			this._price = (long)this._jewelsToBuy;
		}
		this._level = masterDinosaur.level;
		this._clearAreaId = masterDinosaur.releaseArea;
		this._labeltext_level = string.Empty + masterDinosaur.level;
		this._sellFlag = masterDinosaur.sellFlag;
		this._labeltext_name = masterDinosaur.name;
		// Eggs are split across two atlases; index 1 from GetEggsItemAtlasIndex selects the first,
		// any other value the second.
		if (DinosaurLib.Util.GetEggsItemAtlasIndex(masterDinosaur.id) == 1)
		{
			this._atlas = ShopGUI.instance.EGG_SITEMATLAS_TEXTURE;
		}
		else
		{
			this._atlas = ShopGUI.instance.EGG_SITEMATLAS_TEXTURE2;
		}
		// The EGGS prefix zero-pads the id to three digits, so id 7 becomes Card_Chr007.
		this._spritename_item = string.Format(ShopItem.SPRITE_PREFIX[(int)ShopItem.SpritePrefix.EGGS], this._id);
		int displayPrice = (this._jewelsToBuy == 0) ? this._coinsToBuy : this._jewelsToBuy;
		this._labeltext_price = string.Empty + displayPrice;
		this._attributeId = masterDinosaur.dinosaurAttributeId;
		this._attributeId2nd = masterDinosaur.dinosaurAttributeId2nd;
		this.dinosaurType = (SortUI.DINOSAUR_ATTRIBUTE)this._attributeId;
		this.dinosaurType2nd = (SortUI.DINOSAUR_ATTRIBUTE)this._attributeId2nd;
		this._spritename_card_icon = string.Format(ShopItem.SPRITE_PREFIX[(int)ShopItem.SpritePrefix.CARDICON], this._attributeId);
		this._labeltext_info = masterDinosaur.info;
		this._labeltext_rateOrCapacityTitle = Localization.Get("Rate");
		this._labeltext_habitatOrCashTitle = Localization.Get("Habitat");
		this._labeltext_rateOrCapacityValue = string.Concat(new object[]
		{
			string.Empty,
			masterDinosaur.rateMinites[0],
			Localization.Get("/min")
		});
		// Attribute ids are 1-based here, so attribute 1 reads the first entry of
		// masterDinosaurAttributes.
		this._labeltext_habitatOrCashValue = DinosaurLib.DApiReceiverData.masterDinosaurAttributes[masterDinosaur.dinosaurAttributeId - 1].name;
		this._sellFlag = masterDinosaur.sellFlag;
		// During the egg-buying tutorial step, dinosaur id 1 is forced sellable at FireDragonCoin
		// (200) coins, overriding the master prices set above.
		if (this.CheckTutorialFireDragon() && this._id == 1)
		{
			this._sellFlag = 1;
			this._jewelsToBuy = 0;
			this._coinsToBuy = ShopItem.FireDragonCoin;
			this._price = (long)this._coinsToBuy;
			this._buyKind = 1;
			this._labeltext_price = string.Empty + this._price;
		}
	}

	private void InitMasterHabitat()
	{
		DinosaurLib.MasterHabitat masterHabitat = (DinosaurLib.MasterHabitat)this._item;
		this._id = masterHabitat.id;
		this._coinsToBuy = masterHabitat.coinsToBuy;
		this._jewelsToBuy = masterHabitat.jewelsToBuy;
		if (this._jewelsToBuy == 0)
		{
			this._buyKind = 1;
			this._price = (long)this._coinsToBuy;
		}
		else
		{
			this._buyKind = 2;
			this._price = (long)this._jewelsToBuy;
		}
		this._level = masterHabitat.level;
		this._clearAreaId = masterHabitat.releaseArea;
		this._labeltext_level = string.Empty + masterHabitat.level;
		this._atlas = ShopGUI.instance.OTHER_ITEM_ATLAS_TEXTURE;
		this._spritename_item = string.Format(ShopItem.SPRITE_PREFIX[(int)ShopItem.SpritePrefix.HABITATS], this._id);
		this._labeltext_name = masterHabitat.name;
		this._attributeId = masterHabitat.allowDinosaurAttributeId;
		this._labeltext_price = this._price.ToString();
		this.dinosaurType = (SortUI.DINOSAUR_ATTRIBUTE)this._attributeId;
		this._spritename_card_icon = string.Format(ShopItem.SPRITE_PREFIX[(int)ShopItem.SpritePrefix.CARDICON], this._attributeId);
		this._labeltext_info = masterHabitat.info;
		this._labeltext_rateOrCapacityTitle = Localization.Get("MaxCapacity");
		this._labeltext_habitatOrCashTitle = Localization.Get("MaxCoin");
		this._labeltext_rateOrCapacityValue = string.Empty + masterHabitat.dinosaurCapacity;
		// The {0:#,0} format adds group separators, so 12000 shows as 12,000 in a culture that
		// groups with commas.
		this._labeltext_habitatOrCashValue = string.Format("{0:#,0}", masterHabitat.coinCapacity);
		this._priority = masterHabitat.order;
		// Counts every owned habitat against the player's level cap. CalcLv() - 1 indexes the
		// level limit table, so level 1 reads its first row. Example: 3 owned with a cap of 3
		// shows 3/3, and IsSaleLimit becomes true.
		this._limit_bunshi = DinosaurLib.DApiReceiverData.habitatDataLists.Count;
		this._limit_bunbo = DinosaurLib.DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv() - 1].habitatLimit;
		this._labeltext_salelimit = string.Concat(new object[]
		{
			string.Empty,
			this._limit_bunshi,
			"/",
			this._limit_bunbo
		});
		this._sellFlag = masterHabitat.sellFlag;
	}

	private void InitMasterDecoration()
	{
		DinosaurLib.MasterDecoration masterDecoration = (DinosaurLib.MasterDecoration)this._item;
		this._id = masterDecoration.id;
		this._coinsToBuy = masterDecoration.coinsToBuy;
		this._jewelsToBuy = masterDecoration.jewelsToBuy;
		// Decorations are always bought with coins; jewelsToBuy is stored but does not affect
		// _price or _buyKind.
		this._buyKind = 1;
		this._price = (long)this._coinsToBuy;
		this._level = masterDecoration.level;
		this._clearAreaId = masterDecoration.releaseArea;
		this._labeltext_level = string.Empty + masterDecoration.level;
		this._prefabPath = masterDecoration.prefabPath;
		this._atlas = ShopGUI.instance.DECORATION_TEXTURE;
		this._spritename_item = string.Format(ShopItem.SPRITE_PREFIX[(int)ShopItem.SpritePrefix.DECORATIONS], masterDecoration.id);
		this._labeltext_name = masterDecoration.name;
		this._labeltext_price = string.Empty + this._coinsToBuy;
		this._priority = masterDecoration.order;
		// An attribute id of 0 leaves _attributeId at 0 and the card icon at its default.
		if (masterDecoration.dinosaurAttributeId != 0)
		{
			this._attributeId = masterDecoration.dinosaurAttributeId;
			this._spritename_card_icon = string.Format(ShopItem.SPRITE_PREFIX[(int)ShopItem.SpritePrefix.CARDICON], masterDecoration.dinosaurAttributeId);
		}
		this._labeltext_info = masterDecoration.info;
		this._sellFlag = masterDecoration.sellFlag;
	}

	private void InitExpandCondition()
	{
		DinosaurLib.ExpandCondition expandCondition = (DinosaurLib.ExpandCondition)this._item;
		this._id = expandCondition.id;
		this._no = expandCondition.no;
		this._coinsToBuy = expandCondition.cost;
		this._buyKind = 1;
		this._price = (long)this._coinsToBuy;
		this._level = expandCondition.level;
		this._clearAreaId = expandCondition.releaseArea;
		this._labeltext_level = string.Empty + expandCondition.level;
		this._atlas = ShopGUI.instance.OTHER_ITEM_ATLAS_TEXTURE;
		// Expansion sprites come from SPRITE_NAME rather than SPRITE_PREFIX, numbered by expansion
		// id.
		this._spritename_item = string.Format(ShopItem.SPRITE_NAME[(int)ShopItem.SpriteName.EXPANSION], expandCondition.id);
		this._labeltext_name = expandCondition.name;
		this._labeltext_price = string.Empty + this._coinsToBuy;
		this._labeltext_info = expandCondition.info;
		this._expandTime = expandCondition.expandTime;
		this._expansionFlag = expandCondition.expansionFlag;
		this._exp = expandCondition.exp;
		this._sellFlag = expandCondition.sellFlag;
		// Expansions take the fixed PRIORITY_EXPAND rather than an order from the record.
		this._priority = ShopItem.PRIORITY_EXPAND;
	}

	private void InitMasterFoodHouse()
	{
		DinosaurLib.MasterFoodHouse masterFoodHouse = (DinosaurLib.MasterFoodHouse)this._item;
		this._id = masterFoodHouse.id;
		this._coinsToBuy = masterFoodHouse.coinsToBuy;
		this._jewelsToBuy = masterFoodHouse.jewelsToBuy;
		this._buyKind = 1;
		this._price = (long)this._coinsToBuy;
		this._level = masterFoodHouse.level;
		this._clearAreaId = masterFoodHouse.releaseArea;
		this._labeltext_level = string.Empty + masterFoodHouse.level;
		this._atlas = ShopGUI.instance.OTHER_ITEM_ATLAS_TEXTURE;
		this._spritename_item = string.Format(ShopItem.SPRITE_PREFIX[(int)ShopItem.SpritePrefix.FOODHOUSE], masterFoodHouse.id);
		this._labeltext_name = masterFoodHouse.name;
		this._labeltext_price = string.Empty + this._coinsToBuy;
		this._labeltext_info = masterFoodHouse.info;
		// Owned food houses of every id count together against the single foodHouseLimit for the
		// player's level.
		this._limit_bunshi = DinosaurLib.DApiReceiverData.foodHouseDataLists.Count;
		this._limit_bunbo = DinosaurLib.DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv() - 1].foodHouseLimit;
		this._labeltext_salelimit = string.Concat(new object[]
		{
			string.Empty,
			this._limit_bunshi,
			"/",
			this._limit_bunbo
		});
		this._sellFlag = masterFoodHouse.sellFlag;
	}

	private void InitMasterCoinPot()
	{
		DinosaurLib.MasterCoinPot masterCoinPot = (DinosaurLib.MasterCoinPot)this._item;
		this._id = masterCoinPot.id;
		this._coinsToBuy = masterCoinPot.coinsToBuy;
		this._jewelsToBuy = masterCoinPot.jewelsToBuy;
		this._buyKind = 1;
		this._price = (long)this._coinsToBuy;
		this._level = masterCoinPot.level;
		this._clearAreaId = masterCoinPot.releaseArea;
		this._labeltext_level = string.Empty + masterCoinPot.level;
		this._atlas = ShopGUI.instance.OTHER_ITEM_ATLAS_TEXTURE;
		this._spritename_item = string.Format(ShopItem.SPRITE_NAME[(int)ShopItem.SpriteName.COINPOT], this._id);
		this._labeltext_name = masterCoinPot.name;
		this._labeltext_price = string.Empty + this._coinsToBuy;
		this._labeltext_rateOrCapacityTitle = Localization.Get("Rate");
		this._labeltext_habitatOrCashTitle = Localization.Get("MaxCoin");
		this._labeltext_rateOrCapacityValue = string.Concat(new object[]
		{
			string.Empty,
			masterCoinPot.rate,
			Localization.Get("/min")
		});
		this._labeltext_habitatOrCashValue = string.Format("{0:#,0}", masterCoinPot.coinCapacity);
		this._labeltext_info = masterCoinPot.info;
		// Owned coin pots of every id count together against coinPotLimit for the player's level.
		this._limit_bunshi = DinosaurLib.DApiReceiverData.coinPotDataLists.Count;
		this._limit_bunbo = DinosaurLib.DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv() - 1].coinPotLimit;
		this._labeltext_salelimit = string.Concat(new object[]
		{
			string.Empty,
			this._limit_bunshi,
			"/",
			this._limit_bunbo
		});
		this._sellFlag = masterCoinPot.sellFlag;
	}

	private void InitMasterJewelMine()
	{
		DinosaurLib.MasterJewelMine masterJewelMine = (DinosaurLib.MasterJewelMine)this._item;
		this._id = masterJewelMine.id;
		this._coinsToBuy = masterJewelMine.coinsToBuy;
		this._jewelsToBuy = masterJewelMine.jewelsToBuy;
		// Jewel mines always cost jewels and leave _clearAreaId at 0.
		this._buyKind = 2;
		this._price = (long)this._jewelsToBuy;
		this._level = masterJewelMine.level;
		this._labeltext_level = string.Empty + masterJewelMine.level;
		this._atlas = ShopGUI.instance.OTHER_ITEM_ATLAS_TEXTURE;
		this._spritename_item = ShopItem.SPRITE_NAME[(int)ShopItem.SpriteName.JEWELMINE];
		this._labeltext_name = masterJewelMine.name;
		this._labeltext_price = string.Empty + this._jewelsToBuy;
		this._labeltext_rateOrCapacityTitle = Localization.Get("Rate");
		this._labeltext_habitatOrCashTitle = Localization.Get("MaxJewel");
		this._labeltext_rateOrCapacityValue = string.Concat(new object[]
		{
			string.Empty,
			masterJewelMine.rate,
			Localization.Get("/day")
		});
		this._labeltext_habitatOrCashValue = string.Format("{0:#,0}", masterJewelMine.jewelCapacity);
		this._labeltext_info = masterJewelMine.info;
		this._limit_bunshi = 0;
		// The loop stops at the first owned mine with this master id, so the count is 0 or 1
		// against a cap of 1, making each mine type buyable once.
		foreach (DinosaurLib.JewelMineData jewelMineData in DinosaurLib.DApiReceiverData.jewelMineDataLists)
		{
			if (this._id == jewelMineData.masterId)
			{
				this._limit_bunshi++;
				break;
			}
		}
		this._limit_bunbo = 1;
		this._labeltext_salelimit = string.Concat(new object[]
		{
			string.Empty,
			this._limit_bunshi,
			"/",
			this._limit_bunbo
		});
		this._sellFlag = masterJewelMine.sellFlag;
	}

	private void InitMasterBreedingCave()
	{
		DinosaurLib.MasterBreedingCave masterBreedingCave = (DinosaurLib.MasterBreedingCave)this._item;
		this._id = masterBreedingCave.id;
		this._coinsToBuy = masterBreedingCave.coinsToBuy;
		this._jewelsToBuy = masterBreedingCave.jewelsToBuy;
		this._buyKind = 1;
		this._price = (long)this._coinsToBuy;
		this._level = masterBreedingCave.level;
		this._clearAreaId = masterBreedingCave.releaseArea;
		this._labeltext_level = string.Empty + masterBreedingCave.level;
		this._atlas = ShopGUI.instance.OTHER_ITEM_ATLAS_TEXTURE;
		// The breeding cave prefix has no placeholder, so it is used unformatted.
		this._spritename_item = ShopItem.SPRITE_PREFIX[(int)ShopItem.SpritePrefix.BREEDING_CAVE];
		this._labeltext_name = masterBreedingCave.name;
		this._labeltext_price = string.Empty + this._coinsToBuy;
		this._labeltext_info = masterBreedingCave.info;
		this._limit_bunbo = 1;
		this._sellFlag = masterBreedingCave.sellFlag;
	}

	private void InitMasterEvolutionTemple()
	{
		DinosaurLib.MasterEvolutionTemple masterEvolutionTemple = (DinosaurLib.MasterEvolutionTemple)this._item;
		this._id = masterEvolutionTemple.id;
		this._coinsToBuy = masterEvolutionTemple.coinsToBuy;
		this._jewelsToBuy = masterEvolutionTemple.jewelsToBuy;
		this._buyKind = 1;
		this._price = (long)this._coinsToBuy;
		this._level = masterEvolutionTemple.level;
		this._clearAreaId = masterEvolutionTemple.releaseArea;
		this._labeltext_level = string.Empty + masterEvolutionTemple.level;
		this._atlas = ShopGUI.instance.OTHER_ITEM_ATLAS_TEXTURE;
		this._spritename_item = string.Format(ShopItem.SPRITE_PREFIX[(int)ShopItem.SpritePrefix.EVOLUTION_TEMPLE], masterEvolutionTemple.id);
		this._labeltext_name = masterEvolutionTemple.name;
		this._labeltext_price = string.Empty + this._coinsToBuy;
		this._labeltext_info = masterEvolutionTemple.info;
		// Any owned evolution temple fills the cap of 1.
		this._limit_bunshi = DinosaurLib.DApiReceiverData.evolutionTempleDataLists.Count;
		this._limit_bunbo = 1;
		this._sellFlag = masterEvolutionTemple.sellFlag;
	}

	private void InitMasterMagicTemple()
	{
		DinosaurLib.MasterMagicTemple masterMagicTemple = (DinosaurLib.MasterMagicTemple)this._item;
		this._id = masterMagicTemple.id;
		this._coinsToBuy = masterMagicTemple.coinsToBuy;
		this._jewelsToBuy = masterMagicTemple.jewelsToBuy;
		if (this._jewelsToBuy == 0)
		{
			this._buyKind = 1;
			this._price = (long)this._coinsToBuy;
		}
		else
		{
			this._buyKind = 2;
			this._price = (long)this._jewelsToBuy;
		}
		this._level = masterMagicTemple.level;
		this._clearAreaId = masterMagicTemple.releaseArea;
		this._labeltext_level = string.Empty + masterMagicTemple.level;
		this._atlas = ShopGUI.instance.OTHER_ITEM_ATLAS_TEXTURE;
		// The MAGIC_TEMPLE prefix takes the attribute id and a fixed second number 1, so attribute
		// 3 gives Card_BldSrine3_1.
		this._spritename_item = string.Format(ShopItem.SPRITE_PREFIX[(int)ShopItem.SpritePrefix.MAGIC_TEMPLE], masterMagicTemple.dinosaurAttributeId, 1);
		this._labeltext_name = masterMagicTemple.name;
		this._labeltext_price = this._price.ToString();
		this._labeltext_info = masterMagicTemple.info;
		this._shrineAttributeId = masterMagicTemple.dinosaurAttributeId;
		this._releaseDragonLv = masterMagicTemple.releaseDragonLv;
		// Checks whether any owned temple's master record, found at masterId - 1, shares this
		// temple's attribute. The break keeps the count at 0 or 1, so one temple per attribute
		// fills the cap of 1, and a null owned list leaves it at 0.
		int ownedCount = 0;
		DinosaurLib.MasterMagicTemple[] masterMagicTemples = DinosaurLib.DApiReceiverData.masterMagicTemples;
		List<DinosaurLib.MagicTempleData> magicTempleDataLists = DinosaurLib.DApiReceiverData.magicTempleDataLists;
		if (magicTempleDataLists != null)
		{
			for (int i = 0; i < magicTempleDataLists.Count; i++)
			{
				if (masterMagicTemple.dinosaurAttributeId == masterMagicTemples[magicTempleDataLists[i].masterId - 1].dinosaurAttributeId)
				{
					ownedCount++;
					break;
				}
			}
		}
		this._limit_bunshi = ownedCount;
		this._limit_bunbo = 1;
		this._sellFlag = masterMagicTemple.sellFlag;
	}

	private void InitMasterMelranorMansion()
	{
		DinosaurLib.MasterMelranorMansion masterMelranorMansion = (DinosaurLib.MasterMelranorMansion)this._item;
		this._id = masterMelranorMansion.id;
		this._coinsToBuy = masterMelranorMansion.coinsToBuy;
		this._jewelsToBuy = masterMelranorMansion.jewelsToBuy;
		this._buyKind = 1;
		this._price = (long)this._coinsToBuy;
		this._level = masterMelranorMansion.level;
		this._clearAreaId = masterMelranorMansion.releaseArea;
		this._labeltext_level = string.Empty + masterMelranorMansion.level;
		this._atlas = ShopGUI.instance.OTHER_ITEM_ATLAS_TEXTURE;
		this._spritename_item = string.Format(ShopItem.SPRITE_PREFIX[(int)ShopItem.SpritePrefix.MELRANOR_MANSION], masterMelranorMansion.id);
		this._labeltext_name = masterMelranorMansion.name;
		this._labeltext_price = string.Empty + this._coinsToBuy;
		this._labeltext_info = masterMelranorMansion.info;
		// Any owned mansion fills the cap of 1.
		this._limit_bunshi = DinosaurLib.DApiReceiverData.melranorMansionDataLists.Count;
		this._limit_bunbo = 1;
		this._sellFlag = masterMelranorMansion.sellFlag;
		this._priority = ShopItem.PRIORITY_MELRANOR_MANSION;
	}

	private void InitMasterSeinegeneration()
	{
		DinosaurLib.MasterSeinegeneration masterSeinegeneration = (DinosaurLib.MasterSeinegeneration)this._item;
		this._id = masterSeinegeneration.id;
		this._coinsToBuy = masterSeinegeneration.coinsToBuy;
		this._jewelsToBuy = masterSeinegeneration.jewelsToBuy;
		this._buyKind = 1;
		this._price = (long)this._coinsToBuy;
		this._level = masterSeinegeneration.level;
		this._clearAreaId = masterSeinegeneration.releaseArea;
		this._labeltext_level = string.Empty + masterSeinegeneration.level;
		this._atlas = ShopGUI.instance.OTHER_ITEM_ATLAS_TEXTURE;
		this._spritename_item = ShopItem.SPRITE_PREFIX[(int)ShopItem.SpritePrefix.SEINE_GENERATION];
		this._labeltext_name = masterSeinegeneration.name;
		this._labeltext_price = string.Empty + this._coinsToBuy;
		this._labeltext_info = masterSeinegeneration.info;
		int limit_bunshi;
		// Presence of seine generating data counts as one owned facility against a cap of 1.
		if (DinosaurLib.DApiReceiverData.GetMapVariousDataSeineGeneratingData() != null)
		{
			limit_bunshi = 1;
		}
		else
		{
			limit_bunshi = 0;
		}
		this._limit_bunshi = limit_bunshi;
		this._limit_bunbo = 1;
		this._sellFlag = masterSeinegeneration.sellFlag;
		this._priority = ShopItem.PRIORITY_SEINE_GENERATION;
	}

	/// <summary>
	/// Purchase items take BEST_DEAL, GREAT_DEAL or NORMAL from deal and return early, so lock
	/// checks never apply to them. Other types find a view record whose referCount tracks how often
	/// the entry was seen. The checks then apply NEW, LV_LOCK and AREA_LOCK in that order, each
	/// later match overwriting the earlier one.
	/// </summary>
	private void InitState()
	{
		DinosaurLib.PlayerViewItem playerViewItem = null;
		switch (this._classType)
		{
		case ShopItem.ClassType.PURCHASEITEM:
		{
			DinosaurLib.PurchaseItem purchaseItem = (DinosaurLib.PurchaseItem)this._item;
			if (purchaseItem.deal == 2)
			{
				this._state = ShopItem.State.BEST_DEAL;
			}
			else if (purchaseItem.deal == 1)
			{
				this._state = ShopItem.State.GREAT_DEAL;
			}
			else
			{
				this._state = ShopItem.State.NORMAL;
			}
			return;
		}
		case ShopItem.ClassType.MASTERDINOSAUR:
			// View lists are indexed by id - 1, the same slots UpdateViewManage increments.
			playerViewItem = DinosaurLib.DApiReceiverData.playerData.playerViewManege.eggs[this._id - 1];
			break;
		case ShopItem.ClassType.MASTERHABITAT:
			playerViewItem = DinosaurLib.DApiReceiverData.playerData.playerViewManege.habitats[this._id - 1];
			break;
		case ShopItem.ClassType.MASTESRDECORATION:
			playerViewItem = DinosaurLib.DApiReceiverData.playerData.playerViewManege.decorations[this._id - 1];
			break;
		case ShopItem.ClassType.EXPANDCONDITION:
			// Special expansions keep a view list separate from regular ones.
			if (this._expansionFlag == 3)
			{
				playerViewItem = DinosaurLib.DApiReceiverData.playerData.playerViewManege.expansionSpecial[this._id - 1];
			}
			else
			{
				playerViewItem = DinosaurLib.DApiReceiverData.playerData.playerViewManege.expansion[this._id - 1];
			}
			break;
		case ShopItem.ClassType.MASTERFOODHOUSE:
		{
			// These building types share one int array of view counts, with a fixed slot per
			// building id. A wrapper PlayerViewItem is built so the common check below can read
			// referCount. The slots must match the ones UpdateViewManage increments.
			int factoryIndex = 0;
			if (this._id == 1)
			{
				factoryIndex = 2;
			}
			else if (this._id == 2)
			{
				factoryIndex = 3;
			}
			else if (this._id == 3)
			{
				factoryIndex = 4;
			}
			else if (this._id == 4)
			{
				factoryIndex = 10;
			}
			else
			{
				if (this._id != 5)
				{
					DebugPlayMode.LogError("Error: Unknown foodhouse id." + this._id);
					break;
				}
				factoryIndex = 13;
			}
			int referCount = DinosaurLib.DApiReceiverData.playerData.playerViewManege.factory[factoryIndex];
			playerViewItem = new DinosaurLib.PlayerViewItem();
			playerViewItem.masterId = this._id;
			playerViewItem.referCount = referCount;
			break;
		}
		case ShopItem.ClassType.MASTERCOINPOT:
		{
			int factoryIndex = 0;
			if (this._id == 1)
			{
				factoryIndex = 5;
			}
			else
			{
				if (this._id != 2)
				{
					DebugPlayMode.LogError(string.Format("Unknown CoinPot ID : {0}", this._id));
					break;
				}
				factoryIndex = 6;
			}
			int referCount = DinosaurLib.DApiReceiverData.playerData.playerViewManege.factory[factoryIndex];
			playerViewItem = new DinosaurLib.PlayerViewItem();
			playerViewItem.masterId = this._id;
			playerViewItem.referCount = referCount;
			break;
		}
		case ShopItem.ClassType.MASTERJEWELMINE:
		{
			int factoryIndex = 0;
			if (this._id == 1)
			{
				factoryIndex = 7;
			}
			else
			{
				if (this._id != 2)
				{
					DebugPlayMode.LogError(string.Format("Unknown JewelMIne ID : {0}", this._id));
					break;
				}
				factoryIndex = 8;
			}
			int referCount = DinosaurLib.DApiReceiverData.playerData.playerViewManege.factory[factoryIndex];
			playerViewItem = new DinosaurLib.PlayerViewItem();
			playerViewItem.masterId = this._id;
			playerViewItem.referCount = referCount;
			break;
		}
		case ShopItem.ClassType.MASTERBREEDINGCAVE:
		{
			int factoryIndex = 0;
			if (this._id == 1)
			{
				factoryIndex = 0;
			}
			else
			{
				DebugPlayMode.LogError(string.Format("Unknown BreedingCave ID : {0}", this._id));
				break;
			}
			int referCount = DinosaurLib.DApiReceiverData.playerData.playerViewManege.factory[factoryIndex];
			playerViewItem = new DinosaurLib.PlayerViewItem();
			playerViewItem.masterId = this._id;
			playerViewItem.referCount = referCount;
			break;
		}
		case ShopItem.ClassType.MASTEREVOLUTIONTEMPLE:
		{
			int factoryIndex = 0;
			if (this._id == 1)
			{
				factoryIndex = 9;
			}
			else
			{
				DebugPlayMode.LogError(string.Format("Unknown EvolutionTemple ID : {0}", this._id));
				break;
			}
			int referCount = DinosaurLib.DApiReceiverData.playerData.playerViewManege.factory[factoryIndex];
			playerViewItem = new DinosaurLib.PlayerViewItem();
			playerViewItem.masterId = this._id;
			playerViewItem.referCount = referCount;
			break;
		}
		case ShopItem.ClassType.MASTERMAGICTEMPLE:
			playerViewItem = DinosaurLib.DApiReceiverData.playerData.playerViewManege.shrines[this._id - 1];
			break;
		case ShopItem.ClassType.MASTERALANMANSION:
		{
			int factoryIndex = 0;
			if (this._id == 1)
			{
				factoryIndex = 11;
			}
			else
			{
				DebugPlayMode.LogError(string.Format("Unknown MelranorMansion ID : {0}", this._id));
				break;
			}
			int referCount = DinosaurLib.DApiReceiverData.playerData.playerViewManege.factory[factoryIndex];
			playerViewItem = new DinosaurLib.PlayerViewItem();
			playerViewItem.masterId = this._id;
			playerViewItem.referCount = referCount;
			break;
		}
		case ShopItem.ClassType.MASTERSEINEGENERATION:
		{
			int factoryIndex = 12;
			int referCount = DinosaurLib.DApiReceiverData.playerData.playerViewManege.factory[factoryIndex];
			playerViewItem = new DinosaurLib.PlayerViewItem();
			playerViewItem.masterId = this._id;
			playerViewItem.referCount = referCount;
			break;
		}
		default:
			DebugPlayMode.LogError("Error: This class is not permitted in Shop." + this._classType);
			break;
		}
		// Example: referCount 0, item level 8, player level 5 and area cleared gives NEW then
		// LV_LOCK, so the lock wins; if the area is also uncleared, AREA_LOCK wins over both.
		this._state = ShopItem.State.NORMAL;
		if (playerViewItem.referCount < 1)
		{
			this._state = ShopItem.State.NEW;
		}
		if (CalcPlayerLv.CalcLv() < this._level)
		{
			this._state = ShopItem.State.LV_LOCK;
		}
		if (PlayerBattleHistory.ClearAreaId() < this._clearAreaId)
		{
			this._state = ShopItem.State.AREA_LOCK;
		}
	}

	/// <summary>
	/// Any entry with _sellFlag 0 is hidden. Purchase items also need _appKind 1, decorations also
	/// need a _prefabPath not equal to string.Empty, and every other type defers to SubIsPermitted.
	/// </summary>
	public bool IsPermitted()
	{
		if (this._sellFlag == 0)
		{
			return false;
		}
		switch (this._classType)
		{
		case ShopItem.ClassType.PURCHASEITEM:
			if (this._appKind == 1)
			{
				return true;
			}
			return false;
		case ShopItem.ClassType.MASTERDINOSAUR:
			return this.SubIsPermitted();
		case ShopItem.ClassType.MASTERHABITAT:
			return this.SubIsPermitted();
		case ShopItem.ClassType.MASTESRDECORATION:
			// A null _prefabPath is not equal to string.Empty, so it passes this comparison.
			return this.SubIsPermitted() && !(this._prefabPath == string.Empty);
		case ShopItem.ClassType.MASTERFOODHOUSE:
			return this.SubIsPermitted();
		case ShopItem.ClassType.EXPANDCONDITION:
			return this.SubIsPermitted();
		case ShopItem.ClassType.MASTERCOINPOT:
			return this.SubIsPermitted();
		case ShopItem.ClassType.MASTERJEWELMINE:
			return this.SubIsPermitted();
		case ShopItem.ClassType.MASTERBREEDINGCAVE:
			return this.SubIsPermitted();
		case ShopItem.ClassType.MASTEREVOLUTIONTEMPLE:
			return this.SubIsPermitted();
		case ShopItem.ClassType.MASTERMAGICTEMPLE:
			return this.SubIsPermitted();
		case ShopItem.ClassType.MASTERALANMANSION:
			return this.SubIsPermitted();
		case ShopItem.ClassType.MASTERSEINEGENERATION:
			return this.SubIsPermitted();
		}
		DebugPlayMode.LogError("Error: Unknown Type of Class = " + this._classType);
		return false;
	}

	/// <summary>
	/// Shows items up to 5 levels ahead of the player, so an item of level 10 appears from player
	/// level 5. In the tutorial the cleared area must also be within 2 of _clearAreaId. Outside it,
	/// magic temples are always shown and other types check level only.
	/// </summary>
	private bool SubIsPermitted()
	{
		if (TutorialController.InTutorialNow())
		{
			return (CalcPlayerLv.CalcLv() >= this._level - 5 && PlayerBattleHistory.ClearAreaId() >= this._clearAreaId - 2) ? true : false;
		}
		if (this._classType == ShopItem.ClassType.MASTERMAGICTEMPLE)
		{
			return true;
		}
		return (CalcPlayerLv.CalcLv() >= this._level - 5) ? true : false;
	}

	/// <summary>
	/// Non-expansions and special expansions (flag 3) always pass. A regular expansion needs the
	/// player's current expansion to be the one numbered just before it, with status 2; expansion
	/// no 4 passes only when expansionInfo.no is 3 and its status is 2.
	/// </summary>
	public bool IsPreviousExpansionFinished()
	{
		if (!(this._item is DinosaurLib.ExpandCondition))
		{
			return true;
		}
		DinosaurLib.ExpandCondition expandCondition = (DinosaurLib.ExpandCondition)this._item;
		if (expandCondition.expansionFlag == 3)
		{
			return true;
		}
		if (DinosaurLib.DApiReceiverData.playerData.expansionInfo.no == expandCondition.no - 1 && DinosaurLib.DApiReceiverData.playerData.expansionInfo.status == 2)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Fails only for expansion no 1 while no expansion has been done and fewer than 10 dragons are
	/// collected; every other case returns true.
	/// </summary>
	public bool IsExpansionDragonCount()
	{
		bool result = true;
		if (this._item is DinosaurLib.ExpandCondition)
		{
			DinosaurLib.ExpandCondition expandCondition = (DinosaurLib.ExpandCondition)this._item;
			if (DinosaurLib.DApiReceiverData.playerData.expansionInfo.no == 0 && expandCondition.no == 1 && Dinosaur.CountDragonCollection() < 10)
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// True when the player holds less of the item's currency than _price; buy kinds other than 1
	/// and 2 log and return false.
	/// </summary>
	public bool IsShortage()
	{
		if (this._buyKind != 1)
		{
			if (this._buyKind != 2)
			{
				DebugPlayMode.LogError("Error: Unknown BUYKIND : " + this._buyKind);
				return false;
			}
			return DinosaurLib.DApiReceiverData.playerData.statusInfo.jewels < this._price;
		}
		else
		{
			return DinosaurLib.DApiReceiverData.playerData.statusInfo.coins < this._price;
		}
	}

	/// <summary>
	/// Returns the buy kind code, 1 coin or 2 jewel, naming which currency IsShortage and
	/// CurrentShortage compare.
	/// </summary>
	public int CurrentShortageValue()
	{
		return this._buyKind;
	}

	/// <summary>
	/// Reads only the first nest. Its master entry at masterId - 1 gives an upgrade capacity, and
	/// the nest is full once its dinosaur count reaches it; upgrade 6 with 6 dinosaurs is full.
	/// </summary>
	public bool IsNestFull()
	{
		if (DinosaurLib.DApiReceiverData.masterNestLists[DinosaurLib.DApiReceiverData.nestDataLists[0].masterId - 1].upgrade <= DinosaurLib.DApiReceiverData.nestDataLists[0].dinosaurDatas.Count)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Master nest ids are 1-based, so a masterId equal to the list length means the first nest
	/// sits at the last master entry.
	/// </summary>
	public bool IsNestMaxUpgrade()
	{
		return DinosaurLib.DApiReceiverData.nestDataLists[0].masterId == DinosaurLib.DApiReceiverData.masterNestLists.Length;
	}

	public bool IsPurchase()
	{
		return this._classType == ShopItem.ClassType.PURCHASEITEM;
	}

	public bool IsDinosaur()
	{
		return this._classType == ShopItem.ClassType.MASTERDINOSAUR;
	}

	public bool IsHabitat()
	{
		return this._classType == ShopItem.ClassType.MASTERHABITAT;
	}

	public bool IsDecoration()
	{
		return this._classType == ShopItem.ClassType.MASTESRDECORATION;
	}

	/// <summary>
	/// Groups food houses, coin pots, jewel mines, evolution temples and magic temples. The
	/// breeding cave, mansion and seine facility are left out even though they share the factory
	/// view array.
	/// </summary>
	public bool IsFactory()
	{
		return this.IsFoodHouse() || this.IsCoinPot() || this.IsJewelMine() || this.IsEvolutionTemple() || this.IsMagicTemple();
	}

	public bool IsFoodHouse()
	{
		return this._classType == ShopItem.ClassType.MASTERFOODHOUSE;
	}

	public bool IsCoinPot()
	{
		return this._classType == ShopItem.ClassType.MASTERCOINPOT;
	}

	public bool IsJewelMine()
	{
		return this._classType == ShopItem.ClassType.MASTERJEWELMINE;
	}

	public bool IsExpand()
	{
		return this._classType == ShopItem.ClassType.EXPANDCONDITION;
	}

	public bool IsBreedingCave()
	{
		return this._classType == ShopItem.ClassType.MASTERBREEDINGCAVE;
	}

	public bool IsEvolutionTemple()
	{
		return this._classType == ShopItem.ClassType.MASTEREVOLUTIONTEMPLE;
	}

	public bool IsMagicTemple()
	{
		return this._classType == ShopItem.ClassType.MASTERMAGICTEMPLE;
	}

	public bool IsMelranorMansion()
	{
		return this._classType == ShopItem.ClassType.MASTERALANMANSION;
	}

	public bool IsSeineGeneration()
	{
		return this._classType == ShopItem.ClassType.MASTERSEINEGENERATION;
	}

	/// <summary>
	/// Passes when league data or its infoBase is missing; otherwise the player's leagueClassId
	/// must be at least _allowLeagueClass.
	/// </summary>
	public bool AllowLeagueClass()
	{
		bool result = true;
		if (DinosaurLib.DApiReceiverData.leagueInfo != null && DinosaurLib.DApiReceiverData.leagueInfo.infoBase != null && this._allowLeagueClass > DinosaurLib.DApiReceiverData.leagueInfo.infoBase.leagueClassId)
		{
			result = false;
		}
		return result;
	}

	public bool IsExpandNormal()
	{
		return this.GetCurrentExpandState() == ShopItem.ExpansionState.NORMAL;
	}

	public bool IsExpandProgress()
	{
		return this.GetCurrentExpandState() == ShopItem.ExpansionState.PROGRESS;
	}

	public bool IsExpandFinish()
	{
		return this.GetCurrentExpandState() == ShopItem.ExpansionState.FINISH;
	}

	public bool IsExpandComplete()
	{
		return this.GetCurrentExpandState() == ShopItem.ExpansionState.COMPLETE;
	}

	public bool IsMelranorMansionBuilding()
	{
		return this.GetCurrentMelranorMansionState() == 1;
	}

	public bool IsMelranorMansionFinish()
	{
		return this.GetCurrentMelranorMansionState() == 2;
	}

	/// <summary>
	/// Reads the status of the MelranorMansion component on the scene object's Collider child.
	/// Returns 0 for other entry types or when the object or component is absent; callers treat 1
	/// as building and 2 as finished.
	/// </summary>
	public int GetCurrentMelranorMansionState()
	{
		if (!this.IsMelranorMansion())
		{
			return 0;
		}
		int result = 0;
		if (GameObjectList.melranorMansion != null)
		{
			MelranorMansion component = GameObjectList.melranorMansion.transform.Find("Collider").GetComponent<MelranorMansion>();
			if (component != null)
			{
				result = component.cData.status;
			}
		}
		return result;
	}

	public bool IsSeineGenerationBuilding()
	{
		return this.GetCurrentSeineGenerationState() == 1;
	}

	public bool IsSeineGenerationFinish()
	{
		return this.GetCurrentSeineGenerationState() == 2;
	}

	/// <summary>
	/// Same lookup as GetCurrentMelranorMansionState, reading SeineGeneratingFacility status from
	/// the seine generation object.
	/// </summary>
	public int GetCurrentSeineGenerationState()
	{
		if (!this.IsSeineGeneration())
		{
			return 0;
		}
		int result = 0;
		if (GameObjectList.seineGeneration != null)
		{
			SeineGeneratingFacility component = GameObjectList.seineGeneration.transform.Find("Collider").GetComponent<SeineGeneratingFacility>();
			if (component != null)
			{
				result = component.cData.status;
			}
		}
		return result;
	}

	/// <summary>
	/// True once the owned count reaches the cap. Entry types that set neither value keep both at
	/// 0, and 0 &lt;= 0 makes this return true.
	/// </summary>
	public bool IsSaleLimit()
	{
		return this._limit_bunbo <= this._limit_bunshi;
	}

	public bool IsTutorialItem()
	{
		return true;
	}

	/// <summary>
	/// Regular expansions compare _no with the single expansionInfo: lower numbers are COMPLETE,
	/// higher ones NORMAL, and the current one depends on status. Status 1 reports FINISH once more
	/// than _expandTime seconds have passed since buildBeginDateTime. With _expandTime 3600, an
	/// elapsed 3601 is FINISH and exactly 3600 is PROGRESS.
	/// </summary>
	public ShopItem.ExpansionState GetCurrentExpandState()
	{
		if (!this.IsExpand())
		{
			return ShopItem.ExpansionState.NORMAL;
		}
		if (this._expansionFlag != 3)
		{
			if (this._no < DinosaurLib.DApiReceiverData.playerData.expansionInfo.no)
			{
				return ShopItem.ExpansionState.COMPLETE;
			}
			if (this._no == DinosaurLib.DApiReceiverData.playerData.expansionInfo.no)
			{
				switch (DinosaurLib.DApiReceiverData.playerData.expansionInfo.status)
				{
				case 1:
				{
					DateTime dinosaurPstTime = DinoDateTime.GetDinosaurPstTime(false);
					DateTime buildBeginDateTime = DinosaurLib.DApiReceiverData.playerData.expansionInfo.buildBeginDateTime;
					// The cast to int drops the fractional seconds of the elapsed span.
					int elapsedSeconds = (int)(dinosaurPstTime - buildBeginDateTime).TotalSeconds;
					if (this._expandTime < elapsedSeconds)
					{
						return ShopItem.ExpansionState.FINISH;
					}
					return ShopItem.ExpansionState.PROGRESS;
				}
				case 2:
					return ShopItem.ExpansionState.COMPLETE;
				default:
					return ShopItem.ExpansionState.NORMAL;
				}
			}
			else
			{
				return ShopItem.ExpansionState.NORMAL;
			}
		}
		else
		{
			// Special expansions (flag 3) read their own record at _no - 1 and apply the same
			// status rules, without comparing numbers.
			DinosaurLib.ExpansionInfo expansionInfo = DinosaurLib.DApiReceiverData.playerData.expansionSpecialData.items[this._no - 1];
			if (expansionInfo.status == 2)
			{
				return ShopItem.ExpansionState.COMPLETE;
			}
			if (expansionInfo.status == 1)
			{
				DateTime dinosaurPstTime = DinoDateTime.GetDinosaurPstTime(false);
				DateTime buildBeginDateTime = expansionInfo.buildBeginDateTime;
				int elapsedSeconds = (int)(dinosaurPstTime - buildBeginDateTime).TotalSeconds;
				if (this._expandTime < elapsedSeconds)
				{
					return ShopItem.ExpansionState.FINISH;
				}
				return ShopItem.ExpansionState.PROGRESS;
			}
			else
			{
				return ShopItem.ExpansionState.NORMAL;
			}
		}
	}

	/// <summary>
	/// Returns _price minus the player's holdings of that currency, negative when the player has
	/// more; a price of 500 with 320 coins gives 180.
	/// </summary>
	public long CurrentShortage()
	{
		if (this._buyKind != 1)
		{
			if (this._buyKind != 2)
			{
				DebugPlayMode.LogError("Error: Unknown BUYKIND : " + this._buyKind);
				return 0L;
			}
			return this._price - (long)DinosaurLib.DApiReceiverData.playerData.statusInfo.jewels;
		}
		else
		{
			return this._price - DinosaurLib.DApiReceiverData.playerData.statusInfo.coins;
		}
	}

	public bool IsStateNew()
	{
		return this._state == ShopItem.State.NEW;
	}

	public bool IsStateBestDeal()
	{
		return this._state == ShopItem.State.BEST_DEAL;
	}

	public bool IsStateGreatDeal()
	{
		return this._state == ShopItem.State.GREAT_DEAL;
	}

	public bool IsStateNormal()
	{
		return this._state == ShopItem.State.NORMAL;
	}

	public bool IsStateLock()
	{
		return this._state == ShopItem.State.LV_LOCK || this._state == ShopItem.State.AREA_LOCK;
	}

	/// <summary>
	/// Marks a NEW entry as seen by incrementing the counter InitState read, so ShopItems built
	/// later for it are no longer NEW; this object's own _state stays unchanged. Non-NEW entries
	/// and purchase items change nothing.
	/// </summary>
	public void UpdateViewManage()
	{
		if (this._state != ShopItem.State.NEW)
		{
			return;
		}
		switch (this._classType)
		{
		case ShopItem.ClassType.PURCHASEITEM:
			break;
		case ShopItem.ClassType.MASTERDINOSAUR:
			DinosaurLib.DApiReceiverData.playerData.playerViewManege.eggs[this._id - 1].referCount++;
			break;
		case ShopItem.ClassType.MASTERHABITAT:
			DinosaurLib.DApiReceiverData.playerData.playerViewManege.habitats[this._id - 1].referCount++;
			break;
		case ShopItem.ClassType.MASTESRDECORATION:
			DinosaurLib.DApiReceiverData.playerData.playerViewManege.decorations[this._id - 1].referCount++;
			break;
		case ShopItem.ClassType.MASTERBREEDINGCAVE:
		{
			int factoryIndex = 0;
			// Slot 0 is incremented for the breeding cave without checking its id.
			DinosaurLib.DApiReceiverData.playerData.playerViewManege.factory[factoryIndex]++;
			break;
		}
		case ShopItem.ClassType.EXPANDCONDITION:
			if (this._expansionFlag == 3)
			{
				DinosaurLib.DApiReceiverData.playerData.playerViewManege.expansionSpecial[this._id - 1].referCount++;
			}
			else
			{
				DinosaurLib.DApiReceiverData.playerData.playerViewManege.expansion[this._id - 1].referCount++;
			}
			break;
		case ShopItem.ClassType.MASTERFOODHOUSE:
		{
			int factoryIndex = 0;
			if (this._id == 1)
			{
				factoryIndex = 2;
			}
			else if (this._id == 2)
			{
				factoryIndex = 3;
			}
			else if (this._id == 3)
			{
				factoryIndex = 4;
			}
			else if (this._id == 4)
			{
				factoryIndex = 10;
			}
			else
			{
				if (this._id != 5)
				{
					DebugPlayMode.LogError("Error: Unknown Foodhouse id." + this._id);
					break;
				}
				factoryIndex = 13;
			}
			DinosaurLib.DApiReceiverData.playerData.playerViewManege.factory[factoryIndex]++;
			break;
		}
		case ShopItem.ClassType.MASTERCOINPOT:
		{
			int factoryIndex = 0;
			if (this._id == 1)
			{
				factoryIndex = 5;
			}
			else
			{
				if (this._id != 2)
				{
					DebugPlayMode.LogError("Error: Unknown CoinPot id." + this._id);
					break;
				}
				factoryIndex = 6;
			}
			DinosaurLib.DApiReceiverData.playerData.playerViewManege.factory[factoryIndex]++;
			break;
		}
		case ShopItem.ClassType.MASTERJEWELMINE:
		{
			int factoryIndex = 0;
			if (this._id == 1)
			{
				factoryIndex = 7;
			}
			else
			{
				if (this._id != 2)
				{
					DebugPlayMode.LogError("Error: Unknown CoinPot id." + this._id);
					break;
				}
				factoryIndex = 8;
			}
			DinosaurLib.DApiReceiverData.playerData.playerViewManege.factory[factoryIndex]++;
			break;
		}
		case ShopItem.ClassType.MASTEREVOLUTIONTEMPLE:
		{
			int factoryIndex = 9;
			DinosaurLib.DApiReceiverData.playerData.playerViewManege.factory[factoryIndex]++;
			break;
		}
		case ShopItem.ClassType.MASTERMAGICTEMPLE:
			DinosaurLib.DApiReceiverData.playerData.playerViewManege.shrines[this._id - 1].referCount++;
			break;
		case ShopItem.ClassType.MASTERALANMANSION:
		{
			int factoryIndex = 11;
			DinosaurLib.DApiReceiverData.playerData.playerViewManege.factory[factoryIndex]++;
			break;
		}
		case ShopItem.ClassType.MASTERSEINEGENERATION:
		{
			int factoryIndex = 12;
			DinosaurLib.DApiReceiverData.playerData.playerViewManege.factory[factoryIndex]++;
			break;
		}
		default:
			DebugPlayMode.LogError("Error: Unknown Type of Class = " + this._classType);
			break;
		}
	}

	/// <summary>
	/// Number of the last finished regular expansion: expansionInfo.no when its status is 2,
	/// otherwise one less, so no 4 with status 1 gives 3.
	/// </summary>
	public static int GetExpandID()
	{
		return (DinosaurLib.DApiReceiverData.playerData.expansionInfo.status == 2) ? DinosaurLib.DApiReceiverData.playerData.expansionInfo.no : (DinosaurLib.DApiReceiverData.playerData.expansionInfo.no - 1);
	}

	/// <summary>
	/// Purchase items map to the Purchase method name and every other type to MakeShopInfoDialog.
	/// </summary>
	public string GetMethodName()
	{
		ShopItem.ClassType classType = this._classType;
		if (classType == ShopItem.ClassType.PURCHASEITEM)
		{
			return ShopItem.METHOD_NAME_PURCHASE;
		}
		return ShopItem.METHOD_NAME_CREATE_INFO_DIALOG;
	}

	public void CheckTutorial()
	{
	}

	/// <summary>
	/// True only while the tutorial is at the egg-buying event.
	/// </summary>
	public bool CheckTutorialFireDragon()
	{
		bool result = false;
		if (TutorialController.InTutorialNow() && TutorialController.GetCurrentTutorialEvent() == (int)TutorialController.TutorialEvent.EVENT_BUY_EGG)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Finds the master purchase item with this id and scales it; an id not in the list returns 0.
	/// </summary>
	public static long ValueFromPlayerLv(int purchaseId, int truncation, int playerLv = -1)
	{
		long result = 0L;
		for (int i = 0; i < DinosaurLib.DApiReceiverData.masterPurchaseLists.items.Length; i++)
		{
			if (purchaseId == DinosaurLib.DApiReceiverData.masterPurchaseLists.items[i].id)
			{
				result = ShopItem.ValueFromPlayerLv(DinosaurLib.DApiReceiverData.masterPurchaseLists.items[i], truncation, playerLv);
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Scales item.amount by player level and floors to a multiple of truncation after every step;
	/// playerLv -1 means the current level, and level 1 returns the raw amount. Without a usable
	/// band table (empty, zero first entries or unequal lengths), each level above 1 multiplies by
	/// valueRate. Amount 1000, rate 1.1, truncation 100 and level 3 give 1100, then 1200.
	/// </summary>
	public static long ValueFromPlayerLv(DinosaurLib.PurchaseItem item, int truncation, int playerLv = -1)
	{
		double value = (double)item.amount;
		if (playerLv == -1)
		{
			playerLv = CalcPlayerLv.CalcLv();
		}
		if (item.valueRateLV.Length <= 0 || item.valueRateLV[0] == 0 || item.valueRateValue.Length <= 0 || item.valueRateValue[0] == 0.0 || item.valueRateLV.Length != item.valueRateValue.Length)
		{
			for (int i = 1; i < playerLv; i++)
			{
				value *= (double)item.valueRate;
				value = Math.Floor(value / (double)truncation) * (double)truncation;
			}
		}
		else
		{
			// Rate valueRateValue[j] applies to levels below valueRateLV[j + 1], and the last rate
			// to all higher levels; valueRateLV[0] is only checked for nonzero. Example: LV [1,
			// 5], values [1.1, 1.2], amount 1000, truncation 10 and level 6 give 1100, 1210 and
			// 1330 at levels 2 to 4, then 1590 and 1900 at levels 5 and 6.
			int bandEndLv = 0;
			int lv = 1;
			for (int j = 0; j < item.valueRateLV.Length; j++)
			{
				int nextBandLv;
				if (j + 1 < item.valueRateLV.Length)
				{
					nextBandLv = item.valueRateLV[j + 1];
				}
				else
				{
					nextBandLv = int.MaxValue;
				}
				bandEndLv = nextBandLv;
				// lv carries over between bands, so each band resumes where the last stopped; the
				// break leaves lv at the first level this band does not cover.
				while (lv <= playerLv)
				{
					if (lv == 1)
					{
						value = (double)item.amount;
						lv++;
					}
					else if (lv < bandEndLv)
					{
						value *= item.valueRateValue[j];
						value = Math.Floor(value / (double)truncation) * (double)truncation;
						lv++;
					}
					else
					{
						break;
					}
				}
				if (playerLv < lv)
				{
					break;
				}
			}
		}
		return (long)value;
	}

	/// <summary>
	/// Indexed by the SpritePrefix enum, so both must keep the same order and length. The {0} slot
	/// takes an id, rank or attribute id, and entries without a placeholder are used unformatted.
	/// </summary>
	public static string[] SPRITE_PREFIX = new string[]
	{
		"Card_VlsCoin{0}",
		"Card_VlsJewel{0}",
		"Card_VlsFood{0}",
		"Card_VlsEnergy{0}",
		"Card_Chr{0:D3}",
		"Card_Hbt{0}",
		"Card_Dcr{0}",
		"Card_BldFoodFarm{0}",
		"Card_BldBreedingCave",
		"Card_IconElement{0}",
		"card_icon_{0}",
		string.Empty,
		"Card_BldEvolutionTemple",
		"Card_BldSrine{0}_{1}",
		"Card_AlansHouse_1",
		"Card_VlsMagicStone{0}",
		"Card_BldSPF"
	};

	/// <summary>
	/// Indexed by the SpriteName enum in the same order.
	/// </summary>
	public static string[] SPRITE_NAME = new string[]
	{
		"Card_Exp{0}",
		"card_needcoins",
		"card_needjewels",
		"card_needprice",
		"Card_BldCoinPod{0}",
		"card_jewelmine"
	};

	/// <summary>
	/// Returned by GetCurrentExpandState.
	/// </summary>
	[Serializable]
	public enum ExpansionState
	{
		NORMAL,
		PROGRESS,
		FINISH,
		COMPLETE
	}

	[Serializable]
	public enum SaleState
	{
		NONE,
		SALE
	}

	public enum SpritePrefix
	{
		COINS,
		JEWELS,
		FOODS,
		ENERGY,
		EGGS,
		HABITATS,
		DECORATIONS,
		FOODHOUSE,
		BREEDING_CAVE,
		CARDTOPS,
		CARDICON,
		STORAGE,
		EVOLUTION_TEMPLE,
		MAGIC_TEMPLE,
		MELRANOR_MANSION,
		VLS_MAGIC_STONE,
		SEINE_GENERATION
	}

	public enum SpriteName
	{
		EXPANSION,
		COINFRAME,
		JEWELFRAME,
		PRICEFRAME,
		COINPOT,
		JEWELMINE
	}

	/// <summary>
	/// Chosen by the constructor from the record's type name; the per-type switches in
	/// InitProperty, InitState, IsPermitted and UpdateViewManage cover the same members.
	/// </summary>
	public enum ClassType
	{
		PURCHASEITEM,
		MASTERDINOSAUR,
		MASTERHABITAT,
		MASTESRDECORATION,
		MASTERFOODHOUSE,
		EXPANDCONDITION,
		MASTERCOINPOT,
		MASTERJEWELMINE,
		MASTERBREEDINGCAVE,
		MASTEREVOLUTIONTEMPLE,
		MASTERMAGICTEMPLE,
		MASTERALANMANSION,
		MASTERSEINEGENERATION
	}

	/// <summary>
	/// Set by InitState. LV_LOCK and AREA_LOCK both count as locked in IsStateLock, and the deal
	/// states arise only for purchase items.
	/// </summary>
	[Serializable]
	public enum State
	{
		NORMAL,
		NEW,
		LV_LOCK,
		AREA_LOCK,
		BEST_DEAL,
		GREAT_DEAL
	}
}

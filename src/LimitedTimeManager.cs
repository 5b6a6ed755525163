/*
 * Holds static purchase-offer state built from master data in DApiReceiverData and decides which
 * starter pack or limited discount a player may see. InitMasterStarterPackPriceInfo must run
 * before the starter-pack lookups, which return null until it fills _masterStarterPackItemInfos,
 * and InitMasterLimitedDiscountPriceInfo fills the fixed limited-discount table. GetPackPriceInfo
 * and IsEnableStarterPack combine country, OS, tutorial, level, purchase count and time-window
 * checks, several of which read or create per-pack entries in the player's starterPackStatuses
 * dictionary. GetEnableLimitedDiscountInfo separately checks master limited discounts against
 * billing history and time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DinosaurLib;

public class LimitedTimeManager : MonoBehaviour
{
	/// <summary>
	/// Formatted with i + 1, so the five table slots get product ids dd_limited1 through
	/// dd_limited5.
	/// </summary>
	public const string LIMITED_DISCOUNT_PACK_PRODUCT_ID_BASE = "dd_limited{0}";

	/// <summary>
	/// masterID of the first fixed limited-discount slot; slot i gets this plus i, giving 102 to
	/// 106.
	/// </summary>
	public const int LimiedDiscountPackMasterBaseID = 102;

	public const int LimiedDiscountPackCount = 5;

	/// <summary>
	/// Written and read only through SetDiscountPackDiscountInfo and GetDiscountPackDiscountInfo;
	/// null until set.
	/// </summary>
	private static MasterLimitedDiscountInfo selectedDiscountPackDiscountInfo;

	// 各商品値段格納用
	public static MasterLimitedDiscountPriceInfo[] _masterLimitedDiscountPriceInfo;

	/// <summary>
	/// Combining rule read from MasterLimitedDiscountInfo.type: OR needs the price or the count
	/// condition, AND needs both, and any other value never qualifies.
	/// </summary>
	public enum Type
	{
		OR = 1,
		AND = 2
	}

	public class MasterLimitedDiscountPriceInfo
	{
		public int masterID { get; set; }
		public float price { get; set; }
		public string productId { get; set; }
		public string name { get; set; }
		public bool sellFlag { get; set; }
		public bool isAvailableCountry { get; set; }
		public string[] originalData { get; set; }
	}

	/// <summary>
	/// Flattened starter-pack row; the Available amounts come from the purchase item's aValue and
	/// the required fields from its appearanceCondition array.
	/// </summary>
	public class StarterPackItemInfo
	{
		public MasterLimitedDiscountPriceInfo discountPrice { get; set; }
		public int AvailableCoin { get; set; }
		public int AvailableJewel { get; set; }
		public int AvailableFood { get; set; }
		public int AvailbaleEgg { get; set; }
		public int os { get; set; }
		public int uiKind { get; set; }
		public int countMin { get; set; }
		public int remainTime { get; set; }
		public bool needsTutorialEnd { get; set; }
		public int requiredLevel { get; set; }
		public int requiredTimeFromTutorialEnd { get; set; }
		public int requiredTimeFromTutorialEndToEndSec { get; set; }
	}

	/// <summary>
	/// Starter-pack rows in os, order, id sort order; stays null when master data has no StartPack
	/// items.
	/// </summary>
	public static StarterPackItemInfo[] _masterStarterPackItemInfos;

	/// <summary>
	/// Counts StartPack items so the row array can be sized exactly before it is filled.
	/// </summary>
	public static int CalMasterStarterPackPriceCount()
	{
		PurchaseItem[] masterItemDatas = DApiReceiverData.masterPurchaseLists.items;
		int count = 0;

		foreach(PurchaseItem item in masterItemDatas)
		{
			// 5148対応
			if(item.appkind == (int) PurchaseKind.StartPack)
			{
				count++;
			}
		}
		return count;
	}

	public static void InitMasterStarterPackPriceInfo()
	{
		// 各商品値段情報取得
		int cnt = CalMasterStarterPackPriceCount();
		if(cnt == 0)
		{
			return;
		}
		_masterStarterPackItemInfos = new StarterPackItemInfo[cnt];

		// Sorts all items by zero-padded os, then order, then zero-padded id; padding makes string
		// order match numeric order for values that fit, e.g. os 2 becomes "02" and sorts before
		// "10".
		var res = DApiReceiverData.masterPurchaseLists.items.OrderBy(x => string.Format("{0:D2}", x.os))
			.ThenBy(x => x.order)	// ORDERと組み合わせたソート
			.ThenBy(x => string.Format ("{0:D9}", x.id)).Select(x => x);
			
		int array_number = 0;
		foreach (PurchaseItem priceData in res)
		{
			// A row object is built for every item, but only StartPack items are stored, so
			// array_number ends at exactly cnt.
			StarterPackItemInfo item = new StarterPackItemInfo();
			item.discountPrice = new MasterLimitedDiscountPriceInfo();
			if(priceData.appkind == (int) PurchaseKind.StartPack)
			{
				item.discountPrice.masterID = priceData.id;
				item.discountPrice.price = priceData.price;
				item.discountPrice.productId = priceData.productID;
				item.discountPrice.name = priceData.name;
				// aValue must hold at least four comma-separated integers in the order coin,
				// jewel, food, egg, e.g. "100,5,0,1"; fewer parts or non-numeric text makes this
				// throw.
				string[] values = priceData.aValue.Split(',');
				item.AvailableCoin = int.Parse(values[0]);
				item.AvailableJewel = int.Parse(values[1]);
				item.AvailableFood = int.Parse(values[2]);
				item.AvailbaleEgg = int.Parse(values[3]);
				// Only sellFlag 1 marks the pack as on sale; any other value leaves the default
				// false.
				if(priceData.sellFlag == 1){
					item.discountPrice.sellFlag = true;
				}
				item.os = priceData.os;
				item.discountPrice.isAvailableCountry = IsAvailableCountryForPurchaseItem(priceData);
				item.uiKind = priceData.uiKind;
				item.countMin = priceData.countMin;
				item.remainTime = priceData.remainTime;
				// appearanceCondition needs at least three entries: tutorial-end flag (1 means
				// required), minimum player level, and seconds after tutorial end before the pack
				// can appear.
				item.needsTutorialEnd = (priceData.appearanceCondition[0] == 1) ? true : false;
				item.requiredLevel = priceData.appearanceCondition[1];
				item.requiredTimeFromTutorialEnd = priceData.appearanceCondition[2];
				// The optional fourth entry is the upper bound on seconds since tutorial end; when
				// absent it stays 0, so IsInPurchasePeriodForStarterPack rejects the pack for any
				// non-negative elapsed time.
				item.requiredTimeFromTutorialEndToEndSec = 0;
				if(4 <= priceData.appearanceCondition.Length)
				{
					item.requiredTimeFromTutorialEndToEndSec = priceData.appearanceCondition[3];
				}
				item.discountPrice.originalData = priceData.originalData;
				_masterStarterPackItemInfos[array_number] = item;
				array_number++;
			}
		}
	}

	/// <summary>
	/// Rules on localCountryCode: empty allows every country, "!XX" allows all but XX, and
	/// otherwise a comma list must contain the device's code, e.g. "JP,US" rejects a device
	/// reporting "GB".
	/// </summary>
	public static bool IsAvailableCountryForPurchaseItem(PurchaseItem item)
	{
		if(string.Empty == item.localCountryCode) return true;
		
		string localCountryCode = PlatformManager.GetLocalCountryCode();
		if(item.localCountryCode.StartsWith("!"))
		{
			if(localCountryCode == item.localCountryCode.Substring(1)) return false;
			
		}else
		{
			string[] localCountryCodes = item.localCountryCode.Split(',');
			if(-1 == System.Array.IndexOf(localCountryCodes, localCountryCode)) return false;
		}
		return true;
	}

	/// <summary>
	/// Counts statuses with hasPurchased set; a missing dictionary counts as zero.
	/// </summary>
	public static int StarterPackPurchasedCount()
	{
		int count = 0;
		if (null != DApiReceiverData.playerData.starterPackStatuses)
		{
			foreach (KeyValuePair<string,StarterPackStatus> pair in DApiReceiverData.playerData.starterPackStatuses)
			{
				count += (pair.Value.hasPurchased) ? 1 : 0;
			}
		}
		return count;
	}

	/// <summary>
	/// Returns the first row in sort order that passes every check, so row order decides between
	/// several eligible packs; null when none qualifies or the table is not built.
	/// </summary>
	public static StarterPackItemInfo GetPackPriceInfo()
	{
		StarterPackItemInfo rt = null;
		if(_masterStarterPackItemInfos == null)
		{
			return null;
		}

		// Taken once before the loop and used by the countMin rule below.
		var count = LimitedTimeManager.StarterPackPurchasedCount();
		
		for(int array_number = 0; array_number < _masterStarterPackItemInfos.Length; array_number++)
		{
			if(_masterStarterPackItemInfos[array_number].discountPrice.isAvailableCountry)
			{
				if(_masterStarterPackItemInfos[array_number].discountPrice.sellFlag)
				{
					// Accepts rows for the current device's OS or for the BOTH value.
					if(_masterStarterPackItemInfos[array_number].os == Util.osJudgment() || _masterStarterPackItemInfos[array_number].os == (int) PurchaseItem.OS_TYPE.BOTH)
					{
						if (_masterStarterPackItemInfos[array_number].needsTutorialEnd && TutorialController.InTutorialNow())
						{
							continue;
						}

						// This check and the period check both go through GetStarterPackStatus,
						// which inserts a status entry for this masterID if none exists.
						if (LimitedTimeManager.IsStarterPackPurchased(_masterStarterPackItemInfos[array_number]))
						{
							continue;
						}
						
						if (!IsInPurchasePeriodForStarterPack(_masterStarterPackItemInfos[array_number]))
						{
							continue;
						}

						if (_masterStarterPackItemInfos[array_number].requiredLevel > CalcPlayerLv.CalcLv())
						{
							continue;
						}

						// countMin 0 offers the row only while no starter pack has been bought;
						// otherwise at least countMin must be bought, e.g. countMin 2 with count 1
						// skips the row.
						if (_masterStarterPackItemInfos[array_number].countMin == 0)
						{
							if (count != 0)
							{
								continue;	
							}
						}
						else
						{
							if (count < _masterStarterPackItemInfos[array_number].countMin)
							{
								continue;
							}
						}

						rt = _masterStarterPackItemInfos[array_number];
						break;
					}
				}
			}
		}
		return rt;
	}

	/// <summary>
	/// Linear scan without early exit, so with duplicate masterIDs the last match is returned; null
	/// if none matches or the table is not built.
	/// </summary>
	public static StarterPackItemInfo GetStarterPackDiscountPriceInfo(int id)
	{
		// idが渡されてた時はそのIDに適切した情報を返す
		StarterPackItemInfo rt = null;
		if(_masterStarterPackItemInfos == null)
		{
			return null;
		}
		for(int array_number = 0; array_number < _masterStarterPackItemInfos.Length; array_number++)
		{
			if(_masterStarterPackItemInfos[array_number].discountPrice.masterID == id)
			{
				rt = _masterStarterPackItemInfos[array_number];
			}
		}
		return rt;
	}

	/// <summary>
	/// Same scan as the id lookup but keyed on productId; the last match wins.
	/// </summary>
	public static StarterPackItemInfo GetStarterPackDiscountPriceInfoFromProductId(string productId)
	{
		// product_idが渡されてた時はそのproduct_idに適切した情報を返す
		StarterPackItemInfo rt = null;
		if(_masterStarterPackItemInfos == null)
		{
			return null;
		}
		for(int array_number = 0; array_number < _masterStarterPackItemInfos.Length; array_number++)
		{
			if(_masterStarterPackItemInfos[array_number].discountPrice.productId == productId)
			{
				rt = _masterStarterPackItemInfos[array_number];
			}
		}
		return rt;
	}

	/// <summary>
	/// Rebuilds the table from scratch with price 0 in each slot, so a repeated call discards
	/// earlier entries.
	/// </summary>
	public static void InitMasterLimitedDiscountPriceInfo()
	{
		// 各商品値段情報取得
		_masterLimitedDiscountPriceInfo = new MasterLimitedDiscountPriceInfo[LimiedDiscountPackCount];

		for(int i = 0; i < _masterLimitedDiscountPriceInfo.Length; i++)
		{
			MasterLimitedDiscountPriceInfo item = new MasterLimitedDiscountPriceInfo();
			item.masterID = LimiedDiscountPackMasterBaseID + i;
			item.price = 0;
			item.productId = string.Format(LIMITED_DISCOUNT_PACK_PRODUCT_ID_BASE, i + 1);
			_masterLimitedDiscountPriceInfo[i] = item;
		}
	}

	/// <summary>
	/// The last matching slot wins; null if no slot matches or the table is not built.
	/// </summary>
	public static MasterLimitedDiscountPriceInfo GetLimitedDiscountPriceInfo(int masterID)
	{
		// idが渡されてた時はそのIDに適切した情報を返す
		MasterLimitedDiscountPriceInfo rt = null;
		if(_masterLimitedDiscountPriceInfo == null)
		{
			return null;
		}
		for(int array_number = 0; array_number < _masterLimitedDiscountPriceInfo.Length; array_number++)
		{
			if(_masterLimitedDiscountPriceInfo[array_number].masterID == masterID)
			{
				rt = _masterLimitedDiscountPriceInfo[array_number];
			}
		}
		return rt;
	}

	/// <summary>
	/// Same as GetLimitedDiscountPriceInfo but keyed on productId.
	/// </summary>
	public static MasterLimitedDiscountPriceInfo GetLimitedDiscountPriceInfoFromProductId(string productId)
	{
		// product_idが渡されてた時はそのproduct_idに適切した情報を返す
		MasterLimitedDiscountPriceInfo rt = null;
		if(_masterLimitedDiscountPriceInfo == null)
		{
			return null;
		}
		for(int array_number = 0; array_number < _masterLimitedDiscountPriceInfo.Length; array_number++)
		{
			if(_masterLimitedDiscountPriceInfo[array_number].productId == productId)
			{
				rt = _masterLimitedDiscountPriceInfo[array_number];
			}
		}
		return rt;
	}

	/// <summary>
	/// True when any slot carries this productId; false also before the table is built.
	/// </summary>
	public static bool IsLimitedDiscount(string productId)
	{
		bool rt = false;
		if(_masterLimitedDiscountPriceInfo != null)
		{
			for(int array_number = 0; array_number < _masterLimitedDiscountPriceInfo.Length; array_number++)
			{
				MasterLimitedDiscountPriceInfo item = _masterLimitedDiscountPriceInfo[array_number];
				if (item.productId == productId)
				{
					rt = true;
					break;
				}
			}
		}
		return rt;
	}

	/// <summary>
	/// 現在挑戦できる限定割引情報の取得
	/// </summary>
	/// <remarks>表示条件を満たしている限定割引情報を取得する。
	/// 複数取得できた場合はmasterIDが一番大きいものが表示される</remarks>
	public static MasterLimitedDiscountInfo GetEnableLimitedDiscountInfo()
	{
		// Highest qualifying masterID so far; starting at 0 means entries with masterID 0 or below
		// can never be picked.
		MasterLimitedDiscountInfo rt = null;
		int masterIDMax = 0;
		if(DApiReceiverData.masterLimitedDiscountInfos != null)
		{
			
			for(int i = 0; i < DApiReceiverData.masterLimitedDiscountInfos.Length; i++)
			{
				MasterLimitedDiscountInfo item = DApiReceiverData.masterLimitedDiscountInfos[i];
				// An entry whose id appears in the player's billing list is skipped.
				bool alreadyBilling = false;
				if (DApiReceiverData.playerData.discountPackDiscountBillingLists != null)
				{
					// 購入済みかどうか
					foreach(var billingLists in DApiReceiverData.playerData.discountPackDiscountBillingLists)
					{
						if (billingLists == item.id) 
						{
							alreadyBilling = true;
							break;
						}
					}
				}
				// Next, a positive tutorialElapsedSec requires a finished tutorial and at least
				// that many seconds since it ended; zero or less skips this check.
				if(alreadyBilling) continue;

				// 時間条件確認(チュートリアル終了経過時間)
				if(0 < item.tutorialElapsedSec)
				{
					// 未終了如何
					if(DApiReceiverData.playerData.tutorialEnd != 1)
					{
						DebugPlayMode.Log("[DD-2003]チュートリアルが終了していないので除外");
						continue;
					}

					// 経過時間チェック
					if(GetPstTimeFromEndTutorial() < item.tutorialElapsedSec)
					{
						DebugPlayMode.Log("[DD-2003]チュートリアルの時間を経過していないので除外");
						continue;
					}
				}
				
				// 時間条件確認(通常時間チェック)
				long currentPstTime = (long)(DinoDateTime.GetDinosaurPstTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
				// Current PST time as Unix seconds must lie strictly between startTime and
				// endTime; equality at either end excludes the entry.
				if(currentPstTime <= item.startTime || item.endTime <= currentPstTime)
				{
					continue;
				}

				// IDが現在確認中のものより大きくなければならない
				if(item.masterID <= masterIDMax)
				{
					// On equal masterIDs the earlier entry is kept, because a later one is
					// rejected here.
					continue;
				}
				
				// 購入可能性のチェック
				if(0 < item.availableEgg)
				{
					// availableEgg is passed as a dragon id; the entry survives only if that
					// dragon's jewel price falls inside a configured product band.
					if(CheckShopDragonSellJewel(item.availableEgg))
					{
						DebugPlayMode.Log (string.Format("[DD-2147]整合性あり id:{0}, {1}", item.id, item.availableEgg));
					}
					else
					{
						DebugPlayMode.Log (string.Format("[DD-2147]整合性なしのため除外 id:{0}, {1}", item.id, item.availableEgg));
						continue;
					}
				}
				
				// 購入回数条件確認
				bool checkCountCondition = false;
				// Count rule on billingCnt: both bounds 0 requires no past billing, and a zero
				// bound is otherwise open, e.g. countMin 2, countMax 0 accepts billingCnt 3, while
				// countMin 2, countMax 5 rejects 6.
				if(item.countMin == 0 && item.countMax == 0 && DApiReceiverData.billingCnt == 0)
				{
					checkCountCondition = true;
				}
				else if(item.countMin != 0 && item.countMax != 0 && item.countMin <= DApiReceiverData.billingCnt && DApiReceiverData.billingCnt <= item.countMax)
				{
					checkCountCondition = true;
				}
				else if(item.countMin != 0 && item.countMax == 0 && item.countMin <= DApiReceiverData.billingCnt)
				{
					checkCountCondition = true;
				}
				else if(item.countMin == 0 && item.countMax != 0 && DApiReceiverData.billingCnt <= item.countMax)
				{
					checkCountCondition = true;
				}
				
				// 課金金額条件確認
				bool checkPriceCondition = false;
				// Price rule on billingTotalPrice mirrors the count rule, except that both bounds
				// 0 pass only for AND entries; for an OR entry without price bounds the count rule
				// alone decides.
				if(item.priceMin == 0 && item.priceMax == 0 && item.type == ((int)Type.AND))
				{
					checkPriceCondition = true;
				}
				else if(item.priceMin != 0 && item.priceMax != 0 && item.priceMin <= DApiReceiverData.billingTotalPrice && DApiReceiverData.billingTotalPrice <= item.priceMax)
				{
					checkPriceCondition = true;
				}
				else if(item.priceMin != 0 && item.priceMax == 0 && item.priceMin <= DApiReceiverData.billingTotalPrice)
				{
					checkPriceCondition = true;
				}
				else if(item.priceMin == 0 && item.priceMax != 0 && DApiReceiverData.billingTotalPrice <= item.priceMax)
				{
					checkPriceCondition = true;
				}
				
				// Each passing entry replaces the current result, so after the loop rt is the
				// qualifying entry with the largest masterID, or null.
				if((item.type == ((int) Type.OR)    && (checkPriceCondition || checkCountCondition))
				|| (item.type == ((int) Type.AND) && (checkPriceCondition && checkCountCondition)))
				{
					rt = DApiReceiverData.masterLimitedDiscountInfos[i];
					masterIDMax = item.masterID;
				}
			}
		}
		
		return rt;
	}

	/// <summary>
	/// 限定割引情報(現在ポップアップ用)の設定
	/// </summary>
	/// <remarks>ガチャルームに入る直前に最初に表示するポップアップの限定割引情報をセットする</remarks>
	public static void SetDiscountPackDiscountInfo(MasterLimitedDiscountInfo info)
	{
		selectedDiscountPackDiscountInfo = info;
	}

	/// <summary>
	/// 限定割引情報(現在ポップアップ用)の取得
	/// </summary>
	public static MasterLimitedDiscountInfo GetDiscountPackDiscountInfo()
	{
		return selectedDiscountPackDiscountInfo;
	}

	/// <summary>
	/// ３倍叩き売りに使うオリジナル金額の算出。
	/// </summary>
	/// <returns>The original.</returns>
	/// <param name="value">Value.</param>
	public static float CalOriginalprice(float value)
	{
		// Picks the cheapest JEWELS-category price strictly above value, e.g. prices 1.99, 4.99,
		// 9.99 with value 4.99 give 9.99; if none is higher, value itself is returned.
		float rt = value;
		var item = DApiReceiverData.masterPurchaseLists.items.Where(p => p.buyKind == ((int) ShopCategory.JEWELS)).OrderBy(p => p.price);
		foreach(var temp in item)
		{
			if(temp.price > value)
			{
				rt = temp.price;
				break;
			}
		}
		return rt;
	}

	/// <summary>
	/// 指定したproductIDの商品の値段を返す。
	/// </summary>
	/// <returns>The product price.</returns>
	/// <param name="productId">Product identifier.</param>
	public static float GetProductPrice(string productId)
	{
		// At least one item must have this productID, otherwise item[0] throws; ordering by the
		// same key keeps source order, so the first matching item's price is used.
		var item =DApiReceiverData.masterPurchaseLists.items.Where(rec=>rec.productID==productId).OrderBy (rec => rec.productID).ToArray();
		return item[0].price;
	}

	/// <summary>
	/// Seconds since tutorial end must be at least requiredTimeFromTutorialEnd, below
	/// requiredTimeFromTutorialEndToEndSec and at most requiredTimeFromTutorialEnd + remainTime;
	/// e.g. 3600, 86400 and 7200 accept 5000 but reject 11000.
	/// </summary>
	public static bool IsInPurchasePeriodForStarterPack(StarterPackItemInfo item)
	{
		bool periodOk = true;
		double nowPstToTutorialEnd = GetPstTimeFromEndTutorial();
		var starterPackStatus = GetStarterPackStatus(item);

		if(nowPstToTutorialEnd >= item.requiredTimeFromTutorialEnd && nowPstToTutorialEnd < item.requiredTimeFromTutorialEndToEndSec)
		{
			int periodStart = item.requiredTimeFromTutorialEnd;
			int periodEnd = periodStart + item.remainTime;

			if(nowPstToTutorialEnd < periodStart || periodEnd < nowPstToTutorialEnd)
			{
				periodOk = false;
			}

		}
		else
		{
			periodOk = false;
		}

		return periodOk;
	}

	/// <summary>
	/// Lazily creates the player's status dictionary and an entry keyed by masterID as a string, so
	/// lookups through here can add entries for packs never bought.
	/// </summary>
	public static StarterPackStatus GetStarterPackStatus(StarterPackItemInfo item)
	{
		if (null == DApiReceiverData.playerData.starterPackStatuses)
		{
			DApiReceiverData.playerData.starterPackStatuses = new Dictionary<string, StarterPackStatus>();
		}

		if(!DApiReceiverData.playerData.starterPackStatuses.ContainsKey(item.discountPrice.masterID.ToString()))
		{
			DApiReceiverData.playerData.starterPackStatuses[item.discountPrice.masterID.ToString()] = new StarterPackStatus();
		}

		return DApiReceiverData.playerData.starterPackStatuses[item.discountPrice.masterID.ToString()];
	}

	/// <summary>
	/// Seconds left until requiredTimeFromTutorialEnd + remainTime, floored at 0; e.g. 3600 + 7200
	/// with 5000 elapsed gives 5800.
	/// </summary>
	public static int GetStartPackRemainingTimeLeft(StarterPackItemInfo item)
	{
		
		int remainTime, periodEnd;
		var nowPstToTutorialEnd = GetPstTimeFromEndTutorial(); 
		var starterPackStatus = GetStarterPackStatus(item);
		remainTime = item.requiredTimeFromTutorialEnd;
		periodEnd = remainTime + item.remainTime;

		int timeLeft = periodEnd - (int)nowPstToTutorialEnd;
		
		return timeLeft < 0 ? 0 : timeLeft;
	}

	/// <summary>
	/// A null item short-circuits to false before any status lookup.
	/// </summary>
	public static bool IsEnableStarterPack(StarterPackItemInfo item)
	{
		return item != null && LimitedTimeManager.IsInPurchasePeriodForStarterPack(item) && !TutorialController.InTutorialNow() && CurrentPlayer.IsPlayer() && !IsStarterPackPurchased(item);
	}

	/// <summary>
	/// チュートリアル終了からの経過時間（PST）
	/// </summary>
	public static double GetPstTimeFromEndTutorial()
	{
		// Negative when tutorialEndeTime lies after the current PST time.
		return (DinoDateTime.GetDinosaurPstTime() - DApiReceiverData.playerData.tutorialEndeTime).TotalSeconds;
	}	

	public static bool IsStarterPackPurchased(StarterPackItemInfo item)
	{
		var starterPackStatus = GetStarterPackStatus(item);
		return starterPackStatus.hasPurchased;
	}

	/// <summary>
	/// Returns true as soon as any stored status has hasPurchased set; null entries are skipped.
	/// </summary>
	public static bool IsAllCheckStarterPackPurchased()
	{
		bool flag = false;
		if (null != DApiReceiverData.playerData.starterPackStatuses)
		{
			foreach (string key in DApiReceiverData.playerData.starterPackStatuses.Keys)
			{
				var status = DApiReceiverData.playerData.starterPackStatuses[ key ];
				if (status != null && status.hasPurchased)
				{
					flag = true;
					break;
				}
			}
		}

		return flag;
	}

	public static int GetJewelPackRemainingTimeLeft(MasterJewelPack item)
	{
		
		int playerActiveTimeCount = (int) (DinoDateTime.GetDinosaurPstTime() - DApiReceiverData.playerData.tutorialEndeTime).TotalSeconds;
		
		int activeTime= item.activeTime + 259200;
		
		// Result is activeTime + 259200 minus elapsed seconds and is returned only when it lies in
		// 1..259200, else 0; e.g. activeTime 100 with 200 elapsed gives 259100, while 50 elapsed
		// gives 259250, over the cap, so 0.
		int limitTimeCount = activeTime - playerActiveTimeCount;
		if(limitTimeCount > 259200)
		{
			return 0;
		}
		
		if(limitTimeCount <= 0)
		{
			return 0;
		}
		
		return limitTimeCount;
	}
	
	#region ショップ購入ダイヤ数帯商品販売設定

	/// <summary>
	/// 指定されたドラゴンIDに対し、ショップ購入ダイヤ数帯商品が紐づいているかを判定
	/// </summary>
	public static bool CheckShopDragonSellJewel(int dragonId)
	{
		bool result = false;
		
		string productId = GetShopDragonProductId(dragonId);
		if(0 < productId.Length)
		{
			result = true;
		}
		
		return result;
	}

	/// <summary>
	/// 指定されたドラゴンIDに対するProduct IDを取得
	/// </summary>
	public static string GetShopDragonProductId(int dragonId)
	{
		string productId = string.Empty;
		if(DApiReceiverData.masterPurchaseDragonJewelAndProductIds != null
		&& (0 < DApiReceiverData.masterPurchaseDragonJewelAndProductIds.Length))
		{
            DinosaurLib.MasterDinosaur masterDinosaur = Dinosaur.GetMasterData(dragonId);
			int jewelsToBuy = masterDinosaur.jewelsToBuy;
			foreach(MasterPurchaseDragonJewelAndProductId d in DApiReceiverData.masterPurchaseDragonJewelAndProductIds)
			{
				int min = d.shopDragonSellJewelMin;
				int max = d.shopDragonSellJewelMax;
				if(min <= jewelsToBuy && jewelsToBuy <= max)
				{
					productId = d.productID;
					break;
				}
			}
		}
		return productId;
	}

	#endregion
}

/*
 * Builds the shop item list for one category tab from master data in DApiReceiverData and keeps
 * only items whose IsPermitted check passes. The constructor fills and orders _sortedItemList
 * once. HABITAT and VALUES take id order and then re-sort by priority, level and clear area. EGG
 * and BUILDING, and every other known tab, split items into new, normal and locked groups, each
 * ordered its own way. The two GetSortedList overloads then filter that cached order by an
 * attribute or value type without reordering it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DinosaurLib;
using UnityEngine.UI;

/// <summary>
/// Each instance serves one tab, and its lists are filled only by the constructor's call to
/// InitList.
/// </summary>
public class ItemController
{
	/// <summary>
	/// shop page category 
	/// </summary>
	private CategoryTab.TAB _pageCategory;
	/// <summary>
	/// Holds all permitted items in the order the master arrays give them. InitValuesList and the
	/// sort helpers reorder it in place.
	/// </summary>
	private List <ShopItem> _itemList ;
	/// <summary>
	/// Both GetSortedList overloads read this order. The Init methods append to it, so it must
	/// start empty.
	/// </summary>
	private List <ShopItem> _sortedItemList ;

	/// <summary>
	/// Init the specified pageCategory.
	/// </summary>
	/// <param name="pageCategory">Page category.</param>
	public ItemController (CategoryTab.TAB pageCategory)
	{
		_pageCategory = pageCategory;
		_itemList = new List <ShopItem>();
		_sortedItemList = new List <ShopItem>();
		InitList();
	}

	/// <summary>
	/// Init item list. 
	/// </summary>
	private void InitList ()
	{
        // Stays null only on the default branch, which returns before the loop reads it.
        object[] temp = null;
		switch (_pageCategory) {
			case CategoryTab.TAB.VALUES:
			temp = DApiReceiverData.masterPurchaseLists.items;
                break;
            
            case CategoryTab.TAB.EGG:
				temp = DApiReceiverData.dinosaurMasters;
                break;
            
            case CategoryTab.TAB.HABITAT:
			temp = DApiReceiverData.masterHabitatLists;
                break;
            case CategoryTab.TAB.DECOR:
			temp = DApiReceiverData.masterDecorationLists;
                break;
            
            case CategoryTab.TAB.BUILDING:
			// Joins six master arrays end to end. Each Array.Copy starts at the summed lengths of
			// the arrays before it, so with 3 food houses and 2 coin pots, jewel mines begin at
			// index 5.
			temp = new object[
				DApiReceiverData.masterFoodHouseLists.Length
				+ DApiReceiverData.masterCoinPotLists.Length
				+ DApiReceiverData.masterJewelMineLists.Length
				+ DApiReceiverData.masterBreedingCaves.Length
				+ DApiReceiverData.masterEvolutionTemples.Length
				+ DApiReceiverData.masterMagicTemples.Length
				];
			Array.Copy (DApiReceiverData.masterFoodHouseLists, 0, temp, 0, DApiReceiverData.masterFoodHouseLists.Length);
			
			Array.Copy (DApiReceiverData.masterCoinPotLists, 0, temp, DApiReceiverData.masterFoodHouseLists.Length, DApiReceiverData.masterCoinPotLists.Length);
				
			Array.Copy (DApiReceiverData.masterJewelMineLists, 0, temp, DApiReceiverData.masterFoodHouseLists.Length + DApiReceiverData.masterCoinPotLists.Length, DApiReceiverData.masterJewelMineLists.Length);
			Array.Copy (DApiReceiverData.masterBreedingCaves, 0, temp, DApiReceiverData.masterFoodHouseLists.Length	+ DApiReceiverData.masterCoinPotLists.Length	+ DApiReceiverData.masterJewelMineLists.Length, DApiReceiverData.masterBreedingCaves.Length);
			Array.Copy (DApiReceiverData.masterEvolutionTemples, 0, temp, DApiReceiverData.masterFoodHouseLists.Length + DApiReceiverData.masterCoinPotLists.Length + DApiReceiverData.masterJewelMineLists.Length + DApiReceiverData.masterBreedingCaves.Length, DApiReceiverData.masterEvolutionTemples.Length);
			Array.Copy (DApiReceiverData.masterMagicTemples, 0, temp, DApiReceiverData.masterFoodHouseLists.Length + DApiReceiverData.masterCoinPotLists.Length + DApiReceiverData.masterJewelMineLists.Length + DApiReceiverData.masterBreedingCaves.Length + DApiReceiverData.masterEvolutionTemples.Length, DApiReceiverData.masterMagicTemples.Length);
                break;

            case CategoryTab.TAB.EXPAND:
			// Joins the expand conditions, then the special expand conditions, then the two
			// remaining arrays. Offsets are summed the same way as for BUILDING.
			temp = new object[
					DApiReceiverData.masterExpands.expandConditions.Length
					+ DApiReceiverData.masterExpandSpecials.expandConditions.Length
					+ DApiReceiverData.masterMelranorMansions.Length
					+ DApiReceiverData.masterSeinegenerations.Length
					];
				Array.Copy (DApiReceiverData.masterExpands.expandConditions, 0, temp, 0, DApiReceiverData.masterExpands.expandConditions.Length);
				Array.Copy (DApiReceiverData.masterExpandSpecials.expandConditions, 0, temp, DApiReceiverData.masterExpands.expandConditions.Length, DApiReceiverData.masterExpandSpecials.expandConditions.Length);
				Array.Copy (DApiReceiverData.masterMelranorMansions, 0, temp, DApiReceiverData.masterExpands.expandConditions.Length + DApiReceiverData.masterExpandSpecials.expandConditions.Length, DApiReceiverData.masterMelranorMansions.Length);
				Array.Copy (DApiReceiverData.masterSeinegenerations, 0, temp, DApiReceiverData.masterExpands.expandConditions.Length + DApiReceiverData.masterExpandSpecials.expandConditions.Length + DApiReceiverData.masterMelranorMansions.Length, DApiReceiverData.masterSeinegenerations.Length);
                break;
                
            default:
                // An unknown tab logs and returns early, leaving both lists empty.
                DebugPlayMode.LogError("Category Not Found."+ _pageCategory );
                return;
        }

        foreach(object data in temp)
        {
			// Each raw master record is wrapped, and items failing IsPermitted never reach either
			// list.
			ShopItem si = new ShopItem(data);
            if (si.IsPermitted())
            {
                _itemList.Add(si);
			}
        }


		// HABITAT and VALUES first take id order and then re-sort by priority. LINQ ordering is
		// stable, so id order only decides ties of equal priority, level and clear area.
		switch (_pageCategory) {
		case CategoryTab.TAB.HABITAT:
		case CategoryTab.TAB.VALUES:
			InitValuesList ();
			_sortedItemList = SortBYPriority(_sortedItemList);
			break;
		case CategoryTab.TAB.EGG:
		case CategoryTab.TAB.BUILDING:
			InitEggsList ();
			break;
		default:
			InitDefaultList ();
			_sortedItemList = SortBYPriority(_sortedItemList);
			break;
		}

	}

	/// <summary>
	/// Returns a new list and leaves the input order as it was. Priority sorts ascending. Level and
	/// clear area are compared as three-digit zero-padded text, which matches numeric order for
	/// values 0 to 999, e.g. 7 becomes "007" and sorts before 12 as "012".
	/// </summary>
	private List <ShopItem> SortBYPriority(List <ShopItem> shopItems) {
		List <ShopItem> sortList =  new List<ShopItem> ();
	
		IEnumerable<ShopItem> items = from x in shopItems
			orderby x._priority, string.Format ("{0:000}", x._level), string.Format ("{0:000}", x._clearAreaId)
			select x;

		foreach (ShopItem si in  items) {
			sortList.Add (si);
		}
		return  sortList;
	}


	/// <summary>
	/// Inits the values list.
	/// </summary>
	public void InitValuesList ()
	{
		// The sort reorders _itemList itself.
		_itemList.Sort(	delegate (ShopItem si1, ShopItem si2) { 
			return si1._id - si2._id; 
		});
		// Appends the id-ordered items to the still-empty display list.
		foreach (ShopItem  si in _itemList) {
			_sortedItemList.Add (si);
		}
	}

	/// <summary>
	/// set the eggs list.
	/// </summary>
	public void InitEggsList ()
	{
		List <ShopItem> itemList_new = new List <ShopItem> ();
		List <ShopItem> itemList_normal = new List <ShopItem> ();
		List <ShopItem> itemList_locked = new List <ShopItem> ();

		foreach (ShopItem si in _itemList) {
			// Jewel mines are shown only while locked. Unlocked ones are skipped before state
			// grouping.
			if (si.IsJewelMine () && !si.IsStateLock ()) {
				continue;
			}
			
			// States other than NEW, NORMAL, LV_LOCK and AREA_LOCK fall through and are dropped.
			switch (si._state) {
			case ShopItem.State.NEW:
				itemList_new.Add (si);
				break;
			case ShopItem.State.NORMAL:
				itemList_normal.Add (si);
				break;
			case ShopItem.State.LV_LOCK:
			case ShopItem.State.AREA_LOCK:
				itemList_locked.Add (si);
				break;
			}
		}

		List<ShopItem> sortedItemList_new = SortEggs (itemList_new);
		IEnumerable<ShopItem> sortItems = null;


		// With SortUI.IsSorted set, the continuation re-sorts by descending priority. Because the
		// ordering is stable, attribute and rarity order only breaks ties between equal
		// priorities.
		if (SortUI.IsSorted) {
			sortItems = from ShopItem x in itemList_normal
						orderby x._attributeId, string.Format ("{0:000}", x._rarity)
						select x into y
						orderby y._priority descending
							select y;
		} else {
			// Orders by attribute id, then by rarity as zero-padded text.
			sortItems = from ShopItem x in itemList_normal
				orderby x._attributeId, string.Format ("{0:000}", x._rarity)
				select x;
		}

		List <ShopItem> sortedItemList_normal = new List<ShopItem> ();

		// Materialising the query logs one line per normal item in final order.
		foreach (ShopItem si in  sortItems) {
			DebugPlayMode.Log ("SortBYPriority  name:" + si._labeltext_name+ 
				" price:" +si._price
				+ " rarity:" +string.Format ("{0:000}", si._rarity));

			sortedItemList_normal.Add (si);
		}

		// Locked items are ordered by clear area id alone.
		sortItems = from ShopItem x in itemList_locked
			orderby x._clearAreaId
			select x;
		
		List <ShopItem> sortedItemList_locked =  new List<ShopItem> ();

		foreach (ShopItem si in  sortItems) {
			sortedItemList_locked.Add (si);
		}


		// The final display order is new items, then normal, then locked.
		foreach (ShopItem si in sortedItemList_new) {
			_sortedItemList.Add (si);
		}

		foreach (ShopItem si in sortedItemList_normal) {
			_sortedItemList.Add (si);
		}

		foreach (ShopItem si in sortedItemList_locked) {
			_sortedItemList.Add (si);
		}
	
	}


	/// <summary>
	/// Uses the same grouping as InitEggsList but keeps unlocked jewel mines. New and normal items
	/// are ordered by coin cost and locked items by level, with ties broken by id.
	/// </summary>
	public void InitDefaultList ()
	{
		List <ShopItem> itemList_new = new List <ShopItem> ();
		List <ShopItem> itemList_normal = new List <ShopItem> ();
		List <ShopItem> itemList_locked = new List <ShopItem> ();

		foreach (ShopItem si in _itemList) {
			switch (si._state) {
			case ShopItem.State.NEW:
				itemList_new.Add (si);
				break;
			case ShopItem.State.NORMAL:
				itemList_normal.Add (si);
				break;
			case ShopItem.State.LV_LOCK:
			case ShopItem.State.AREA_LOCK:
				itemList_locked.Add (si);
				break;
			}

		}

		List <ShopItem> sortedItemList_new = Sort (itemList_new);
		List <ShopItem> sortedItemList_normal = Sort (itemList_normal);
		List <ShopItem> sortedItemList_locked = SortLocked (itemList_locked);

		foreach (ShopItem si in sortedItemList_new) {
			_sortedItemList.Add (si);
		}

		foreach (ShopItem si in sortedItemList_normal) {
			_sortedItemList.Add (si);
		}

		foreach (ShopItem si in sortedItemList_locked) {
			_sortedItemList.Add (si);
		}

	}


	/// <summary>
	/// NO keeps every item. Any other attribute keeps items whose first or second dinosaur type
	/// maps to it through Dinosaur.GetDinosaurAttributeFixRange. The result is a new list in cached
	/// order.
	/// </summary>
	public List <ShopItem> GetSortedList (SortUI.DINOSAUR_ATTRIBUTE sort)
	{
		List <ShopItem> items = new List <ShopItem> ();

		foreach (ShopItem si in _sortedItemList) {
			switch (sort) {
			case SortUI.DINOSAUR_ATTRIBUTE.NO:
				items.Add (si);
				break;
			default:
				
				if (sort == Dinosaur.GetDinosaurAttributeFixRange (si.dinosaurType) ||
					sort == Dinosaur.GetDinosaurAttributeFixRange (si.dinosaurType2nd)) {
					
					items.Add (si);
					
				}
				break;
			}
		}
		return items;
	}

	/// <summary>
	/// NO keeps every item, otherwise only items whose valueType equals the requested one. Order is
	/// preserved.
	/// </summary>
	public List <ShopItem> GetSortedList (SortUI.VALUE_ATTRIBUTE sort)
	{
		List <ShopItem> items = new List <ShopItem> ();

		foreach (ShopItem si in _sortedItemList) {
			switch (sort) {
			case SortUI.VALUE_ATTRIBUTE.NO:
				items.Add (si);
				break;
			default:
				if (sort == si.valueType) {
					items.Add (si);
				}
				break;
			}
		}
		return items;
	}

	/// <summary>
	/// Sorts the input in place by coin cost, then sorts each run of equal cost by id. For example,
	/// costs 10 (id 5), 10 (id 2), 20 (id 1) give ids 2, 5, 1. List.Sort is not stable, so this
	/// pass fixes tie order.
	/// </summary>
	private List <ShopItem> Sort (List <ShopItem> listNeedToSort)
	{
		List <ShopItem> sortedList;
		List <ShopItem> sortList; 
		sortedList =  new List <ShopItem> ();

		listNeedToSort.Sort(delegate (ShopItem si1, ShopItem si2) { 
			return si1._coinsToBuy - si2._coinsToBuy; 
		});
		sortList = new List <ShopItem> ();
		// An item joins the current run while the next item has the same cost. The run is flushed
		// at a cost change or the last item.
		for (int i = 0; i < listNeedToSort.Count; i++) {
			sortList.Add (listNeedToSort [i]);
			if (i + 1 < listNeedToSort.Count) {
				if (listNeedToSort [i]._coinsToBuy == listNeedToSort [i + 1]._coinsToBuy) {
					continue;
				}
			}
			// Only the buffered run is sorted, so items already moved to sortedList keep their
			// cost order.
			sortList.Sort(delegate(ShopItem si1, ShopItem si2) { return si1._id - si2._id; });
			foreach (ShopItem si in sortList) {
				sortedList.Add (si);
			}
			sortList.Clear ();
		}

		return sortedList;
	}


	/// <summary>
	/// Sorts the eggs.
	/// Coins has priority.
	/// </summary>
	/// <returns>The eggs.</returns>
	/// <param name="listNeedToSort">List need to sort.</param>
	private List <ShopItem> SortEggs (List <ShopItem> listNeedToSort)
	{
		// Every coin-priced item comes before every jewel-priced one. Each group is ordered by its
		// own price, then by id.
		List <ShopItem> listSortByCoin =  new List <ShopItem> ();
		List <ShopItem> listSortByJewel =  new List <ShopItem> ();
		List <ShopItem> listSortedByCoin, listSortedByJewel;
		List <ShopItem> forSortList = new List <ShopItem> ();
		List <ShopItem> sortedList = new List <ShopItem> ();

		foreach (ShopItem si in listNeedToSort) {
			// Any nonzero jewel cost puts an item in the jewel group, whatever its coin cost.
			if (si._jewelsToBuy != 0) {
				listSortByJewel.Add (si);
			} else {
				listSortByCoin.Add (si);
			}
		}

		listSortByCoin.Sort (delegate (ShopItem si1, ShopItem si2) { 
			return si1._coinsToBuy - si2._coinsToBuy; 
		});
		listSortByJewel.Sort (delegate (ShopItem si1, ShopItem si2) { 
			return si1._jewelsToBuy - si2._jewelsToBuy; 
		});

		listSortedByCoin = new List <ShopItem> ();
		for (int i = 0; i < listSortByCoin.Count; i++) {
			listSortedByCoin.Add (listSortByCoin [i]);
			if (i + 1 < listSortByCoin.Count) {
				if (listSortByCoin [i]._coinsToBuy == listSortByCoin [i + 1]._coinsToBuy) {
					continue;
				}
			}
			listSortedByCoin.Sort(delegate(ShopItem si1, ShopItem si2) { return si1._id - si2._id; });
			foreach (ShopItem si in listSortedByCoin) {
				forSortList.Add (si);
			}
			listSortedByCoin.Clear ();
		}

		listSortedByJewel = new List <ShopItem> ();
		// Uses the same run-and-flush pass as the coin group, keyed on jewel cost and appended
		// after all coin items.
		for (int i = 0; i < listSortByJewel.Count; i++) {
			listSortedByJewel.Add (listSortByJewel [i]);
			if (i + 1 < listSortByJewel.Count) {
				if (listSortByJewel [i]._jewelsToBuy == listSortByJewel [i + 1]._jewelsToBuy) {
					continue;
				}
			}
			listSortedByJewel.Sort(delegate(ShopItem si1, ShopItem si2) { return si1._id - si2._id; });
			foreach (ShopItem si in listSortedByJewel) {
				forSortList.Add (si);
			}
			listSortedByJewel.Clear ();
		}

		// The returned list is a separate copy of forSortList with the same order.
		foreach (ShopItem si in forSortList) {
			sortedList.Add (si);
		}
		return sortedList;
	}


	/// <summary>
	/// Sorts the locked.
	/// </summary>
	/// <returns>The locked.</returns>
	/// <param name="listNeedToSort">List need to sort.</param>
	private List <ShopItem> SortLocked (List <ShopItem> listNeedToSort)
	{
		List <ShopItem> sortedList;
		List <ShopItem> sortList; 
		sortedList =  new List <ShopItem> ();

		// Orders locked items by level ascending, then each equal-level run by id, the same way
		// Sort handles coin cost.
		listNeedToSort.Sort(delegate (ShopItem si1, ShopItem si2) { 
			return si1._level - si2._level; 
		});

		sortList = new List <ShopItem> ();
		for (int i = 0; i < listNeedToSort.Count; i++) {
			sortList.Add (listNeedToSort [i]);
			if (i + 1 < listNeedToSort.Count) {
				if (listNeedToSort [i]._level == listNeedToSort [i + 1]._level) {
					continue;
				}
			}
			sortList.Sort(delegate(ShopItem si1, ShopItem si2) { return si1._id - si2._id; });
			foreach (ShopItem si in sortList) {
				sortedList.Add (si);
			}
			sortList.Clear ();
		}

		return sortedList;
	}

}

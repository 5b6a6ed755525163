/*
 * Builds a sorted list of the player's owned creatures for one sort category and gives that
 * category's localized label. The constructor and SetSortList both rebuild the list from the
 * current global data, so callers see new data only after calling SetSortList. Every sort puts
 * battle-team members first and then orders by a key built as text; numeric keys are zero-padded
 * so that text order matches number order within the padding width.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DinosaurLib;

public class ManageSummaryController
{
	/// <summary>
	/// Member order must match SortCategoryData, which GetSortName indexes by the enum's integer
	/// value; ManageSummary also cycles through the categories by adding 1.
	/// </summary>
	public enum SortCategory
	{
		Element,
		Rarity,
		Lv,
		Hp,
		Attack,
		Def,
		Ref,
		GetOrder,
	}

	List< DinosaurData > _dinoList;
	SortCategory _category;
	
	readonly string[] SortCategoryData = { "ManageViewElement", "ManageViewRarity", "ManageViewLv", "Hp",
											"ManageViewAttack", "ManageViewDef", "ManageViewRef", "ManageViewGetOrder" };

	/// <summary>
	/// Sort keys gathered once per creature before ordering; battleMember is 1 for a team member
	/// and 0 otherwise.
	/// </summary>
	private class SortWork
	{
		public DinosaurData dinodata;
		public int element;
		public double rarity;
		public int battleMember;
	}
	
	public ManageSummaryController( SortCategory category )
	{
		_category = category;
		_dinoList = new List< DinosaurData >();
		InitList();
	}

	public void SetSortList( SortCategory category )
	{
		_category = category;
		_dinoList = null;
		_dinoList = new List< DinosaurData >();
		InitList();
	}

	private void InitList()
	{
		List< SortWork > sortWorkDataList = new List< SortWork >();
		for( int index = 0; index < DApiReceiverData.dinosaurDatas.Count; index++ )
		{
			SortWork sortWorkData = new SortWork();	// 数の直接比較じゃ文字列想定で処理が走ってしまう
			DinosaurData dinoData = DApiReceiverData.dinosaurDatas[index];
			sortWorkData.dinodata = dinoData;
			// Master ids are 1-based, so master id 1 is read from index 0.
			sortWorkData.element = DApiReceiverData.dinosaurMasters[ dinoData.dinosaurMasId - 1 ].dinosaurAttributeId;
			sortWorkData.rarity = DApiReceiverData.dinosaurMasters[ dinoData.dinosaurMasId - 1 ].rarity;
			sortWorkData.battleMember = Convert.ToInt32( false );
			if( Dinosaur.CheckTeam( dinoData.no ) )
			{
				sortWorkData.battleMember = Convert.ToInt32( true );
			}
			sortWorkDataList.Add( sortWorkData );
		}

		switch( _category )
		{
		case SortCategory.Lv:
		{
			// As text, battleMember puts "1" before "0" when descending, so team members lead.
			// Levels are padded to three digits, so 7 becomes "007" and sorts below "012".
			var query = sortWorkDataList.OrderByDescending (p => p.battleMember.ToString()).ThenByDescending (p => string.Format ("{0:d3}", Dinosaur.CalcDinosaurLv (p.dinodata.exp)));
			foreach (SortWork person in query) {
				_dinoList.Add( person.dinodata );
			}
			break;
		}
		case SortCategory.Hp:
		{
			// Four-digit padding (850 becomes "0850") keeps text order numeric for values up to
			// 9999.
			var query = sortWorkDataList.OrderByDescending (p => p.battleMember.ToString ()).ThenByDescending (p => string.Format ("{0:d4}", p.dinodata.dinosaurBattleData.strength));
				foreach (SortWork person in query) {
				_dinoList.Add( person.dinodata );
			}
			break;
		}
		case SortCategory.Attack:
		{
			var query = sortWorkDataList.OrderByDescending (p => p.battleMember.ToString ()).ThenByDescending (p => string.Format ("{0:d4}", p.dinodata.dinosaurBattleData.attack));
			foreach (SortWork person in query) {
				_dinoList.Add( person.dinodata );
			}
			break;
		}
		case SortCategory.Def:
		{
			var query = sortWorkDataList.OrderByDescending (p => p.battleMember.ToString ()).ThenByDescending (p => string.Format ("{0:d4}", p.dinodata.dinosaurBattleData.def));
			foreach (SortWork person in query) {
				_dinoList.Add( person.dinodata );
			}
			break;
		}
		case SortCategory.Ref:
		{
			var query = sortWorkDataList.OrderByDescending (p => p.battleMember.ToString ()).ThenByDescending (p => string.Format ("{0:d4}", p.dinodata.dinosaurBattleData.heal));
			foreach (SortWork person in query) {
				_dinoList.Add( person.dinodata );
			}
			break;
		}
		case SortCategory.Rarity:
		{
			// Rarity is an unpadded string, so it orders as text, for example
			// "9" above "10".
			var query = sortWorkDataList.OrderByDescending (p => p.battleMember.ToString()).ThenByDescending (p => p.rarity.ToString ());
			foreach (SortWork person in query) {
				_dinoList.Add( person.dinodata );
			}
			break;
		}
		case SortCategory.GetOrder:
		{
			// Within each team group, creatures are ordered by no, highest first.
			var query = sortWorkDataList.OrderByDescending (p => p.battleMember.ToString()).ThenByDescending (p => p.dinodata.no);
			foreach (SortWork person in query) {
				_dinoList.Add( person.dinodata );
			}
			break;
		}
		default:
		{
				// Element ids sort ascending as unpadded text, so within a group "10" comes before
				// "2".
				var query = sortWorkDataList.OrderByDescending (p => p.battleMember.ToString()).ThenBy (p => p.element.ToString ());
			foreach (SortWork person in query) {
				_dinoList.Add( person.dinodata );
			}
			break;
		}
		}
	}

	public SortCategory GetSortedCategory()
	{
		return _category;
	}
	
	public List< DinosaurData > GetSortedList()
	{
		return _dinoList;
	}

	public string GetSortName()
	{
		// The category's integer value picks the localization key; for example, Attack (4) reads
		// "ManageViewAttack".
		return( Localization.Get( SortCategoryData[ (int)_category ] ) );
	}

	~ManageSummaryController()
	{
		_dinoList = null;
		DebugPlayMode.Log("ManageSummaryControllerのデストラクターが呼ばれました\n");
	}
}

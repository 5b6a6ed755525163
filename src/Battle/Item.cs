/*
 * Applies battle item effects to a Player and keeps the player's item slots ("setting") and
 * inventory ("having") in DApiReceiverData.playerData.itemData in step with each other. Potion
 * heals directly, while the buff items copy the master item's bValue and cValue into an ItemDetial
 * and pass it to player.SetBuff with a buff mark. BBMax is a coroutine that feeds crystals once
 * per frame until bb reaches requestBb, then clears bbMaxProgress. The slot methods move counts
 * between a slot and the inventory entry with the same id, so the combined count is kept when an
 * item is set, swapped or reset. Every lookup scans its array linearly and returns the first
 * match, or null when nothing matches.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;
using Battle;

namespace Battle
{
	public class Item : MonoBehaviour
	{
		public enum ItemType
		{
			Potion = 0,
			HighPotion = 1,
			AreaPotion = 2,
			Resurrection = 3
		}
		
		/// <summary>
		/// Carrier handed to SetBuff: remainCount comes from bValue, appearanceRate from cValue,
		/// and NoDamage leaves appearanceRate at 0.
		/// </summary>
		public class ItemDetial
		{
			public int remainCount; //残存効果カウント
			public int appearanceRate; //発動確率
		}
		
		public const string VALUE_FORMAT = "x{0}";
		/// <summary>
		/// The d2 format pads the id to two digits, e.g. id 3 gives "Icon_Battle_Battle_Item03".
		/// </summary>
		public const string ITEM_IMG_FORMAT = "Icon_Battle_Battle_Item{0:d2}";
		public const string ITEM_IMG_DROP_FORMAT = "Icon_Battle_Battle_DropItem{0:d2}";
		
		/// <summary>
		/// Static, so one value is shared by every Item instance and is only changed through
		/// ChoiseItem.
		/// </summary>
		public static ItemType selectItem;

		public void ChoiseItem(ItemType item)
		{
			selectItem = item;
		}
		
		private void Potion(Player player) //お試し
		{
			// Heals 25% of maxHp, truncated: maxHp 250 gives 62.
			var plusNum = (int) (player.status.maxHp * 0.25f);
			player.Heal(plusNum);
		}
		
		//ヒールポーション
		public static void Potion(Player player, MasterBattleItem item)
		{
			var status = player.status;
			var baseHeal = status.heal;
			// Dividing by 100f keeps a cValue below 100 from collapsing to 0 through integer
			// division; heal 100, bValue 20, cValue 15 gives 100 + 20 + 15 = 135.
			var plusNum = baseHeal + item.bValue + (int) (baseHeal * ( item.cValue /100f));//説明の計算式
			player.Heal(plusNum);
		}
		
		private void Resurrection(Player player)
		{
			player.Resurrection();
		}

		//アタックアップ
		public static void AttackUP(Player player, MasterBattleItem item)
		{
			var itemDetail = new ItemDetial();
			itemDetail.remainCount = item.bValue;
			itemDetail.appearanceRate = item.cValue;
			
			player.SetBuff(itemDetail, BuffController.BuffDeBuffMark.ItemBuffUPAttack);
		}
		
		//ディフェンスアップ
		public static void DefenseUP(Player player, MasterBattleItem item)
		{
			var itemDetail = new ItemDetial();
			itemDetail.remainCount = item.bValue;
			itemDetail.appearanceRate = item.cValue;
			
			player.SetBuff(itemDetail, BuffController.BuffDeBuffMark.ItemBuffUPDefense);
		}

		//BCアップ
		public static void BcRateUP(Player player, MasterBattleItem item)
		{
			var itemDetail = new ItemDetial();
			itemDetail.remainCount = item.bValue;
			itemDetail.appearanceRate = item.cValue;
			
			player.SetBuff(itemDetail, BuffController.BuffDeBuffMark.ItemBuffUPBcRateUp);
		}
		
		//ノーダメージ
		public static void NoDamage(Player player, MasterBattleItem item)
		{
			var itemDetail = new ItemDetial();
			itemDetail.remainCount = item.bValue;
			
			player.SetBuff(itemDetail, BuffController.BuffDeBuffMark.ItemBuffNoDamage);
		}
		
		//BBMAX
		public static System.Collections.IEnumerator  BBMax(Player player)
		{
			// The board is picked by the player's position in playeres, so the player must be in
			// that list and the two lists must share the same order.
			var playerIndex = Manager.instance.playeres.IndexOf(player);
			var board = Manager.instance.boardes[playerIndex];
			
			//skillにダメージ食らったりする効果をストップする
			board.thumb.SetActive(false);

			//1フレーム待つ
			yield return null;
			
			//ＢＢがリクエストに達するまで
			while (player.status.bb < player.status.requestBb)
			{
				// Waits a frame before each crystal so the bar fills visibly; the loop only ends
				// if GetButtleCrystal raises bb up to requestBb.
				yield return null;
				SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_ITEM_GET, false, 1f, false);
				player.GetButtleCrystal();
				board.SetSkillBar(player.status.requestBb, player.status.bb);
			}
			
			//アニメーションが終わると次に行けるプレイヤーを戻す
			player.status.bbMaxProgress = false;
		}

		public static void SetItem(int arrayNo, int itemId, int itemValue)
		{
			// An id of 0 marks an empty slot and forces its count to 0, whatever itemValue says.
			if (itemId == 0) {
				DApiReceiverData.playerData.itemData.setting [arrayNo].id = 0;
				DApiReceiverData.playerData.itemData.setting [arrayNo].value = 0;
			} else {
				DApiReceiverData.playerData.itemData.setting [arrayNo].id = itemId;
				DApiReceiverData.playerData.itemData.setting [arrayNo].value = itemValue;
			}
		}

		public static void SetItemHaving(int arrayNo, int itemId, int itemValue)
		{
			// The count already in the slot goes back to the inventory first, so replacing the
			// slot loses nothing.
			var beforeSetItem = GetSettingItem (arrayNo);
			var beforeSetHavingItem = GetHavingItem (beforeSetItem.id);
			if (beforeSetItem.id > 0 && beforeSetHavingItem != null) {
				SetHavingItemValue (beforeSetItem.id, beforeSetItem.value + beforeSetHavingItem.value);
			}
			// Read after the return step, so re-setting the same id sees the restored count: slot
			// 3 and inventory 2 of id 5, set to 4, gives inventory 5, then 1. An inventory entry
			// for itemId must exist.
			var setHavingItem = GetHavingItem (itemId);
			SetItem (arrayNo, itemId, itemValue);
			SetHavingItemValue(itemId, setHavingItem.value - itemValue);
		}

		public static SettingItem GetSettingItem(int arrayNo)
		{
			return DApiReceiverData.playerData.itemData.setting [arrayNo];
		}

		/// <summary>
		/// Returns the first slot holding this id, or null; an id of 0 matches the first empty
		/// slot.
		/// </summary>
		public static SettingItem GetSettingItemFromItemId(int id)
		{
			SettingItem item = null;
			for (int i = 0; i < DApiReceiverData.playerData.itemData.setting.Length; i++) {
				if (DApiReceiverData.playerData.itemData.setting [i].id == id) {
					item = DApiReceiverData.playerData.itemData.setting [i];
					break;
				}
			}
			return item;
		}

		public static SettingItem[] GetAllSettingItem()
		{
			return DApiReceiverData.playerData.itemData.setting;
		}

		/// <summary>
		/// Returns the slot's count to the inventory and then empties the slot; when the inventory
		/// has no entry for the slot's id, the slot is left unchanged.
		/// </summary>
		public static void ResetSettingItem(int arrayNo)
		{
			var settingItem = GetSettingItem (arrayNo);
			var havingItem = GetHavingItem (settingItem.id);
			if (havingItem == null) {
				return;
			}
			SetHavingItemValue (settingItem.id, settingItem.value + havingItem.value);
			SetItem (arrayNo, 0, 0);
		}

		public static HavingItem GetHavingItem (int id)
		{
			HavingItem item = null;
			for (int i = 0; i < DApiReceiverData.playerData.itemData.having.Length; i++) {
				if (DApiReceiverData.playerData.itemData.having [i].id == id) {
					item = DApiReceiverData.playerData.itemData.having [i];
					break;
				}
			}
			return item;
		}

		/// <summary>
		/// An id with no inventory entry leaves everything unchanged.
		/// </summary>
		public static void SetHavingItemValue(int id, int value)
		{
			HavingItem item = null;
			for (int i = 0; i < DApiReceiverData.playerData.itemData.having.Length; i++) {
				if (DApiReceiverData.playerData.itemData.having [i].id == id) {
					item = DApiReceiverData.playerData.itemData.having [i];
					item.value = value;
					break;
				}
			}
		}

		public static HavingItem[] GetAllHavingItem ()
		{
			return DApiReceiverData.playerData.itemData.having;
		}

		public static MasterBattleItem GetMasterBattleItem(int id)
		{
			MasterBattleItem item = null;
			for (int i = 0; i < DApiReceiverData.masterBattleItems.Length; i++) {
				if (DApiReceiverData.masterBattleItems [i].id == id) {
					item = DApiReceiverData.masterBattleItems [i];
					break;
				}
			}
			return item;
		}

		/// <summary>
		/// Subtracts one but never goes below zero, then returns the stored count: 1 becomes 0, and
		/// 0 stays 0.
		/// </summary>
		public static int DecrementItemCount(int itemIndex)
		{
			var itemCount = DApiReceiverData.playerData.itemData.setting [itemIndex].value;
			itemCount--;
			if (itemCount < 0) {
				itemCount = 0;
			}
			DApiReceiverData.playerData.itemData.setting[itemIndex].value = itemCount;
			return itemCount;
		}
	}
}

/*
 * Appends a ticket item with a given master id to the player's stored ticket list, creating the
 * list if it is absent.
 */
using UnityEngine;
using DinosaurLib;

public class TicketUtil {

	// 数値はチケットの Master ID
	public static readonly int[] MelranorMansionBuildingFinishItems = new int[] { 1, 2, 3}; // アランの館建設終了の進捗

	public static void addTicket(int masterId) {
		// チケット所持判定
		if (DApiReceiverData.playerData.havingStorageTickets == null) {
			DApiReceiverData.playerData.havingStorageTickets = new System.Collections.Generic.List<DinosaurLib.MapItemData>();
		}
	
		MapItemData mapItemData = new DinosaurLib.MapItemData();
		mapItemData.masterId = masterId;
		mapItemData.viewCnt = 0;
		// There is no duplicate check, so each call adds another entry, and each new entry starts
		// with a view count of 0.
		DApiReceiverData.playerData.havingStorageTickets.Add(mapItemData);
	}
}

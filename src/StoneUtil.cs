/*
 * Looks up and adjusts the player's stones, which are held in groups under `playerData.stoneData`,
 * and reads names from `masterStones`. Each search walks the nested arrays and stops at the first
 * matching id, so later entries with the same id are never reached.
 */
using DinosaurLib;
using UnityEngine;

/// <summary>
/// 言霊用ユーティリティクラス
/// </summary>
public class StoneUtil {

	/// <summary>
	///　言霊IDから言霊詳細情報を取得する
	/// </summary>
	/// <returns>StoneDetailData</returns>
	public static StoneDetailData GetStoneData(int stoneId) {

		// 初期化
		StoneDetailData stoneData = null;

		if(DApiReceiverData.playerData.stoneData != null && 0 < DApiReceiverData.playerData.stoneData.Length) {
			
			bool isFind = false;
			StoneDetailData[] playerStoneDetails = null;

			// The outer loop breaks as soon as the inner loop reports a match.
			for(var i = 0; i < DApiReceiverData.playerData.stoneData.Length; i++) {
				playerStoneDetails = DApiReceiverData.playerData.stoneData[i].stoneDetail;
				if(playerStoneDetails != null && 0 < playerStoneDetails.Length) {
					for(var j = 0; j < playerStoneDetails.Length; j++) {
						if(stoneId == playerStoneDetails[j].mStoneID) {
							// 言霊が見つかった
							isFind = true;
							stoneData = playerStoneDetails[j];
							break;
						}
					}
				}
				
				if(isFind) {
					break;
				}
			}
		}

		// Returns null when no stone has the id.
		return stoneData;
	}

	/// <summary>
	/// 引数言霊IDの言霊の個数を増減する。（引数して減算したい場合はマイナスを渡す）
	/// </summary>
	/// <param name="stoneId">言霊ID</param>
	/// <param name="count">増減数</param>
	public static void AddStone(int stoneId, int count) {
		if(DApiReceiverData.playerData.stoneData != null && 0 < DApiReceiverData.playerData.stoneData.Length) {
			
			bool isFind = false;
			StoneDetailData[] playerStoneDetails = null;

			for(var i = 0; i < DApiReceiverData.playerData.stoneData.Length; i++) {
				playerStoneDetails = DApiReceiverData.playerData.stoneData[i].stoneDetail;
				if(playerStoneDetails != null && 0 < playerStoneDetails.Length) {
					for(var j = 0; j < playerStoneDetails.Length; j++) {
						if(stoneId == playerStoneDetails[j].mStoneID) {
							// 言霊が見つかった

							// 所持数を変更する
							playerStoneDetails[j].count += count;
							// Counts are floored at 0: a count of 3 with -5 added becomes 0. An id
							// that is not found changes nothing.
							if(playerStoneDetails[j].count < 0) {
								playerStoneDetails[j].count = 0;
							}
							isFind = true;
							break;
						}
					}
				}

				if(isFind) {
					break;
				}
			}
		}
	}
	
	/// <summary>
	///　言霊IDから言霊の名称を取得する
	/// </summary>
	/// <returns>StoneDetailData</returns>
	public static string GetStoneName(int stoneId) {

		// 初期化
		string stoneName = string.Empty;

		// マスターデータ
		if(DApiReceiverData.masterStones != null) {

			bool isFind = false;
			MasterStone setMasterStone;
			for(var i = 0; i < DApiReceiverData.masterStones.Length; i++) {
				setMasterStone = DApiReceiverData.masterStones[i];
				for(var j = 0; j < setMasterStone.items.Length; j++) {
					if(setMasterStone.items[j].id == stoneId) {
						// IDを発見
						stoneName = setMasterStone.items[j].name;
						isFind = true;
						break;
					}
				}

				if(isFind) {
					break;
				}
			}
		}

		// Returns an empty string when no master item has the id.
		return stoneName;
	}
}

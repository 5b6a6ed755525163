/*
 * Builds test data in the shared DApiReceiverData store: friends, cleared battle areas, four
 * batches of owned dinosaurs, a six-member party, held items and one habitat. SetDataBack fills
 * all of these in order. Its party step and the static habitat method both read the dinosaur list,
 * so that list must be built first. SetDataBack also writes into playerData, which must already
 * exist, and it enumerates dinosaurMasters, which must be loaded. Start is empty, so the data
 * exists only once these methods are called.
 */
using UnityEngine;
using System.Collections.Generic;
using DinosaurLib;
using System;

public class CommonDataSample : MonoBehaviour
{
	public CommonDataSample()
	{
	}

	void Start()
	{

	}

	private void SetData()
	{
		// Any existing friend list is replaced with 20 generated entries.
		DinosaurLib.DApiReceiverData.playerFriendDatas = new List<PlayerFriendData>();
		for (int cnt = 1; cnt <= 20; cnt++)
		{
			PlayerFriendData friend0 = new PlayerFriendData();
			friend0.friendId = cnt;
			//ダミー
			friend0.friendId = 11;
			friend0.friendTotalExp = cnt * 50;
			friend0.dragonMasId = cnt;
			// Friends 1–10 get status 2, and friends 11–20 get status 20.
			if (cnt < 11)
			{
				friend0.status = 2;
			}
			else
			{
				friend0.status = 20;
			}
			friend0.dragonExp = cnt + 1;
			friend0.friendName = string.Format("friendName_{0}", cnt);

			DinosaurLib.DApiReceiverData.playerFriendDatas.Add(friend0);
		}
	}

	private void SetDataBack()
	{
		// This builds the same friend data as SetData, before the rest of the player data.
		DinosaurLib.DApiReceiverData.playerFriendDatas = new List<PlayerFriendData>();
		for (int cnt = 1; cnt <= 20; cnt++)
		{
			PlayerFriendData friend0 = new PlayerFriendData();
			friend0.friendId = cnt;
			//ダミー
			friend0.friendId = 11;
			friend0.friendTotalExp = cnt * 50;
			friend0.dragonMasId = cnt;
			if (cnt < 11)
			{
				friend0.status = 2;
			}
			else
			{
				friend0.status = 20;
			}
			friend0.dragonExp = cnt + 1;
			friend0.friendName = string.Format("friendName_{0}", cnt);

			DinosaurLib.DApiReceiverData.playerFriendDatas.Add(friend0);
		}


		// This creates 30 areas with ids 1–30. Each has two clears except id 30, which has none.
		DinosaurLib.DApiReceiverData.playerData.battleAreaInfoDatas = new BattleAreaInfoData[30];
		for (int cnt = 0; cnt < 30; cnt++)
		{
			BattleAreaInfoData areaInfo = new BattleAreaInfoData();
			areaInfo.areaId = cnt + 1;
			areaInfo.clearCnt = 2;
			if (cnt == 29)
			{
				areaInfo.clearCnt = 0;
			}

			DinosaurLib.DApiReceiverData.playerData.battleAreaInfoDatas[cnt] = areaInfo;
		}


		// マスターデータ　ドラゴン　分
		int nCount = 1;
		// The count starts at 1, so 50 master entries leave nCount at 51. Enumerating throws if
		// master data was never loaded.
		foreach (MasterDinosaur masterdino in DinosaurLib.DApiReceiverData.dinosaurMasters)
		{
			nCount++;
		}
		//オブジェクト初期化
		DinosaurLib.DApiReceiverData.dinosaurDatas = new List<DinosaurData>();

		// These are twenty master ids in runs of four, with two ids skipped between runs.
		int[] dinosaurMasIDs = new int[]{1,2,3,4, 7,8,9,10, 13,14,15,16, 19,20,21,22, 25,26,27,28};
		for (int cnt = 0; cnt < dinosaurMasIDs.LongLength; cnt ++)
		{
			DinosaurData dino = new DinosaurData();
			// A dinosaur's no is a timestamp: a batch base day plus cnt+1 days. Each batch uses a
			// different base year, so all 80 values are distinct.
			dino.no = new DateTime(2001,1,1,0,0,0);
			TimeSpan span = new TimeSpan((cnt + 1), 0, 0, 0);// 更に１日後
			dino.no = dino.no.Add(span);
			dino.dinosaurMasId = dinosaurMasIDs[cnt];
			dino.exp = (cnt+1);
			dino.dinosaurBattleData = new DinosaurBattleData();
			dino.dinosaurBattleData.attack = 10 + cnt;
			dino.dinosaurBattleData.def = 20 + cnt;
			dino.dinosaurBattleData.strength = 500 + cnt;
			dino.dinosaurBattleData.heal = 150 + cnt;
			dino.status = DinosaurStatus.BreadingComplete;
			DinosaurLib.DApiReceiverData.dinosaurDatas.Add(dino);
		}
		
		// ２重化テスト
		for (int cnt = 0; cnt < dinosaurMasIDs.LongLength; cnt ++)
		{
			DinosaurData dino = new DinosaurData();
			dino.no = new DateTime(2002,1,1,0,0,0);
			TimeSpan span = new TimeSpan((cnt + 1), 0, 0, 0);// 更に１日後
			dino.no = dino.no.Add(span);
			dino.dinosaurMasId = dinosaurMasIDs[cnt];
			dino.exp = ((cnt) + 10000);
			dino.dinosaurBattleData = new DinosaurBattleData();
			dino.dinosaurBattleData.attack = 10 + cnt;
			dino.dinosaurBattleData.def = 20 + cnt;
			dino.dinosaurBattleData.strength = 1 + cnt;
			dino.dinosaurBattleData.heal = 150 + cnt;
			dino.status = DinosaurStatus.BreadingComplete;
			DinosaurLib.DApiReceiverData.dinosaurDatas.Add(dino);
		}
		
				// ３重化テスト
		for (int cnt = 0; cnt < dinosaurMasIDs.LongLength; cnt ++)
		{
			DinosaurData dino = new DinosaurData();
			dino.no = new DateTime(2003,1,1,0,0,0);
			TimeSpan span = new TimeSpan((cnt + 1), 0, 0, 0);// 更に１日後
			dino.no = dino.no.Add(span);
			dino.dinosaurMasId = dinosaurMasIDs[cnt];
			dino.exp = (cnt+1);
			dino.dinosaurBattleData = new DinosaurBattleData();
			dino.dinosaurBattleData.attack = 10 + cnt;
			dino.dinosaurBattleData.def = 20 + cnt;
			dino.dinosaurBattleData.strength = 1 + cnt;
			dino.dinosaurBattleData.heal = 150 + cnt;
			dino.status = DinosaurStatus.BreadingComplete;
			DinosaurLib.DApiReceiverData.dinosaurDatas.Add(dino);
		}
		
		// This batch repeats the second batch's exp and stats under a later base year.
		for (int cnt = 0; cnt < dinosaurMasIDs.LongLength; cnt ++)
		{
			DinosaurData dino = new DinosaurData();
			dino.no = new DateTime(2004,1,1,0,0,0);
			TimeSpan span = new TimeSpan((cnt + 1), 0, 0, 0);// 更に１日後
			dino.no = dino.no.Add(span);
			dino.dinosaurMasId = dinosaurMasIDs[cnt];
			dino.exp = ((cnt)+10000);
			dino.dinosaurBattleData = new DinosaurBattleData();
			dino.dinosaurBattleData.attack = 10 + cnt;
			dino.dinosaurBattleData.def = 20 + cnt;
			dino.dinosaurBattleData.strength = 1 + cnt;
			dino.dinosaurBattleData.heal = 150 + cnt;
			dino.status = DinosaurStatus.BreadingComplete;
			DinosaurLib.DApiReceiverData.dinosaurDatas.Add(dino);
		}

		
		// The party takes the first six list entries, all from the first batch, and links each
		// member by that dinosaur's timestamp and master id.
		DinosaurLib.DApiReceiverData.playerData.battleMemberData = new BattleMemberData[6];
		// パーティー６体分
		for (int cnt = 0; cnt < 6; cnt ++)
		{
			BattleMemberData member = new BattleMemberData();
			member.dragonId = DinosaurLib.DApiReceiverData.dinosaurDatas[cnt].no;
			member.masterId = DinosaurLib.DApiReceiverData.dinosaurDatas[cnt].dinosaurMasId;
			member.leader = false;
			// Only the member at index 2 is marked as leader.
			if (cnt == 2)
			{
				member.leader = true;
				DinosaurLib.DApiReceiverData.playerData.battleMemberData[cnt] = member;
			}
			DinosaurLib.DApiReceiverData.playerData.battleMemberData[cnt] = member;
		}
				
		DinosaurLib.DApiReceiverData.playerData.itemData = new ItemData();
		// This creates three held items with ids 1–3 and values 90–92. The setting slots are
		// filled over whatever length the new ItemData provides.
		DinosaurLib.DApiReceiverData.playerData.itemData.having = new HavingItem[3];
		for (int cnt = 0; cnt < DinosaurLib.DApiReceiverData.playerData.itemData.setting.Length; cnt ++)
		{
			DinosaurLib.DApiReceiverData.playerData.itemData.setting[cnt] = new SettingItem();
		}
		for (int cnt = 0; cnt < DinosaurLib.DApiReceiverData.playerData.itemData.having.Length; cnt ++)
		{
			DinosaurLib.DApiReceiverData.playerData.itemData.having[cnt] = new HavingItem();
			DinosaurLib.DApiReceiverData.playerData.itemData.having[cnt].id = cnt + 1;
			DinosaurLib.DApiReceiverData.playerData.itemData.having[cnt].value = 90 + cnt;
		}

		battleEnemy();
	}
	
	
	private void battleEnemy()
	{
	}
	
	/// <summary>
	/// This is static, so it can run without an instance. It links its single habitat to the first
	/// owned dinosaur by timestamp, which needs dinosaurDatas to hold at least one entry.
	/// </summary>
	public static void habitat()
	{
		DinosaurLib.DApiReceiverData.habitatDataLists= new List<HabitatData>();
		HabitatData habi = new HabitatData();		
		habi.masterId = 1;
		habi.status = MapObjectStatus.BUILD_ENDED;
		habi.savingCoin = 100;
		habi.dinosaurNo = new List<DateTime>();
		habi.dinosaurNo.Add(DApiReceiverData.dinosaurDatas[0].no);
		DinosaurLib.DApiReceiverData.habitatDataLists.Add(habi);
	}
	
}

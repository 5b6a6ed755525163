/*
 * Coroutines on the partial DApiAccess MonoBehaviour call the game's HTTP API for gifts, random
 * visits, battle area and stage master data, arena opponents, battle history, rankings, league
 * data and orb recovery. Each network coroutine builds a URL with string.Format from a URL
 * constant and a Setting path, then runs UnityHttpRequestDownload as a nested coroutine and reads
 * the response text from its Current. It parses a JSON envelope whose numeric "code" must equal 1,
 * and maps "datas" with LitJson. Each makes at most three attempts, waiting five seconds after
 * every failed one, and ends by passing one DApiAccessResult to SendMsg, holding RECEV_OK and any
 * parsed object, or an error code chosen by the method and the last error text. Received gifts go
 * into the shared DApiReceiverData.giftReceiveDatas list instead of the result, and the ranking
 * and league calls expect a Base64, gzip-compressed body.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Battle;
using DinosaurLib;

namespace DinosaurLib
{
	/// <summary>
	/// 恐竜APIアクセスクラス
	/// </summary>
	public partial class DApiAccess : MonoBehaviour
	{
		//
		// 受け取ったギフト情報を取得する
		//
		public IEnumerator GetReceiveGift(int playerId)
		{
			// dlFlag becomes true only when a response parses with code 1, and it decides both the
			// loop exit and whether msg ends as RECEV_OK. errorMsg keeps its starting text if no
			// attempt gets as far as reading a code, for example three empty responses in a row.
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";
			
			//リトライ回数
			const int RETRY = 3;
			
			//呼び出しURLを取得します。
			string url = string.Format(URL_GET_CHECK_RECEIPT_GIFT
			                           , Setting.DINOSAUR_API_FRIEND_PATH, playerId);
			
			DebugPlayMode.Log("url :" + url);
			
			var msg = new DApiAccessResult();
			
			for (var retryCnt = 0; retryCnt < RETRY; retryCnt++)
			{
				//API通信
				IEnumerator ie1 = UnityHttpRequestDownload(url, null);
				// Yielding the started coroutine suspends this one until the download coroutine
				// has finished, and ie1.Current is then read as the response text.
				yield return StartCoroutine(ie1);
				
				string dinosaurApiData = (string)ie1.Current;
				
				// The body is URL-unescaped before parsing, so percent-encoded characters in the
				// JSON text are restored first.
				dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
				
				//文字構造チェックを行います。
				try
				{
					// An empty body skips parsing and leaves dlFlag false, so the attempt counts
					// as a failure with whatever errorMsg already holds.
					if (dinosaurApiData.Length > 0)
					{
						JSONObject jdata = new JSONObject(dinosaurApiData);
						
						// The numeric value of "code" is truncated to int. Only 1 counts as
						// success; any other value is written into errorMsg and the attempt is
						// retried.
						int code = (int)jdata.GetField("code").n;
						
						DebugPlayMode.Log("code:" + code);
						
						if (code == 1)
						{
							JSONObject d = jdata.GetField("datas");
							
							// The shared list is cleared before the new data is read, so when
							// "datas" is not a JSON array the list stays empty even though the
							// call still reports success. On an array, the field is replaced by a
							// newly created list instead of the cleared one being refilled.
							DApiReceiverData.giftReceiveDatas.Clear();
							if (d.type == JSONObject.Type.ARRAY)
							{
								DApiReceiverData.giftReceiveDatas = LitJson.JsonMapper.ToObject<List<GiftReceiveData>>(d.ToString());
							}
							
							dlFlag = true;
						}
						else
						{
							errorMsg = "DinosaurAPI error code:" + code;
						}
					}
				}
				catch (System.Exception e)
				{
					errorMsg = ("not json data:" + e);
					DebugPlayMode.Log("not json data:" + e);
				}
				
				// This logging runs after every attempt, failed ones included, so a failed retry
				// logs whatever the shared list still holds.
				foreach (var data in DApiReceiverData.giftReceiveDatas)
				{
					string s = string.Format("GiftReceiveData giftid:{0} friendname:{1} status:{2}", data.giftId, data.friendName, data.status);
					DebugPlayMode.Log(s);
				}
				
				// The error code and text are written on every pass and overwritten with RECEV_OK
				// only on success, so after three failures msg carries the last attempt's error
				// text.
				msg.code = DApiAccessResult.EnumResult.RECEIVE_GIFT_DATA_RECEV_ERROR;
				msg.msg = errorMsg;
				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					break;
				}
				
				// Reached only after a failed attempt. The wait also runs after the third failure,
				// so three failures add about fifteen seconds of waiting before SendMsg is called.
				yield return new WaitForSeconds(5);
			}
			
			//終了通知を投げます。
			SendMsg(msg);
		}

		/// <summary>
		/// Reports one gift as complete. playerId goes into the URL and giftId into a form passed
		/// to UnityHttpRequestDownload. No data is read from the response, and success is code 1
		/// alone. Retries and the error code match GetReceiveGift.
		/// </summary>
		public IEnumerator SetCompleteGift(int playerId, int giftId)
		{
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";
			
			//リトライ回数
			const int RETRY = 3;

			//必要なPOSTパラメータを作成
			WWWForm form = new WWWForm();
			
			//呼び出しURLを取得します。
			string url = string.Format(URL_GET_SET_GIFT_COMPLETE
			                           , Setting.DINOSAUR_API_FRIEND_PATH, playerId);
			
			// Passing a form is what sets this request apart from the other calls in this file,
			// which all pass null.
			form.AddField("giftId", giftId);

			DebugPlayMode.Log("url :" + url);
			
			var msg = new DApiAccessResult();
			
			for (var retryCnt = 0; retryCnt < RETRY; retryCnt++)
			{
				//API通信
				IEnumerator ie1 = UnityHttpRequestDownload(url, form);
				yield return StartCoroutine(ie1);
				
				string dinosaurApiData = (string)ie1.Current;
				
				dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
				
				//文字構造チェックを行います。
				try
				{
					// Here the guard is a null check instead of the length check the other calls
					// use.
					if (dinosaurApiData != null)
					{
						JSONObject jdata = new JSONObject(dinosaurApiData);
						
						int code = (int)jdata.GetField("code").n;
						
						DebugPlayMode.Log("code:" + code);
						
						if (code == 1)
						{
							dlFlag = true;
						}
						else
						{
							errorMsg = "DinosaurAPI error code:" + code;
						}
					}
				}
				catch (System.Exception e)
				{
					errorMsg = ("not json data:" + e);
					DebugPlayMode.Log("not json data:" + e);
				}
				
				msg.code = DApiAccessResult.EnumResult.RECEIVE_GIFT_DATA_RECEV_ERROR;
				msg.msg = errorMsg;
				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					break;
				}
				
				yield return new WaitForSeconds(5);
			}
			
			//終了通知を投げます。
			SendMsg(msg);
		}

		//
		// ギフトを送信する
		//
		public IEnumerator SetSendGift(int playerId, int friendId, SendGiftKind kind, int masterId)
		{
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";
			
			//リトライ回数
			const int RETRY = 3;
			
			//呼び出しURLを取得します。
			string url = null;
			// Starts empty instead of null so that, when the URL could not be built, the length
			// check below sees zero and the attempt fails without a request.
			string dinosaurApiData = string.Empty;

			// If string.Format throws, url stays null and every attempt just yields one frame,
			// then fails and waits.
			try
			{
				url = string.Format(URL_SET_SEND_GIFT
				                           , Setting.DINOSAUR_API_FRIEND_PATH
				                           , playerId, friendId, (int)kind, masterId);
			}
			catch(System.Exception e)
			{
				DebugPlayMode.Log("SetSendGift e:" + e);
				errorMsg = ("SetSendGift e:" + e);
			}
			
			var msg = new DApiAccessResult();
			
			for (var retryCnt = 0; retryCnt < RETRY; retryCnt++)
			{
				if (url != null)
				{
					DebugPlayMode.Log("SetSendGift url:" + url);
					DebugPlayMode.Log("SetSendGift  length:" + url.Length);
					//API通信
					IEnumerator ie1 = UnityHttpRequestDownload(url, null);
					yield return StartCoroutine(ie1);
					
					dinosaurApiData = (string)ie1.Current;
					
					dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
				}
				else
				{
					// Yielding null waits a single frame, so the loop still passes through its
					// parse step, the result update and the five-second wait.
					yield return null;
				}

				//文字構造チェックを行います。
				try
				{
					if (dinosaurApiData.Length > 0)
					{
						JSONObject jdata = new JSONObject(dinosaurApiData);
						
						int code = (int)jdata.GetField("code").n;
						
						DebugPlayMode.Log("code:" + code);
						
						if (code == 1)
						{
							dlFlag = true;
						}
						else
						{
							errorMsg = "DinosaurAPI error code:" + code;
						}
					}
				}
				catch (System.Exception e)
				{
					// This catch logs the exception but leaves errorMsg as it was, so a parse
					// failure reports the starting text or an earlier attempt's error code.
					DebugPlayMode.Log("not json data:" + e);
				}
				
				msg.code = DApiAccessResult.EnumResult.SET_SEND_GIFT_RECEV_ERROR;
				msg.msg = errorMsg;
				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					break;
				}
				
				yield return new WaitForSeconds(5);
			}
			
			//終了通知を投げます。
			SendMsg(msg);

			// Clearing the local does not affect the object already handed to SendMsg.
			msg = null;
		}

		//
		// ランダム訪問先のプレイヤー情報を取得する
		//
		public IEnumerator GetRamdomVisitPlayerId(int playerId, int totalExp)
		{
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";
			
			//リトライ回数
			const int RETRY = 3;
			
			//呼び出しURLを取得します。
			string url = string.Format(URL_GET_RAMDOM_VISIT_PLAYER_ID
			                           , Setting.DINOSAUR_API_FRIEND_PATH
			                           , playerId,  CalcPlayerLv.CalcLv());

			// Stays null until a successful parse and is attached to msg.apiObjData only on
			// success.
			RandomVisitData randomVisitData = null;
			
			DebugPlayMode.Log("url :" + url);

			var msg = new DApiAccessResult();
			
			for (var retryCnt = 0; retryCnt < RETRY; retryCnt++)
			{
				//API通信
				IEnumerator ie1 = UnityHttpRequestDownload(url, null);
				yield return StartCoroutine(ie1);
				
				string dinosaurApiData = (string)ie1.Current;
				
				dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
				
				//文字構造チェックを行います。
				try
				{
					if (dinosaurApiData.Length > 0)
					{
						JSONObject jdata = new JSONObject(dinosaurApiData);
						
						int code = (int)jdata.GetField("code").n;

						DebugPlayMode.Log("code:" + code);

						if (code == 1)
						{
							JSONObject d = jdata.GetField("datas");
							
							// Here "datas" is mapped as one object, not an array.
							randomVisitData = LitJson.JsonMapper.ToObject<RandomVisitData>(d.ToString());
							
							dlFlag = true;
						}
						else
						{
							errorMsg = "DinosaurAPI error code:" + code;
						}
					}
				}
				catch (System.Exception e)
				{
					errorMsg = ("not json data:" + e);
					DebugPlayMode.Log("not json data:" + e);
				}
				
				msg.code = DApiAccessResult.EnumResult.FRIEND_RAMDOM_VISIT_PLAYER_ID_RECEV_ERROR;
				msg.msg = errorMsg;
				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					msg.apiObjData = randomVisitData;
					break;
				}
				
				yield return new WaitForSeconds(5);
			}
			
			//終了通知を投げます。
			SendMsg(msg);
		}
		
		//
		// 訪問時のドラゴン情報を設定する
		//
		public IEnumerator SetBattleBringInfo(int playerId, int friendId)
		{
			// Only code 1 is checked; nothing else is read from the response. Failures report
			// FRIEND_BATTLE_BRING_INFO.
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";
			
			//リトライ回数
			const int RETRY = 3;
			
			//呼び出しURLを取得します。
			string url = string.Format(URL_SET_BATTLE_BRING_INFO
			                           , Setting.DINOSAUR_API_FRIEND_PATH
			                           , playerId, friendId);
			
			DebugPlayMode.Log("url :" + url);
			
			var msg = new DApiAccessResult();
			
			for (var retryCnt = 0; retryCnt < RETRY; retryCnt++)
			{
				//API通信
				IEnumerator ie1 = UnityHttpRequestDownload(url, null);
				yield return StartCoroutine(ie1);
				
				string dinosaurApiData = (string)ie1.Current;
				
				dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
				
				//文字構造チェックを行います。
				try
				{
					if (dinosaurApiData.Length > 0)
					{
						JSONObject jdata = new JSONObject(dinosaurApiData);
						
						int code = (int)jdata.GetField("code").n;
						
						DebugPlayMode.Log("code:" + code);
						
						if (code == 1)
						{
							dlFlag = true;
						}
						else
						{
							errorMsg = "DinosaurAPI error code:" + code;
						}
					}
				}
				catch (System.Exception e)
				{
					errorMsg = ("not json data:" + e);
					DebugPlayMode.Log("not json data:" + e);
				}
				
				msg.code = DApiAccessResult.EnumResult.FRIEND_BATTLE_BRING_INFO;
				msg.msg = errorMsg;
				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					break;
				}
				
				yield return new WaitForSeconds(5);
			}
			
			//終了通知を投げます。
			SendMsg(msg);
		}
		
		//
		// エリアの概略情報を取得する
		//
		public IEnumerator GetAreaInfoSummary()
		{
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";
			
			//リトライ回数
			const int RETRY = 3;
			
			//呼び出しURLを取得します。
			string url = string.Format(URL_GET_BATTLE_AREA_INFO_SUMMARTY, Setting.DINOSAUR_API_MASTERDATA_PATH);

			DebugPlayMode.Log("url :" + url);
			
			var msg = new DApiAccessResult();
			
			// Kept as object so it can go straight into msg.apiObjData; it is cast back to the
			// array for the annotation step.
			object areaObj = null;
			
			for (var retryCnt = 0; retryCnt < RETRY; retryCnt++)
			{
				//API通信
				IEnumerator ie1 = UnityHttpRequestDownload(url, null);
				yield return StartCoroutine(ie1);
				
				string dinosaurApiData = (string)ie1.Current;
				
				dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
				
				//文字構造チェックを行います。
				try
				{
					if (dinosaurApiData.Length > 0)
					{
						JSONObject jdata = new JSONObject(dinosaurApiData);
						
						int code = (int)jdata.GetField("code").n;

						DebugPlayMode.Log("code:" + code);

						if (code == 1)
						{
							JSONObject datas = jdata.GetField("datas");
							
							// The array is deserialized and then annotated by
							// SetNecessityDragonKindCount before dlFlag is set, so an exception in
							// either step fails the attempt and triggers a fresh download.
							areaObj = LitJson.JsonMapper.ToObject<BattleAreaInfo[]>(datas.ToString());
							
							// フロント管理の要求ドラゴン種類数を設定
							SetNecessityDragonKindCount((BattleAreaInfo[])areaObj);
							
							dlFlag = true;
						}
						else
						{
							errorMsg = "DinosaurAPI error code:" + code;
						}
					}
				}
				catch (System.Exception e)
				{
					errorMsg = ("not json data:" + e);
					DebugPlayMode.Log("not json data:" + e);
				}
				
				// FRIEND_LISTS_DATA_RECEV_ERROR is also the failure code of the stage, arena,
				// ranking and league calls below.
				msg.code = DApiAccessResult.EnumResult.FRIEND_LISTS_DATA_RECEV_ERROR;
				msg.msg = errorMsg;
				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					msg.apiObjData = areaObj;
					break;
				}
				
				yield return new WaitForSeconds(5);
			}
			
			//終了通知を投げます。
			SendMsg(msg);

			msg = null;
		}
		
		/// <summary>
		/// Each area gets the count from the first AreaNecessityDragonKindCount entry whose x
		/// equals its id, with y truncated to int; an area with no entry gets 0. Example: with
		/// entries (1,3) and (2,5), area 2 gets 5 and area 7 gets 0. The int id is compared as a
		/// float, which is exact for ids up to 16777216.
		/// </summary>
		private void SetNecessityDragonKindCount(BattleAreaInfo[] areaObj)
		{
			foreach (var areaInfo in areaObj)
			{
				int dragonKindCount = 0;
				
				foreach (var kv in AreaNecessityDragonKindCount)
				{
					if (areaInfo.id == kv.x)
					{
						dragonKindCount = (int)kv.y;
						break;
					}
				}
				
				areaInfo.necessityDragonKindCount = dragonKindCount;
			}
		}
		
		/// <summary>
		/// Same lookup as SetNecessityDragonKindCount for a single id, without an area object;
		/// returns 0 when no entry matches.
		/// </summary>
		public static int GetAreaNecessityDragonKindCount(int areaId)
		{
			int ret = 0;
			
			foreach (var kv in AreaNecessityDragonKindCount)
			{
				if (areaId == kv.x)
				{
					ret = (int)kv.y;
					break;
				}
			}
			
			return ret;
		}

		/// <summary>
		/// Gives callers the same table that both lookups above search.
		/// </summary>
		public static Vector2[] GetAreaNecessityDragonKind()
		{
			return AreaNecessityDragonKindCount;
		}

		//
		// ステージ情報を取得する
		//
		public IEnumerator GetStageInfo(int stageId)
		{
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";
			
			//リトライ回数
			const int RETRY = 3;
			
			//呼び出しURLを取得します。
			string url = string.Format(URL_GET_BATTLE_STAGE_INFO, Setting.DINOSAUR_API_MASTERDATA_PATH, stageId);
			
			DebugPlayMode.Log("url :" + url);
			
			var msg = new DApiAccessResult();
			
			// info and its settings object are created once, before the loop. A failed attempt can
			// leave fields filled in, for example the area set but the stage parse thrown; a later
			// success overwrites them, and info reaches msg only on success.
			var info = new BattleInfo();
			info.battleSettingInfo = new BattleSettingInfo();

			for (var retryCnt = 0; retryCnt < RETRY; retryCnt++)
			{
				//API通信
				IEnumerator ie1 = UnityHttpRequestDownload(url, null);
				yield return StartCoroutine(ie1);
				
				string dinosaurApiData = (string)ie1.Current;
				
				dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
				
				//文字構造チェックを行います。
				try
				{
					if (dinosaurApiData.Length > 0)
					{
						JSONObject jdata = new JSONObject(dinosaurApiData);
						
						int code = (int)jdata.GetField("code").n;
						
						DebugPlayMode.Log("code:" + code);
						
						if (code == 1)
						{
							JSONObject d = jdata.GetField("datas");

							// "datas" is an object holding the area record, the stage array and
							// three numeric battle settings, each read as float from its .n value.
							JSONObject areaDatas = d.GetField("mDinosaurBattleArea");
							JSONObject stageDatas = d.GetField("mDinosaurBattleStage");

							info.masterBattleAreaInfo = LitJson.JsonMapper.ToObject<BattleAreaInfo>(areaDatas.ToString());
							info.battleStageInfos = LitJson.JsonMapper.ToObject<BattleStageInfo[]>(stageDatas.ToString());

							info.battleSettingInfo.battleCriticalAttack = (float)d.GetField("battleCriticalAttack").n;
							info.battleSettingInfo.battleCriticalRate = (float)d.GetField("battleCriticalRate").n;
							info.battleSettingInfo.battleComboAttack = (float)d.GetField("battleComboAttack").n;

							dlFlag = true;
						}
						else
						{
							errorMsg = "DinosaurAPI error code:" + code;
						}
					}
				}
				catch (System.Exception e)
				{
					errorMsg = ("not json data:" + e);
					DebugPlayMode.LogError("not json data:" + e);
				}
				
				msg.code = DApiAccessResult.EnumResult.FRIEND_LISTS_DATA_RECEV_ERROR;
				msg.msg = errorMsg;
				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					msg.apiObjData = info;
					break;
				}
				
				yield return new WaitForSeconds(5);
			}
			
			//終了通知を投げます。
			SendMsg(msg);

			msg = null;
		}

		//
		// 対戦相手のドラゴン情報を取得する(アリーナ用)
		//
		public IEnumerator GetArenaCompetitionPlayerInfo(int uid, int exclusionUid = 0, ArenaBattle.ArenaManager.Arena_Battle_Kind mode = ArenaBattle.ArenaManager.Arena_Battle_Kind.Global, int opponentUid = 0, List<int> iDragons = null)
		{
			// Joins the ids with commas and no spaces: [12, 7, 30] becomes "12,7,30". A null or
			// empty list leaves an empty string, which is still formatted into the URL.
			string dragons = string.Empty;
			if (iDragons != null)
			{
				var i = 0;
				foreach (var dragonId in iDragons)
				{
					if (i == 0)
					{
						dragons = dragons + dragonId;
					}
					else
					{
						dragons = dragons + "," + dragonId;
					}
					
					i++;
				}
			}
			// Seven format arguments: the path, uid, exclusionUid, mode as int, opponentUid, the
			// level from CalcPlayerLv.CalcLv() and the joined dragon list. Their order must match
			// the placeholders in URL_GET_ARENA_COMPETITION_PLAYER_INFO.
			var url = string.Format(URL_GET_ARENA_COMPETITION_PLAYER_INFO, Setting.DINOSAUR_API_PLAYER_DATA_PATH, uid, exclusionUid, (int)mode, opponentUid, CalcPlayerLv.CalcLv(), dragons);
			
			//非同期実行
			IEnumerator cInfo = GetArenaPlayerInfoSub(url);
			yield return StartCoroutine(cInfo);

			// The cast holds because GetArenaPlayerInfoSub ends with a yield of its
			// DApiAccessResult after every other yield, and this coroutine waits for it to finish.
			var info = (DApiAccessResult)cInfo.Current;
			SendMsg(info);
		}

		/// <summary>
		/// Same flow as GetArenaCompetitionPlayerInfo, with only uid and mode in the URL.
		/// </summary>
		public IEnumerator GetArenaPlayerInfo(int uid, ArenaBattle.ArenaManager.Arena_Battle_Kind mode = ArenaBattle.ArenaManager.Arena_Battle_Kind.Global)
		{
			var url = string.Format(URL_GET_ARENA_PLAYER_INFO, Setting.DINOSAUR_API_PLAYER_DATA_PATH, uid, (int)mode);
			
			//非同期実行
			IEnumerator cInfo = GetArenaPlayerInfoSub(url);
			yield return StartCoroutine(cInfo);
			
			var info = (DApiAccessResult)cInfo.Current;
			SendMsg(info);
		}

		/// <summary>
		/// Shared by the two arena lookups. It does not call SendMsg; its last yield is the
		/// finished result, which the caller reads from Current and sends itself.
		/// </summary>
		private IEnumerator GetArenaPlayerInfoSub(string url)
		{
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";

			//リトライ回数
			const int RETRY = 3;

			DebugPlayMode.Log("url :" + url);
			
			var msg = new DApiAccessResult();

			// On success, the deserialized object replaces this one before it is attached to msg.
			ArenaBattle.DinoArenaBattleData info = new ArenaBattle.DinoArenaBattleData();
			info.dragonInfo = new ArenaBattle.DragonInfo[0];

			for (var retryCnt = 0; retryCnt < RETRY; retryCnt++)
			{
				//API通信
				IEnumerator ie1 = UnityHttpRequestDownload(url, null);
				yield return StartCoroutine(ie1);
				
				string dinosaurApiData = (string)ie1.Current;
				
				dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
				
				//文字構造チェックを行います。
				try
				{
					if (dinosaurApiData.Length > 0)
					{
						JSONObject jdata = new JSONObject(dinosaurApiData);
						
						int code = (int)jdata.GetField("code").n;

						DebugPlayMode.Log("code:" + code);

						if (code == 1)
						{
							JSONObject d = jdata.GetField("datas");
							
							// The player record sits under "DinoArenaBattleData" inside "datas".
							JSONObject infoData = d.GetField("DinoArenaBattleData");

							info = LitJson.JsonMapper.ToObject<ArenaBattle.DinoArenaBattleData>(infoData.ToString());
							
							dlFlag = true;
						}
						else
						{
							errorMsg = "DinosaurAPI error code:" + code;
						}
					}
				}
				catch (System.Exception e)
				{
					errorMsg = ("not json data:" + e);
					DebugPlayMode.LogError("not json data:" + e);
				}
				
				msg.code = DApiAccessResult.EnumResult.FRIEND_LISTS_DATA_RECEV_ERROR;
				msg.msg = errorMsg;
				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					msg.apiObjData = info;
					break;
				}
				
				yield return new WaitForSeconds(5);
			}
			
			//終了通知を投げます。
			yield return msg;
		}

		//
		// アリーナ戦闘記録を保存する
		//
		public IEnumerator SetArenaBattleHistory(int uid, int opponentUid, ArenaBattle.BattleResultKind kind, ArenaBattle.ArenaManager.Arena_Battle_Kind mode = ArenaBattle.ArenaManager.Arena_Battle_Kind.Global, int exp = 0, int dragonId = 0, int opponentExp = 0, int opponentDragonId = 0, int snatchWin = 0, int snatchLose = 0, List<int> iBattleMembers = null, int treasureSeasonKind = 0, int treasureId = 0, string overlapCode = "")
		{
			// Joined the same way as the dragon list above: [4, 9] becomes "4,9", and null gives
			// an empty string.
			string battleMembers = string.Empty;
			if (iBattleMembers != null)
			{
				var i = 0;
				foreach (var memberId in iBattleMembers)
				{
					if (i == 0)
					{
						battleMembers = battleMembers + memberId;
					}
					else
					{
						battleMembers = battleMembers + "," + memberId;
					}
					
					i++;
				}
			}

			// Fifteen format arguments, with the two enums passed as ints. Their order must match
			// the placeholder indices in URL_GET_ARENA_BATTLE_HISTORY.
			var url = string.Format(URL_GET_ARENA_BATTLE_HISTORY, Setting.DINOSAUR_API_PLAYER_DATA_PATH
				, uid, opponentUid, (int)kind, (int)mode, exp, dragonId, opponentExp, opponentDragonId, snatchWin, snatchLose, treasureSeasonKind, treasureId, battleMembers, overlapCode);
			
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";
			
			//リトライ回数
			const int RETRY = 3;
			
			DebugPlayMode.Log("url :" + url);
			
			var msg = new DApiAccessResult();
			
			// Overwritten on the first pass of the loop. It matters only for the failure code this
			// method uses, which is ERROR as well.
			msg.code = DApiAccessResult.EnumResult.ERROR;
			
			ArenaBattle.ArenaBattleHistoryResult result = null;
			
			for (var retryCnt = 0; retryCnt < RETRY; retryCnt++)
			{
				// Logs the attempt number, 1 to 3.
				DebugPlayMode.Log("[Debug]DApiAccess.SetArenaBattleHistory:" + (retryCnt + 1) + "回目");

				//API通信
				IEnumerator ie1 = UnityHttpRequestDownload(url, null);
				yield return StartCoroutine(ie1);
				
				string dinosaurApiData = (string)ie1.Current;
				
				dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
				
				//文字構造チェックを行います。
				try
				{
					if (dinosaurApiData.Length > 0)
					{
						JSONObject jdata = new JSONObject(dinosaurApiData);
						
						int code = (int)jdata.GetField("code").n;
						
						DebugPlayMode.Log("code:" + code);
						
						if (code == 1)
						{
							JSONObject d = jdata.GetField("datas");
							
							// A missing or JSON-null "datas" still counts as success, so RECEV_OK
							// can arrive with apiObjData null.
							if (d != null && d.type != JSONObject.Type.NULL)
							{
								result = LitJson.JsonMapper.ToObject<ArenaBattle.ArenaBattleHistoryResult>(d.ToString());
							}
							else
							{
								result = null;
							}
							
							dlFlag = true;
						}
						else
						{
							errorMsg = "DinosaurAPI error code:" + code;
						}
					}
				}
				catch (System.Exception e)
				{
					errorMsg = ("not json data:" + e);
					DebugPlayMode.LogError("not json data:" + e);
				}
				
				msg.code = DApiAccessResult.EnumResult.ERROR;
				msg.msg = errorMsg;
				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					// The text is cleared because errorMsg still holds its starting text, or an
					// earlier attempt's error, when success is reached.
					msg.msg = string.Empty;
					msg.apiObjData = result;
					break;
				}
				
				yield return new WaitForSeconds(5);
			}
			
			//終了通知を投げます。
			SendMsg(msg);
			
			// After SendMsg, the coroutine waits one more frame and then ends.
			yield return null;
		}

		public IEnumerator GetArenaRankingList(int uid = 0)
		{
			var url = string.Format(URL_GET_ARENA_POINT_RANKING_LIST, Setting.DINOSAUR_API_PLAYER_DATA_PATH, uid);

			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";
			
			//リトライ回数
			const int RETRY = 3;
			
			DebugPlayMode.Log("url :" + url);
			
			var msg = new DApiAccessResult();
			
			List<ArenaBattle.DinoArenaBattleData> info = new List<ArenaBattle.DinoArenaBattleData>();

			for (var retryCnt = 0; retryCnt < RETRY; retryCnt++)
			{
				//API通信
				IEnumerator ie1 = UnityHttpRequestDownload(url, null);
				yield return StartCoroutine(ie1);
				
				// This body is not URL-unescaped. It is read as Base64 text.
				string tmpStr = (string)ie1.Current;

				//文字構造チェックを行います。
				try
				{
					if (tmpStr.Length > 0)
					{
						// Base64 decoding, then UnGZip, then ASCII text, then setDinosaurApiData.
						// Any step that throws lands in the catch and fails the attempt.
						byte[] byteArray = System.Convert.FromBase64String(tmpStr);

						//ここでGZipを見る
						byteArray = Util.UnGZip(byteArray);
						
						tmpStr = System.Text.Encoding.ASCII.GetString(byteArray);

						//文字列をサーバデータに変換
						string convTxt = setDinosaurApiData(tmpStr);
						
						// A null result from setDinosaurApiData skips parsing and leaves the
						// attempt failed with the current errorMsg.
						if (convTxt != null)
						{
							JSONObject jdata = new JSONObject(convTxt);
							
							int code = (int)jdata.GetField("code").n;
							
							DebugPlayMode.Log("code:" + code);
							
							if (code == 1)
							{
								JSONObject datas = jdata.GetField("datas");
								
								JSONObject infoData = datas.GetField("DinoArenaBattleData");

								// "DinoArenaBattleData" is mapped here as a list, unlike the
								// single record in GetArenaPlayerInfoSub.
								info = LitJson.JsonMapper.ToObject<List<ArenaBattle.DinoArenaBattleData>>(infoData.ToString());

								//dragonInfo[0] not[null]対応
								for(int i = 0;i < info.Count; i++)
								{
									// A dragonInfo array that holds only one null element is
									// replaced with an empty one, so consumers see zero dragons. A
									// dragonInfo that is itself null throws here and fails the
									// attempt.
									if(info[i].dragonInfo.Length == 1 && info[i].dragonInfo[0] == null)
									{
										info[i].dragonInfo = new ArenaBattle.DragonInfo[0];
									}
								}

								dlFlag = true;
							}
							else
							{
								errorMsg = "DinosaurAPI error code:" + code;
							}
						}
					}
				}
				catch (System.Exception e)
				{
					errorMsg = ("not json data:" + e);
					DebugPlayMode.LogError("not json data:" + e);
				}
				
				msg.code = DApiAccessResult.EnumResult.FRIEND_LISTS_DATA_RECEV_ERROR;
				msg.msg = errorMsg;
				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					msg.apiObjData = info;
					break;
				}
				
				yield return new WaitForSeconds(5);
			}
			
			//終了通知を投げます。
			SendMsg(msg);
		}

		//リーグ用データ取得
		public IEnumerator GetLeagueInfo(int uid = 0)
		{
			var url = string.Format(URL_GET_LEAGUE_INFO, Setting.DINOSAUR_API_PLAYER_DATA_PATH, uid);

			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";
			
			//リトライ回数
			const int RETRY = 3;
			
			DebugPlayMode.Log("url :" + url);
			
			var msg = new DApiAccessResult();
			
			var info = new ArenaBattle.LeagueInfo();
			info.infoBase = new ArenaBattle.LeagueInfoBase();
			info.leagueRankings = new ArenaBattle.DinoArenaBattleData[0];
			info.topPlayerRankings = new ArenaBattle.DinoArenaBattleData[0];

			for (var retryCnt = 0; retryCnt < RETRY; retryCnt++)
			{
				//API通信
				IEnumerator ie1 = UnityHttpRequestDownload(url, null);
				yield return StartCoroutine(ie1);
				
				string dinosaurApiData = (string)ie1.Current;

				// Waits one frame after the download before decoding begins.
				yield return null;

				//文字構造チェックを行います。
				try
				{
					//文字列をサーバデータに変換
					string tmpStr = setDinosaurApiData(dinosaurApiData);

					// setDinosaurApiData runs on the raw body before Base64 decoding, and again on
					// the unzipped text. The JSON is only parsed from the second result. An empty
					// body, bad Base64 or bad gzip throws into the catch below and counts as a
					// failed attempt.
					byte[] byteArray = System.Convert.FromBase64String(tmpStr);

					//ここでGZipを見る
					byteArray = Util.UnGZip(byteArray);
					
					tmpStr = System.Text.Encoding.ASCII.GetString(byteArray);
					
					//文字列をサーバデータに変換
					dinosaurApiData = setDinosaurApiData(tmpStr);

					if (dinosaurApiData != null)
					{
						JSONObject jdata = new JSONObject(dinosaurApiData);
						
						int code = (int)jdata.GetField("code").n;
						
						DebugPlayMode.Log("code:" + code);
						
						if (code == 1)
						{
							JSONObject datas = jdata.GetField("datas");
							
							JSONObject infoData = datas.GetField("LeagueInfo");
	
							// A JSON-null "LeagueInfo" still counts as success, so RECEV_OK can
							// carry a null apiObjData.
							if(infoData.type != JSONObject.Type.NULL)
							{
								info = LitJson.JsonMapper.ToObject<ArenaBattle.LeagueInfo>(infoData.ToString());
							}
							else
							{
								info = null;
							}
							dlFlag = true;
						}
						else
						{
							errorMsg = "DinosaurAPI error code:" + code;
						}
					}
				}
				catch (System.Exception e)
				{
					errorMsg = ("not json data:" + e);
					DebugPlayMode.LogError("not json data:" + e);
				}
				
				msg.code = DApiAccessResult.EnumResult.FRIEND_LISTS_DATA_RECEV_ERROR;
				msg.msg = errorMsg;
				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					msg.apiObjData = info;
					break;
				}
				
				yield return new WaitForSeconds(5);
			}
			
			//終了通知を投げます。
			SendMsg(msg);
		}
		
		//
		// プレイヤー回復ドラゴンオーブを設定する
		//
		public IEnumerator SetOrbRecovery(int uid, int kind, int value)
		{
			// Made once, before the loop, so all three attempts send the same overlap value in the
			// URL.
			string overlap = Util.MakeOverlapCode();

			var url = string.Format(URL_SET_ORB_RECOVERY, Setting.DINOSAUR_API_PLAYER_DATA_PATH, uid, kind, value, overlap);
			
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";
			
			//リトライ回数
			const int RETRY = 3;
			
			DebugPlayMode.Log("url :" + url);
			
			var msg = new DApiAccessResult();
			
			// Overwritten on the first pass of the loop with SET_ORB_RECOVERY_RECEV_ERROR or
			// RECEV_OK.
			msg.code = DApiAccessResult.EnumResult.ERROR;
			
			for (var retryCnt = 0; retryCnt < RETRY; retryCnt++)
			{
				//API通信
				IEnumerator ie1 = UnityHttpRequestDownload(url, null);
				yield return StartCoroutine(ie1);
				
				string dinosaurApiData = (string)ie1.Current;
				
				dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
				
				//文字構造チェックを行います。
				try
				{
					if (dinosaurApiData != null)
					{
						JSONObject jdata = new JSONObject(dinosaurApiData);
						
						int code = (int)jdata.GetField("code").n;
						
						DebugPlayMode.Log("code:" + code);
						
						if (code == 1)
						{
							dlFlag = true;
							// Cleared so that a success reports an empty message instead of the
							// starting text or an earlier attempt's error.
							errorMsg = string.Empty;
						}
						else
						{
							errorMsg = "DinosaurAPI error code:" + code;
						}
					}
				}
				catch (System.Exception e)
				{
					errorMsg = ("not json data:" + e);
					DebugPlayMode.LogError("not json data:" + e);
				}
				
				msg.code = DApiAccessResult.EnumResult.SET_ORB_RECOVERY_RECEV_ERROR;
				msg.msg = errorMsg;
				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					break;
				}
				
				yield return new WaitForSeconds(5);
			}
			
			//終了通知を投げます。
			SendMsg(msg);

			msg = null;
		}
	}
}

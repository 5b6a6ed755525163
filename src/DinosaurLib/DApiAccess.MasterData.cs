/*
 * Downloads master data from the game's API and stores it in static fields of DApiReceiverData for
 * the rest of the client to read. GetAllMasterData fetches one compressed bundle that holds every
 * table, decodes it, deserializes each table with LitJson, fills defaults for optional tables,
 * links skills to dinosaurs and rewrites line breaks. The other four coroutines each refresh a
 * single table from its own endpoint. Every coroutine makes up to three attempts, stops at the
 * first response whose "code" is 1, and reports one DApiAccessResult through SendMsg at the end.
 * Tables assigned before an exception in a failed attempt stay assigned.
 */
using DinosaurLib;
using CielaSpike;
using LitJson;
using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace DinosaurLib
{
	public partial class DApiAccess : MonoBehaviour
	{
		/// <summary>
		/// Runs as a plain Unity coroutine, because it starts a nested coroutine on this
		/// MonoBehaviour and waits with WaitForSeconds. The caller learns the outcome only through
		/// the single SendMsg call at the end.
		/// </summary>
		public IEnumerator GetAllMasterData()
		{
			// Becomes true only after every table in the success block has been assigned without
			// throwing. It is never reset, but the loop breaks as soon as it is set.
			bool dlFlag = false;
			// Kept as is when setDinosaurApiData returns null. The variable outlives each attempt,
			// so a failure report carries the latest message written. For example, if attempt 1
			// returns code 3 and attempts 2 and 3 return null, the report reads "DinosaurAPI error
			// code:3".
			string errorMsg = "DinosaurAPI down";

			string adminPass = string.Empty;
			// Outside admin mode adminPass stays empty, so the fourth format argument is an empty
			// string.
			if (Setting.IsAdminMode())
			{
				adminPass = "ADMIN_CODE_PLACEHOLDER";
			}

			// The placeholders in URL_GET_MASTER_ALL_DATA receive, in order, the master-data path,
			// the device language code, the result of Util.osJudgment and the admin value.
			string url = string.Format(URL_GET_MASTER_ALL_DATA, new object[]
				{
					Setting.DINOSAUR_API_MASTERDATA_PATH,
					PlatformManager.GetLocalLanguageCode(),
					Util.osJudgment(),
					adminPass
				});
			// When an admin value is present, every occurrence of it is replaced with *** so that
			// it never reaches the log.
			DebugPlayMode.Log("url :" + (string.IsNullOrEmpty(adminPass) ? url : url.Replace(adminPass, "***")));
			// One result object is reused across attempts and overwritten on each pass, so only
			// the last attempt's outcome is sent.
			DApiAccessResult msg = new DApiAccessResult();
			// At most three attempts, with a 5 s wait after each failed one.
			for (int i = 0; i < 3; i++)
			{
				IEnumerator dlresult = UnityHttpRequestDownload(url, null);
				// Waits for the download coroutine to finish. Its last yielded value, read through
				// Current, is the response body.
				yield return this.StartCoroutine(dlresult);
				string dinosaurApiData = ((string)dlresult.Current);
				try
				{
					// Decode chain: URL-unescape, Base64-decode, gunzip, then ASCII text. Each
					// step takes the previous step's output. Any failure throws into the catch
					// below and counts as a failed attempt.
					string unescaped = UnityEngine.WWW.UnEscapeURL(dinosaurApiData);
					byte[] bytes = Convert.FromBase64String(unescaped);
					bytes = Util.UnGZip(bytes);
					string json = System.Text.Encoding.ASCII.GetString(bytes);
					// setDinosaurApiData can return null. In that case nothing is parsed and the
					// attempt fails with errorMsg unchanged.
					dinosaurApiData = setDinosaurApiData(json);

					if (dinosaurApiData != null)
					{
						JSONObject jsonObject = new JSONObject(dinosaurApiData);
						// The envelope carries a numeric "code". Only 1 counts as success, and
						// then the tables are read from "datas".
						int code = (int)jsonObject.GetField("code").n;
						DebugPlayMode.Log("code:" + code);
						if (code == 1)
						{
							JSONObject datas = jsonObject.GetField("datas");
							// Tables read as datas.GetField(...).ToString() with no null check are
							// required. If one is missing, the call on null throws, the attempt
							// fails, and the tables already assigned above it keep this attempt's
							// values.
							MasterDinosaur[] dinosaurs = JsonMapper.ToObject<MasterDinosaur[]>(datas.GetField("masterDinosaurInfo").ToString());
							DApiReceiverData.dinosaurMasters = dinosaurs;
							// These two storage setters receive the dinosaurs before SetSkillData
							// links battleSkill and battleLeaderSkill.
							DinoStorageDataAccess.SetMotionDinoData(DApiReceiverData.dinosaurMasters);
							DinoStorageDataAccess.SetAttackNormalFrameDinoData(DApiReceiverData.dinosaurMasters);

							MasterPlayerLevelLimit[] mplList = JsonMapper.ToObject<MasterPlayerLevelLimit[]>(datas.GetField("masterPlayerLevelLimit").ToString());
							DApiReceiverData.masterPlayerLevelLimitLists = mplList;

							MasterHabitat[] habitats = JsonMapper.ToObject<MasterHabitat[]>(datas.GetField("masterHabitatInfo").ToString());
							DApiReceiverData.masterHabitatLists = habitats;

							MasterDecoration[] decorations = JsonMapper.ToObject<MasterDecoration[]>(datas.GetField("masterDecoration").ToString());
							DApiReceiverData.masterDecorationLists = decorations;

							MasterFoodHouse[] foodHouses = JsonMapper.ToObject<MasterFoodHouse[]>(datas.GetField("masterFoodHouse").ToString());
							DApiReceiverData.masterFoodHouseLists = foodHouses;
							MasterFood[] foods = JsonMapper.ToObject<MasterFood[]>(datas.GetField("masterFood").ToString());
							DApiReceiverData.masterFoods = foods;

							MasterNameList[] nameLists = JsonMapper.ToObject<MasterNameList[]>(datas.GetField("masterNameList").ToString());
							DApiReceiverData.masterDinosaurNameLists = nameLists;

							MasterDinosaurAttribute[] attributes = JsonMapper.ToObject<MasterDinosaurAttribute[]>(datas.GetField("masterDinosaurAttribute").ToString());
							DApiReceiverData.masterDinosaurAttributes = attributes;

							DApiReceiverData.masterNestLists = JsonMapper.ToObject<MasterNest[]>(datas.GetField("masterNest").ToString());

							// masterLab is deserialized twice into two independent arrays.
							// MasterLineReplace edits only masterLabLists, so masterBreedingCaves
							// keeps the info text as received.
							DApiReceiverData.masterBreedingCaves = JsonMapper.ToObject<MasterBreedingCave[]>(datas.GetField("masterLab").ToString());
							DApiReceiverData.masterLabLists = JsonMapper.ToObject<MasterBreedingCave[]>(datas.GetField("masterLab").ToString());

							DApiReceiverData.masterEvolutionTemples = JsonMapper.ToObject<MasterEvolutionTemple[]>(datas.GetField("masterEvolutionTemple").ToString());

							// Optional-table pattern: a missing or non-array node becomes an empty
							// array. MasterLineReplace can then iterate masterMagicTemples without
							// a null check.
							JSONObject node = datas.GetField("masterMagicTemple");
							if (node != null && node.type == JSONObject.Type.ARRAY)
							{
								DApiReceiverData.masterMagicTemples = JsonMapper.ToObject<MasterMagicTemple[]>(node.ToString());
							}
							else
							{
								DApiReceiverData.masterMagicTemples = new MasterMagicTemple[0];
							}

							node = datas.GetField("masterMelranorMansion");
							if (node != null && node.type == JSONObject.Type.ARRAY)
							{
								DApiReceiverData.masterMelranorMansions = JsonMapper.ToObject<MasterMelranorMansion[]>(node.ToString());
							}
							else
							{
								DApiReceiverData.masterMelranorMansions = new MasterMelranorMansion[0];
							}

							MasterPurchase masterPurchase = JsonMapper.ToObject<MasterPurchase>(datas.GetField("masterPurchase").ToString());
							DApiReceiverData.masterPurchaseLists = masterPurchase;

							MasterExpand masterExpand = JsonMapper.ToObject<MasterExpand>(datas.GetField("masterExpand").ToString());
							DApiReceiverData.masterExpands = masterExpand;
							MasterExpandSpecial masterExpandSpecial = JsonMapper.ToObject<MasterExpandSpecial>(datas.GetField("masterExpandSpecial").ToString());
							DApiReceiverData.masterExpandSpecials = masterExpandSpecial;

							DApiReceiverData.masterObstacleLists = JsonMapper.ToObject<MasterObstacle[]>(datas.GetField("masterObstacle").ToString());
							DApiReceiverData.masterCoinPotLists = JsonMapper.ToObject<MasterCoinPot[]>(datas.GetField("masterCoinPot").ToString());
							DApiReceiverData.masterJewelMineLists = JsonMapper.ToObject<MasterJewelMine[]>(datas.GetField("masterJewelMine").ToString());
							
							MasterPlayerLvUpTotalExp[] masterlvUpTotalExps = JsonMapper.ToObject<MasterPlayerLvUpTotalExp[]>(datas.GetField("masterPlayerLvUpTotalExp").ToString());
							DApiReceiverData.masterPlayerLvUpTotalExpeLists = masterlvUpTotalExps;

							DApiReceiverData.masterJackPots = JsonMapper.ToObject<MasterJackPot>(datas.GetField("masterJackPot").ToString());
							DApiReceiverData.masterStorages = JsonMapper.ToObject<MasterStorage[]>(datas.GetField("masterStorage").ToString());
							DApiReceiverData.masterAnnouncements = JsonMapper.ToObject<MasterAnnouncement[]>(datas.GetField("masterAnnouncement").ToString());

							// When this node is absent or not an array, masterSystemAnnouncements
							// is left untouched and keeps whatever an earlier load stored.
							// masterLimitedDiscountInfos and masterBreedBoostCompounds below
							// follow the same rule.
							node = datas.GetField("masterSystemAnnouncement");
							if (node != null && node.type == JSONObject.Type.ARRAY)
							{
								DApiReceiverData.masterSystemAnnouncements = JsonMapper.ToObject<MasterSystemAnnouncement[]>(node.ToString());
							}
							// Reset to null on every successful envelope. Nothing in this method
							// refills it.
							DApiReceiverData.masterDeleteObstacleLists = null;
							DApiReceiverData.masterBattleSkills = JsonMapper.ToObject<BattleSkill[]>(datas.GetField("masterSkill").ToString());
							DApiReceiverData.masterLeaderBattleSkills = JsonMapper.ToObject<BattleLeaderSkill[]>(datas.GetField("masterLeaderSkill").ToString());
							DApiReceiverData.masterBattleItems = JsonMapper.ToObject<MasterBattleItem[]>(datas.GetField("masterBattleItem").ToString());
							// The two "what's new" tables are plain string arrays.
							DApiReceiverData.masterWhatNewLevel = JsonMapper.ToObject<string[]>(datas.GetField("masterWhatNewLevel").ToString());
							DApiReceiverData.masterWhatNewArea = JsonMapper.ToObject<string[]>(datas.GetField("masterWhatNewArea").ToString());
							DApiReceiverData.masterEvolutionBreed = JsonMapper.ToObject<EvolutionBreed[]>(datas.GetField("masterEvolutionBreed").ToString());

							node = datas.GetField("masterLimitedDiscountInfo");
							if (node != null && node.type == JSONObject.Type.ARRAY)
							{
								DApiReceiverData.masterLimitedDiscountInfos = JsonMapper.ToObject<MasterLimitedDiscountInfo[]>(node.ToString());
							}

							node = datas.GetField("masterBreedingFirstList");
							if (node != null && node.type == JSONObject.Type.ARRAY)
							{
								DApiReceiverData.masterMasterBreedingFirstLists = JsonMapper.ToObject<MasterBreedingFirstList[]>(node.ToString());
							}
							else
							{
								DApiReceiverData.masterMasterBreedingFirstLists = new MasterBreedingFirstList[0];
							}

							node = datas.GetField("masterEvolutionFirstList");
							if (node != null && node.type == JSONObject.Type.ARRAY)
							{
								DApiReceiverData.masterEvolutionFirstLists = JsonMapper.ToObject<MasterEvolutionFirstList[]>(node.ToString());
							}
							else
							{
								DApiReceiverData.masterEvolutionFirstLists = new MasterEvolutionFirstList[0];
							}

							node = datas.GetField("masterCollectionReward");
							if (node.type == JSONObject.Type.ARRAY)
							{
								DApiReceiverData.masterCollectionRewards = JsonMapper.ToObject<MasterCollectionReward[]>(node.ToString());
							}
							else
							{
								DApiReceiverData.masterCollectionRewards = new MasterCollectionReward[0];
							}

							DApiReceiverData.masterBreedingBoostHints = JsonMapper.ToObject<MasterBreedingBoostHint[]>(datas.GetField("masterBreedingBoostHint").ToString());

							DApiReceiverData.masterBreedingHints = JsonMapper.ToObject<MasterBreedingHint[]>(datas.GetField("masterBreedingHint").ToString());

							node = datas.GetField("masterBreedboostCompound");
							if (node != null && node.type == JSONObject.Type.ARRAY)
							{
								DApiReceiverData.masterBreedBoostCompounds = JsonMapper.ToObject<MasterBreedBoostCompound[]>(node.ToString());
							}

							// Scalar settings are read through .n, and the int cast truncates
							// (14400.7 becomes 14400). When the key is absent the value falls back
							// to 14400.
							node = datas.GetField("masterArenaOrbUpdateTime");
							if (node != null)
							{
								DApiReceiverData.masterArenaOrbUpdateTime = (int)node.n;
							}
							else
							{
								DApiReceiverData.masterArenaOrbUpdateTime = 14400;
							}
							
							// Applied only when present; otherwise the previous value remains.
							// These three messages go through Util.ReplaceBRNewLine, not the
							// Util.ReplaceNewLine used in MasterLineReplace.
							node = datas.GetField("masterArenaInfoMessage");
							if (node != null)
							{
								DApiReceiverData.masterArenaInfoMessage = JsonMapper.ToObject<MasterArenaInfoMessage>(node.ToString());
								DApiReceiverData.masterArenaInfoMessage.seasonOffMessage = Util.ReplaceBRNewLine(DApiReceiverData.masterArenaInfoMessage.seasonOffMessage);
								DApiReceiverData.masterArenaInfoMessage.noLevelMessage = Util.ReplaceBRNewLine(DApiReceiverData.masterArenaInfoMessage.noLevelMessage);
								DApiReceiverData.masterArenaInfoMessage.noLevelSeasonOff = Util.ReplaceBRNewLine(DApiReceiverData.masterArenaInfoMessage.noLevelSeasonOff);
							}

							node = datas.GetField("masterDeviceChangeGuide");
							if (node != null)
							{
								DApiReceiverData.masterDeviceChangeGuide = JsonMapper.ToObject<MasterDeviceChangeGuide>(node.ToString());
							}

							node = datas.GetField("masterTreasure");
							if (node != null && node.type == JSONObject.Type.ARRAY)
							{
								DApiReceiverData.mastermTreasureLists = JsonMapper.ToObject<MastermTreasure[]>(node.ToString());
							}
							else
							{
								DApiReceiverData.mastermTreasureLists = new MastermTreasure[0];
							}

							node = datas.GetField("masterTicket");
							if (node != null && node.type == JSONObject.Type.ARRAY)
							{
								DApiReceiverData.mastermTicketLists = JsonMapper.ToObject<MastermTicket[]>(node.ToString());
							}
							else
							{
								DApiReceiverData.mastermTicketLists = new MastermTicket[0];
							}

							// The fallback assigns the
							// TicketUtil.MelranorMansionBuildingFinishItems array reference
							// itself. A later change to elements through either name is visible
							// through both.
							node = datas.GetField("masterMelranorMansionBuildingFinishItems");
							if (node != null)
							{
								DApiReceiverData.MelranorMansionBuildingFinishItems = JsonMapper.ToObject<int[]>(node.ToString());
							}
							else
							{
								DApiReceiverData.MelranorMansionBuildingFinishItems = TicketUtil.MelranorMansionBuildingFinishItems;
							}

							// Needs dinosaurMasters, masterBattleSkills and
							// masterLeaderBattleSkills, which are all assigned above, so it has to
							// stay after them.
							SetSkillData();
							// Must run after every list it walks is assigned. It walks
							// masterMagicTemples and masterMelranorMansions, so those fall back to
							// empty arrays rather than null when absent.
							MasterLineReplace();

							// When absent the value falls back to 600.
							node = datas.GetField("masterEnergyUpdateTime");
							if (node != null)
							{
								DApiReceiverData.masterEnergyUpdateTime = (int)node.n;
							}
							else
							{
								DApiReceiverData.masterEnergyUpdateTime = 600;
							}

							// Cast to float. When absent the value falls back to 0.5.
							node = datas.GetField("masterBreedBottomUpRation");
							if (node != null)
							{
								DApiReceiverData.masterBottomUpRation = (float)node.n;
							}
							else
							{
								DApiReceiverData.masterBottomUpRation = 0.5f;
							}

							// Tests for a JSON null as well as a missing key, so
							// "masterDailyBonusInfo": null yields a null field instead of reaching
							// JsonMapper. Guild base and guild treasure below do the same.
							node = datas.GetField("masterDailyBonusInfo");
							if (node != null && node.type != JSONObject.Type.NULL)
							{
								DApiReceiverData.masterDailyBonusInfo = JsonMapper.ToObject<DailyBonusInfo>(node.ToString());
							}
							else
							{
								DApiReceiverData.masterDailyBonusInfo = null;
							}

							node = datas.GetField("masterLeagueBonusEvent");
							if (node != null)
							{
								DApiReceiverData.leagueBonusEvent = JsonMapper.ToObject<LeagueBonusEvent>(node.ToString());
							}

							// Both speed-up icon values fall back to 10 when absent.
							node = datas.GetField("masterHatchSpeedUpGoalIcon");
							if (node != null)
							{
								DApiReceiverData.hatchSpeedUpGoalIcon = (int)node.n;
							}
							else
							{
								DApiReceiverData.hatchSpeedUpGoalIcon = 10;
							}

							node = datas.GetField("masterBreedSpeedUpGoalIcon");
							if (node != null)
							{
								DApiReceiverData.breedSpeedUpGoalIcon = (int)node.n;
							}
							else
							{
								DApiReceiverData.breedSpeedUpGoalIcon = 10;
							}

							// Only existence is checked here. When absent the field becomes null,
							// so readers of masterSeinegenerations must handle null.
							node = datas.GetField("masterSeinegeneration");
							if (node != null)
							{
								DApiReceiverData.masterSeinegenerations = JsonMapper.ToObject<MasterSeinegeneration[]>(node.ToString());
							}
							else
							{
								DApiReceiverData.masterSeinegenerations = null;
							}

							// Falls back to null rather than an empty array, unlike the magic
							// temple and mansion tables. The same holds for attribute foods, jewel
							// packs and the product-id list below.
							node = datas.GetField("masterStoneInfo");
							if (node != null && node.type == JSONObject.Type.ARRAY)
							{
								DApiReceiverData.masterStones = JsonMapper.ToObject<MasterStone[]>(node.ToString());
							}
							else
							{
								DApiReceiverData.masterStones = null;
							}

							node = datas.GetField("masterMelranorMansionItemInfo");
							if (node != null && node.type == JSONObject.Type.ARRAY)
							{
								DApiReceiverData.masterMelranorMansionItems = JsonMapper.ToObject<MasterMelranorMansionItem[]>(node.ToString());
							}
							else
							{
								DApiReceiverData.masterMelranorMansionItems = new MasterMelranorMansionItem[0];
							}

							node = datas.GetField("masterBreedSpeedUpActHatchSpeedUpOff");
							if (node != null)
							{
								DApiReceiverData.breedSpeedUpActHatchSpeedUpOff = (int)node.n;
							}
							else
							{
								DApiReceiverData.breedSpeedUpActHatchSpeedUpOff = 0;
							}

							node = datas.GetField("masterGuildBase");
							if (node != null && node.type != JSONObject.Type.NULL)
							{
								DApiReceiverData.masterGuildBase = JsonMapper.ToObject<MasterGuildBase>(node.ToString());
							}
							else
							{
								DApiReceiverData.masterGuildBase = null;
							}

							node = datas.GetField("masterGuildMinLv");
							if (node != null)
							{
								DApiReceiverData.masterGuildMinLv = (int)node.n;
							}
							else
							{
								// When absent the value falls back to 8.
								DApiReceiverData.masterGuildMinLv = 8;
							}

							// When present, the values are written into slots 0 and 1 of the
							// existing array, so that array must already exist with at least two
							// elements. When absent, the array is replaced by a new two-element
							// array of DateTime.MinValue. DateTime.Parse follows the current
							// culture and throws on unparsable text, which fails the attempt.
							node = datas.GetField("masterGuildRankEventTermSetting");
							if (node != null)
							{
								string begin = node.GetField("begin").str;
								string end = node.GetField("end").str;
								DApiReceiverData.masterGuildRankEventTermSetting[0] = DateTime.Parse(begin);
								DApiReceiverData.masterGuildRankEventTermSetting[1] = DateTime.Parse(end);
							}
							else
							{
								DApiReceiverData.masterGuildRankEventTermSetting = new DateTime[] { DateTime.MinValue, DateTime.MinValue };
							}

							node = datas.GetField("masterGuildTreasure");
							if (node != null && node.type != JSONObject.Type.NULL)
							{
								DApiReceiverData.masterGuildTreasure = JsonMapper.ToObject<MasterGuildTreasure>(node.ToString());
							}
							else
							{
								DApiReceiverData.masterGuildTreasure = null;
							}

							node = datas.GetField("masterAttributeFood");
							if (node != null && node.type == JSONObject.Type.ARRAY)
							{
								DApiReceiverData.masterAttributeFoods = JsonMapper.ToObject<MasterAttributeFood[]>(node.ToString());
							}
							else
							{
								DApiReceiverData.masterAttributeFoods = null;
							}

							node = datas.GetField("masterJewelPack");
							if (node != null && node.type == JSONObject.Type.ARRAY)
							{
								DApiReceiverData.masterJewelPacks = JsonMapper.ToObject<MasterJewelPack[]>(node.ToString());
							}
							else
							{
								DApiReceiverData.masterJewelPacks = null;
							}

							node = datas.GetField("masterPurchaseDragonJewelAndProductId");
							if (node != null && node.type == JSONObject.Type.ARRAY)
							{
								DApiReceiverData.masterPurchaseDragonJewelAndProductIds = JsonMapper.ToObject<MasterPurchaseDragonJewelAndProductId[]>(node.ToString());
							}
							else
							{
								DApiReceiverData.masterPurchaseDragonJewelAndProductIds = null;
							}

							// Reached only when every statement above ran without throwing.
							dlFlag = true;
						}
						else
						{
							errorMsg = "DinosaurAPI error code:" + code;
						}
					}
				}
				catch (Exception ex)
				{
					// ToString on the exception includes the stack trace, and all of it goes into
					// the message sent to listeners.
					errorMsg = "not json data:" + ex;
					DebugPlayMode.LogError("not json data:" + ex);
				}

				// The error code is set first on each pass and is replaced by RECEV_OK only on
				// success.
				msg.code = DApiAccessResult.EnumResult.DINOSAUR_ALL_MST_INFO_RECEV_ERROR;
				msg.msg = errorMsg;

				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					break;
				}

				// Yields for 5 s without blocking the frame loop. It also runs after the third
				// failure, so the failure report arrives about 5 s later.
				yield return new WaitForSeconds(5f);
			}

			// Sent exactly once, whether the outcome is success or the third failure.
			SendMsg(msg);
			msg = null;
		}

		/// <summary>
		/// For each dinosaur, scans masterBattleSkills in order and links the first skill whose id
		/// matches battleSkillId. Example: battleSkillId 12 with skill ids [5, 12, 12] links the
		/// element at index 1. A dinosaur with no match keeps battleSkill as it was deserialized.
		/// The cost is dinosaurs times skills.
		/// </summary>
		private void SetSkillData()
		{
			for (int i = 0; i < DApiReceiverData.dinosaurMasters.Length; i++)
			{
				for (int j = 0; j < DApiReceiverData.masterBattleSkills.Length; j++)
				{
					if (DApiReceiverData.dinosaurMasters[i].battleSkillId == DApiReceiverData.masterBattleSkills[j].id)
					{
						DApiReceiverData.dinosaurMasters[i].battleSkill = DApiReceiverData.masterBattleSkills[j];
						//ダウンロードしたデータはサーバー側での仕分けは実施されないため、ダウンロード時に仕分けを実施する。
						break;
					}
				}
			}

			// Called between the two linking passes, so these setters see battleSkill links but
			// not yet the leader links.
			DinoStorageDataAccess.SetAttackSkillFrameData(DApiReceiverData.dinosaurMasters);
			DinoStorageDataAccess.SetAttackNormalSE(DApiReceiverData.dinosaurMasters);

			// The same first-match scan, pairing battleLeaderSkillId with masterLeaderBattleSkills
			// ids.
			for (int k = 0; k < DApiReceiverData.dinosaurMasters.Length; k++)
			{
				for (int l = 0; l < DApiReceiverData.masterLeaderBattleSkills.Length; l++)
				{
					if (DApiReceiverData.dinosaurMasters[k].battleLeaderSkillId == DApiReceiverData.masterLeaderBattleSkills[l].id)
					{
						DApiReceiverData.dinosaurMasters[k].battleLeaderSkill = DApiReceiverData.masterLeaderBattleSkills[l];
						//ダウンロードしたデータはサーバー側での仕分けは実施されないため、ダウンロード時に仕分けを実施する。
						//leaderスキルもスキルと同様に対応する形で。
						break;
					}
				}
			}
		}

		/// <summary>
		/// Rewrites info in place through Util.ReplaceNewLine for every element of each array
		/// walked below, and also hint for dinosaurs. Every array it walks, and
		/// masterExpands.expandConditions, must be non-null, or a NullReferenceException fails the
		/// current attempt.
		/// </summary>
		private void MasterLineReplace()
		{
			foreach (MasterDinosaur masterDinosaur in DApiReceiverData.dinosaurMasters)
			{
				masterDinosaur.info = Util.ReplaceNewLine(masterDinosaur.info);
				masterDinosaur.hint = Util.ReplaceNewLine(masterDinosaur.hint);
			}

			foreach (MasterHabitat masterHabitat in DApiReceiverData.masterHabitatLists)
			{
				masterHabitat.info = Util.ReplaceNewLine(masterHabitat.info);
			}

			foreach (MasterDecoration masterDecoration in DApiReceiverData.masterDecorationLists)
			{
				masterDecoration.info = Util.ReplaceNewLine(masterDecoration.info);
			}

			foreach (MasterFoodHouse masterFoodHouse in DApiReceiverData.masterFoodHouseLists)
			{
				masterFoodHouse.info = Util.ReplaceNewLine(masterFoodHouse.info);
			}

			foreach (MasterNest masterNest in DApiReceiverData.masterNestLists)
			{
				masterNest.info = Util.ReplaceNewLine(masterNest.info);
			}

			foreach (MasterBreedingCave masterBreedingCave in DApiReceiverData.masterLabLists)
			{
				masterBreedingCave.info = Util.ReplaceNewLine(masterBreedingCave.info);
			}

			// masterExpands is a single object, so only its expandConditions list is walked.
			foreach (ExpandCondition expandCondition in DApiReceiverData.masterExpands.expandConditions)
			{
				expandCondition.info = Util.ReplaceNewLine(expandCondition.info);
			}

			foreach (MasterObstacle masterObstacle in DApiReceiverData.masterObstacleLists)
			{
				masterObstacle.info = Util.ReplaceNewLine(masterObstacle.info);
			}

			foreach (MasterCoinPot masterCoinPot in DApiReceiverData.masterCoinPotLists)
			{
				masterCoinPot.info = Util.ReplaceNewLine(masterCoinPot.info);
			}

			foreach (MasterJewelMine masterJewelMine in DApiReceiverData.masterJewelMineLists)
			{
				masterJewelMine.info = Util.ReplaceNewLine(masterJewelMine.info);
			}

			foreach (MasterMagicTemple masterMagicTemple in DApiReceiverData.masterMagicTemples)
			{
				masterMagicTemple.info = Util.ReplaceNewLine(masterMagicTemple.info);
			}

			foreach (MasterMelranorMansion masterMelranorMansion in DApiReceiverData.masterMelranorMansions)
			{
				masterMelranorMansion.info = Util.ReplaceNewLine(masterMelranorMansion.info);
			}
		}

		/// <summary>
		/// Refreshes only dinosaurMasters, from URL_GET_MASTER_DINOSAUR. It does not relink skills,
		/// rebuild storage data or rewrite line breaks. Its Ninja yields switch threads only when
		/// the coroutine is started as a Thread Ninja task.
		/// </summary>
		public IEnumerator GetDinosaurMstInfo()
		{
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";

			string url = string.Format(URL_GET_MASTER_DINOSAUR, new object[]
			{
				Setting.DINOSAUR_API_MASTERDATA_PATH
			});
			DebugPlayMode.Log("url :" + url);

			DApiAccessResult msg = new DApiAccessResult();
			for (int i = 0; i < 3; i++)
			{
				// Returns to Unity's main thread before creating the WWW request, because Unity
				// objects are used from that thread. yield www then waits for the request to
				// finish.
				yield return Ninja.JumpToUnity;
				WWW www = new WWW(url);
				yield return www;

				// This overload reads the body from the WWW object. A null result means no usable
				// data, and errorMsg keeps its current value.
				string dinosaurApiData = setDinosaurApiData(www);

				// After JumpBack, parsing and the Thread.Sleep below run on a background thread,
				// so the 5 s sleep does not stall frames.
				yield return Ninja.JumpBack;

				try
				{
					if (dinosaurApiData != null)
					{
						JSONObject jsonObject = new JSONObject(dinosaurApiData);
						int code = (int)jsonObject.GetField("code").n;
						DebugPlayMode.Log("code:" + code);
						if (code == 1)
						{
							// In this response "datas" is itself the dinosaur array, unlike the
							// nested layout of the full bundle.
							MasterDinosaur[] dinosaurs = JsonMapper.ToObject<MasterDinosaur[]>(jsonObject.GetField("datas").ToString());
							DApiReceiverData.dinosaurMasters = dinosaurs;
							dlFlag = true;
						}
						else
						{
							errorMsg = "DinosaurAPI error code:" + code;
						}
					}
				}
				catch (Exception ex)
				{
					errorMsg = "not json data:" + ex;
					DebugPlayMode.Log("not json data:" + ex);
				}

				// Same reporting rule as the full download: an error code on each pass, replaced
				// by RECEV_OK only on success.
				msg.code = DApiAccessResult.EnumResult.DINOSAUR_MST_INFO_RECEV_ERROR;
				msg.msg = errorMsg;

				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					break;
				}

				// この待ちはオートリトライが成功した場合でも影響しているので、ユーザーリトライする場合と同じくらいの時間待つようにするのはNG
				System.Threading.Thread.Sleep(5000);
			}
			// Switches back to the main thread so that SendMsg and its listeners run on Unity's
			// thread.
			yield return Ninja.JumpToUnity;

			SendMsg(msg);
			msg = null;
		}

		/// <summary>
		/// Same flow as GetDinosaurMstInfo, but for habitats. The second format argument, 1,
		/// separates this map-object request from the decoration (2) and food-house (4) requests.
		/// </summary>
		public IEnumerator GetMasterHabitatLists()
		{
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";

			string url = string.Format(URL_GET_MASTER_MAP_OBJECT, new object[]
			{
				Setting.DINOSAUR_API_MASTERDATA_PATH,
				1
			});
			DebugPlayMode.Log("url :" + url);
			DApiAccessResult msg = new DApiAccessResult();
			for (int i = 0; i < 3; i++)
			{
				yield return Ninja.JumpToUnity;
				WWW www = new WWW(url);
				yield return www;

				string dinosaurApiData = setDinosaurApiData(www);

				yield return Ninja.JumpBack;
				try
				{
					if (dinosaurApiData != null)
					{
						JSONObject jsonObject = new JSONObject(dinosaurApiData);
						int code = (int)jsonObject.GetField("code").n;
						DebugPlayMode.Log("code:" + code);
						if (code == 1)
						{
							JSONObject datas = jsonObject.GetField("datas");
							// Map-object responses nest the list under datas.MasterMapObject,
							// spelled with a capital M.
							JSONObject mapObject = datas.GetField("MasterMapObject");
							MasterHabitat[] habitats = JsonMapper.ToObject<MasterHabitat[]>(mapObject.ToString());
							// Unlike the full download, the info text here is not passed through
							// ReplaceNewLine.
							DApiReceiverData.masterHabitatLists = habitats;
							dlFlag = true;
						}
						else
						{
							errorMsg = "DinosaurAPI error code:" + code;
						}
					}
				}
				catch (Exception ex)
				{
					errorMsg = "not json data:" + ex;
					DebugPlayMode.Log("not json data:" + ex);
				}

				msg.code = DApiAccessResult.EnumResult.HABITAT_MST_INFO_RECEV_ERROR;
				msg.msg = errorMsg;

				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					break;
				}

				// この待ちはオートリトライが成功した場合でも影響しているので、ユーザーリトライする場合と同じくらいの時間待つようにするのはNG
				System.Threading.Thread.Sleep(5000);
			}
			yield return Ninja.JumpToUnity;

			SendMsg(msg);
			msg = null;
		}

		/// <summary>
		/// Map-object request with type 2. It replaces only masterDecorationLists and leaves the
		/// info text as received.
		/// </summary>
		public IEnumerator GetMasterDecorationLists()
		{
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";

			string url = string.Format(URL_GET_MASTER_MAP_OBJECT, new object[]
			{
				Setting.DINOSAUR_API_MASTERDATA_PATH,
				2
			});
			DebugPlayMode.Log("url :" + url);
			DApiAccessResult msg = new DApiAccessResult();
			for (int i = 0; i < 3; i++)
			{
				yield return Ninja.JumpToUnity;
				WWW www = new WWW(url);
				yield return www;

				string dinosaurApiData = setDinosaurApiData(www);

				yield return Ninja.JumpBack;
				try
				{
					if (dinosaurApiData != null)
					{
						JSONObject jsonObject = new JSONObject(dinosaurApiData);
						int code = (int)jsonObject.GetField("code").n;
						DebugPlayMode.Log("code:" + code);
						if (code == 1)
						{
							JSONObject datas = jsonObject.GetField("datas");
							JSONObject mapObject = datas.GetField("MasterMapObject");
							MasterDecoration[] decorations = JsonMapper.ToObject<MasterDecoration[]>(mapObject.ToString());
							DApiReceiverData.masterDecorationLists = decorations;
							dlFlag = true;
						}
						else
						{
							errorMsg = "DinosaurAPI error code:" + code;
						}
					}
				}
				catch (Exception ex)
				{
					errorMsg = "not json data:" + ex;
					DebugPlayMode.Log("not json data:" + ex);
				}

				msg.code = DApiAccessResult.EnumResult.DECORATION_MST_INFO_RECEV_ERROR;
				msg.msg = errorMsg;

				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					break;
				}

				// この待ちはオートリトライが成功した場合でも影響しているので、ユーザーリトライする場合と同じくらいの時間待つようにするのはNG
				System.Threading.Thread.Sleep(5000);
			}
			yield return Ninja.JumpToUnity;

			SendMsg(msg);
			msg = null;
		}

		/// <summary>
		/// Map-object request with type 4. It replaces only masterFoodHouseLists, using the same
		/// retry and reporting flow.
		/// </summary>
		public IEnumerator GetMasterFoodHouse()
		{
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";

			string url = string.Format(URL_GET_MASTER_MAP_OBJECT, new object[]
			{
				Setting.DINOSAUR_API_MASTERDATA_PATH,
				4
			});
			DebugPlayMode.Log("url :" + url);
			DApiAccessResult msg = new DApiAccessResult();
			for (int i = 0; i < 3; i++)
			{
				yield return Ninja.JumpToUnity;
				WWW www = new WWW(url);
				yield return www;

				string dinosaurApiData = setDinosaurApiData(www);

				yield return Ninja.JumpBack;
				try
				{
					if (dinosaurApiData != null)
					{
						JSONObject jsonObject = new JSONObject(dinosaurApiData);
						int code = (int)jsonObject.GetField("code").n;
						DebugPlayMode.Log("code:" + code);
						if (code == 1)
						{
							JSONObject datas = jsonObject.GetField("datas");
							JSONObject mapObject = datas.GetField("MasterMapObject");
							MasterFoodHouse[] foodHouses = JsonMapper.ToObject<MasterFoodHouse[]>(mapObject.ToString());
							DApiReceiverData.masterFoodHouseLists = foodHouses;
							dlFlag = true;
						}
						else
						{
							errorMsg = "DinosaurAPI error code:" + code;
						}
					}
				}
				catch (Exception ex)
				{
					errorMsg = "not json data:" + ex;
					DebugPlayMode.Log("not json data:" + ex);
				}

				msg.code = DApiAccessResult.EnumResult.FOOD_HOUSE_MST_INFO_RECEV_ERROR;
				msg.msg = errorMsg;

				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					break;
				}

				// この待ちはオートリトライが成功した場合でも影響しているので、ユーザーリトライする場合と同じくらいの時間待つようにするのはNG
				System.Threading.Thread.Sleep(5000);
			}
			yield return Ninja.JumpToUnity;

			SendMsg(msg);
			msg = null;
		}
	}
}

/*
 * Sends player state, billing records, purchase signatures and logs to the game's HTTP API from
 * Unity coroutines, and turns JSON replies into DApiAccessResult messages or updates of
 * DApiReceiverData lists. Request coroutines fill a URL format with Setting paths, send a WWW or
 * WWWForm request (directly or through UnityHttpRequestDownload), unescape the reply and read its
 * "code" field, where 1 means success. Most of them retry up to three times with five-second
 * pauses. Player state goes through PackPlayerData, which serializes each section with LitJson,
 * compresses it, Base64-encodes and URL-escapes it. makeFormData then turns that dictionary into a
 * form. Results reach the caller through SendMsg, which uses the gameObj and receiveMethod fields,
 * or through the callback in ValidateSignature.
 */
using LitJson;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CielaSpike;
using System;
using System.Text;

namespace DinosaurLib
{
		public partial class DApiAccess : MonoBehaviour
		{
				/// <summary>
				/// 購入した項目の正当性を調べる署名検証をする
				/// </summary>
				/// <param name="purchaseData">Purchase data.</param>
				/// <param name="signature">Signature.</param>
				public IEnumerator ValidateSignature (int uid, string productId, string purchaseData, string signature, Action<bool> callBack = null)
				{
						// Becomes true only when the server answers code 1 with result true. It is
						// the value passed to the callback, and it decides whether a failed
						// attempt waits before the next one.
						bool dlFlag = false;
						string errorMsg = "DinosaurAPI down";
						// Purchase data and signature are escaped because they are substituted
						// into the URL, together with uid, through the format in
						// Setting.DINOSAUR_API_ANDROID_PURCHASE_PATH.
						string purchaseDataUrlEncode = WWW.EscapeURL (purchaseData);
						string signatureUrlEncode = WWW.EscapeURL (signature);

						string url = string.Format (Setting.DINOSAUR_API_ANDROID_PURCHASE_PATH,
								uid, purchaseDataUrlEncode, signatureUrlEncode);

						DebugPlayMode.Log ("DinosaurAPI  url:" + url);
						// SetUserActionLog yields one frame and then only starts its request, so
						// this waits one frame, not for the log to reach the server.
						yield return StartCoroutine (SetUserActionLog ("ValidateSignature", "ValidateSignature begin productId:" + productId));
						int i = 0;

						// Up to three attempts. A reply with code 1 ends the loop whether
						// validation passed or failed. A null reply, a non-1 code or a parse
						// exception leads to another attempt.
						for (i = 0; i < 3; i++) {
								//通信可能になるまで待つ
								while (!(NetworkChecker.CheckNetwork ())) {
										yield return 0;
								}

								WWW www = new WWW (url);
								yield return www;
								// Returns null when the request reports an error, the empty string
								// when the body is empty, and the unescaped body otherwise.
								string dinosaurApiData = setDinosaurApiData (www);

								try {
										if (dinosaurApiData != null) {
												JSONObject json = new JSONObject (dinosaurApiData);
												// A body that cannot be read this way ends in the
												// catch below, which counts as a failed attempt.
												int code = (int)json.GetField ("code").n;

												DebugPlayMode.Log ("code:" + code);

												if (code == 1) {
														JSONObject datas = json.GetField ("datas");
														bool result = datas.GetField ("result").b;
														// status is read even when result is true. Only the
														// value 3 changes behaviour in this method.
														int status = (int)datas.GetField ("status").n;
														if (result) {
																DebugPlayMode.Log ("DB Validate OK");
																// Marks the product as verified in BillingManager.
																// dlFlag then makes the callback report true.
																BillingManager.ValificationProductId (productId);
																dlFlag = true;
														} else {
																if (status == 3) {
																		// For status 3 the stored receipt information is
																		// deleted first. The failure below is reported for
																		// every false result, whatever the status.
																		BillingManager.dellReceiptInfo ();
																		DebugPlayMode.Log ("ValidateSignature RECEIPT_OVERLAP dellReceiptInfo");
																}

																DebugPlayMode.Log ("DB Validate Failed");
																BillingManager.ValificationFailed (productId);
														}
														// Breaking on either outcome means a rejection from
														// the server is final and is not retried.
														break;
												} else {
														errorMsg = "DinosaurAPI error code:" + code;
												}
										}
								} catch (Exception e) {
										// Parse failures are caught so the loop can try again
										// instead of ending the coroutine.
										errorMsg = "not json data:" + e;
										DebugPlayMode.Log ("not json data:" + e);
								}

								if (!dlFlag) {
										// On the third attempt (i == 2) the pause is skipped
										// because no retry follows. continue ends the loop with i
										// at 3.
										if (i == 2) {
												continue;
										}

										// Pause between attempts. For example, two failures and
										// then a success cost two waits, about ten seconds plus
										// request time.
										yield return new WaitForSeconds (5f);
								}
						}

						// i shows how the loop ended. After a break it is the zero-based index of
						// the attempt that got code 1. After three failures it is 3.
						yield return StartCoroutine (SetUserActionLog ("ValidateSignature", "ValidateSignature end i:" + i));

						//コールバックが指定されていれば実行
						if (callBack != null) {
								// false is passed both for a server rejection and for three failed
								// attempts. The caller cannot tell the two apart from this value.
								callBack (dlFlag);
						}

						// Removes this DApiAccess component after the callback has run, so one
						// instance handles one validation.
						Destroy (this);
				}



				/// <summary>
				/// Posts one EffectMeasureBilling record as escaped JSON and reports RECEV_OK or
				/// BILLING_HISTORY_DATA_RECEV_ERROR through SendMsg.
				/// </summary>
				public IEnumerator SetBillingHistory (int uid, EffectMeasureBilling effectMeasureBillings)
				{
						bool dlFlag = false;
						string errorMsg = "DinosaurAPI down";

						// The overlap code is made once, so all three attempts use the same URL.
						string overlap = Util.MakeOverlapCode ();

						WWWForm form = new WWWForm ();

						try {
								string effectMeasureBillingsData = JsonMapper.ToJson (effectMeasureBillings);
								// The JSON is URL-escaped before it is added to the form. sum
								// below is the escaped length and only feeds the log.
								effectMeasureBillingsData = WWW.EscapeURL (effectMeasureBillingsData);
								form.AddField ("effectMeasureBillings", effectMeasureBillingsData);
								int sum = effectMeasureBillingsData.Length;
								DebugPlayMode.Log ("SetBillingHistory length:" + sum);

								var form_user_device = string.Format ("effectMeasureBillings={0}", effectMeasureBillingsData);
								DebugPlayMode.Log ("SetBillingHistory form:" + form_user_device);

						} catch (Exception e) {
								DebugPlayMode.LogError ("SetBillingHistory e:" + e);
								errorMsg = "SetBillingHistory e:" + e;
								// A null form skips the request loop. The message sent below then
								// carries the exception text, and its code stays as a new
								// DApiAccessResult has it.
								form = null;
						}

						DApiAccessResult msg = new DApiAccessResult ();
						msg.msg = errorMsg;
						if (form != null) {

								// URL_SET_BILLING_HISTORY takes the API path, uid and overlap
								// code, in that order.
								string url = string.Format (URL_SET_BILLING_HISTORY, Setting.DINOSAUR_API_PLAYER_DATA_PATH, uid, overlap);

								DebugPlayMode.Log ("SetBillingHistory url:" + url);

								for (int i = 0; i < 3; i++) {
										// Runs UnityHttpRequestDownload as a nested coroutine.
										// When it finishes, its Current holds the last value it
										// yielded, which is read as the response body.
										var ie1 = UnityHttpRequestDownload (url, form);
										Coroutine co1 = StartCoroutine (ie1);

										yield return co1;

										string dinosaurApiData = (string)ie1.Current;
										dinosaurApiData = WWW.UnEscapeURL (dinosaurApiData);

										try {
												// An empty reply skips parsing and counts as a
												// failed attempt.
												if (dinosaurApiData.Length > 0) {
														JSONObject json = new JSONObject (dinosaurApiData);
														int code = (int)json.GetField ("code").n;

														DebugPlayMode.Log ("code:" + code);

														if (code == 1) {
																dlFlag = true;
														} else {
																errorMsg = "DinosaurAPI error code:" + code;
														}
												}
										} catch (Exception e) {
												DebugPlayMode.Log ("not json data:" + e);
										}

										// Reset on every attempt, so the final message carries the
										// error text of the last attempt.
										msg.code = DApiAccessResult.EnumResult.BILLING_HISTORY_DATA_RECEV_ERROR;
										msg.msg = errorMsg;

										if (dlFlag) {
												msg.code = DApiAccessResult.EnumResult.RECEV_OK;
												break;
										}
										// The wait also follows the third failure, so a full
										// failure takes three waits before SendMsg.
										yield return new WaitForSeconds (5.0f);
								}
						}
						// One SendMsg call is made per run, on success, on failure and when the
						// form could not be built.
						SendMsg (msg);
						msg = null;
				}

				/*プレイヤーデータを送信
				 * DinaAPIを呼び出す
				 */
				public IEnumerator SetPlayerData (int playerNo, int mode, SendPlayerData sendPlayerData, bool multithread = true)
				{
						bool dlFlag = false;
						string errorMsg = "DinosaurAPI down";

						// When the coroutine runs as a Thread Ninja task, these yields switch
						// execution: to the main thread for the token lookup, back to a background
						// thread for PackPlayerData, and to the main thread again for the requests
						// and SendMsg.
						if (multithread) {
								yield return Ninja.JumpToUnity;
						}

						string url = null;
						// The token fills the last slot of URL_SET_PLAYER_DATA. Only whether it is
						// set is logged.
						string token = AccountManager.GetAuthenticationToken ();
						DebugPlayMode.Log ("token:" + (string.IsNullOrEmpty (token) ? "none" : "set"));

						if (multithread) {
								yield return Ninja.JumpBack;
						}

						// Serializing, compressing and encoding every section happens here, off
						// the main thread when multithread is true.
						Dictionary<string, string> playerData = PackPlayerData (playerNo, sendPlayerData);

						if (multithread) {
								yield return Ninja.JumpToUnity;
						}

						// Any non-empty error from packing, such as a missing nest or lab list or
						// an exception, stops the upload before any request. The receiver gets
						// SET_PLAYER_MAP_INFO_RECEV_ERROR with that text.
						if (playerData ["error"].Length > 0) {
								DApiAccessResult msg = new DApiAccessResult ();

								msg.code = DApiAccessResult.EnumResult.SET_PLAYER_MAP_INFO_RECEV_ERROR;
								msg.msg = playerData ["error"];
								SendMsg (msg);
								Debug.LogError (msg.msg);
								yield break;
						}

						DApiAccessResult result = new DApiAccessResult ();

						// URL_SET_PLAYER_DATA takes the API path, playerNo, mode and token, in
						// that order.
						url = string.Format (URL_SET_PLAYER_DATA, Setting.DINOSAUR_API_PLAYER_DATA_PATH, playerNo, mode, token);

						//最大３回トライ
						for (int i = 0; i < 3; i++) {
								if (url == null) {
										continue;
								}

								// The form is rebuilt from the packed dictionary on each attempt.
								// It also carries the "error" entry with its empty value.
								WWWForm form = makeFormData (playerData);

								// IE1
								var ie1 = UnityHttpRequestDownload (url, form);
								Coroutine co1 = StartCoroutine (ie1);

								yield return co1;

								string dinosaurApiData = (string)ie1.Current;
								// An empty reply skips parsing below and counts as a failed
								// attempt.
								dinosaurApiData = WWW.UnEscapeURL (dinosaurApiData);

								int data = 0;
								try {
										if (dinosaurApiData.Length > 0) {
												JSONObject json = new JSONObject (dinosaurApiData);
												int code = (int)json.GetField ("code").n;
												// datas is read as a number before code is checked.
												// If it cannot be read, the catch treats the reply
												// as a failure even when code is 1.
												data = (int)json.GetField ("datas").n;

												DebugPlayMode.Log ("code:" + code);

												if (code == 1) {
														dlFlag = true;
												} else {
														errorMsg = "DinosaurAPI error code:" + code;
												}
										}
								} catch (Exception e) {
										DebugPlayMode.Log ("not json data:" + e);
								}

								// Starts each attempt as an error and becomes RECEV_OK only on
								// success, carrying the numeric datas value as apiObjData.
								result.code = DApiAccessResult.EnumResult.SET_PLAYER_MAP_INFO_RECEV_ERROR;
								result.msg = errorMsg;
								if (dlFlag) {
										result.code = DApiAccessResult.EnumResult.RECEV_OK; //成功
										result.apiObjData = data;
										break;
								}
								// Waits five seconds after each failure, including the last, so
								// three failures take about fifteen seconds of waiting before
								// SendMsg.
								yield return new WaitForSeconds (5.0f);
						}
						SendMsg (result);
						result = null;
				}

				// マップ＆プレイヤーデータをパックする
				private Dictionary<string, string> PackPlayerData (int playerNo, SendPlayerData sendPlayerData)
				{

						// クローンを生成し、そのクローンをパック準備して送る。（元の配列に変更を加えないため）
						PlayerMapUnifyInfo playerMapUnifyInfo = Util.CloneDeep (sendPlayerData.playerMapUnifyInfo);
						// The deep clone replaces the caller's reference, so sendPlayerData now
						// points at the copy. The nulling of empty lists below changes only that
						// copy of the map data.
						sendPlayerData.playerMapUnifyInfo = playerMapUnifyInfo;

						Dictionary<string, string> playerData = new Dictionary<string, string> ();

						// The "error" entry is always present. SetPlayerData refuses to send when
						// its value is not empty.
						playerData ["error"] = string.Empty;

						string dinosaurData = string.Empty;
						string mapHabitatData = string.Empty;
						string mapDecorationData = string.Empty;
						string mapNestData = string.Empty;
						string mapLabData = string.Empty;
						// No step below fills this value, so it is sent as the encoded form of an
						// empty string.
						string mapExploreCampData = string.Empty;
						string mapFoodHouseData = string.Empty;
						string mapObstacleData = string.Empty;
						string mapCoinPotData = string.Empty;
						string mapJewelMineData = string.Empty;
						string mapStorageData = string.Empty;
						string mapEvolutionData = string.Empty;
						string mapMagicTempleData = string.Empty;
						string mapMelranorMansionData = string.Empty;
						string mapVariousData = string.Empty;
						string statusInfo = string.Empty;
						string goalInfo = string.Empty;
						string leagueInfo = string.Empty;
						try {
								// Each section is serialized only when its list exists and has
								// items. Otherwise it stays empty and is still encoded and sent.
								if ((sendPlayerData.playerMapUnifyInfo.dinosaurDatas != null) &&
										(sendPlayerData.playerMapUnifyInfo.dinosaurDatas.Count > 0)) {
										dinosaurData = JsonMapper.ToJson (sendPlayerData.playerMapUnifyInfo.dinosaurDatas);
										// A serialized result equal to OUT_STRING is treated as no
										// data and sent as an empty section.
										if (dinosaurData.CompareTo (OUT_STRING) == 0) {
												dinosaurData = string.Empty;
										}
								}

								if ((sendPlayerData.playerMapUnifyInfo.habitatDataLists != null) &&
										(sendPlayerData.playerMapUnifyInfo.habitatDataLists.Count > 0)) {

										for (int i = 0; i < sendPlayerData.playerMapUnifyInfo.habitatDataLists.Count; i++) {
												// NoData という意味では問題ないが、Json化の際に dinosaurNo : [] としたくないので・・・
												if ((sendPlayerData.playerMapUnifyInfo.habitatDataLists [i].dinosaurNo != null) &&
														(sendPlayerData.playerMapUnifyInfo.habitatDataLists [i].dinosaurNo.Count == 0)) {
														// Applied to the clone, so the caller's original
														// habitat lists keep their empty dinosaurNo lists.
														sendPlayerData.playerMapUnifyInfo.habitatDataLists [i].dinosaurNo = null;
												}
										}

										mapHabitatData = JsonMapper.ToJson (sendPlayerData.playerMapUnifyInfo.habitatDataLists);

										if (mapHabitatData.CompareTo (OUT_STRING) == 0) {
												mapHabitatData = string.Empty;
										}
								}

								if ((sendPlayerData.playerMapUnifyInfo.decorationDataLists != null) &&
										(sendPlayerData.playerMapUnifyInfo.decorationDataLists.Count > 0)) {
										mapDecorationData = JsonMapper.ToJson (sendPlayerData.playerMapUnifyInfo.decorationDataLists);
										if (mapDecorationData.CompareTo (OUT_STRING) == 0) {
												mapDecorationData = string.Empty;
										}
								}

								if ((sendPlayerData.playerMapUnifyInfo.nestDataLists != null) &&
										(sendPlayerData.playerMapUnifyInfo.nestDataLists.Count > 0)) {

										for (int i = 0; i < sendPlayerData.playerMapUnifyInfo.nestDataLists.Count; i++) {
												// NoData という意味では問題ないが、Json化の際に "dinosaurDatas" : [] としたくないので・・・
												if ((sendPlayerData.playerMapUnifyInfo.nestDataLists [i].dinosaurDatas != null) &&
														(sendPlayerData.playerMapUnifyInfo.nestDataLists [i].dinosaurDatas.Count == 0)) {
														sendPlayerData.playerMapUnifyInfo.nestDataLists [i].dinosaurDatas = null;
												}
										}

										mapNestData = JsonMapper.ToJson (sendPlayerData.playerMapUnifyInfo.nestDataLists);
										if (mapNestData.CompareTo (OUT_STRING) == 0) {
												mapNestData = string.Empty;
										}
								} else {
										// Nest and lab data are required. A missing or empty list
										// records an error, but packing goes on. When both are
										// missing, the lab message overwrites the nest one.
										playerData ["error"] = "SetPlayerData nestDataLists nothing";
								}

								if ((sendPlayerData.playerMapUnifyInfo.labDataLists != null) &&
										(sendPlayerData.playerMapUnifyInfo.labDataLists.Count > 0)) {
										mapLabData = JsonMapper.ToJson (sendPlayerData.playerMapUnifyInfo.labDataLists);
										if (mapLabData.CompareTo (OUT_STRING) == 0) {
												mapLabData = string.Empty;
										}
								} else {
										playerData ["error"] = "SetPlayerData labDataLists nothing";
								}

								if ((sendPlayerData.playerMapUnifyInfo.foodHouseDataLists != null) &&
										(sendPlayerData.playerMapUnifyInfo.foodHouseDataLists.Count > 0)) {
										mapFoodHouseData = JsonMapper.ToJson (sendPlayerData.playerMapUnifyInfo.foodHouseDataLists);
										if (mapFoodHouseData.CompareTo (OUT_STRING) == 0) {
												mapFoodHouseData = string.Empty;
										}
								}

								if ((sendPlayerData.playerMapUnifyInfo.obstacleDataLists != null) &&
										(sendPlayerData.playerMapUnifyInfo.obstacleDataLists.Count > 0)) {
										mapObstacleData = JsonMapper.ToJson (sendPlayerData.playerMapUnifyInfo.obstacleDataLists);
										if (mapObstacleData.CompareTo (OUT_STRING) == 0) {
												mapObstacleData = string.Empty;
										}
								}

								if ((sendPlayerData.playerMapUnifyInfo.coinPotDataLists != null) &&
										(sendPlayerData.playerMapUnifyInfo.coinPotDataLists.Count > 0)) {
										mapCoinPotData = JsonMapper.ToJson (sendPlayerData.playerMapUnifyInfo.coinPotDataLists);
										if (mapCoinPotData.CompareTo (OUT_STRING) == 0) {
												mapCoinPotData = string.Empty;
										}
								}

								if ((sendPlayerData.playerMapUnifyInfo.jewelMineDataLists != null) &&
										(sendPlayerData.playerMapUnifyInfo.jewelMineDataLists.Count > 0)) {
										mapJewelMineData = JsonMapper.ToJson (sendPlayerData.playerMapUnifyInfo.jewelMineDataLists);
										if (mapJewelMineData.CompareTo (OUT_STRING) == 0) {
												mapJewelMineData = string.Empty;
										}
								}

								if ((sendPlayerData.playerMapUnifyInfo.storageDataLists != null) &&
										(sendPlayerData.playerMapUnifyInfo.storageDataLists.Count > 0)) {
										mapStorageData = JsonMapper.ToJson (sendPlayerData.playerMapUnifyInfo.storageDataLists);
										if (mapStorageData.CompareTo (OUT_STRING) == 0) {
												mapStorageData = string.Empty;
										}
								}

								if ((sendPlayerData.playerMapUnifyInfo.evolutionTempleDataLists != null) &&
										(sendPlayerData.playerMapUnifyInfo.evolutionTempleDataLists.Count > 0)) {
										mapEvolutionData = JsonMapper.ToJson (sendPlayerData.playerMapUnifyInfo.evolutionTempleDataLists);
										if (mapEvolutionData.CompareTo (OUT_STRING) == 0) {
												mapEvolutionData = string.Empty;
										}
								}

								if ((sendPlayerData.playerMapUnifyInfo.magicTempleDataLists != null) &&
										(sendPlayerData.playerMapUnifyInfo.magicTempleDataLists.Count > 0)) {
										mapMagicTempleData = JsonMapper.ToJson (sendPlayerData.playerMapUnifyInfo.magicTempleDataLists);
										if (mapMagicTempleData.CompareTo (OUT_STRING) == 0) {
												mapMagicTempleData = string.Empty;
										}
								}

								if ((sendPlayerData.playerMapUnifyInfo.melranorMansionDataLists != null) &&
										(sendPlayerData.playerMapUnifyInfo.melranorMansionDataLists.Count > 0)) {
										mapMelranorMansionData = JsonMapper.ToJson (sendPlayerData.playerMapUnifyInfo.melranorMansionDataLists);
										if (mapMelranorMansionData.CompareTo (OUT_STRING) == 0) {
												mapMelranorMansionData = string.Empty;
										}
								}

								// The various-data section uses its own converter instead of
								// JsonMapper and is serialized without a null or count check.
								mapVariousData = DApiReceiverData.MapVariousDataToJson (sendPlayerData.playerMapUnifyInfo.mapVariousData);

								// playerData is not part of the clone, so setting these empty
								// lists to null changes the object the caller passed in.
								if ((sendPlayerData.playerData.havingStorageEggs != null) &&
										(sendPlayerData.playerData.havingStorageEggs.Count == 0)) {
										sendPlayerData.playerData.havingStorageEggs = null;

								}
								// HatchGoalInfo が要素最大数 0 なら、 null にしておく。（パラメータを渡す際に省く。）
								if ((sendPlayerData.playerData.hatchGoalInfo != null) &&
										(sendPlayerData.playerData.hatchGoalInfo.Count == 0)) {
										sendPlayerData.playerData.hatchGoalInfo = null;
								}

								// BreedRateGoalInfo が要素最大数 0 なら、 null にしておく。（パラメータを渡す際に省く。）
								if ((sendPlayerData.playerData.brGoalInfo != null) &&
										(sendPlayerData.playerData.brGoalInfo.Count == 0)) {
										sendPlayerData.playerData.brGoalInfo = null;
								}

								// BreedRateUpTicketBoosts が要素最大数 0 なら、 null にしておく。（パラメータを渡す際に省く。）
								if ((DApiReceiverData.playerData.breedRateUpTicketBoosts != null) &&
										(DApiReceiverData.playerData.breedRateUpTicketBoosts.Count == 0)) {
										DApiReceiverData.playerData.breedRateUpTicketBoosts = null;
								}

								// StarterPackStatus が要素最大数 0 なら、 null にしておく。（パラメータを渡す際に省く。）
								if ((DApiReceiverData.playerData.starterPackStatuses != null)
									&& (DApiReceiverData.playerData.starterPackStatuses.Count == 0)) {
										DApiReceiverData.playerData.starterPackStatuses = null;
								}

								// Player status, goals and league data are always serialized,
								// whatever they contain.
								statusInfo = JsonMapper.ToJson (sendPlayerData.playerData);
								goalInfo = JsonMapper.ToJson (sendPlayerData.playerGoals);
								leagueInfo = JsonMapper.ToJson (sendPlayerData.leagueData);

								// パックしたデータを圧縮し、BASE64
								dinosaurData = ConvertCompressGZipBase64 (dinosaurData);
								mapHabitatData = ConvertCompressGZipBase64 (mapHabitatData);
								mapDecorationData = ConvertCompressGZipBase64 (mapDecorationData);
								mapNestData = ConvertCompressGZipBase64 (mapNestData);
								mapLabData = ConvertCompressGZipBase64 (mapLabData);
								mapExploreCampData = ConvertCompressGZipBase64 (mapExploreCampData);
								mapFoodHouseData = ConvertCompressGZipBase64 (mapFoodHouseData);
								mapObstacleData = ConvertCompressGZipBase64 (mapObstacleData);
								mapCoinPotData = ConvertCompressGZipBase64 (mapCoinPotData);
								mapJewelMineData = ConvertCompressGZipBase64 (mapJewelMineData);
								mapStorageData = ConvertCompressGZipBase64 (mapStorageData);
								mapEvolutionData = ConvertCompressGZipBase64 (mapEvolutionData);
								mapMagicTempleData = ConvertCompressGZipBase64 (mapMagicTempleData);
								mapMelranorMansionData = ConvertCompressGZipBase64 (mapMelranorMansionData);
								mapVariousData = ConvertCompressGZipBase64 (mapVariousData);
								statusInfo = ConvertCompressGZipBase64 (statusInfo);
								goalInfo = ConvertCompressGZipBase64 (goalInfo);
								leagueInfo = ConvertCompressGZipBase64 (leagueInfo);

								// BASE64の文字列をURLエスケープする
								dinosaurData = WWW.EscapeURL (dinosaurData);
								mapHabitatData = WWW.EscapeURL (mapHabitatData);
								mapDecorationData = WWW.EscapeURL (mapDecorationData);
								mapNestData = WWW.EscapeURL (mapNestData);
								mapLabData = WWW.EscapeURL (mapLabData);
								mapExploreCampData = WWW.EscapeURL (mapExploreCampData);
								mapFoodHouseData = WWW.EscapeURL (mapFoodHouseData);
								mapObstacleData = WWW.EscapeURL (mapObstacleData);
								mapCoinPotData = WWW.EscapeURL (mapCoinPotData);
								mapJewelMineData = WWW.EscapeURL (mapJewelMineData);
								mapStorageData = WWW.EscapeURL (mapStorageData);
								mapEvolutionData = WWW.EscapeURL (mapEvolutionData);
								mapMagicTempleData = WWW.EscapeURL (mapMagicTempleData);
								mapMelranorMansionData = WWW.EscapeURL (mapMelranorMansionData);
								mapVariousData = WWW.EscapeURL (mapVariousData);
								statusInfo = WWW.EscapeURL (statusInfo);
								goalInfo = WWW.EscapeURL (goalInfo);
								leagueInfo = WWW.EscapeURL (leagueInfo);

								// パック＆指定形式にの状態にしたデータを送る
								playerData ["dinosaurData"] = dinosaurData;
								playerData ["mapHabitatData"] = mapHabitatData;
								playerData ["mapDecorationData"] = mapDecorationData;
								playerData ["mapNestData"] = mapNestData;
								playerData ["mapLabData"] = mapLabData;
								playerData ["mapExploreCampData"] = mapExploreCampData;
								playerData ["mapFoodHouseData"] = mapFoodHouseData;
								playerData ["mapObstacleData"] = mapObstacleData;
								playerData ["mapCoinPotData"] = mapCoinPotData;
								playerData ["mapJewelMineData"] = mapJewelMineData;
								playerData ["mapStorageData"] = mapStorageData;
								playerData ["mapEvolutionData"] = mapEvolutionData;
								playerData ["mapMagicTempleData"] = mapMagicTempleData;
								playerData ["mapMelranorMansionData"] = mapMelranorMansionData;
								playerData ["mapVariousData"] = mapVariousData;
								playerData ["statusInfo"] = statusInfo;
								playerData ["goalInfo"] = goalInfo;
								playerData ["leagueInfo"] = leagueInfo;
						} catch (Exception e) {
								playerData ["error"] = "setPlayerMapInfo e:" + e;
						}
						return playerData;
				}

				/// <summary>
				/// Copies every dictionary entry into a new form. sum and the joined string only
				/// feed the debug log, whose text is as long as the whole payload.
				/// </summary>
				private WWWForm makeFormData (Dictionary<string,string> playerData)
				{
						WWWForm form = new WWWForm ();
						int sum = 0;
						string setplayerdataform = string.Empty;
						foreach (KeyValuePair<string, string> data in playerData) {
								form.AddField (data.Key, data.Value);
								sum += data.Value.Length;
								setplayerdataform += (data.Key + "=" + data.Value + "&");
						}
						DebugPlayMode.Log ("setPlayerMapInfo sum:" + sum + " form:" + setplayerdataform);

						return form;
				}

				/// <summary>
				/// Works like makeFormData but appends to a form the caller already holds, and
				/// returns that same form.
				/// </summary>
				private WWWForm AddFormData (WWWForm form, Dictionary<string, string> playerData)
				{
						int sum = 0;
						string setplayerdataform = string.Empty;
						foreach (KeyValuePair<string, string> data in playerData) {
								form.AddField (data.Key, data.Value);
								sum += data.Value.Length;
								setplayerdataform += (data.Key + "=" + data.Value + "&");
						}
						DebugPlayMode.Log ("setPlayerData sum:" + sum + " form:" + setplayerdataform);

						return form;
				}

				// パックしたデータを圧縮し、BASE64にしてWWW.EscapeURLをする
				private string packSendData (string str)
				{
						// Escaping comes after Base64 because Base64 output can contain '+', '/'
						// and '=', which have meaning in URL-encoded data.
						str = ConvertCompressGZipBase64 (str);
						str = WWW.EscapeURL (str);
						return str;
				}

				// パックしたデータを圧縮し、BASE64にする
				protected string ConvertCompressGZipBase64 (string rawData)
				{
						// A null rawData throws here, since Encoding.GetBytes rejects null.
						// Callers in this class pass empty strings for missing sections.
						byte[] rawDataBytes = Encoding.UTF8.GetBytes (rawData);

						byte[] compData = Util.CompressGZip (rawDataBytes);

						return System.Convert.ToBase64String (compData);
				}

				/*メソッドを呼ぶ
				 * GameOjbに呼び出し元のGameOb
				 * resultに受けとったパラメータ
				 */
				protected void SendMsg (DApiAccessResult result)
				{
						// Without a gameObj the result is dropped with no log. Otherwise
						// SendMessage calls the method named by receiveMethod on that GameObject's
						// components, passing result.
						if (gameObj != null) {
								gameObj.SendMessage (receiveMethod, result);
						}
				}



				/// <summary>
				/// Returns null for a null or empty body and the URL-unescaped body otherwise, so
				/// callers only need a null check.
				/// </summary>
				protected string setDinosaurApiData (string dinosaurData)
				{
						string dinosaurApiData = null;

						if (dinosaurData == null) {
								DebugPlayMode.Log ("setDinosaurApiData dinosaurData null");
						} else if (dinosaurData == string.Empty) {
								DebugPlayMode.Log ("DinosaurAPI down");
						} else {
								DebugPlayMode.Log ("www receive length:" + dinosaurData.Length);
								dinosaurApiData = WWW.UnEscapeURL (dinosaurData);
						}
						DebugPlayMode.Log ("dinosaurApiData:" + dinosaurApiData);

						return dinosaurApiData;
				}

				/// <summary>
				/// Same checks on a finished WWW request. A transport error gives null, but an
				/// empty body is returned as the empty string, unlike the string overload.
				/// </summary>
				protected string setDinosaurApiData (WWW www)
				{
						string dinosaurApiData = null;
						DebugPlayMode.Log ("setDinosaurApiData www" + www);
						if (www.error != null) {
								DebugPlayMode.LogError ("setDinosaurApiData error:" + www.error);
								return dinosaurApiData;
						}

						dinosaurApiData = www.text;

						if (dinosaurApiData == null) {
								DebugPlayMode.LogError ("setDinosaurApiData dinosaurData null");
						} else if (dinosaurApiData == string.Empty) {
								DebugPlayMode.LogError ("DinosaurAPI down");
						} else {
								DebugPlayMode.Log ("www receive length:" + dinosaurApiData.Length);
								dinosaurApiData = WWW.UnEscapeURL (dinosaurApiData);
						}
						DebugPlayMode.Log ("dinosaurApiData:" + dinosaurApiData);

						return dinosaurApiData;
				}


				/// <summary>
				/// Reads a map-info reply for one object kind into the matching DApiReceiverData
				/// list and builds the result to report.
				/// </summary>
				private DApiAccessResult DataSetMapInfoProcess (string dinosaurApiData, int mapObjKind)
				{
						bool dlFlag = false;
						string errorMsg = "DinosaurAPI down";

						try {
								if (dinosaurApiData != null) {
										JSONObject json = new JSONObject (dinosaurApiData);
										int code = (int)json.GetField ("code").n;

										DebugPlayMode.Log ("code:" + code);

										if (code == 1) {
												JSONObject datas = json.GetField ("datas");
												// If MapInfos cannot be read, the type check below
												// throws after the list was cleared and dlFlag was
												// set. This is why the catch resets dlFlag.
												JSONObject mapInfos = datas.GetField ("MapInfos");
												switch (mapObjKind) {
												case MapData.OBJKIND_HABITAT:                                        //生息地作成
														// The list is cleared before parsing, so a reply
														// whose MapInfos is not an array leaves it empty
														// instead of keeping old entries. Kinds not named
														// here change no list but still count as success.
														DApiReceiverData.habitatDataLists.Clear ();
														break;
												case MapData.OBJKIND_DECORATION:
														DApiReceiverData.decorationDataLists.Clear ();
														break;
												case MapData.OBJKIND_NEST:
														DApiReceiverData.nestDataLists.Clear ();
														break;
												case MapData.OBJKIND_FOOD_HOUSE:
														DApiReceiverData.foodHouseDataLists.Clear ();
														break;
												case MapData.OBJKIND_LAB:
														DApiReceiverData.labDataLists.Clear ();
														break;
												case MapData.OBJKIND_OBSTACLE:                                               //岩クリア
														DApiReceiverData.obstacleDataLists.Clear ();
														break;
												case MapData.OBJKIND_COIN_POT:
														DApiReceiverData.coinPotDataLists.Clear ();
														break;
												case MapData.OBJKIND_JEWEL_MINE:
														DApiReceiverData.jewelMineDataLists.Clear ();
														break;
												}
												dlFlag = true;

												switch (mapObjKind) {
												case MapData.OBJKIND_HABITAT:                                        //生息地作成
														if (mapInfos.type == JSONObject.Type.ARRAY) {
																DApiReceiverData.habitatDataLists = JsonMapper.ToObject<List<HabitatData>> (mapInfos.ToString ());
														}
														break;

												case MapData.OBJKIND_DECORATION:
														if (mapInfos.type == JSONObject.Type.ARRAY) {
																DApiReceiverData.decorationDataLists = JsonMapper.ToObject<List<DecorationData>> (mapInfos.ToString ());                        
														}
														break;

												case MapData.OBJKIND_NEST:
														if (mapInfos.type == JSONObject.Type.ARRAY) {
																DApiReceiverData.nestDataLists = JsonMapper.ToObject<List<NestData>> (mapInfos.ToString ());                        
														}
														break;

												case MapData.OBJKIND_LAB:
														if (mapInfos.type == JSONObject.Type.ARRAY) {
																DApiReceiverData.labDataLists = JsonMapper.ToObject<List<LabData>> (mapInfos.ToString ());                        
														}
														break;

												case MapData.OBJKIND_FOOD_HOUSE:                                     // エサやりハウス
														if (mapInfos.type == JSONObject.Type.ARRAY) {
																DApiReceiverData.foodHouseDataLists = JsonMapper.ToObject<List<FoodHouseData>> (mapInfos.ToString ());                        
														}
														break;

												case MapData.OBJKIND_OBSTACLE:                      //岩クリア
														if (mapInfos.type == JSONObject.Type.ARRAY) {
																DApiReceiverData.obstacleDataLists = JsonMapper.ToObject<List<ObstacleData>> (mapInfos.ToString ());							
														}
														break;

												case MapData.OBJKIND_COIN_POT:
														if (mapInfos.type == JSONObject.Type.ARRAY) {
																DApiReceiverData.coinPotDataLists = JsonMapper.ToObject<List<CoinPotData>> (mapInfos.ToString ());                        
														}
														break;

												case MapData.OBJKIND_JEWEL_MINE:
														if (mapInfos.type == JSONObject.Type.ARRAY) {
																DApiReceiverData.jewelMineDataLists = JsonMapper.ToObject<List<JewelMineData>> (mapInfos.ToString ());                        
														}
														break;
												}


										} else {
												errorMsg = "DinosaurAPI error code:" + code;
										}
								}
						} catch (Exception e) {
								DebugPlayMode.Log ("not json data:" + e);
								dlFlag = false;
						}

						DApiAccessResult result = new DApiAccessResult ();
						// Only five kinds get a specific error code. For lab, coin pot, jewel mine
						// or any other kind, the code stays at the default of a new result unless
						// it becomes RECEV_OK.
						switch (mapObjKind) {
						case MapData.OBJKIND_HABITAT:                                        //生息地作成
								result.code = DApiAccessResult.EnumResult.HABITAT_DATA_INFO_RECEV_ERROR;
								break;
						case MapData.OBJKIND_DECORATION:
								result.code = DApiAccessResult.EnumResult.DECORATION_DATA_INFO_RECEV_ERROR;
								break;
						case MapData.OBJKIND_NEST:
								result.code = DApiAccessResult.EnumResult.NEST_DATA_INFO_RECEV_ERROR;
								break;
						case MapData.OBJKIND_FOOD_HOUSE:                                     // エサやりハウス
								result.code = DApiAccessResult.EnumResult.FOOD_DATA_INFO_RECEV_ERROR;
								break;
						case MapData.OBJKIND_OBSTACLE:                      //岩クリア   
								result.code = DApiAccessResult.EnumResult.OBSTACLE__DATA_INFO_RECEV_ERROR;
								break;
						}
						// errorMsg holds the code text for a non-1 code. Otherwise it is
						// "DinosaurAPI down", also after a parse exception.
						result.msg = errorMsg;
						if (dlFlag) {
								result.code = DApiAccessResult.EnumResult.RECEV_OK;  //成功
						}
						return result;
				}

				/**
	 * プレイヤのユーザ操作を記録する
	 */
				public IEnumerator SetUserActionLog (string key, string message)
				{
						WWWForm form = new WWWForm ();
						form.AddField ("key", key);
						form.AddField ("message", message);

						// Yielding once makes a caller that waits on this coroutine resume a frame
						// later. The URL then uses the player number that DApiReceiverData holds
						// at that moment.
						yield return null;

						string url = string.Format (URL_SET_USER_ACTION_LOG,
				                           Setting.DINOSAUR_API_PLAYER_DATA_PATH,
				                           DApiReceiverData.playerData.playerNo);

						// Creating the WWW starts the post. The coroutine ends without waiting, so
						// the reply is neither checked nor reported.
						WWW www = new WWW (url, form);
				}

				/**
	 * Unityのエラー情報をサーバ側に登録する
	 */
				public IEnumerator SetUnityErrorLog (int type, string message)
				{

						string outdata = string.Empty;
						// The message is compressed, Base64-encoded and escaped like the player
						// data sections before it goes into the form.
						outdata = ConvertCompressGZipBase64 (message);
						outdata = WWW.EscapeURL (outdata);

						WWWForm form = new WWWForm ();
						form.AddField ("type", type.ToString ());
						form.AddField ("message", outdata);

						yield return null;

						string url = string.Format (URL_ERROR_LOG_SETTING,
                                           Setting.DINOSAUR_API_PLAYER_DATA_PATH,
                                           DApiReceiverData.playerData.playerNo);

						// As in SetUserActionLog, the request is started and the coroutine ends
						// without reading the reply.
						WWW www = new WWW (url, form);
				}

				/// <summary>
				/// 石アイテム使用データを送信用にパックする
				/// </summary>
				/// <returns>The set stone item change history.</returns>
				/// <param name="playerNo">Player no.</param>
				/// <param name="sendPlayerData">Send player data.</param>
				/// <param name="history">History.</param>
				public IEnumerator SetStoneItemChangeHistory (int playerNo, SendPlayerData sendPlayerData, StoneChangeItemHistory history)
				{

						// Packing has the same effects on sendPlayerData as in SetPlayerData: it
						// now holds the cloned map data, and empty lists in its playerData become
						// null.
						Dictionary<string, string> playerData = PackPlayerData (playerNo, sendPlayerData);

						string historyJson = JsonMapper.ToJson (history);
						// The history goes through packSendData, so it is compressed,
						// Base64-encoded and escaped like the other sections. The resulting
						// dictionary stays local to this coroutine.
						playerData ["stoneChangeItemHistory"] = packSendData (historyJson);

						// Yields once and ends. No SendMsg call is made.
						yield return null;
				}



				/// <summary>
				/// 石変動履歴データを送信用にパックする
				/// </summary>
				/// <returns>The set stone change history.</returns>
				/// <param name="playerNo">Player no.</param>
				/// <param name="sendPlayerData">Send player data.</param>
				/// <param name="history">History.</param>
				public IEnumerator SetStoneChangeHistory (int playerNo, SendPlayerData sendPlayerData, List<StoneChangeHistory> history)
				{

						// Same packing and the same effects on sendPlayerData as in
						// SetStoneItemChangeHistory.
						Dictionary<string, string> playerData = PackPlayerData (playerNo, sendPlayerData);

						string historyJson = JsonMapper.ToJson (history);
						// The list of history entries is serialized as one JSON array and encoded
						// through packSendData under "stoneChangeHistory".
						playerData ["stoneChangeHistory"] = packSendData (historyJson);

						// Yields once and ends without a request or a SendMsg call.
						yield return null;
				}
		}
}

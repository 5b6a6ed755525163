/*
 * Adds server-call coroutines to DApiAccess: a breed master download, device-change code fetch and
 * use, and continue-password update. It also adds array lookups by id and push-token registration.
 * Each download coroutine makes up to three attempts with a 5-second pause after each failed one.
 * Each attempt reads a JSON body whose "code" field must equal RECEIVER_CODE_OK. Every coroutine
 * ends by passing one DApiAccessResult to SendMsg, with a success or error code. GetMasterBreed
 * also writes the breed masters and masterBreedMaxPeriod into the static fields of
 * DApiReceiverData, and later calls read them back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Security.Cryptography.X509Certificates;
using CielaSpike;
using LitJson;
using ICSharpCode.SharpZipLib.GZip;
using System.Security.Cryptography;


using DinosaurLib;

namespace DinosaurLib
{
	public partial class DApiAccess : MonoBehaviour {

        public static readonly Vector2[] AreaNecessityDragonKindCount = new Vector2[] { new Vector2(11, 10), new Vector2(21, 20), new Vector2(37, 30), new Vector2(55, 40), new Vector2(67, 50), new Vector2(85, 60) };      // areaId:1 showRankingLevel は 11 とするために、配列の範囲外参照を低減するため 配列作成

        public static bool busyMasterGoal = false;

        /// <summary>
        /// Values start at 1, so a zero or default value matches neither member.
        /// </summary>
        public enum ArenaLeageCheckResult {
            Enable = 1,
            Rejection = 2,
        }

        public enum SystemAnnouncementIndex {
            MainPageAnnounce = 0,
            maintenanceBreak = 1,
        }

        /// <summary>
		/// 孵化で発生するマスターブリード情報をHTTP(S)通信にて取得
		/// </summary>
		public IEnumerator GetMasterBreed (int clearAreaId, int level) {
            // dlFlag becomes true only when an attempt parses a response with the OK code.
            // errorMsg keeps the reason from the most recent failure, starting as "DinosaurAPI
            // down".
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";
            DApiAccessResult msg = new DApiAccessResult();

            DebugPlayMode.Log("[MasterBreed]GetMasterBreed処理:maxPeriod=" + DApiReceiverData.masterBreedMaxPeriod + ", level=" + level);
            // Downloads only when the cached period is below the requested level. For example, a
            // cached 3 with level 5 fetches, while level 3 skips the download and reports
            // RECEV_OK. masterBreedMaxPeriod starts at 0, so the first call with any level of 1 or
            // more fetches.
            if (DApiReceiverData.masterBreedMaxPeriod < level) {
                // 孵化情報取得
                DebugPlayMode.Log("[MasterBreed]GetMasterBreed処理:マスタ取得");
                string url = string.Format(URL_GET_MASTER_BREED, Setting.DINOSAUR_API_MASTERDATA_PATH, clearAreaId, level, Util.osJudgment());
                DebugPlayMode.Log("url :" + url);

                // Makes at most three attempts and leaves the loop at the first success.
                for (int i = 0; i < 3; i++) {
                    // JumpToUnity moves this coroutine to Unity's main thread, where
                    // StartCoroutine and WWW are called. JumpBack returns it to a background
                    // thread for decoding.
                    yield return Ninja.JumpToUnity;
                    IEnumerator ie = UnityHttpRequestDownload(url, null);
                    Coroutine coroutine = StartCoroutine(ie);
                    yield return coroutine;
                    // ie.Current holds the last value the download coroutine yielded, and that
                    // value is taken as the response body. If it is null, an empty body is used
                    // instead.
                    string webData = (string)ie.Current ?? "";
                    DebugPlayMode.Log("indata:" + webData.Length);
                    // Undoes URL escaping before the body is base64-decoded.
                    webData = WWW.UnEscapeURL(webData);
                    yield return Ninja.JumpBack;
                    string unzip = null;
                    // The body goes through base64, then gzip, then ASCII. If any step throws,
                    // unzip stays null and errorMsg records why, and this attempt then fails
                    // without parsing.
                    try {
                        // base64解凍
                        byte[] compressedBytes = System.Convert.FromBase64String( webData );
                        // GZip解凍
                        compressedBytes = Util.UnGZip( compressedBytes );
                    
                        // データ文字列へ復元を行います
                        unzip = System.Text.Encoding.ASCII.GetString( compressedBytes );
                    } catch (Exception e) {
                        errorMsg = "invalid data:" + e;
                        DebugPlayMode.LogError("invalid data:" + e);
                    }
                    
                    yield return Ninja.JumpToUnity;
                    // setDinosaurApiData runs on the main thread. When decoding failed it is
                    // skipped, and the null result leaves the attempt unparsed.
                    string dinosaurApiData = unzip != null ? setDinosaurApiData(unzip) : null;
                    yield return Ninja.JumpBack;
                    try {
                        if (dinosaurApiData!=null) {
                            JSONObject jsonData = new JSONObject(dinosaurApiData);

                            // Any exception while reading these fields, including a malformed or
                            // missing field, is caught below and counts as a failed attempt.
                            int code = (int)jsonData.GetField("code").n;
                            DebugPlayMode.Log("code:" + code);
                            if (code == (int)ReceiverCode.RECEIVER_CODE_OK) {
                                JSONObject jsonDatas = jsonData.GetField("datas");

                                DApiReceiverData.masterBreedBase = JsonMapper.ToObject<MasterBreedBase>(jsonDatas.GetField("masterBreedBase").ToString());
                                DApiReceiverData.masterExBreedSpecials = JsonMapper.ToObject<MasterExBreedSpecial[]>(jsonDatas.GetField("masterExBreedSpecial").ToString());

                                // If the response lacks masterBreedMaxPeriod, the cache is set to
                                // 0. The next call with a level of 1 or more will then download
                                // again.
                                JSONObject timeData = jsonDatas.GetField("masterBreedMaxPeriod");
                                if (timeData != null) {
                                    DApiReceiverData.masterBreedMaxPeriod = (int)timeData.n;
                                }
                                else {
                                    DApiReceiverData.masterBreedMaxPeriod = 0;
                                }
                                DebugPlayMode.Log("[MasterBreed]GetMasterBreed処理:masterBreedMaxPeriod:" + DApiReceiverData.masterBreedMaxPeriod);
                                dlFlag = true;
                            }
                            else {
                                errorMsg = "DinosaurAPI error code:" + code;
                            }
                        }
                    } catch (Exception e) {
                        errorMsg = "not json data:" + e;
                        DebugPlayMode.LogError("not json data:" + e);
                    }
                    // Reset to the error code on every attempt and changed to RECEV_OK only on
                    // success. After three failures the message carries the last attempt's reason.
                    msg.code = DApiAccessResult.EnumResult.DINOSAUR_ALL_MST_INFO_RECEV_ERROR;
                    msg.msg = errorMsg;

                    if(dlFlag) {
                        msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                        break;
                    }
                    // This runs after JumpBack, so it blocks a background thread for 5 seconds
                    // rather than the main thread. It also runs after the third failure, before
                    // the loop ends.
                    System.Threading.Thread.Sleep(5000);
                }
            }
            else {
                DebugPlayMode.Log("[MasterBreed]GetMasterBreed処理:マスタ再取得なし");
                msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                msg.msg = "no call getMasterBreedInfo";
            }

            // Both branches reach this point, and SendMsg is called from the main thread.
            yield return Ninja.JumpToUnity;
            SendMsg(msg);
            msg = null;
        }

        /// <summary>
        /// 恐竜マスタをIDから取得
        /// </summary>
        public static MasterDinosaur getMasterDinosaurFromId(int masterId, MasterDinosaur[] masterDatas) {
            // Linear search that returns the first element whose id matches, so the earliest entry
            // wins when ids repeat. It returns null when the array is null or nothing matches. For
            // an array of n elements it does at most n comparisons.
            MasterDinosaur result = null;
            if (masterDatas == null) {
                return result;
            }
            for (int i = 0; i < masterDatas.Length; i++) {
                if (masterDatas[i].id == masterId) {
                    result = masterDatas[i];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 恐竜名簿マスタをIDから取得
        /// </summary>
        public static MasterNameList getMasterNameListFromId(int masterId, MasterNameList[] masterDatas) {
            // Same first-match search as getMasterDinosaurFromId: null for a null array or no
            // match.
            MasterNameList result = null;
            if (masterDatas == null) {
                return result;
            }
            for (int i = 0; i < masterDatas.Length; i++) {
                if (masterDatas[i].id == masterId) {
                    result = masterDatas[i];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 恐竜ゲノム配列マスタをIDから取得
        /// </summary>
        public static MasterDinosaurAttribute getMasterDinosaurAttributeFromId(int masterId, MasterDinosaurAttribute[] masterDatas) {
            // Same first-match search, returning null for a null array or an unknown id.
            MasterDinosaurAttribute result = null;
            if (masterDatas == null) {
                return result;
            }
            for (int i = 0; i < masterDatas.Length; i++) {
                if (masterDatas[i].id == masterId) {
                    result = masterDatas[i];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 購入アイテムをIDから取得
        /// </summary>
        public static PurchaseItem getMasterPurchaseFromId(int masterId, PurchaseItem[] masterDatas) {
            // Same first-match search, returning null for a null array or an unknown id.
            PurchaseItem result = null;
            if (masterDatas == null) {
                return result;
            }
            for (int i = 0; i < masterDatas.Length; i++) {
                if (masterDatas[i].id == masterId) {
                    result = masterDatas[i];
                    break;
                }
            }
            return result;
        }

        //--------------------------------------------------------------------------------------------------
        // ゲーム認証・引き継ぎ
        //--------------------------------------------------------------------------------------------------

		/// <summary>
		/// 引き継ぎコード取得
		/// </summary>
        public IEnumerator GetDeviceChangeCode(int playerId, string passward)
        {
            // Unlike GetMasterBreed, this coroutine neither switches threads nor decompresses. The
            // body is URL-unescaped and parsed as JSON directly.
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";
            DeviceChangeCodeData deviceChangeCodeData = null;
            // The password travels in the query string, along with the device's UIID and social
            // id.
            string url = string.Format(URL_GET_DEVICE_CHANGE_CODE, Setting.DINOSAUR_API_AUTHENTICATION_PATH, playerId, PlatformManager.GetUIID(), passward, PlatformManager.GetSocialID());
            // Replaces the text "pass=" + password + "&" with "pass=****&" before the URL is
            // logged.
            DebugPlayMode.Log("url :" + url.Replace("pass=" + passward + "&", "pass=****&"));

            DApiAccessResult msg = new DApiAccessResult();

            for (int i = 0; i < 3; i++) {
                IEnumerator ie = UnityHttpRequestDownload(url, null);
                Coroutine coroutine = StartCoroutine(ie);
                yield return coroutine;
                string dinosaurApiData = (string)ie.Current;

                dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
                try {
                    // An empty body skips parsing, so the attempt fails with the previous errorMsg
                    // ("DinosaurAPI down" on the first attempt).
                    if (dinosaurApiData.Length > 0) {
                        JSONObject jsonData = new JSONObject(dinosaurApiData);

                        int code = (int)jsonData.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == (int)ReceiverCode.RECEIVER_CODE_OK) {
                            JSONObject jsonDatas = jsonData.GetField("datas");
                            // When "datas" is not a JSON object, the attempt still succeeds, and
                            // apiObjData is set to null.
                            if (jsonDatas.type == JSONObject.Type.OBJECT) {
                                deviceChangeCodeData = JsonMapper.ToObject<DeviceChangeCodeData>(jsonDatas.ToString());
                            }
                            dlFlag = true;
                        }
                        else {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                } catch (Exception e) {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                msg.code = DApiAccessResult.EnumResult.DEVICE_CHANGE_DATA_RECEV_ERROR;
                msg.msg = errorMsg;

                if (dlFlag) {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    msg.apiObjData = deviceChangeCodeData;
                    break;
                }
                // WaitForSeconds suspends this coroutine without blocking the thread. It also
                // waits after the third failure, before SendMsg is called.
                yield return new WaitForSeconds(5f);
            }
            SendMsg(msg);
        }

		/// <summary>
		/// 引き継ぎ実行
		/// </summary>
        public IEnumerator GetDeviceChange(int mode, string password, string deviceChangeCode, string token)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";
            DeviceChangeData deviceChangeData = null;

            // The change code and password go in a WWWForm rather than in the URL.
            WWWForm form = new WWWForm();
            form.AddField("continueId", deviceChangeCode);
            form.AddField("pass", password);

            string url = string.Format(URL_GET_DEVICE_CHANGE, Setting.DINOSAUR_API_AUTHENTICATION_PATH, Util.osJudgment(), mode, AccountManager.GetStoragePlayerId(), token);
            DebugPlayMode.Log("url :" + url.Substring(0, url.LastIndexOf('/') + 1) + "****");

            DApiAccessResult msg = new DApiAccessResult();

            for (int i = 0; i < 3; i++) {
                IEnumerator ie = UnityHttpRequestDownload(url, form);
                Coroutine coroutine = StartCoroutine(ie);
                yield return coroutine;
                string dinosaurApiData = (string)ie.Current;

                dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
                try {
                    if (dinosaurApiData.Length > 0) {
                        JSONObject jsonData = new JSONObject(dinosaurApiData);

                        int code = (int)jsonData.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == (int)ReceiverCode.RECEIVER_CODE_OK) {
                            JSONObject jsonDatas = jsonData.GetField("datas");
                            // As in GetDeviceChangeCode, an OK code with a non-object "datas"
                            // still reports RECEV_OK, with apiObjData set to null.
                            if (jsonDatas.type == JSONObject.Type.OBJECT) {
                                deviceChangeData = JsonMapper.ToObject<DeviceChangeData>(jsonDatas.ToString());
                            }
                            dlFlag = true;
                        }
                        else {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                } catch (Exception e) {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                msg.code = DApiAccessResult.EnumResult.DEVICE_CHANGE_DATA_RECEV_ERROR;
                msg.msg = errorMsg;

                if (dlFlag) {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    msg.apiObjData = deviceChangeData;
                    break;
                }
                yield return new WaitForSeconds(5f);
            }
            SendMsg(msg);
        }

		/// <summary>
		/// 引き継ぎコード発行
		/// </summary>
        public IEnumerator UpdateContinuePassword(int uid, string token, string pass)
        {
            // Only uid is placed in the URL. The token and password are sent as form fields.
            string url = string.Format(URL_GET_UPDATE_CONTINUE_PASSWORD, Setting.DINOSAUR_API_AUTHENTICATION_PATH, uid);

            WWWForm form = new WWWForm();
            form.AddField("token", token);
            form.AddField("pass", pass);



            DApiAccessResult msg = new DApiAccessResult();
            
            for (int i = 0; i < 3; i++) {
                IEnumerator ie = UnityHttpRequestDownload(url, form);
                Coroutine coroutine = StartCoroutine(ie);
                yield return coroutine;
                string dinosaurApiData = (string)ie.Current;

                dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
                    
                // An empty or non-JSON body, or a missing "code" field, counts as a failed
                // attempt.
                msg.code = DApiAccessResult.EnumResult.ERROR;
                // A reply with a code other than OK throws nothing and leaves msg.code as ERROR,
                // so the attempt is retried. msg.msg is never set in this coroutine.
                try {
                    JSONObject jsonData = new JSONObject(dinosaurApiData);

                    int code = (int)jsonData.GetField("code").n;
                    DebugPlayMode.Log("code:" + code);

                    if (code == (int)ReceiverCode.RECEIVER_CODE_OK) {
                        // Here "datas" is read as a number, and it is stored in apiObjData as a
                        // boxed int.
                        int recevData = (int)jsonData.GetField("datas").n;
                        msg.apiObjData = recevData;
                        msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                        // Breaking here skips the 5-second wait, so a success is reported at once.
                        break;
                    }
                } catch (Exception e) {
                    msg.code = DApiAccessResult.EnumResult.ERROR;
                    DebugPlayMode.Log("not json data:" + e);
                }
                yield return new WaitForSeconds(5f);
            }
            SendMsg(msg);
        }

        public void SetRegisterForRemoteNotificationTypes()
        {
        }

		public void SetPushNotificationToken(int playerId, byte[] token)
		{
        }

        public void SetPushNotificationToken(int playerId, string token)
        {
            // Escapes the token so characters such as '+' or '/' keep their meaning inside the
            // query string.
            token = WWW.EscapeURL(token);
            string url = string.Format(URL_PUSH_NOTIFICATION_TOKEN, Setting.DINOSAUR_API_AUTHENTICATION_PATH, playerId, token);
            // Constructing a WWW starts the request. Nothing here waits for it or inspects the
            // response.
            WWW www=new WWW(url);
            DebugPlayMode.Log("Notification Url:" + url);
        }

        public void SetFcmToken(int uid, string registrationId)
        {
            // Escaped for the same reason as the push token, and sent the same way, without
            // reading the result.
            registrationId = WWW.EscapeURL(registrationId);
            string url = string.Format(URL_FCM_TOKEN, Setting.DINOSAUR_API_AUTHENTICATION_PATH, uid, registrationId);
            WWW www=new WWW(url);
            DebugPlayMode.Log("FCM Notification Url:" + url);
        }
    }
}

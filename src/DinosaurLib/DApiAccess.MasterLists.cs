/*
 * Downloads master and map data from the game's API as coroutines. Most methods store the parsed
 * results in DApiReceiverData; GetMasterInitMapInfo hands its result over inside the message
 * instead. Each method builds a URL from a format constant and
 * Setting.DINOSAUR_API_MASTERDATA_PATH, then makes up to three attempts. In most methods an
 * attempt jumps to the Unity main thread to issue the request, jumps back with Thread Ninja to
 * parse the JSON envelope, and accepts the reply only when its code field is 1. Afterwards one
 * DApiAccessResult goes to SendMsg, carrying RECEV_OK or a method-specific error code plus the
 * latest error text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System.Threading;
using CielaSpike;

namespace DinosaurLib
{
    public partial class DApiAccess : MonoBehaviour
    {
        //巣マスタデータの取得
        public IEnumerator GetMasterNest()
        {
            // Set only when a reply parses with code 1; it both ends the retry loop and picks
            // RECEV_OK over the error code.
            bool dlFlag = false;
            // This text survives to SendMsg only if no attempt yields a non-null body. Otherwise
            // the text from the latest parse failure or non-1 code is kept, even if later attempts
            // return null.
            string errorMsg = "DinosaurAPI down";

            // Apart from the target field, the only difference from GetMasterObstacle's request is
            // the second format argument. This method passes 3 and that one passes 5, both to
            // URL_GET_MASTER_MAP_OBJECT.
            string url = string.Format(URL_GET_MASTER_MAP_OBJECT, Setting.DINOSAUR_API_MASTERDATA_PATH, 3);
            DebugPlayMode.Log("url :" + url);

            // One result object is reused across attempts. Its fields are rewritten on every pass,
            // so only the final attempt's outcome reaches SendMsg.
            DApiAccessResult msg = new DApiAccessResult();

            // At most three attempts; the first success breaks out.
            for (int i = 0; i < 3; i++)
            {
                // WWW is a Unity API, so the request is created and awaited only after switching
                // to the main thread.
                yield return Ninja.JumpToUnity;
                WWW www = new WWW(url);
                yield return www;
                // setDinosaurApiData turns the finished request into response text. A null result
                // skips parsing and counts as a failed attempt.
                string resStr = setDinosaurApiData(www);
                // Parsing and the retry sleep below run after JumpBack, on Thread Ninja's
                // background thread when the coroutine is started through it.
                yield return Ninja.JumpBack; 
                try
                {
                    if (resStr != null)
                    {
                        JSONObject json = new JSONObject(resStr);
                        // The envelope code is a JSON number held in JSONObject's n field and
                        // truncated to int; only 1 means success. A body that is not JSON throws
                        // somewhere in here and lands in the catch.
                        int code = (int)json.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            JSONObject jsonData = json.GetField("datas");
                            // Nest rows sit one level deeper than most masters in this class, at
                            // datas.MasterMapObject, which LitJson maps to a MasterNest array.
                            JSONObject master_nest = jsonData.GetField("MasterMapObject");
                            // Assignment happens only after deserialization succeeds, so a
                            // throwing attempt leaves the previous masterNestLists in place.
                            DApiReceiverData.masterNestLists = JsonMapper.ToObject<MasterNest[]>(master_nest.ToString());
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                // The error code is written on every pass and replaced only on success. A failed
                // third attempt therefore reports NEST_MST_INFO_RECEV_ERROR with the latest
                // errorMsg.
                msg.code = DApiAccessResult.EnumResult.NEST_MST_INFO_RECEV_ERROR;
                msg.msg = errorMsg;
                if (dlFlag)
                {//取得成功
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    break;
                }

                // Blocks the current thread for 5000 ms after every failed attempt, including the
                // third. Three failures therefore add 15 seconds before SendMsg.
                System.Threading.Thread.Sleep(5000);//wait 5sec
            }
            // Back on the main thread before the result is sent.
            yield return Ninja.JumpToUnity;
            SendMsg(msg);
            msg = null;
        }
        //障害物マスタデータの取得
        public IEnumerator GetMasterObstacle()
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            // Same request as GetMasterNest, but with 5 as the second argument. The reply is read
            // from the same datas.MasterMapObject path.
            string url = string.Format(URL_GET_MASTER_MAP_OBJECT, Setting.DINOSAUR_API_MASTERDATA_PATH, 5);
            DebugPlayMode.Log("url :" + url);

            DApiAccessResult msg = new DApiAccessResult();

            for (int i = 0; i < 3; i++)
            {
                // Same main-thread switch as the other WWW-based fetches; the request cannot be
                // created after JumpBack.
                yield return Ninja.JumpToUnity;
                WWW www = new WWW(url);
                yield return www;
                string resStr = setDinosaurApiData(www);
                yield return Ninja.JumpBack;
                try
                {
                    if (resStr != null)
                    {

                        JSONObject json = new JSONObject(resStr);
                        int code = (int)json.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            JSONObject jsonData = json.GetField("datas");
                            JSONObject master_data = jsonData.GetField("MasterMapObject");
                            // Deserialized as MasterObstacle rather than MasterNest. The array is
                            // swapped in whole, and only when LitJson finishes without throwing.
                            DApiReceiverData.masterObstacleLists = JsonMapper.ToObject<MasterObstacle[]>(master_data.ToString());
                            dlFlag = true;

                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                // Callers can tell this failure apart from the nest fetch only by this enum value,
                // since both share one URL format.
                msg.code = DApiAccessResult.EnumResult.OBSTACLE__MST_INFO_RECEV_ERROR;
                msg.msg = errorMsg;
                if (dlFlag)
                {//取得成功
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    break;
                }

                // As in the other fetches, the 5-second block also follows the last failed
                // attempt.
                System.Threading.Thread.Sleep(5000);//wait 5sec
            }
            yield return Ninja.JumpToUnity;
            SendMsg(msg);
            msg = null;
        }
        //購入マスタデータの取得
        public IEnumerator GetMasterPurchase()
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            // This format takes only the master-data path, with no extra argument.
            string url = string.Format(URL_GET_MASTER__PURCHASE, Setting.DINOSAUR_API_MASTERDATA_PATH);
            DebugPlayMode.Log("url :" + url);

            DApiAccessResult msg = new DApiAccessResult();

            for (int i = 0; i < 3; i++)
            {
                yield return Ninja.JumpToUnity;
                WWW www = new WWW(url);
                yield return www;
                string resStr = setDinosaurApiData(www);
                // Parsing resumes off the main thread; only WWW creation and waiting need Unity's
                // thread.
                yield return Ninja.JumpBack;
                try
                {
                    if (resStr != null)
                    {

                        JSONObject json = new JSONObject(resStr);
                        int code = (int)json.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            JSONObject jsonData = json.GetField("datas");
                            // Here datas itself is deserialized, as one MasterPurchase object
                            // rather than an array.
                            MasterPurchase resultsData = JsonMapper.ToObject<MasterPurchase>(jsonData.ToString());
                            // The stored value is a single object despite the Lists suffix on the
                            // field name.
                            DApiReceiverData.masterPurchaseLists = resultsData;
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                // A failed final attempt leaves PURCHASE_MST_INFO_RECEV_ERROR plus the latest
                // reason.
                msg.code = DApiAccessResult.EnumResult.PURCHASE_MST_INFO_RECEV_ERROR;
                msg.msg = errorMsg;
                if (dlFlag)
                {//取得成功
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    break;
                }

                System.Threading.Thread.Sleep(5000);//wait 5sec
            }
            yield return Ninja.JumpToUnity;
            SendMsg(msg);
            msg = null;
        }
        //えさマスタデータの取得
        public IEnumerator GetMasterFood()
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            // Path-only format, like the purchase and expand masters.
            string url = string.Format(URL_GET_MASTER__FOOD, Setting.DINOSAUR_API_MASTERDATA_PATH);
            DebugPlayMode.Log("url :" + url);

            DApiAccessResult msg = new DApiAccessResult();

            for (int i = 0; i < 3; i++)
            {
                yield return Ninja.JumpToUnity;
                WWW www = new WWW(url);
                yield return www;
                string resStr = setDinosaurApiData(www);
                yield return Ninja.JumpBack;
                try
                {
                    if (resStr != null)
                    {
                        JSONObject json = new JSONObject(resStr);
                        int code = (int)json.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            JSONObject jsonData = json.GetField("datas");
                            // datas is taken directly as the MasterFood array, with no wrapping
                            // field as in the map-object masters.
                            MasterFood[] resultsData = JsonMapper.ToObject<MasterFood[]>(jsonData.ToString());
                            // The whole array is replaced in one assignment, so readers of
                            // masterFoods see either the old array or the new one.
                            DApiReceiverData.masterFoods = resultsData;
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                // FOOD_MST_INFO_RECEV_ERROR is what callers receive if all three attempts fail.
                msg.code = DApiAccessResult.EnumResult.FOOD_MST_INFO_RECEV_ERROR;
                msg.msg = errorMsg;
                if (dlFlag)
                {//取得成功
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    break;
                }

                System.Threading.Thread.Sleep(5000);//wait 5sec
            }
            yield return Ninja.JumpToUnity;
            SendMsg(msg);
            msg = null;
        }
        //恐竜名簡易マスタデータの取得
        public IEnumerator GetMasterNameList()
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            // Format with only the path filled in.
            string url = string.Format(URL_GET_MASTER__NAMELIST, Setting.DINOSAUR_API_MASTERDATA_PATH);
            DebugPlayMode.Log("url :" + url);

            DApiAccessResult msg = new DApiAccessResult();

            for (int i = 0; i < 3; i++)
            {
                yield return Ninja.JumpToUnity;
                WWW www = new WWW(url);
                yield return www;
                string resStr = setDinosaurApiData(www);
                yield return Ninja.JumpBack;
                try
                {
                    if (resStr != null)
                    {
                        JSONObject json = new JSONObject(resStr);
                        int code = (int)json.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            JSONObject jsonData = json.GetField("datas");
                            // datas is the array of MasterNameList rows itself.
                            MasterNameList[] resultsData = JsonMapper.ToObject<MasterNameList[]>(jsonData.ToString());
                            // Stored in masterDinosaurNameLists. The code shows no way to
                            // distinguish a missing field in a row from one set to its default
                            // value.
                            DApiReceiverData.masterDinosaurNameLists = resultsData;
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                // Reported as NAMELISE_MST_INFO_RECEV_ERROR when no attempt succeeds.
                msg.code = DApiAccessResult.EnumResult.NAMELISE_MST_INFO_RECEV_ERROR;
                msg.msg = errorMsg;
                if (dlFlag)
                {//取得成功
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    break;
                }

                System.Threading.Thread.Sleep(5000);//wait 5sec
            }
            yield return Ninja.JumpToUnity;
            SendMsg(msg);
            msg = null;
        }
        //恐竜データ（仕様関連）マスタ取得
        public IEnumerator GetMasterDinosaurAttribute()
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            // Another path-only master URL.
            string url = string.Format(URL_GET_MASTER__DINOSAURATTRIBUTE, Setting.DINOSAUR_API_MASTERDATA_PATH);
            DebugPlayMode.Log("url :" + url);

            DApiAccessResult msg = new DApiAccessResult();

            for (int i = 0; i < 3; i++)
            {
                yield return Ninja.JumpToUnity;
                WWW www = new WWW(url);
                yield return www;
                string resStr = setDinosaurApiData(www);
                yield return Ninja.JumpBack;
                try
                {
                    if (resStr != null)
                    {
                        JSONObject json = new JSONObject(resStr);
                        int code = (int)json.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            JSONObject jsonData = json.GetField("datas");
                            // datas maps straight to MasterDinosaurAttribute[]; an empty JSON
                            // array yields an empty array, which still counts as success.
                            MasterDinosaurAttribute[] resultsData = JsonMapper.ToObject<MasterDinosaurAttribute[]>(jsonData.ToString());
                            DApiReceiverData.masterDinosaurAttributes = resultsData;
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                // DINOSAURATTRIBUTE_MST_INFO_RECEV_ERROR is kept only if the loop ends without a
                // break.
                msg.code = DApiAccessResult.EnumResult.DINOSAURATTRIBUTE_MST_INFO_RECEV_ERROR;
                msg.msg = errorMsg;
                if (dlFlag)
                {//取得成功
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    break;
                }

                System.Threading.Thread.Sleep(5000);//wait 5sec
            }
            yield return Ninja.JumpToUnity;
            SendMsg(msg);
            msg = null;
        }
        //拡張関連マスタ
        public IEnumerator GetMasterExpand()
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            // Path-only format for the expand master.
            string url = string.Format(URL_GET_MASTER_EXPAND, Setting.DINOSAUR_API_MASTERDATA_PATH);
            DebugPlayMode.Log("url :" + url);

            DApiAccessResult msg = new DApiAccessResult();

            for (int i = 0; i < 3; i++)
            {
                yield return Ninja.JumpToUnity;
                WWW www = new WWW(url);
                yield return www;
                string resStr = setDinosaurApiData(www);
                yield return Ninja.JumpBack;
                try
                {
                    if (resStr != null)
                    {
                        JSONObject json = new JSONObject(resStr);
                        int code = (int)json.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            JSONObject jsonData = json.GetField("datas");
                            // Like the purchase master, datas is a single object, here
                            // deserialized as one MasterExpand.
                            MasterExpand resultsData = JsonMapper.ToObject<MasterExpand>(jsonData.ToString());
                            DApiReceiverData.masterExpands = resultsData;
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                // EXPAND_MST_INFO_RECEV_ERROR remains only after three failures.
                msg.code = DApiAccessResult.EnumResult.EXPAND_MST_INFO_RECEV_ERROR;
                msg.msg = errorMsg;
                if (dlFlag)
                {//取得成功
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    break;
                }

                System.Threading.Thread.Sleep(5000);//wait 5sec
            }
            yield return Ninja.JumpToUnity;
            SendMsg(msg);
            msg = null;
        }

        //プレイヤーレベル上限解放マスタ取得
        public IEnumerator GetMasterPlayerLevelLimit()
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            // Path-only format for the level-limit master.
            string url = string.Format(URL_GET_MASTER__PLAYER_LV_LIMIT, Setting.DINOSAUR_API_MASTERDATA_PATH);
            DebugPlayMode.Log("url :" + url);

            DApiAccessResult msg = new DApiAccessResult();

            for (int i = 0; i < 3; i++)
            {
                yield return Ninja.JumpToUnity;
                WWW www = new WWW(url);
                yield return www;
                string resStr = setDinosaurApiData(www);
                yield return Ninja.JumpBack;
                try
                {
                    if (resStr != null)
                    {
                        JSONObject json = new JSONObject(resStr);
                        int code = (int)json.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            JSONObject jsonData = json.GetField("datas");
                            // datas is the MasterPlayerLevelLimit array itself.
                            MasterPlayerLevelLimit[] resultsData = JsonMapper.ToObject<MasterPlayerLevelLimit[]>(jsonData.ToString());
                            DApiReceiverData.masterPlayerLevelLimitLists = resultsData;
                            // Logs the array's ToString(). For a .NET array that is its type name,
                            // not the element values.
                            DebugPlayMode.Log(resultsData.ToString());
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                // PLAYER_LV_LIMIT_MST_RECEV_ERROR is kept when every attempt fails.
                msg.code = DApiAccessResult.EnumResult.PLAYER_LV_LIMIT_MST_RECEV_ERROR;
                msg.msg = errorMsg;
                if (dlFlag)
                {//取得成功
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    break;
                }

                System.Threading.Thread.Sleep(5000);//wait 5sec
            }
            yield return Ninja.JumpToUnity;
            SendMsg(msg);
            msg = null;
        }
        //プレイヤーレベルアップ必要経験値総計マスタ取得
        public IEnumerator GetMasterPlayerLvUpTotalExp()
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            // Path-only format for the level-up experience totals.
            string url = string.Format(URL_GET_MASTER__PLAYER_LVUP_TOTALEXP, Setting.DINOSAUR_API_MASTERDATA_PATH);
            DebugPlayMode.Log("url :" + url);

            DApiAccessResult msg = new DApiAccessResult();

            for (int i = 0; i < 3; i++)
            {
                yield return Ninja.JumpToUnity;
                WWW www = new WWW(url);
                yield return www;
                string resStr = setDinosaurApiData(www);
                yield return Ninja.JumpBack;
                try
                {
                    if (resStr != null)
                    {
                        JSONObject json = new JSONObject(resStr);
                        int code = (int)json.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            JSONObject jsonData = json.GetField("datas");
                            // datas maps straight to MasterPlayerLvUpTotalExp[].
                            MasterPlayerLvUpTotalExp[] resultsData = JsonMapper.ToObject<MasterPlayerLvUpTotalExp[]>(jsonData.ToString());
                            // The target field is spelled masterPlayerLvUpTotalExpeLists, and
                            // assignments must use that name.
                            DApiReceiverData.masterPlayerLvUpTotalExpeLists = resultsData;
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                // PLAYER_LVUP_TOTALEX_MST_INFO_RECEV_ERROR is reported if no attempt succeeds.
                msg.code = DApiAccessResult.EnumResult.PLAYER_LVUP_TOTALEX_MST_INFO_RECEV_ERROR;
                msg.msg = errorMsg;
                if (dlFlag)
                {//取得成功
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    break;
                }

                System.Threading.Thread.Sleep(5000);//wait 5sec
            }
            yield return Ninja.JumpToUnity;
            SendMsg(msg);
            msg = null;
        }
        //目標マスタ取得
        public IEnumerator GetUserMasterGoal(int uid, int clearID, int userLevel)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            // Switches to the main thread before anything else, so busyMasterGoal is raised and
            // the URL is built there.
            yield return Ninja.JumpToUnity;
            // Stays raised through all retries and sleeps, and is lowered only after SendMsg at
            // the end.
            busyMasterGoal = true;

            // Unlike the other masters, this URL is per user. After the path, the slots take uid,
            // the local language code, clearID, userLevel and Util.osJudgment(), in that order.
            string url = string.Format(URL_GET_MASTER_GOAL, Setting.DINOSAUR_API_MASTERDATA_PATH, uid, 
                PlatformManager.GetLocalLanguageCode(),
                clearID, userLevel, Util.osJudgment());
            DebugPlayMode.Log("url GetUserMasterGoal :" + url);

            // Leaves the main thread before creating the result object; each attempt jumps back to
            // Unity for the download.
            yield return Ninja.JumpBack;
            DApiAccessResult msg = new DApiAccessResult();

            for (int i = 0; i < 3; i++)
            {
                yield return Ninja.JumpToUnity;

                IEnumerator it;
                // UnityHttpRequestDownload runs as a nested coroutine. Once StartCoroutine
                // completes, it.Current holds the last value it yielded, which is cast to the
                // response text.
                it = UnityHttpRequestDownload(url, null);
                yield return StartCoroutine(it);

                string resStr = (string)it.Current;
                // The body is URL-unescaped before JSON parsing; for example, %22 becomes a double
                // quote.
                resStr = WWW.UnEscapeURL(resStr);
                yield return Ninja.JumpBack;
                try
                {
                    if (resStr != null)
                    {
                        JSONObject json = new JSONObject(resStr);
                        int code = (int)json.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            JSONObject jsonData = json.GetField("datas");
                            // datas maps to an array of MasterGoalJsonFormat rows, stored as
                            // masterGoals.
                            MasterGoalJsonFormat[] resultsData = JsonMapper.ToObject<MasterGoalJsonFormat[]>(jsonData.ToString());
                            DApiReceiverData.masterGoals = resultsData;
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                // GOAL_MST_INFO_RECEV_ERROR is reported when all three attempts fail.
                msg.code = DApiAccessResult.EnumResult.GOAL_MST_INFO_RECEV_ERROR;
                msg.msg = errorMsg;
                if (dlFlag)
                {//取得成功
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    break;
                }

                System.Threading.Thread.Sleep(5000);//wait 5sec
            }
            yield return Ninja.JumpToUnity;
            SendMsg(msg);
            msg = null;
            // Cleared on the main thread right after the result is sent.
            busyMasterGoal = false;
            // The coroutine finishes back on the background thread.
            yield return Ninja.JumpBack;
        }

        //アナウンスマスタ取得
        public IEnumerator GetMasterAnnouncement()
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            // Path-only format for announcements.
            string url = string.Format(URL_GET_MASTER_ANNOUNCEMENT, Setting.DINOSAUR_API_MASTERDATA_PATH);
            DebugPlayMode.Log("url :" + url);

            DApiAccessResult msg = new DApiAccessResult();

            for (int i = 0; i < 3; i++)
            {
                yield return Ninja.JumpToUnity;
                WWW www = new WWW(url);
                yield return www;
                string resStr = setDinosaurApiData(www);
                yield return Ninja.JumpBack;
                try
                {
                    if (resStr != null)
                    {
                        JSONObject json = new JSONObject(resStr);
                        int code = (int)json.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            JSONObject jsonData = json.GetField("datas");
                            // datas is the MasterAnnouncement array itself.
                            MasterAnnouncement[] resultsData = JsonMapper.ToObject<MasterAnnouncement[]>(jsonData.ToString());
                            DApiReceiverData.masterAnnouncements = resultsData;
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                // MASTER_ANNOUNCEMENT_RECEV_ERROR is kept only if the loop never breaks.
                msg.code = DApiAccessResult.EnumResult.MASTER_ANNOUNCEMENT_RECEV_ERROR;
                msg.msg = errorMsg;
                if (dlFlag)
                {//取得成功
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    break;
                }

                System.Threading.Thread.Sleep(5000);//wait 5sec
            }
            yield return Ninja.JumpToUnity;
            SendMsg(msg);
            msg = null;
        }
        //MAP情報取得（拡散条件に合致IDのみ取得）
        public IEnumerator GetMasterInitMapInfo(int expand)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            // Holds the parsed result keyed by its JSON field name. It is delivered through
            // msg.apiObjData, not stored in DApiReceiverData.
            Dictionary<string, object> mapObject = new Dictionary<string, object>();
            
            // expand is the method's only input and fills the format slot after the path.
            string url = string.Format(URL_GET_INIT_MAP_INFO, Setting.DINOSAUR_API_MASTERDATA_PATH, expand);
            DebugPlayMode.Log("url :" + url);

            DApiAccessResult msg = new DApiAccessResult();

            for (int i = 0; i < 3; i++)
            {
                yield return Ninja.JumpToUnity;
                IEnumerator it;
                // Download through the nested coroutine, as in GetUserMasterGoal.
                it = UnityHttpRequestDownload(url, null);
                yield return StartCoroutine(it);

                // The last value the nested coroutine yielded becomes the response text.
                string resStr = (string)it.Current;
                resStr = WWW.UnEscapeURL(resStr);
                yield return Ninja.JumpBack;
                
                //Cielasupike id not work in try
                try
                {
                    // Tests Length rather than null. A null body throws here inside the try and is
                    // reported as not json data, then retried.
                    if (resStr.Length > 0)
                    {
                        JSONObject json = new JSONObject(resStr);
                        int code = (int)json.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            JSONObject jsonData = json.GetField("datas");

                            // Only datas.mapObstacleData is read; any other fields in datas are
                            // ignored.
                            jsonData = jsonData.GetField("mapObstacleData");
                            // If mapObstacleData is not a JSON array, nothing is added, yet the
                            // attempt still succeeds with an empty dictionary.
                            if (jsonData.type == JSONObject.Type.ARRAY)
                            {
                                // Add would throw on a repeated key. Each attempt that reaches
                                // this line then sets dlFlag and breaks, so the key is added at
                                // most once.
                                mapObject.Add("mapObstacleData", JsonMapper.ToObject<List<ObstacleData>>(jsonData.ToString()));
                            }
                            dlFlag = true;

                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                msg.code = DApiAccessResult.EnumResult.INIT_MAP_INFO_RECEV_ERROR;
                msg.msg = errorMsg;
                if (dlFlag)
                {//取得成功
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    // The dictionary is attached only on success; a failed result carries whatever
                    // apiObjData DApiAccessResult starts with.
                    msg.apiObjData = mapObject;
                    break;
                }

                System.Threading.Thread.Sleep(5000);//wait 5sec
            }
            yield return Ninja.JumpToUnity;
            // Stored in resultData before SendMsg, so the outcome stays readable on the component
            // after the coroutine ends.
            resultData = msg;
            SendMsg(msg);
            msg = null;
        }
        //全MAP情報取得
        public IEnumerator InitMapInfoData()
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";
            
            PlayerMapUnifyInfo mapObject = null;
            // A fresh PlayerMapUnifyInfo; the parsed lists below go to DApiReceiverData, not into
            // this object.
            mapObject = new PlayerMapUnifyInfo();
                
            // Path-only format for the full map download.
            string url = string.Format(URL_GET_ALL_INIT_MAP_INFO, Setting.DINOSAUR_API_MASTERDATA_PATH);
            DebugPlayMode.Log("url :" + url);

            DApiAccessResult msg = new DApiAccessResult();

            // This loop has no Ninja jumps, so every step, including the wait, runs on whichever
            // thread the coroutine was started on.
            for (int i = 0; i < 3; i++)
            {
                IEnumerator it;
                it = UnityHttpRequestDownload(url, null);
                // Waits for the nested download coroutine to finish before reading its last
                // yielded value.
                yield return StartCoroutine(it);

                string resStr = (string)it.Current;
                // Unescaped like the other UnityHttpRequestDownload bodies before parsing.
                resStr = WWW.UnEscapeURL(resStr);
                
                //Cielasupike id not work in try
                try
                {
                    // A null body throws at this Length check and is caught as not json data.
                    if (resStr.Length > 0)
                    {
                        JSONObject json = new JSONObject(resStr);
                        int code = (int)json.GetField("code").n;
                        DebugPlayMode.Log("code:" + code);
                        if (code == 1)
                        {
                            JSONObject jsonData = json.GetField("datas");

                            // Runs before any list is replaced. If a later step throws, lists
                            // assigned earlier in that attempt stay, and the next attempt calls
                            // this again.
                            DApiReceiverData.MapObjectInit();
                            // Each of the ten datas fields read below follows one rule: its
                            // DApiReceiverData list is replaced only when the field is a JSON
                            // array, and otherwise keeps its state after MapObjectInit.
                            JSONObject mapData = jsonData.GetField("dinosaurData");
                            if (mapData.type == JSONObject.Type.ARRAY)
                            {
                                // This key is the only one here without the map prefix; lookups
                                // use the exact key text.
                                DApiReceiverData.dinosaurDatas = JsonMapper.ToObject<List<DinosaurData>>(mapData.ToString());
                            }

                            mapData = jsonData.GetField("mapNestData");
                            if (mapData.type == JSONObject.Type.ARRAY)
                            {
                                // Nest positions on the map, separate from the nest master fetched
                                // by GetMasterNest.
                                DApiReceiverData.nestDataLists = JsonMapper.ToObject<List<NestData>>(mapData.ToString());
                            }
                            mapData = jsonData.GetField("mapObstacleData");
                            if (mapData.type == JSONObject.Type.ARRAY)
                            {
                                // Obstacle placements, the same shape GetMasterInitMapInfo reads
                                // for a single expand value.
                                DApiReceiverData.obstacleDataLists = JsonMapper.ToObject<List<ObstacleData>>(mapData.ToString());
                            }


                            mapData = jsonData.GetField("mapHabitatData");
                            if (mapData.type == JSONObject.Type.ARRAY)
                            {
                                // Habitat list, replaced only when the field is an array.
                                DApiReceiverData.habitatDataLists = JsonMapper.ToObject<List<HabitatData>>(mapData.ToString());
                            }

                            mapData = jsonData.GetField("mapDecorationData");
                            if (mapData.type == JSONObject.Type.ARRAY)
                            {
                                // Decoration list, same array check.
                                DApiReceiverData.decorationDataLists = JsonMapper.ToObject<List<DecorationData>>(mapData.ToString());
                            }

                            mapData = jsonData.GetField("mapFoodHouseData");
                            if (mapData.type == JSONObject.Type.ARRAY)
                            {
                                // Food-house list, same array check.
                                DApiReceiverData.foodHouseDataLists = JsonMapper.ToObject<List<FoodHouseData>>(mapData.ToString());
                            }

                            mapData = jsonData.GetField("mapCoinPotData");
                            if (mapData.type == JSONObject.Type.ARRAY)
                            {
                                // Coin-pot list, same array check.
                                DApiReceiverData.coinPotDataLists = JsonMapper.ToObject<List<CoinPotData>>(mapData.ToString());
                            }
                            mapData = jsonData.GetField("mapJewelMineData");
                            if (mapData.type == JSONObject.Type.ARRAY)
                            {
                                // Jewel-mine list, same array check.
                                DApiReceiverData.jewelMineDataLists = JsonMapper.ToObject<List<JewelMineData>>(mapData.ToString());
                            }

                            mapData = jsonData.GetField("mapStorageData");
                            if (mapData.type == JSONObject.Type.ARRAY)
                            {
                                // Storage list, same array check.
                                DApiReceiverData.storageDataLists = JsonMapper.ToObject<List<StorageData>>(mapData.ToString());
                            }

                            mapData = jsonData.GetField("mapLabData");
                            if (mapData.type == JSONObject.Type.ARRAY)
                            {
                                // Lab list, the last of the ten fields.
                                DApiReceiverData.labDataLists = JsonMapper.ToObject<List<LabData>>(mapData.ToString());
                            }

                            // Success does not require any of the ten fields to be present as
                            // arrays.
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + code;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                
                // INIT_ALL_MAP_INFO_RECEV_ERROR stays if the loop ends without a break.
                msg.code = DApiAccessResult.EnumResult.INIT_ALL_MAP_INFO_RECEV_ERROR;
                msg.msg = errorMsg;
                if (dlFlag)
                {//取得成功
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    msg.apiObjData = mapObject;
                    break;
                }

                // Unlike the Thread.Sleep waits elsewhere, this yields to Unity for 5 seconds of
                // scaled game time without blocking a thread. It also runs after the third
                // failure.
                yield return new WaitForSeconds(5f);//wait 5sec
            }

            // Kept in resultData before sending, as in GetMasterInitMapInfo.
            resultData = msg;
            SendMsg(msg);
            msg = null;
        }
    }
}

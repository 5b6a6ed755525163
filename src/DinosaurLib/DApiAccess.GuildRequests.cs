/*
 * A partial of the DApiAccess MonoBehaviour holding coroutines that call a remote HTTP API for
 * guild actions and one arena league check. Each one builds a URL from a format template and a
 * Setting path, or posts a WWWForm, runs UnityHttpRequestDownload as a nested coroutine, and reads
 * the response text from that enumerator's Current. The text is URL-unescaped and parsed with
 * JSONObject, and an integer "code" of 1 counts as success. Any payload is then mapped with
 * LitJson into a result type. Every method makes up to three attempts, 5 seconds apart, and
 * reports one DApiAccessResult through SendMsg, so callers must start it with StartCoroutine and
 * wait for that message.
 */
namespace DinosaurLib
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public partial class DApiAccess : MonoBehaviour
    {
        /// <summary>
        /// Checks with the API whether an arena league attempt may go ahead for player uid with
        /// orbCnt orbs and an optional member list, then reports the mapped
        /// CheckTryArenaLeagueResult. The message starts as ERROR and changes only when an attempt
        /// succeeds. A failed run therefore reports ERROR with no data, and the local errorMsg it
        /// tracks is never put into the message.
        /// </summary>
        public IEnumerator CheckTryArenaLeague(int uid, int orbCnt, List<int> iBattleMembers = null)
        {
            // 結果格納格納先
            string battleMembers = string.Empty;
            // A null list and an empty list both leave battleMembers as the empty string, so the
            // URL's member slot is blank in either case.
            if (iBattleMembers != null)
            {
                // ','で連結
                int count = 0;
                foreach (int item in iBattleMembers)
                {
                    // The first id is appended bare and each later one gets a leading comma. For
                    // example, [3, 7, 12] becomes "3,7,12", with no trailing separator.
                    if (count == 0)
                    {
                        battleMembers += item;
                    }
                    else
                    {
                        battleMembers += "," + item;
                    }
                    count++;
                }
            }
            // The template is filled in argument order: the player data path, uid, orbCnt, and
            // then the joined member ids.
            string url = string.Format(URL_CHECK_TRY_ARENA_LEAGUE, Setting.DINOSAUR_API_PLAYER_DATA_PATH, uid, orbCnt, battleMembers);
            bool dlFlag = false;
            CheckTryArenaLeagueResult checkTryArenaLeagueResult = null;
            string errorMsg = "DinosaurAPI down";
            DebugPlayMode.Log("url :" + url);
            // The default code is ERROR, so the message stays a failure unless the success branch
            // below replaces it.
            DApiAccessResult msg = new DApiAccessResult() { code = DApiAccessResult.EnumResult.ERROR };

            // 3回リトライする
            for (int i = 0; i < 3; i++)
            {
                // A new download enumerator is made on every attempt, because an enumerator that
                // has already run to its end cannot be started again.
                IEnumerator iEnumChecktTryArenaLeague = UnityHttpRequestDownload(url);
                // Yielding on StartCoroutine suspends this coroutine until the download finishes,
                // and only then is the downloaded text in the enumerator's Current.
                yield return StartCoroutine(iEnumChecktTryArenaLeague);
                string dinosaurApiData = (string)iEnumChecktTryArenaLeague.Current;
                // The body is unescaped before parsing, so percent-encoded JSON becomes plain text
                // that JSONObject can read.
                dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
                try
                {
                    // APIからデータをもらえたか
                    if (0 < dinosaurApiData.Length)
                    {
                        JSONObject jsonObj = new JSONObject(dinosaurApiData);
                        // The numeric "code" field is cast to int. A body without that field, or
                        // with text that is not JSON, ends in the catch below and counts as a
                        // failed attempt.
                        int apiResult = (int)jsonObj.GetField("code").n;
                        DebugPlayMode.Log("code:" + apiResult);
                        if (apiResult == 1)
                        {
                            // アリーナ実行チェック結果を取得する
                            // This endpoint returns its payload under "data", while the guild
                            // endpoints use "datas".
                            JSONObject dataObj = jsonObj.GetField("data");
                            // If the payload does not match the result type, LitJSON throws and
                            // the attempt is treated as a parse failure, since dlFlag is set
                            // only after the mapping.
                            checkTryArenaLeagueResult = LitJson.JsonMapper.ToObject<CheckTryArenaLeagueResult>(dataObj.ToString());
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + apiResult;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.LogError("not json data:" + e);
                }
                // Leaving the loop on success skips the 5-second wait and any remaining attempts.
                if (dlFlag == true)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    msg.apiObjData = checkTryArenaLeagueResult;
                    break;
                }
                // This wait also runs after the third failure, so a run that fails every time
                // makes three requests and waits 15 seconds in total before it reports.
                yield return new WaitForSeconds(5);
            }
            // ダウンロード完了通知
            SendMsg(msg);
            msg = null;
        }


        /// <summary>
        /// Fetches the top ranking entries for guildId and reports them as a List of
        /// GuildTopRankInfo mapped from the "datas" array.
        /// </summary>
        public IEnumerator GetRankingInfo(int guildId)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";
            string url = string.Format(URL_GET_RANKING_INFO, Setting.DINOSAUR_API_GUILD_DATA_PATH, guildId);

            DebugPlayMode.Log("getRankingInfo url:" + url);
            DebugPlayMode.Log("getRankingInfo  length:" + url.Length);

            // The message has no preset code here. The loop sets the failure code on every pass
            // and switches it to RECEV_OK only on success.
            DApiAccessResult msg = new DApiAccessResult();

            // The list starts empty and is replaced only by a successful mapping, so a failed run
            // never hands out a partial list.
            List<GuildTopRankInfo> guildTopRankInfo = new List<GuildTopRankInfo>();
            for (int i = 0; i < 3; i++)
            {
                IEnumerator iEnumHttpReq = UnityHttpRequestDownload(url);
                yield return StartCoroutine(iEnumHttpReq);

                // ダイナソーAPIからダイナソーPuzzleが受け取るデータ形式がcodeとdatasのみもらえる
                string dinosaurApiData = (string)iEnumHttpReq.Current;
                dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);

                try
                {
                    if (0 < dinosaurApiData.Length)
                    {
                        JSONObject dinoAPIReached = new JSONObject(dinosaurApiData);

                        int apiResult = (int)dinoAPIReached.GetField("code").n;
                        DebugPlayMode.Log("code:" + apiResult);

                        // API成功
                        if (apiResult == 1)
                        {
                            JSONObject dataObj = dinoAPIReached.GetField("datas");
                            // The "datas" subtree is written back to a string so LitJson can map
                            // it. If the array's elements do not fit GuildTopRankInfo, the mapping
                            // throws before dlFlag is set.
                            guildTopRankInfo = LitJson.JsonMapper.ToObject<List<GuildTopRankInfo>>(dataObj.ToString());
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + apiResult;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }

                // The code and text are written before the success check on every pass. After a
                // full failure they describe the last attempt, for example "DinosaurAPI error
                // code:3" if the server answered with code 3.
                msg.code = DApiAccessResult.EnumResult.URL_GET_GUILD_RANKING_INFO_ERROR;
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    msg.apiObjData = guildTopRankInfo;
                    break;
                }

                yield return new WaitForSeconds(5);
            }

            SendMsg(msg);
            msg = null;
        }

        /// <summary>
        /// Asks the API to remove playerID from guildID on behalf of leaderID, and reports the
        /// GuildKickRequest mapped from "datas".
        /// </summary>
        public IEnumerator getGuildKickRequest(int playerID, int leaderID, int guildID)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            //url作成
            string url = string.Format(URL_GET_GUILD_KICK_RESQUEST, Setting.DINOSAUR_API_GUILD_DATA_PATH, playerID, leaderID, guildID);

            DebugPlayMode.Log("guildKickRequest url:" + url);
            DebugPlayMode.Log("guildKickRequest  length:" + url.Length);

            DApiAccessResult msg = new DApiAccessResult();
            // This default instance is replaced when "datas" is mapped, and it is only passed on
            // once an attempt succeeds.
            GuildKickRequest guildKickRequest = new GuildKickRequest();

            for (int i = 0; i < 3; i++)
            {
                IEnumerator iEnumHttpReq = UnityHttpRequestDownload(url);
                yield return StartCoroutine(iEnumHttpReq);

                // ダイナソーAPIからダイナソーPuzzleが受け取るデータ形式がcodeとdatasのみもらえる
                string dinosaurApiData = (string)iEnumHttpReq.Current;
                dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);

                try
                {
                    if (0 < dinosaurApiData.Length)
                    {
                        JSONObject dinoAPIReached = new JSONObject(dinosaurApiData);

                        int apiResult = (int)dinoAPIReached.GetField("code").n;
                        DebugPlayMode.Log("code:" + apiResult);

                        // API成功
                        if (apiResult == 1)
                        {
                            JSONObject dataObj = dinoAPIReached.GetField("datas");
                            guildKickRequest = LitJson.JsonMapper.ToObject<GuildKickRequest>(dataObj.ToString());
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + apiResult;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                // A failed kick run is reported with the kick-specific error code, which lets the
                // receiver tell it apart from the other guild calls.
                msg.code = DApiAccessResult.EnumResult.URL_GET_GUILD_KICK_ERROR;
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    msg.apiObjData = guildKickRequest;
                    break;
                }

                yield return new WaitForSeconds(5);
            }

            SendMsg(msg);
            msg = null;
        }

        /// <summary>
        /// Sends a rank change for playerID in guildID by leaderID, with option also filled into
        /// the URL. The option value decides which error code a failure reports, and a success
        /// reports the mapped GuildPromotionRequest.
        /// </summary>
        public IEnumerator getGuildPromotionRequest(int playerID, int leaderID, int guildID, int option)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            //url作成
            string url = string.Format(URL_GET_GUILD_PROMOTION_RESQUEST, Setting.DINOSAUR_API_GUILD_DATA_PATH, playerID,
                leaderID, guildID, option);

            DebugPlayMode.Log("guildPromotionRequest url:" + url);
            DebugPlayMode.Log("guildPromotionRequest  length:" + url.Length);

            DApiAccessResult msg = new DApiAccessResult();
            // The instance is replaced by the mapping and is only handed out together with
            // RECEV_OK.
            GuildPromotionRequest guildPromotionRequest = new GuildPromotionRequest();

            for (int i = 0; i < 3; i++)
            {
                IEnumerator iEnumHttpReq = UnityHttpRequestDownload(url);
                yield return StartCoroutine(iEnumHttpReq);

                // ダイナソーAPIからダイナソーPuzzleが受け取るデータ形式がcodeとdatasのみもらえる
                string dinosaurApiData = (string)iEnumHttpReq.Current;
                dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);

                try
                {
                    if (0 < dinosaurApiData.Length)
                    {
                        JSONObject dinoAPIReached = new JSONObject(dinosaurApiData);

                        int apiResult = (int)dinoAPIReached.GetField("code").n;
                        DebugPlayMode.Log("code:" + apiResult);

                        // API成功
                        if (apiResult == 1)
                        {
                            JSONObject dataObj = dinoAPIReached.GetField("datas");
                            guildPromotionRequest = LitJson.JsonMapper.ToObject<GuildPromotionRequest>(dataObj.ToString());
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + apiResult;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }

                // The error code is set before the success check on every pass, so a failed last
                // attempt still reports the promotion or relegation error code while a success
                // overwrites it with RECEV_OK.
                if (option == 7)
                    msg.code = DApiAccessResult.EnumResult.URL_GET_GUILD_PROMOTION_ERROR;
                else
                    msg.code = DApiAccessResult.EnumResult.URL_GET_GUILD_RELEGATION_ERROR;

                // The last attempt's error text goes along with whichever error code was chosen
                // above.
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    msg.apiObjData = guildPromotionRequest;
                    break;
                }

                yield return new WaitForSeconds(5);
            }

            SendMsg(msg);
            msg = null;
        }


        /// <summary>
        /// Asks the API to remove playerID from guildID. Here "datas" is read as a single integer
        /// instead of a mapped object.
        /// </summary>
        public IEnumerator getGuildLeaveRequest(int playerID, int guildID)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";
            string url = string.Format(URL_GET_GUILD_LEAVE_RESQUEST, Setting.DINOSAUR_API_GUILD_DATA_PATH, playerID, guildID);

            DebugPlayMode.Log("GuildLeaveRequest url:" + url);
            DebugPlayMode.Log("GuildLeaveRequest  length:" + url.Length);

            DApiAccessResult msg = new DApiAccessResult();

            // Only the datas field of this object is filled, and the object is reported as the
            // result on success.
            GuildLeaveRequest guildLeaveRequest = new GuildLeaveRequest();
            for (int i = 0; i < 3; i++)
            {
                IEnumerator iEnumHttpReq = UnityHttpRequestDownload(url);
                yield return StartCoroutine(iEnumHttpReq);

                // ダイナソーAPIからダイナソーPuzzleが受け取るデータ形式がcodeとdatasのみもらえる
                string dinosaurApiData = (string)iEnumHttpReq.Current;
                dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);

                try
                {
                    if (0 < dinosaurApiData.Length)
                    {
                        JSONObject dinoAPIReached = new JSONObject(dinosaurApiData);

                        int apiResult = (int)dinoAPIReached.GetField("code").n;
                        DebugPlayMode.Log("code:" + apiResult);

                        // API成功
                        if (apiResult == 1)
                        {
                            JSONObject dataObj = dinoAPIReached.GetField("datas");
                            // The JSON value is turned into text and parsed as an int. A missing
                            // field or anything other than plain integer text throws, and the
                            // catch turns that into a failed attempt.
                            guildLeaveRequest.datas = int.Parse(dataObj.ToString());
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + apiResult;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                // Failures from this call are reported with the general guild info error code, not
                // a code for the leave call.
                msg.code = DApiAccessResult.EnumResult.URL_GET_GUILD_INFO_ERROR;
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    msg.apiObjData = guildLeaveRequest;
                    break;
                }

                yield return new WaitForSeconds(5);
            }

            SendMsg(msg);
            msg = null;
        }

        /// <summary>
        /// Sends a join request from playerID to guildID and reads an integer from "datas". If
        /// petitionMessage is given, it is sent in a form body, and without it the plain URL
        /// request is used.
        /// </summary>
        public IEnumerator getGuildJoinRequest(int playerID, int guildID, string petitionMessage = null)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            string url = string.Format(URL_GET_GUILD_JOIN_RESQUEST, Setting.DINOSAUR_API_GUILD_DATA_PATH, playerID, guildID);

            DebugPlayMode.Log("GetGuildJoinRequest url:" + url);
            DebugPlayMode.Log("GetGuildJoinRequest  length:" + url.Length);

            DApiAccessResult msg = new DApiAccessResult();

            GuildJoinRequest guildJoinRequest = new GuildJoinRequest();
            for (int i = 0; i < 3; i++)
            {
                // The response text is reset on every attempt, so data from an earlier attempt
                // cannot be parsed again.
                string dinosaurApiData = string.Empty;
                // A null message picks the one-argument download. Any non-null message, even an
                // empty one, goes through the form overload.
                if(petitionMessage == null)
                {
                    IEnumerator iEnumHttpReq = UnityHttpRequestDownload(url);
                    yield return StartCoroutine(iEnumHttpReq);

                    // ダイナソーAPIからダイナソーPuzzleが受け取るデータ形式がcodeとdatasのみもらえる
                    dinosaurApiData = (string)iEnumHttpReq.Current;
                    dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
                }
                else
                {
                    WWWForm wwwForm = new WWWForm();

                    // The message is URL-escaped before it is added to the form, so the server
                    // receives the escaped text in the petitionMessage field.
                    string escapedMessage = WWW.EscapeURL(petitionMessage);
                    wwwForm.AddField("petitionMessage", escapedMessage);

                    IEnumerator iEnumHttpReq = UnityHttpRequestDownload(url, wwwForm);
                    yield return StartCoroutine(iEnumHttpReq);

                    // ダイナソーAPIからダイナソーPuzzleが受け取るデータ形式がcodeとdatasのみもらえる
                    dinosaurApiData = (string)iEnumHttpReq.Current;
                    dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
                }

                try
                {
                    if (0 < dinosaurApiData.Length)
                    {
                        JSONObject dinoAPIReached = new JSONObject(dinosaurApiData);

                        int apiResult = (int)dinoAPIReached.GetField("code").n;
                        DebugPlayMode.Log("code:" + apiResult);

                        // API成功
                        if (apiResult == 1)
                        {
                            JSONObject dataObj = dinoAPIReached.GetField("datas");
                            // As in the leave call, datas must be plain integer text, or the parse
                            // throws and the attempt counts as a failure.
                            guildJoinRequest.datas = int.Parse(dataObj.ToString());
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + apiResult;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                msg.code = DApiAccessResult.EnumResult.URL_GET_GUILD_INFO_ERROR;
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    msg.apiObjData = guildJoinRequest;
                    break;
                }

                yield return new WaitForSeconds(5);
            }

            SendMsg(msg);
            msg = null;
        }

        /// <summary>
        /// Sends approvalUid's decision on requestUid's request to join guildId. The
        /// JoinRequestReturnKind value is placed into the URL as its underlying integer.
        /// </summary>
        public IEnumerator GuildJoinApproval(int guildId, int approvalUid, int requestUid, GuildSettingParam.JoinRequestReturnKind guildJoinKind)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            //url作成
            string url = string.Format(URL_GET_GUILD_JOIN_APPROVAL, Setting.DINOSAUR_API_GUILD_DATA_PATH, 
                guildId, approvalUid, requestUid,(int)guildJoinKind);

            // Both the built URL and its length are logged before any request is made.
            DebugPlayMode.Log("GuildJoinApproval url:" + url);
            DebugPlayMode.Log("GuildJoinApproval length:" + url.Length);

            DApiAccessResult msg = new DApiAccessResult();
            GuildJoinApproval guildJoinApproval = new GuildJoinApproval();
            for (int i = 0; i < 3; i++)
            {
                IEnumerator iEnumHttpReq = UnityHttpRequestDownload(url);
                yield return StartCoroutine(iEnumHttpReq);

                // ダイナソーAPIからダイナソーPuzzleが受け取るデータ形式がcodeとdatasのみもらえる
                string dinosaurApiData = (string)iEnumHttpReq.Current;
                dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);

                try
                {
                    if (0 < dinosaurApiData.Length)
                    {
                        JSONObject dinoAPIReached = new JSONObject(dinosaurApiData);

                        int apiResult = (int)dinoAPIReached.GetField("code").n;
                        DebugPlayMode.Log("code:" + apiResult);

                        // API成功
                        if (apiResult == 1)
                        {
                            JSONObject dataObj = dinoAPIReached.GetField("datas");
                            // On success the reply is mapped into a GuildJoinApproval. If the
                            // mapping throws, the attempt fails even though the server's code was
                            // 1.
                            guildJoinApproval = LitJson.JsonMapper.ToObject<GuildJoinApproval>(dataObj.ToString());
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + apiResult;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                // Failures are reported with the general guild info error code, the same code the
                // leave and join calls use.
                msg.code = DApiAccessResult.EnumResult.URL_GET_GUILD_INFO_ERROR;
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    msg.apiObjData = guildJoinApproval;
                    break;
                }

                yield return new WaitForSeconds(5);
            }


            SendMsg(msg);
            msg = null;
        }

        /// <summary>
        /// Fetches the detail record of player playerId in guildID as seen by uid, and reports it
        /// as a GuildUserDetailInfo.
        /// </summary>
        public IEnumerator getGuildUserInfoDetail(int uid, int guildID, int playerId)
        {
            bool dlFlag = false;
            // This default text is reported only when no attempt records a server code or an
            // exception.
            string errorMsg = "getGuildUserInfoDetailAPI down";
            GuildUserDetailInfo guildUserInfoDetail = new GuildUserDetailInfo();
            string url = string.Format(URL_POST_USER_INFO_DETAIL, Setting.DINOSAUR_API_GUILD_DATA_PATH, uid, guildID, playerId);

            DebugPlayMode.Log("getGuildUserInfoDetail url:" + url);
            DebugPlayMode.Log("getGuildUserInfoDetail  length:" + url.Length);


            DApiAccessResult msg = new DApiAccessResult();

            for (int i = 0; i < 3; i++)
            {
                IEnumerator iEnumHttpReq = UnityHttpRequestDownload(url);
                yield return StartCoroutine(iEnumHttpReq);

                // ダイナソーAPIからダイナソーPuzzleが受け取るデータ形式がcodeとdatasのみもらえる
                string dinosaurApiData = (string)iEnumHttpReq.Current;
                dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);

                try
                {
                    // Only a null body is excluded here, not a zero-length one. An empty string
                    // therefore goes on to the JSON parse, and any exception that follows is
                    // caught as a failed attempt.
                    if (dinosaurApiData != null)
                    {
                        JSONObject dinoAPIReached = new JSONObject(dinosaurApiData);

                        int apiResult = (int)dinoAPIReached.GetField("code").n;
                        DebugPlayMode.Log("code:" + apiResult);

                        // API成功
                        if (apiResult == 1)
                        {
                            JSONObject dataObj = dinoAPIReached.GetField("datas");
                            // The mapped object replaces the default instance built before the
                            // loop.
                            guildUserInfoDetail = LitJson.JsonMapper.ToObject<GuildUserDetailInfo>(dataObj.ToString());
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + apiResult;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                msg.code = DApiAccessResult.EnumResult.URL_GET_GUILD_INFO_ERROR;
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    msg.apiObjData = guildUserInfoDetail;
                    break;
                }

                yield return new WaitForSeconds(5);
            }

            SendMsg(msg);
            msg = null;
        }
        /// <summary>
        /// Posts changed guild settings for the guild whose id is in info, recording uid as the
        /// editor. Success needs only a code of 1, and no data is read from the reply.
        /// </summary>
        public IEnumerator editGuild(int uid, GuildBaseInfo info)
        {
            // info is read right away, so the coroutine needs a non-null GuildBaseInfo.
            int guildID = info.id;
            bool dlFlag = false;
            string errorMsg = "EditGuildAPI down";

            DApiAccessResult msg = new DApiAccessResult();
            // The edit payload wraps the editor id and the full guild info, and it is serialized
            // again on every attempt.
            EditGuildSetting editGuild = new EditGuildSetting();
            editGuild.editted_by = uid;
            editGuild.guild_info = info;

            for (int i = 0; i < 3; i++)
            {
                // url stays null if serialization or formatting throws. The request is then
                // skipped for this attempt, and the error text keeps the exception.
                string url = null;
                WWWForm wwwForm = new WWWForm();
                string dinosaurApiData = string.Empty;
                try
                {
                    string jsonString = string.Empty;

                    // A JSON text with {} and quotes is escaped first so it survives as a single
                    // form field value.
                    if (editGuild != null)
                    {
                        jsonString = LitJson.JsonMapper.ToJson(editGuild);
                    }


                   // {}等がずれずにサーバーに行くようにする
                    jsonString = WWW.EscapeURL(jsonString);
                    url = string.Format(URL_POST_EDIT_GUILD, Setting.DINOSAUR_API_GUILD_DATA_PATH, guildID);

                    // The server reads the payload from the editGuild form field.
                    wwwForm.AddField("editGuild", jsonString);

                    DebugPlayMode.Log("editGuild url:" + url);
                    DebugPlayMode.Log("editGuild  length:" + url.Length);
                }
                catch (Exception e)
                {
                    DebugPlayMode.Log("editGuild e:" + e);
                    errorMsg = "editGuild e:" + e;
                    
                }

                // The request is made only if the try block above completed far enough to set the
                // URL.
                if (url != null)
                {
                    IEnumerator iEnumHttpReq = UnityHttpRequestDownload(url, wwwForm);
                    yield return StartCoroutine(iEnumHttpReq);

                    // ダイナソーAPIからダイナソーPuzzleが受け取るデータ形式がcodeとdatasのみもらえる
                    dinosaurApiData = (string)iEnumHttpReq.Current;
                    dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
                }
                else
                {
                    // Without a request, one frame is yielded and the response text stays empty,
                    // so the parse step below is skipped and the attempt counts as failed.
                    yield return null;
                }
                
                try
                {
                    // APIからデータをもらえたか
                    if (0 < dinosaurApiData.Length)
                    {
                        JSONObject dinoAPIReached = new JSONObject(dinosaurApiData);
                        int apiResult = (int)dinoAPIReached.GetField("code").n;
                        
                        // Any reply with code 1 counts as success, whatever else it holds.
                        if (apiResult == 1)
                        {
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "editGuildAPI error code:" + apiResult;
                        }
                    }
                }
                catch (Exception e)
                {
                    DebugPlayMode.Log("not json data:" + e);
                }
                // Failures are reported as SET_GUILD_BASE_INFO_ERROR, and errorMsg holds the
                // server code or the serialization error, whichever came last.
                msg.code = DApiAccessResult.EnumResult.SET_GUILD_BASE_INFO_ERROR;
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    // Success sets no apiObjData, so the receiver gets only the RECEV_OK code.
                    break;
                }

                yield return new WaitForSeconds(5);
            }

            SendMsg(msg);
            msg = null;
        }
        /// <summary>
        /// Posts the search criteria in info as JSON for player uid and reports the matching guilds
        /// as a List of GuildBaseInfo.
        /// </summary>
        public IEnumerator searchGuild(int uid, GuildBaseInfoSearch info)
        {
            bool dlFlag = false;
            string errorMsg = "searchGuildAPI down";
            // The list starts empty and is attached to the message on every pass, so a failed
            // search reports an empty list instead of null.
            List<GuildBaseInfo> guildBaseInfoData = new List<GuildBaseInfo>();


            DApiAccessResult msg = new DApiAccessResult();

            for (int i = 0; i < 3; i++)
            {
                string url = null;
                WWWForm wwwForm = new WWWForm();
                string dinosaurApiData = string.Empty;
                try
                {
                    string jsonString = string.Empty;

                    // A null info leaves the JSON text empty, and an empty searchGuild field is
                    // still posted.
                    if (info != null)
                    {
                        jsonString = LitJson.JsonMapper.ToJson(info);
                    }


                    // {}等がずれずにサーバーに行くようにする
                    jsonString = WWW.EscapeURL(jsonString);
                    url = string.Format(URL_POST_SEARCH_GUILD, Setting.DINOSAUR_API_GUILD_DATA_PATH, uid);

                    DebugPlayMode.Log("searchGuild url:" + url);
                    DebugPlayMode.Log("searchGuild  length:" + url.Length);
                    wwwForm.AddField("searchGuild", jsonString);
                }
                catch (Exception e)
                {
                    DebugPlayMode.Log("searchGuild e:" + e);
                    errorMsg = "searchGuild e:" + e;
                    
                }

                // If building the form threw, url is still null and this attempt sends nothing.
                if (url != null)
                {
                    IEnumerator iEnumHttpReq = UnityHttpRequestDownload(url, wwwForm);
                    yield return StartCoroutine(iEnumHttpReq);

                    // ダイナソーAPIからダイナソーPuzzleが受け取るデータ形式がcodeとdatasのみもらえる
                    dinosaurApiData = (string)iEnumHttpReq.Current;
                    dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
                }
                else
                {
                    yield return null;
                }

                try
                {
                    // APIからデータをもらえたか
                    if (0 < dinosaurApiData.Length)
                    {
                        JSONObject dinoAPIReached = new JSONObject(dinosaurApiData);
                        int apiResult = (int)dinoAPIReached.GetField("code").n;
                        //成功時のみ情報を受け取る
                        if(apiResult == 1)
                        {
                            JSONObject dataObj = dinoAPIReached.GetField("datas");
                            // Only a code of 1 maps "datas". Any other code keeps whatever list
                            // was there before.
                            guildBaseInfoData = LitJson.JsonMapper.ToObject<List<GuildBaseInfo>>(dataObj.ToString());
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "searchGuildAPI error code:" + apiResult;
                        }

                            
                    }
                }
                catch (Exception e)
                {
                    DebugPlayMode.Log("not json data:" + e);
                }

                // The failure code reused here is the same one the edit call reports.
                msg.code = DApiAccessResult.EnumResult.SET_GUILD_BASE_INFO_ERROR;
                msg.msg = errorMsg;
                // The list is attached before the success check, so both success and failure carry
                // a list object.
                msg.apiObjData = guildBaseInfoData;
                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    break;
                }

                yield return new WaitForSeconds(5);
            }

            SendMsg(msg);
            msg = null;
        }

        /// <summary>
        /// Runs the same form post and list mapping as searchGuild, but against the featured guilds
        /// endpoint. The request still uses the searchGuild form field name and the same failure
        /// code.
        /// </summary>
        public IEnumerator SearchFeaturedGuilds(int uid, GuildBaseInfoSearch info)
        {
            bool dlFlag = false;
            string errorMsg = "searchGuildAPI down";
            List<GuildBaseInfo> guildBaseInfoData = new List<GuildBaseInfo>();


            DApiAccessResult msg = new DApiAccessResult();

            for (int i = 0; i < 3; i++)
            {
                string url = null;
                WWWForm wwwForm = new WWWForm();
                string dinosaurApiData = string.Empty;
                try
                {
                    string jsonString = string.Empty;

                    if (info != null)
                    {
                        jsonString = LitJson.JsonMapper.ToJson(info);
                    }


                    // {}等がずれずにサーバーに行くようにする
                    jsonString = WWW.EscapeURL(jsonString);

                    // Only this template differs from the plain search, and it is filled with the
                    // guild data path and uid.
                    url = string.Format(URL_POST_SEARCH_FEATURED_GUILDS, Setting.DINOSAUR_API_GUILD_DATA_PATH, uid);

                    DebugPlayMode.Log("searchGuild url:" + url);
                    DebugPlayMode.Log("searchGuild  length:" + url.Length);
                    wwwForm.AddField("searchGuild", jsonString);
                }
                catch (Exception e)
                {
                    DebugPlayMode.Log("searchGuild e:" + e);
                    errorMsg = "searchGuild e:" + e;

                }

                if (url != null)
                {
                    IEnumerator iEnumHttpReq = UnityHttpRequestDownload(url, wwwForm);
                    yield return StartCoroutine(iEnumHttpReq);

                    // ダイナソーAPIからダイナソーPuzzleが受け取るデータ形式がcodeとdatasのみもらえる
                    dinosaurApiData = (string)iEnumHttpReq.Current;
                    dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
                }
                else
                {
                    yield return null;
                }

                try
                {
                    // APIからデータをもらえたか
                    if (0 < dinosaurApiData.Length)
                    {
                        JSONObject dinoAPIReached = new JSONObject(dinosaurApiData);
                        int apiResult = (int)dinoAPIReached.GetField("code").n;
                        //成功時のみ情報を受け取る
                        if (apiResult == 1)
                        {
                            JSONObject dataObj = dinoAPIReached.GetField("datas");
                            guildBaseInfoData = LitJson.JsonMapper.ToObject<List<GuildBaseInfo>>(dataObj.ToString());
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "searchGuildAPI error code:" + apiResult;
                        }


                    }
                }
                catch (Exception e)
                {
                    DebugPlayMode.Log("not json data:" + e);
                }

                msg.code = DApiAccessResult.EnumResult.SET_GUILD_BASE_INFO_ERROR;
                msg.msg = errorMsg;
                // As in the plain search, a failed run reports the empty list it started with.
                msg.apiObjData = guildBaseInfoData;
                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    break;
                }

                yield return new WaitForSeconds(5);
            }

            SendMsg(msg);
            msg = null;
        }

        /// <summary>
        /// Fetches the guild info for player uid and reports it as a GuildBaseInfo. When the reply
        /// holds no guild data it reports success with a null value.
        /// </summary>
        public IEnumerator GetGuildInfo(int uid)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            //url作成
            string url = string.Format(URL_GET_GUILD_INFO, Setting.DINOSAUR_API_GUILD_DATA_PATH, uid);

            DebugPlayMode.Log("GetGuildInfo url:" + url);
            DebugPlayMode.Log("GetGuildInfo  length:" + url.Length);

            DApiAccessResult msg = new DApiAccessResult();
            // This instance is either replaced by the mapped data or set to null, and it is only
            // passed on once an attempt succeeds.
            GuildBaseInfo guildBaseInfoObj = new GuildBaseInfo();
            for (int i = 0; i < 3; i++)
            {
                IEnumerator iEnumHttpReq = UnityHttpRequestDownload(url);
                yield return StartCoroutine(iEnumHttpReq);

                // ダイナソーAPIからダイナソーPuzzleが受け取るデータ形式がcodeとdatasのみもらえる
                string dinosaurApiData = (string)iEnumHttpReq.Current;
                dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);

                try
                {
                    if (0 < dinosaurApiData.Length)
                    {
                        JSONObject dinoAPIReached = new JSONObject(dinosaurApiData);

                        int apiResult = (int)dinoAPIReached.GetField("code").n;
                        DebugPlayMode.Log("code:" + apiResult);

                        // API成功
                        if (apiResult == 1)
                        {
                            JSONObject dataObj = dinoAPIReached.GetField("datas");
                            // A missing "datas" field and a JSON null both take the null branch
                            // instead of being mapped.
                            if(dataObj != null && dataObj.type != JSONObject.Type.NULL)
                            {
                                guildBaseInfoObj = LitJson.JsonMapper.ToObject<GuildBaseInfo>(dataObj.ToString());
                            }
                            else
                            {
                                // A null value here still counts as success, so a receiver that
                                // gets RECEV_OK must check apiObjData for null before using it.
                                guildBaseInfoObj = null;
                            }
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + apiResult;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMsg = "not json data:" + e;
                    DebugPlayMode.Log("not json data:" + e);
                }
                msg.code = DApiAccessResult.EnumResult.URL_GET_GUILD_INFO_ERROR;
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    // apiObjData holds either the mapped GuildBaseInfo or null, depending on which
                    // branch ran above.
                    msg.apiObjData = guildBaseInfoObj;
                    break;
                }

                yield return new WaitForSeconds(5);
            }


            SendMsg(msg);
            msg = null;
        }

    }
}

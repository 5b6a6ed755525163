/*
 * Guild, timeline, treasure, friend-message and invite requests to a web API, each written as a
 * Unity coroutine on the partial DApiAccess MonoBehaviour. Most methods follow one pattern. They
 * format a URL from a constant and Setting.DINOSAUR_API_GUILD_DATA_PATH, then run
 * UnityHttpRequestDownload as a nested coroutine, passing a WWWForm when data is posted and null
 * otherwise. The reply is URL-unescaped and its JSON "code" and "datas" fields are read; a reply
 * with code 1 is mapped into a result object and ends the loop, while any other outcome waits five
 * seconds and retries, up to three attempts. The outcome is handed once to SendMsg as a
 * DApiAccessResult carrying RECEV_OK or a per-method error code. SetChatLog is the exception: it
 * makes one request and only logs the reply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace DinosaurLib
{
	public partial class DApiAccess : MonoBehaviour
	{
        //-------------------------------------------------------------
        /**
		 * ギルド情報取得
		 */
        public IEnumerator GetGuildInfoForId(int guildId)
		{
			// dlFlag becomes true only when a reply carries code 1 and its datas mapped without
			// throwing; it is what ends the retry loop and selects RECEV_OK.
			bool dlFlag = false;
			// errorMsg is not reset between attempts, so a failed call reports the last error
			// recorded; if every reply was empty it keeps this initial text.
			string errorMsg = "DinosaurAPI down";
			string url = string.Format(URL_GET_GUILD_INFO_FOR_ID, Setting.DINOSAUR_API_GUILD_DATA_PATH, guildId);

			DebugPlayMode.Log("GetGuildInfoForId url:" + url);
            DebugPlayMode.Log("GetGuildInfoForId length:" + url.Length);

			// One result object is reused across all attempts and is sent only after the loop
			// ends.
			DApiAccessResult msg = new DApiAccessResult();
			GuildBaseInfo guildBaseInfoObj = new GuildBaseInfo() ;
			// Three attempts at most, and every failed attempt, the third included, is followed by
			// a five-second wait. A call that never succeeds therefore spends three downloads plus
			// 15 seconds of waiting before SendMsg runs.
			for (int i = 0; i < 3; i++)
			{
				IEnumerator ie1 = UnityHttpRequestDownload(url, null);
				// Yielding StartCoroutine suspends this coroutine until the download coroutine
				// finishes; its last yielded value is then left in ie1.Current and read as the
				// response string.
				yield return StartCoroutine(ie1);
				string dinosaurApiData = (string)ie1.Current;
                // The reply body is URL-encoded text and must be decoded before it can be parsed
                // as JSON.
                dinosaurApiData = UnityEngine.WWW.UnEscapeURL(dinosaurApiData);

				try
				{
					// An empty reply skips parsing and leaves dlFlag false, so the attempt counts
					// as a failure without changing errorMsg.
					if (dinosaurApiData.Length > 0)
					{
						JSONObject objs = new JSONObject(dinosaurApiData);

                        // The numeric code field is cast to int, dropping any fraction; only a
                        // value of exactly 1 is treated as success.
                        int code = (int)objs.GetField("code").n;
						DebugPlayMode.Log("code:" + code);

						if (code == 1)//OK
						{
							JSONObject data = objs.GetField("datas");
							// datas is turned back into JSON text so LitJson's JsonMapper can map
							// it onto the GuildBaseInfo fields.
							guildBaseInfoObj = JsonMapper.ToObject<GuildBaseInfo>(data.ToString());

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
					// Any exception while parsing or mapping lands here, so a malformed reply is
					// retried just like a failed download.
					errorMsg = "not json data:" + e;
					DebugPlayMode.Log("not json data:" + e);
                }
				// The error code is written first and replaced on success. msg.msg gets errorMsg
				// either way, so after a first-try success it still reads "DinosaurAPI down" and
				// only msg.code tells the outcome.
				msg.code = DApiAccessResult.EnumResult.URL_GET_GUILD_INFO_ERROR;
                
                msg.msg = errorMsg;
				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					msg.apiObjData = guildBaseInfoObj;
					break;
				}
				else
				{
					yield return new WaitForSeconds(5f);
				}
			}
			// SendMsg runs once per call, either after the successful attempt or after the third
			// failed one.
			SendMsg(msg);
			msg = null;
		}


        /**
        * ギルド作成
        */
        public IEnumerator createGuild(int uid,GuildBaseInfo info) 
		{
			bool dlFlag = false;
			string errorMsg = "createGuildAPI down";

			DApiAccessResult msg = new DApiAccessResult();
            GuildCreateRequest guildCreateRequest = new GuildCreateRequest();
            for (int i = 0; i < 3; i++)
			{
                string url = null;

                // A fresh form and empty reply string are made on each attempt, so fields are not
                // appended twice across retries and a skipped request leaves nothing to parse.
                WWWForm form = new WWWForm();

                string dinosaurApiData = string.Empty ;


                try
                {

                    //送信データ作成
                    string dataString = string.Empty;
                    if (info != null)
                    {
                        // info is serialized with LitJson and then URL-escaped; a null info sends
                        // an empty string under the createGuild field.
                        dataString = JsonMapper.ToJson(info);
                    }
                    dataString = UnityEngine.WWW.EscapeURL(dataString);

                    //送信先URL作成
                    url = string.Format(URL_POST_CREAT_GUILD, Setting.DINOSAUR_API_GUILD_DATA_PATH, uid);

                    //送信データセット
                    form.AddField("createGuild", dataString);
                    DebugPlayMode.Log("createGuild url:" + url);
                    DebugPlayMode.Log("createGuild  length:" + url.Length);

                }
                catch (System.Exception e)
                {
                    DebugPlayMode.Log("createGuild e:" + e);
                    // If the exception happens before url is assigned, url stays null and no
                    // request is made on this attempt.
                    errorMsg = "createGuild e:" + e;
                }

                if (url != null)
                {
					IEnumerator ie1 = UnityHttpRequestDownload(url, form);
					yield return StartCoroutine(ie1);
					dinosaurApiData = (string)ie1.Current;

					dinosaurApiData = UnityEngine.WWW.UnEscapeURL(dinosaurApiData);

				}
                else
                {
                    // Without a URL, one frame is yielded and dinosaurApiData stays empty, so the
                    // parse step below is skipped and the attempt fails.
                    yield return null;
                }

                try
                {
					if (dinosaurApiData.Length > 0)
					{
						JSONObject objs = new JSONObject(dinosaurApiData);

						int code = (int)objs.GetField("code").n;

						if (code == 1)//OK
						{
							JSONObject data = objs.GetField("datas");
							// datas must print as a bare integer. Anything int.Parse cannot read
							// throws, and the catch below treats that as a failed attempt.
							guildCreateRequest.result = int.Parse(data.ToString());

							dlFlag = true;
						}
						else
						{
							errorMsg = "createGuildAPI error code:" + code;
						}
					}

				}
				catch (System.Exception e)
				{
					// Unlike the other methods, this catch only logs, so errorMsg keeps its
					// previous value.
					DebugPlayMode.Log("not json data:" + e);
				}

				// SET_GUILD_BASE_INFO_ERROR is this method's failure code, replaced by RECEV_OK on
				// success.
				msg.code = DApiAccessResult.EnumResult.SET_GUILD_BASE_INFO_ERROR;
				msg.msg=errorMsg;
                if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    msg.apiObjData = guildCreateRequest;
                    break;
				}
				else
				{
					yield return new WaitForSeconds(5f);
				}
			}
			SendMsg(msg);
			msg = null;
		}

        /// <summary>
        /// mode, chatId and eventId default to 1, 0 and 0, and all three are formatted into the URL
        /// after guildId.
        /// </summary>
        public IEnumerator GetGuildTimeLine(int guildId, int mode = 1,int chatId = 0,int eventId = 0) 
		{
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";
			string url = string.Format(URL_GET_GUILD_TIME_LIME, Setting.DINOSAUR_API_GUILD_DATA_PATH, guildId, mode,chatId, eventId);

			DebugPlayMode.Log("GetGuildTimeLine url:" + url);
			DebugPlayMode.Log("GetGuildTimeLine length:" + url.Length);

			DApiAccessResult msg = new DApiAccessResult();
			// The empty list stays the result only until a successful reply replaces it.
			List<GuildTimeLine> guildTimeLineList = new List<GuildTimeLine>();
			for (int i = 0; i < 3; i++)
			{
                IEnumerator ie1 = UnityHttpRequestDownload(url, null);
				yield return StartCoroutine(ie1);
				string dinosaurApiData = (string)ie1.Current;

				dinosaurApiData = UnityEngine.WWW.UnEscapeURL(dinosaurApiData);

				try
				{
					if (dinosaurApiData.Length > 0)
					{
						JSONObject objs = new JSONObject(dinosaurApiData);


						int code = (int)objs.GetField("code").n;
						DebugPlayMode.Log("code:" + code);

						if (code == 1)//OK
						{
							JSONObject data = objs.GetField("datas");
							// datas is expected to be a JSON array and is mapped into the list of
							// GuildTimeLine entries.
							guildTimeLineList = JsonMapper.ToObject<List<GuildTimeLine>>(data.ToString());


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
					errorMsg = "not json data:" + e;
					DebugPlayMode.Log("not json data:" + e);

				}
				// Failure is reported with the same URL_GET_GUILD_INFO_ERROR code that
				// GetGuildInfoForId uses.
				msg.code = DApiAccessResult.EnumResult.URL_GET_GUILD_INFO_ERROR;

				msg.msg = errorMsg;
				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					msg.apiObjData = guildTimeLineList;
					
					break;
				}
				else
				{
					yield return new WaitForSeconds(5f);
				}
			}
			SendMsg(msg);
			msg = null;
		}

        /**
        * ギルド招待
        */
        public IEnumerator InviteGuild(int uid,int toUid,int guildId, string introduction)
		{
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";
			string url = string.Format(URL_GET_INVITE_GUILD, Setting.DINOSAUR_API_GUILD_DATA_PATH, uid, toUid,guildId);

			DebugPlayMode.Log("InviteGuild url:" + url);
			DebugPlayMode.Log("InviteGuild length:" + url.Length);

			DApiAccessResult msg = new DApiAccessResult();
            GuildInviteRequest guildInviteRequest = new GuildInviteRequest();

            for (int i = 0; i < 3; i++)
			{
                WWWForm form = new WWWForm();
                // introduction is URL-escaped before it goes into the form, while the reply is
                // unescaped after download.
                string introductionData = UnityEngine.WWW.EscapeURL(introduction);
                form.AddField("introduction", introductionData);

                IEnumerator ie1 = UnityHttpRequestDownload(url, form);
				yield return StartCoroutine(ie1);
				string dinosaurApiData = (string)ie1.Current;

				dinosaurApiData = UnityEngine.WWW.UnEscapeURL(dinosaurApiData);

				try
				{
					if (dinosaurApiData.Length > 0)
					{
						JSONObject objs = new JSONObject(dinosaurApiData);
           
						int code = (int)objs.GetField("code").n;
						DebugPlayMode.Log("code:" + code);

						if (code == 1)//OK
						{
							JSONObject data = objs.GetField("datas");
                            // The invite reply's datas must be a bare integer, parsed the same way
                            // as in createGuild; a parse failure counts as a failed attempt.
                            guildInviteRequest.datas = int.Parse(data.ToString());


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
					errorMsg = "not json data:" + e;
					DebugPlayMode.Log("not json data:" + e);

				}
				// This method uses the generic ERROR code for every kind of failure.
				msg.code = DApiAccessResult.EnumResult.ERROR;

				msg.msg = errorMsg;
				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    msg.apiObjData = guildInviteRequest;
                    break;
				}
				else
				{
					yield return new WaitForSeconds(5f);
				}
			}
			SendMsg(msg);
			msg = null;
		}

        /// <summary>
        /// Posts one chat message with a single request: there is no retry loop, no result object
        /// and no SendMsg call, and the reply is only logged when it is non-empty.
        /// </summary>
        public IEnumerator SetChatLog(int uid, int guildId, string message)
        {
            string url = string.Format(URL_POST_SET_CHAT_LOG, Setting.DINOSAUR_API_GUILD_DATA_PATH, uid,guildId);

            WWWForm wf = new WWWForm();
            // The message is added as given, without the EscapeURL step that the other
            // form-sending methods apply.
            wf.AddField("value_a", message);
            Debug.Log(url);


            IEnumerator ie1 = UnityHttpRequestDownload(url, wf);
            yield return StartCoroutine(ie1);
            string dinosaurApiData = (string)ie1.Current;

            dinosaurApiData = UnityEngine.WWW.UnEscapeURL(dinosaurApiData);

            if (dinosaurApiData.Length > 0)
            {
                DebugPlayMode.Log(dinosaurApiData);
            }
        }

        /// <summary>
        /// Treasure info is keyed by uid rather than a guild id; the URL holds only the data path
        /// and uid.
        /// </summary>
        public IEnumerator GetGuildTreasureInfo(int uid) 
		{
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";
			string url = string.Format(URL_GET_GUILD_TREASURE_INFO, Setting.DINOSAUR_API_GUILD_DATA_PATH, uid);

			DebugPlayMode.Log("GetGuildTreasureInfo url:" + url);

			DebugPlayMode.Log("GetGuildTreasureInfo length:" + url.Length);

			DApiAccessResult msg = new DApiAccessResult();
			GuildTreasureInfo guildTreasureInfo = new GuildTreasureInfo() ;
			for (int i = 0; i < 3; i++)
			{
                IEnumerator ie1 = UnityHttpRequestDownload(url, null);
				yield return StartCoroutine(ie1);
				string dinosaurApiData = (string)ie1.Current;

				dinosaurApiData = UnityEngine.WWW.UnEscapeURL(dinosaurApiData);

				try
				{
					if (dinosaurApiData.Length > 0)
					{
						JSONObject objs = new JSONObject(dinosaurApiData);


						int code = (int)objs.GetField("code").n;
						DebugPlayMode.Log("code:" + code);

						if (code == 1)//OK
						{
							JSONObject data = objs.GetField("datas");
							// datas is mapped onto GuildTreasureInfo; a mapping exception is
							// caught below and the attempt is retried.
							guildTreasureInfo = JsonMapper.ToObject<GuildTreasureInfo>(data.ToString());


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
					errorMsg = "not json data:" + e;
					DebugPlayMode.Log("not json data:" + e);

				}
				msg.code = DApiAccessResult.EnumResult.ERROR;

				msg.msg = errorMsg;
				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					msg.apiObjData = guildTreasureInfo;
					break;
				}
				else
				{
					yield return new WaitForSeconds(5f);
				}
			}
			SendMsg(msg);
			msg = null;
		}

        /// <summary>
        /// Friend messages follow the same three-attempt pattern and are also keyed only by uid.
        /// </summary>
        public IEnumerator GetFriendMessage(int uid) 
		{
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";
			string url = string.Format(URL_GET_FRIEND_MESSAGE, Setting.DINOSAUR_API_GUILD_DATA_PATH, uid);

			DebugPlayMode.Log("GetFriendMessage url:" + url);
			DebugPlayMode.Log("GetFriendMessage length:" + url.Length);

			DApiAccessResult msg = new DApiAccessResult();
			List <FriendMessageInfo> friendMessageInfoList = new List<FriendMessageInfo>();

			for (int i = 0; i < 3; i++)
			{
                IEnumerator ie1 = UnityHttpRequestDownload(url, null);
				yield return StartCoroutine(ie1);
				string dinosaurApiData = (string)ie1.Current;

				dinosaurApiData = UnityEngine.WWW.UnEscapeURL(dinosaurApiData);

				try
				{
					if (dinosaurApiData.Length > 0)
					{
						JSONObject objs = new JSONObject(dinosaurApiData);


						int code = (int)objs.GetField("code").n;
						DebugPlayMode.Log("code:" + code);

						if (code == 1)//OK
						{
							JSONObject data = objs.GetField("datas");
							// datas is expected to be a JSON array and becomes the list of
							// FriendMessageInfo entries.
							friendMessageInfoList = JsonMapper.ToObject<List<FriendMessageInfo>>(data.ToString());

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
					errorMsg = "not json data:" + e;
					DebugPlayMode.Log("not json data:" + e);

				}
				msg.code = DApiAccessResult.EnumResult.ERROR;

				msg.msg = errorMsg;
				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					msg.apiObjData = friendMessageInfoList;
					break;
				}
				else
				{
					yield return new WaitForSeconds(5f);
				}
			}
			SendMsg(msg);
			msg = null;
		}


        /**
        * ギルド承認
        */
        public IEnumerator SetInviteGuild(int approvalUid,int requestUid, int guildId, int status, int inviteId)
		{
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";
			// approvalUid, requestUid and guildId are in the URL; status and inviteId are sent in
			// the form.
			string url = string.Format(URL_SET_INVITE_GUILD, Setting.DINOSAUR_API_GUILD_DATA_PATH, approvalUid, requestUid,guildId);

			DebugPlayMode.Log("SetInviteGuild url:" + url);
			DebugPlayMode.Log("SetInviteGuild length:" + url.Length);

			DApiAccessResult msg = new DApiAccessResult();
            GuildInviteApprovalRequest guildInviteApprovalRequest = new GuildInviteApprovalRequest();

            for (int i = 0; i < 3; i++)
			{
				WWWForm form = new WWWForm();
                // The numbers are converted to strings and escaped; for plain digits such as 2 or
                // 15 the text stays unchanged.
                string statusData = UnityEngine.WWW.EscapeURL(status.ToString());
                string inviteIdData = UnityEngine.WWW.EscapeURL(inviteId.ToString());
                form.AddField("status", statusData);
                form.AddField("inviteId", inviteIdData);

                IEnumerator ie1 = UnityHttpRequestDownload(url, form);
				yield return StartCoroutine(ie1);
				string dinosaurApiData = (string)ie1.Current;

				dinosaurApiData = UnityEngine.WWW.UnEscapeURL(dinosaurApiData);

				try
				{
					if (dinosaurApiData.Length > 0)
					{
						JSONObject objs = new JSONObject(dinosaurApiData);
           
						int code = (int)objs.GetField("code").n;
						DebugPlayMode.Log("code:" + code);

						if (code == 1)//OK
						{
							JSONObject data = objs.GetField("datas");
                            // As with invites, datas must be a bare integer; anything else throws
                            // and the attempt is retried.
                            guildInviteApprovalRequest.datas = int.Parse(data.ToString());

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
					errorMsg = "not json data:" + e;
					DebugPlayMode.Log("not json data:" + e);

				}
				msg.code = DApiAccessResult.EnumResult.ERROR;

				msg.msg = errorMsg;
				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					msg.apiObjData = guildInviteApprovalRequest;
					break;
				}
				else
				{
					yield return new WaitForSeconds(5f);
				}
			}
			SendMsg(msg);
			msg = null;
		}




        //-------------------------------------------------------------
        /**
		 * ギルドタイムライン新着確認メソッド
		 */
        public IEnumerator GetGuildTimeLineUpdate(int guildId)
		{
			// Used to check for new timeline entries; the same retry pattern applies, with its own
			// failure code.
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";
			string url = string.Format(URL_GET_GUILD_TIME_LINE_UPDATE, Setting.DINOSAUR_API_GUILD_DATA_PATH, guildId);

			DebugPlayMode.Log("GetTimeLineUpdate url:" + url);
			DebugPlayMode.Log("GetTimeLineUpdate length:" + url.Length);

			DApiAccessResult msg = new DApiAccessResult();
			GuildTimeLineUpdateData guildTimeLineUpdateObj = new GuildTimeLineUpdateData() ;
			for (int i = 0; i < 3; i++)
			{                
                IEnumerator ie1 = UnityHttpRequestDownload(url, null);
				yield return StartCoroutine(ie1);
				string dinosaurApiData = (string)ie1.Current;
				dinosaurApiData = UnityEngine.WWW.UnEscapeURL(dinosaurApiData);

				try
				{
					if (dinosaurApiData.Length > 0)
					{
						JSONObject objs = new JSONObject(dinosaurApiData);

						int code = (int)objs.GetField("code").n;
						DebugPlayMode.Log("code:" + code);

						if (code == 1)//OK
						{
							JSONObject data = objs.GetField("datas");
							// A missing or JSON-null datas still counts as success. apiObjData
							// then becomes null while the code is RECEV_OK, so a null result is a
							// valid outcome of this call.
							if (data != null && data.type != JSONObject.Type.NULL)
							{
								guildTimeLineUpdateObj = JsonMapper.ToObject<GuildTimeLineUpdateData>(data.ToString());
							}
							else
							{
								guildTimeLineUpdateObj = null;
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
					errorMsg = "not json data:" + e;
					DebugPlayMode.Log("not json data:" + e);
                }
				// URL_GET_GUILD_TIME_LINE_UPDATE_ERROR is reported only when all three attempts
				// fail.
				msg.code = DApiAccessResult.EnumResult.URL_GET_GUILD_TIME_LINE_UPDATE_ERROR;
                msg.msg = errorMsg;
				if (dlFlag)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					msg.apiObjData = guildTimeLineUpdateObj;
					break;
				}
				else
				{
					yield return new WaitForSeconds(5f);
				}
			}
			SendMsg(msg);
			msg = null;
		}
	}
}

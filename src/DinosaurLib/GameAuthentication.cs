/*
 * Talks to the game's authentication API: creating a player, getting and storing an authentication
 * token, ID/password login, contract registration, logout and duplicate-player cleanup, plus a
 * first-login flag kept in PlayerPrefs. Each public IEnumerator is a coroutine that fills a URL
 * format constant with device and account values, requests it up to three times with a five-second
 * pause after each failed attempt, and reads a JSON reply whose numeric "code" is 1 on success.
 * All but DelDuplePlayerInfo end by handing one DApiAccessResult to SendMsg, so the receiver set
 * through the two-argument constructor learns the outcome. Logout uploads the measurement form and
 * clears EffectMeasureData on success.
 */
namespace DinosaurLib
{
	using System;
	using System.Collections;
	using UnityEngine;
	using LitJson;

	public class GameAuthentication : DApiAccess
	{
		/// <summary>
		/// PlayerPrefs key for the first-login stamp; LOGIN_OK (1) is the only stored value that
		/// CheckFirstLogin treats as already logged in.
		/// </summary>
		private static string KEY_LOGIN_STAMP = "login_stamp";
		private static int LOGIN_OK = 1;

		public static int DUPLICATION_NICE_NAME = -1;
		public const int LOGIN_STATUS_GC_DATA_EXIST = 11;

		public static int LOGIN_STATUS_NORMAL = 1;
		public static int LOGIN_STATUS_DUPLE = 2;
		public static int LOGIN_STATUS_ALREADY_OTHER_DEVICE = 3;
		public static int LOGIN_STATUS_OTHER_DATA_ACTIVE = 4;

		/// <summary>
		/// Player id and nickname from a platform SDK; both start null, and both LoginStatusFrom
		/// methods return the object with them still null.
		/// </summary>
		public class SdkLoginResult
		{
			public SdkLoginResult()
			{
				sdkPlayerId =  null;
				nickName = null;
			}
			public string sdkPlayerId { get; set; }
			public string nickName { get; set; }
		}

		/// <summary>
		/// Outcome of parsing an authentication reply: the DApiAccessResult plus uid, nickname and
		/// status copied from the server data; these stay 0 or null when parsing fails.
		/// </summary>
		public class DinosaurApiAuthenticationResult
		{
			public DinosaurApiAuthenticationResult()
			{
				
			}
			public DApiAccessResult msg { get; set; }
			public int dinosaurApiId { get; set; }
			public string nickName { get; set; }
			public int status { get; set; }
		}

		/// <summary>
		/// Shape of the "datas" object in a token reply, filled by LitJson's JsonMapper through
		/// matching property names; token, continueId and continuePW are what
		/// CallbackAuthenticationTokenGet stores.
		/// </summary>
		public class AuthenticationTokenResult
		{
			public AuthenticationTokenResult()
			{

			}
			public int uid { get; set; }
			public string continueId { get; set; }
			public string continuePW { get; set; }
			public string token { get; set; }
			public int status { get; set; }
			public int contract { get; set; }
		}

		/// <summary>
		/// Sent as the integer mode in the token URL: FIND is 1 and NO_FIND is 2, because the
		/// second member takes the next value.
		/// </summary>
		public enum ContinueAuthentication
		{
			AUTHENTICATION_TOKEN_IMEI_USER_FIND = 1,		// imei機種ともにuidをそのまま利用すること
			AUTHENTICATION_TOKEN_IMEI_USER_NO_FIND,		// トークンのイメイが変わって機種同じ/新uidを使用すること
		}

		/// <summary>
		/// Defined values are 0, 2 and 3; no member has the value 1.
		/// </summary>
		public enum ContinueAuthenticationStatus
		{
			W_NORMAL_USER				= 0,				// 正常ユーザ
			W_FRAUD_USER				= 2,					// 不正ユーザ
			W_BAN_USER					= 3,					// BANユーザ
		}

		public enum AuthenticationContract
		{
			OFF							= 0,
			ON							= 1,
		}

		public GameAuthentication()
		{
		}

		/// <summary>
		/// Sets the object and method name that SendMsg targets with Unity's SendMessage; the
		/// parameterless constructor assigns neither here.
		/// </summary>
		public GameAuthentication(GameObject obj, string method)
		{
			this.gameObj = obj;
			this.receiveMethod = method;
		}

		public SdkLoginResult LoginStatusFromGameCenterSDK()
		{
			SdkLoginResult result = new SdkLoginResult();
			return result;
		}

		public SdkLoginResult LoginStatusFromAndroidSDK()
		{
			SdkLoginResult result = new SdkLoginResult();

			return result;
		}

		public string GetUIID()
		{			
			return PlatformManager.GetUIID();
		}

		public string GetImei()
		{
			return "android12345";
		}


		/// <summary>
		/// PlayerPrefs.GetInt returns 0 for a missing key, so on a fresh install this is true until
		/// SetLoginOk stores 1.
		/// </summary>
		public static bool CheckFirstLogin()
		{
			return PlayerPrefs.GetInt(GameAuthentication.KEY_LOGIN_STAMP) != GameAuthentication.LOGIN_OK;
		}

		/// <summary>
		/// Stores 1 under the stamp key, after which CheckFirstLogin returns false.
		/// </summary>
		public static void SetLoginOk()
		{
			PlayerPrefs.SetInt(GameAuthentication.KEY_LOGIN_STAMP, GameAuthentication.LOGIN_OK);
		}

		/// <summary>
		/// Requests a new player for nickName. On code 1 the "datas" object is mapped to an
		/// AuthenticationResult and placed in msg.apiObjData with RECEV_OK; after three failures
		/// msg reports ERROR.
		/// </summary>
		public IEnumerator CreatePlayer(string nickName)
		{
			// マルチバイトなどを変換
			nickName = WWW.EscapeURL(nickName);
			
			DApiAccessResult msg = new DApiAccessResult();
			// Format arguments in order: API path, OS code, language code, escaped nickname,
			// country code, app version.
			string url = string.Format(URL_GET_CREATE_PLAYER_ID, Setting.DINOSAUR_API_AUTHENTICATION_PATH,Util.osJudgment(), PlatformManager.GetLocalLanguageCode(), nickName, PlatformManager.GetLocalCountryCode(), PlatformManager.GetAppVersion());
			DebugPlayMode.Log("url :" + url);
			// Attempts 0, 1 and 2; a 5-second pause follows every failed attempt, the third
			// included, so the worst case is three requests plus 15 seconds of waiting before
			// SendMsg.
			for (int i = 0; i < 3; i++)
			{
				WWW api = new WWW(url);

				// 通信終了を待つ
				yield return api;
				
				// setDinosaurApiData turns the raw response text into the string parsed below.
				string dinosaurApiData = setDinosaurApiData(api.text);

				JSONObject json = null;
				// Stays 0 when the body cannot be parsed or read, and the check below treats 0 as
				// failure.
				int code = 0;
				try
				{
					json = new JSONObject(dinosaurApiData);
					code = (int)json.GetField("code").n;
				}
				catch (Exception e)
				{
					DebugPlayMode.Log("not json data:" + e);
				}
				DebugPlayMode.Log("code:" + code);
				
				// Reset on every attempt so that a failed final attempt reports ERROR.
				msg.code = DApiAccessResult.EnumResult.ERROR;
				
				//成功判定
				if (code == 1)
				{
					//dataが取得できるか確認
					JSONObject jsonDatas = json.GetField ("datas");
					AuthenticationResult msgApiData = LitJson.JsonMapper.ToObject<AuthenticationResult> (jsonDatas.ToString ());
					msg.apiObjData = msgApiData;
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					break;
				}

				// 失敗のときは一定秒数後にリトライ
				yield return new WaitForSeconds(5);
			}
			
			SendMsg(msg);
		}

		/// <summary>
		/// Asks the server to delete a duplicate player's info. Success is judged only by api.error
		/// being null; the body is not read and no message is sent, so the caller is not told the
		/// outcome.
		/// </summary>
		public IEnumerator DelDuplePlayerInfo(string playerId, string uiid)
		{
			// The id goes through Util.DColonReplace before it is placed in the URL.
			playerId = Util.DColonReplace(playerId);
			string url = string.Format(URL_GET_AUTHENTICATION_DEL_PLAYER_INFO, Setting.DINOSAUR_API_AUTHENTICATION_PATH, playerId, uiid, Util.osJudgment());
			DebugPlayMode.Log("url :" + url);
			for (int i = 0; i < 3; i++)
			{
				WWW api = new WWW(url);

				// 通信終了を待つ
				yield return api;
				
				if (api.error == null)
				{
					// 成功ならループを抜ける
					break;
				}
				
				// 失敗のときは一定秒数後にリトライ
				yield return new WaitForSeconds(5);
				// Logged after the pause, so the error text appears five seconds after the failed
				// request.
				DebugPlayMode.Log("DelDuplePlayerInfo error:" + api.error);
			}
		}

		/// <summary>
		/// Sends the logout request with the form built by MakeEffectMeasureDataToDinosaurApi. On
		/// failure msg.code is SET_PLAYER_MAP_INFO_RECEV_ERROR and msg.msg holds the last error
		/// text.
		/// </summary>
		public IEnumerator Logout(int playerId, string uiid)
		{
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";

			WWWForm form = MakeEffectMeasureDataToDinosaurApi();

			//nullだったら通信しない
			if (form == null)
			{
				// With no form this yields one frame and makes no request; a new DApiAccessResult,
				// with no code set here, is still sent below.
				yield return null;
			}
			DApiAccessResult msg = new DApiAccessResult();
			//nullじゃなかったら通信してレスポンスを受け取る
			if (form != null)
			{
				string url = string.Format(URL_GET_AUTHENTICATION_LOGOUT_INFO, Setting.DINOSAUR_API_AUTHENTICATION_PATH, playerId, uiid);
				DebugPlayMode.Log("Logout url:" + url);
				//通信開始
				for (int i = 0; i < 3; i++)
				{
					//アクセス開始
					IEnumerator ie1 = UnityHttpRequestDownload(url, form);
					yield return StartCoroutine(ie1);
					//受け取りを待つ
					string dinosaurApiData = (string)ie1.Current;
					// The reply is URL-unescaped before JSON parsing.
					dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
					try
					{
						// An empty body skips parsing, so errorMsg keeps its earlier value,
						// "DinosaurAPI down" on the first attempt.
						if (dinosaurApiData.Length > 0)
						{
							JSONObject json = new JSONObject(dinosaurApiData);
							int code = (int)json.GetField("code").n;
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
					catch (Exception e)
					{
						DebugPlayMode.Log("not json data:" + e);
					}
					
					// The failure code is written on every attempt and replaced only when dlFlag
					// is set.
					msg.code = DApiAccessResult.EnumResult.SET_PLAYER_MAP_INFO_RECEV_ERROR;
					msg.msg = errorMsg;
					//成功したら処理終了して抜ける
					if (dlFlag == true)
					{
						msg.code = DApiAccessResult.EnumResult.RECEV_OK;
						
						// The buffered measurement lists are cleared only after the server returns
						// code 1; a failed logout keeps them.
						EffectMeasureData.dinosaurClear();
						break;
					}
					
					// 失敗のときは一定秒数後にリトライ
					yield return new WaitForSeconds(5);
				}
			}
			//メッセージ送信
			SendMsg(msg);
			msg = null;
		}

		/// <summary>
		/// Turns a finished WWW into a DinosaurApiAuthenticationResult. msg.code is RECEV_OK only
		/// for code 1; otherwise it is AUTHENTICATION_PLAYER_ID_RECEV_ERROR with the error text. On
		/// success it also copies the nickname and announcement list into the static
		/// DApiReceiverData.
		/// </summary>
		private DinosaurApiAuthenticationResult resultAuthenticationPlayerId(WWW www)
		{
			bool boolValue = false;
			string errorMsg = "DinosaurAPI down";
			AuthenticationResult authResult = null;
			string dinosaurApiData = setDinosaurApiData(www);
			DinosaurApiAuthenticationResult resultApi = new DinosaurApiAuthenticationResult();
			try
			{
				// A null body skips parsing and leaves the "DinosaurAPI down" message.
				if (dinosaurApiData != null)
				{
					JSONObject json = new JSONObject(dinosaurApiData);
					int code = (int)json.GetField("code").n;
					DebugPlayMode.Log("code:" + code);
					if (code == 1)
					{
						JSONObject jsonDatas = json.GetField("datas");
						authResult = JsonMapper.ToObject<AuthenticationResult>(jsonDatas.ToString());
						boolValue = true;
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
			DApiAccessResult msg = new DApiAccessResult();
			msg.code = DApiAccessResult.EnumResult.AUTHENTICATION_PLAYER_ID_RECEV_ERROR;
			msg.msg = errorMsg;
			if (boolValue)
			{
				msg.code = DApiAccessResult.EnumResult.RECEV_OK;
			}
			resultApi.msg = msg;
			if (authResult != null)
			{
				resultApi.dinosaurApiId = authResult.uid;
				resultApi.nickName = authResult.nickName;
				resultApi.status = authResult.status;
				//取り回しが難しいので保存しておく
				DApiReceiverData.nickName = authResult.nickName;
				DApiReceiverData.announceInfos = authResult.announceInfos;
			}
			return resultApi;
		}

		/// <summary>
		/// Parses the reply the same way as resultAuthenticationPlayerId; only the failure code
		/// differs, AUTHENTICATION_UIID_RECEV_ERROR.
		/// </summary>
		private DinosaurApiAuthenticationResult resultAuthenticationUIID(WWW www)
		{
			bool boolValue = false;
			string errorMsg = "DinosaurAPI down";
			AuthenticationResult authResult = null;
			string dinosaurApiData = setDinosaurApiData(www);
			DinosaurApiAuthenticationResult resultApi = new DinosaurApiAuthenticationResult();
			try
			{
				if (dinosaurApiData != null)
				{
					JSONObject json = new JSONObject(dinosaurApiData);
					int code = (int)json.GetField("code").n;
					DebugPlayMode.Log("code:" + code);
					if (code == 1)
					{
						JSONObject jsonDatas = json.GetField("datas");
						authResult = JsonMapper.ToObject<AuthenticationResult>(jsonDatas.ToString());
						boolValue = true;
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
			DApiAccessResult msg = new DApiAccessResult();
			msg.code = DApiAccessResult.EnumResult.AUTHENTICATION_UIID_RECEV_ERROR;
			msg.msg = errorMsg;
			if (boolValue)
			{
				msg.code = DApiAccessResult.EnumResult.RECEV_OK;
			}
			resultApi.msg = msg;
			if (authResult != null)
			{
				resultApi.dinosaurApiId = authResult.uid;
				resultApi.nickName = authResult.nickName;
				resultApi.status = authResult.status;
				//取り回しが難しいので保存しておく
				DApiReceiverData.nickName = authResult.nickName;
				DApiReceiverData.announceInfos = authResult.announceInfos;
			}
			return resultApi;
		}

		/// <summary>
		/// Gets an authentication token, sending the stored player id, the stored token and the
		/// integer value of mode. On success the callback stores the new credentials before the
		/// receiver is told.
		/// </summary>
		public IEnumerator AuthenticationTokenGet(ContinueAuthentication mode = ContinueAuthentication.AUTHENTICATION_TOKEN_IMEI_USER_FIND)
		{
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";
			AuthenticationTokenResult tokenResult = null;

			string token = AccountManager.GetAuthenticationToken();

			// The token never reaches the log: it shows as "none" when empty and "***" otherwise,
			// and every occurrence in the URL is replaced with "***".
			DebugPlayMode.Log("token:" + (string.IsNullOrEmpty(token) ? "none" : "***"));
			string url = string.Format(URL_GET_AUTHENTICATION_TOKEN, Setting.DINOSAUR_API_AUTHENTICATION_PATH, AccountManager.GetStoragePlayerId(), (int)mode, token, PlatformManager.GetUIID(), Util.osJudgment(), PlatformManager.GetLocalLanguageCode(), PlatformManager.GetLocalCountryCode(), PlatformManager.GetAppVersion());
			DebugPlayMode.Log("url :" + (string.IsNullOrEmpty(token) ? url : url.Replace(token, "***")));
			
			// A single message object is reused across attempts and holds the state of the last
			// attempt.
			DApiAccessResult msg = new DApiAccessResult();
			for (int i = 0; i < 3; i++)
			{
				//アクセス開始
				IEnumerator ie1 = UnityHttpRequestDownload(url, null);
				yield return StartCoroutine(ie1);
				//受け取りを待つ
				string dinosaurApiData = (string)ie1.Current;
				dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
				try
				{
					if (dinosaurApiData.Length > 0)
					{
						JSONObject json = new JSONObject(dinosaurApiData);
						int code = (int)json.GetField("code").n;
						DebugPlayMode.Log("code:" + code);
						if (code == 1)
						{
							JSONObject jsonDatas = json.GetField("datas");
							// datas is mapped only when it is a JSON object; any other type leaves
							// tokenResult null, yet the reply still counts as success.
							if (jsonDatas.type == JSONObject.Type.OBJECT)
							{
								tokenResult = JsonMapper.ToObject<AuthenticationTokenResult>(jsonDatas.ToString());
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
				
				msg.code = DApiAccessResult.EnumResult.AUTHENTICATION_TOKEN_RECEV_ERROR;
				msg.msg = errorMsg;

				//成功したら処理終了して抜ける
				if (dlFlag == true)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					msg.apiObjData = tokenResult;
					// Runs before SendMsg, so the token is already stored when the receiver is
					// told of success.
					CallbackAuthenticationTokenGet(msg);
					break;
				}
				
				// 失敗のときは一定秒数後にリトライ
				yield return new WaitForSeconds(5);
			}
			
			SendMsg(msg);
		}

		/// <summary>
		/// Stores token, continue id and continue password through AccountManager when a result is
		/// present and its token is not the empty string; in every case the code and message are
		/// logged.
		/// </summary>
		private void CallbackAuthenticationTokenGet(DApiAccessResult p)
		{
			if (p.apiObjData != null)
			{
				AuthenticationTokenResult result = (AuthenticationTokenResult)p.apiObjData;
				if (result.token != string.Empty)
				{
					AccountManager.SetAuthenticationToken(result.token);
					AccountManager.SetAuthenticationContinueId(result.continueId);
					AccountManager.SetAuthenticationContinuePW(result.continuePW);
				}
			}
			
			string line = string.Format("CallbackAuthenticationTokenGet code:{0} p:{1}", p.code, p.msg);
			DebugPlayMode.Log(line);
		}

		/// <summary>
		/// Takes a DinosaurApiAuthenticationResult; the DApiAccessResult messages from the
		/// coroutines go through a different SendMsg overload. Nothing is sent when no receiver
		/// object is set.
		/// </summary>
		private void SendMsg(DinosaurApiAuthenticationResult result)
		{
			if (this.gameObj != null)
			{
				this.gameObj.SendMessage(this.receiveMethod, result);
			}
		}

		/// <summary>
		/// Posts id and pass to a URL that carries uid. On code 1 the numeric "datas" value is cast
		/// to int and stored boxed in msg.apiObjData; otherwise msg reports ERROR.
		/// </summary>
		public IEnumerator AuthenticationIdPw(string uid, string id, string pass)
		{
			string url = string.Format(URL_GET_AUTHENTICATION_ID_PW, Setting.DINOSAUR_API_AUTHENTICATION_PATH, uid);
			// The credentials travel in the form body, not in the URL.
			WWWForm form = new WWWForm();
			form.AddField("id", id);
			form.AddField("pass", pass);

			DApiAccessResult msg = new DApiAccessResult();
			for (int i = 0; i < 3; i++)
			{
				//アクセス開始
				IEnumerator ie1 = UnityHttpRequestDownload(url, form);
				yield return StartCoroutine(ie1);
				//受け取りを待つ
				string dinosaurApiData = (string)ie1.Current;
				dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
				JSONObject json = null;
				int code = 0;
				try
				{
					json = new JSONObject(dinosaurApiData);
					code = (int)json.GetField("code").n;
				}
				catch (Exception e)
				{
					DebugPlayMode.Log("not json data:" + e);
				}
				DebugPlayMode.Log("code:" + code);

				msg.code = DApiAccessResult.EnumResult.ERROR;

				if (code == 1)
				{
					int datas = (int)json.GetField("datas").n;
					msg.apiObjData = datas;
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					break;
				}
				
				// 失敗のときは一定秒数後にリトライ
				yield return new WaitForSeconds(5);
			}
			
			SendMsg(msg);
		}

		/// <summary>
		/// Registers a contract for userId. A success carries no data: tokenResult is never
		/// assigned, so msg.apiObjData is null. A failure reports AUTHENTICATION_TOKEN_RECEV_ERROR,
		/// which is set before the loop and again after each attempt.
		/// </summary>
		public IEnumerator RegistContract(int userId)
		{
			bool dlFlag = false;
			string errorMsg = "DinosaurAPI down";

			DApiAccessResult tokenResult = null;
			DebugPlayMode.Log("userId:" + userId);
			string url = string.Format(URL_GET_REGIST_CONTRACT, Setting.DINOSAUR_API_AUTHENTICATION_PATH, userId);
			DebugPlayMode.Log("url :" + url);
			
			DApiAccessResult msg = new DApiAccessResult();
			msg.code = DApiAccessResult.EnumResult.AUTHENTICATION_TOKEN_RECEV_ERROR;
			for (int i = 0; i < 3; i++)
			{
				//アクセス開始
				IEnumerator ie1 = UnityHttpRequestDownload(url, null);
				yield return StartCoroutine(ie1);
				//受け取りを待つ
				string dinosaurApiData = (string)ie1.Current;
				dinosaurApiData = WWW.UnEscapeURL(dinosaurApiData);
				try
				{
					if (dinosaurApiData.Length > 0)
					{
						JSONObject json = new JSONObject(dinosaurApiData);
						int code = (int)json.GetField("code").n;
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
				catch (Exception e)
				{
					errorMsg = "not json data:" + e;
					DebugPlayMode.Log("not json data:" + e);
				}
				
				msg.code = DApiAccessResult.EnumResult.AUTHENTICATION_TOKEN_RECEV_ERROR;
				msg.msg = errorMsg;

				//成功したら処理終了して抜ける
				if (dlFlag == true)
				{
					msg.code = DApiAccessResult.EnumResult.RECEV_OK;
					msg.apiObjData = tokenResult;
					break;
				}
				
				// 失敗のときは一定秒数後にリトライ
				yield return new WaitForSeconds(5);
			}
			
			SendMsg(msg);
		}
	}
}

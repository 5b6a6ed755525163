/*
 * Wraps the game server's HTTP API in Unity coroutines. Format-string URL templates are filled
 * with a gate path and arguments, fetched with retries, and the JSON replies are checked for a
 * numeric "code" equal to 1 before "datas" is read. Most parsed results go into static fields of
 * DApiReceiverData; the API version goes only into the result object. The four Get methods each
 * build one DApiAccessResult, try up to three times, and pass it to SendMsg once at the end. The
 * player and map downloads go through UnityHttpRequestDownload, whose final yielded value is the
 * response body, and then undo URL escaping, Base64 and Util.UnGZip before parsing.
 * ValidateReceipt posts a compressed receipt, logs its start and end through SetUserActionLog, and
 * then destroys its own component.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System;
using LitJson;
using UnityEngine.Networking;


/// <summary>
/// Dinosaur apiアクセス
/// </summary>
namespace DinosaurLib
{
    public partial class DApiAccess : MonoBehaviour
    {
        public const string OUT_STRING = "[null]";

        /// <summary>
        /// 受信データ
        /// </summary>
        private DApiAccessResult resultData;

        #region GET

        //url の全体取得
        //  {0}urlStr GateURL
        //  {1}LanguageCode
        //  {2}version round
        //  {3}AdminCode
        public const string URL_GET_MASTER_ALL_DATA = "{0}getAllMasterData/{1}/{2}?adminCode={3}";

        //url のマスターデータ
        //  {0}urlStr GateURL
        public const string URL_GET_MASTER_DINOSAUR = "{0}getMasterDinosaur/";
        /// <summary>
        /// Unlike the neighbouring master templates, this one takes a second path value {1} after
        /// the gate path and ends with a trailing slash.
        /// </summary>
        public const string URL_GET_MASTER_MAP_OBJECT = "{0}getMasterMapObject/{1}/";
        //  {0}urlStr GateURL
        public const string URL_GET_MASTER__ERA = "{0}getMasterEra/";
        //  {0}urlStr GateURL
        public const string URL_GET_MASTER__NAMELIST = "{0}getMasterDinosaurNameList/";

        //urlのマスタテーブルのみ
        //  {0}urlStr GateURL
        public const string URL_GET_MASTER__DINOSAURATTRIBUTE = "{0}getMasterDinosaurAttribute/";
        /// <summary>
        /// These table-only templates take just the gate path as {0}, so each formats to the gate
        /// path, the endpoint name and a trailing slash.
        /// </summary>
        public const string URL_GET_MASTER__FOOD = "{0}getMasterFood/";
        public const string URL_GET_MASTER__PURCHASE = "{0}getMasterPurchase/";
        public const string URL_GET_MASTER_EXPAND = "{0}getMasterExpand/";
        public const string URL_GET_MASTER_INIT_OBSTACLE = "{0}getMasterInitObstacle/";
        public const string URL_GET_MASTER_BREEDBASE = "{0}getMasterBreedBase/";
        public const string URL_GET_MASTER_CAMPBASE = "{0}getMasterExCampBase/";
        public const string URL_GET_MASTER_EX_BREED_SPECIAL = "{0}getMasterExBreedSpecial/";
        public const string URL_GET_MASTER_DINOSAUR_MOTION = "{0}getMasterDinosaurMotion/";
        public const string URL_GET_MASTER__PLAYER_LVUP_TOTALEXP = "{0}getMasterPlayerLvUpTotalExp/";
        public const string URL_GET_MASTER__PLAYER_LV_LIMIT = "{0}getMasterPlayerLevelLimit/";
        /// <summary>
        /// Five values follow the gate path here, each as its own path segment, and no trailing
        /// slash is added.
        /// </summary>
        public const string URL_GET_MASTER_GOAL = "{0}getUserMasterGoal/{1}/{2}/{3}/{4}/{5}";

        /// <summary>
        /// アチーブメントデータリスト
        /// </summary>
        public const string URL_GET_MASTER_ACHIEVEMENT = "{0}getMasterAchievement/";

        /// <summary>
        /// お知らせデータリスト
        /// </summary>
        public const string URL_GET_MASTER_ANNOUNCEMENT = "{0}getMasterAnnouncement/";

        /// <summary>
        /// Three path values follow the gate path, with no trailing slash.
        /// </summary>
        public const string URL_GET_MASTER_BREED = "{0}getMasterBreedInfo/{1}/{2}/{3}";

        //  {0}urlStr GateURL os
        public const string URL_GET_DINOSAUR_API_VERSION = "{0}getApiVersion/{1}";

        //  {0}urlStr GateURL
        //  {1}PlayerId
        public const string URL_GET_ALL_MAP_OBJECT_DATA = "{0}getAllMapData/{1}/";
        /// <summary>
        /// Three values are filled in and the last path segment is a fixed 0, the same tail the
        /// player status template uses.
        /// </summary>
        public const string URL_GET_MAP_OBJECT_DATA = "{0}getMapObjectData/{1}/{2}/{3}/0";

        //  {0}urlStr GateURL
        //  {1}playerNo
        public const string URL_GET_PLAYER_STATUS = "{0}getPlayerData/{1}/0";

        //  {0}urlStr GateURL
        //  {1}playerNo
        //  {2}name playerdata名
        //  {3}data playerdata
        public const string URL_SET_PLAYER_DATA = "{0}setPlayerData/{1}/{2}/{3}";

        /// <summary>
        /// The gate path is followed by one value as a path segment with a trailing slash; the log
        /// text itself is not part of the template.
        /// </summary>
        public const string URL_SET_USER_ACTION_LOG = "{0}setUserActionLog/{1}/";
        /// <summary>
        /// Same shape as the action log template: gate path, one value, trailing slash.
        /// </summary>
        public const string URL_ERROR_LOG_SETTING = "{0}errorLogSetting/{1}/";

        //  {0}urlStr GateURL
        //  {1}playerId
        public const string URL_SET_BILLING_HISTORY = "{0}setBillingHistory/{1}/?overlapCode={2}";

        //  {0}urlStr GateURL
        //  {1}playerId
        public const string URL_SET_EFFECT_MEASURE_DATA = "{0}setEffectMeasureData/{1}/";

        //プレイヤー認証した時のURL
        //  {0}urlStr GateURL
        //  {1}OS
        public const string URL_GET_AUTHENTICATION_PLAYER_ID = "{0}authenticationPlayerId/{1}/{2}/{3}/{4}/?localLanguageCode={5}&gcId={6}&nickName={7}&imei={8}&localCountryCode={9}&appVersion={10}&loginCount={11}";

        //プレイヤー認証情報作成
        //  {0}urlStr GateURL
        public const string URL_GET_CREATE_PLAYER_ID = "{0}createPlayer/?os={1}&localLanguageCode={2}&nickName={3}&localCountryCode={4}&appVersion={5}";

        //プレイヤー認証情報あり、重複した端末情報削除URL
        //  {0}urlStr GateURL
        //  {1}playerId
        public const string URL_GET_AUTHENTICATION_DEL_PLAYER_INFO = "{0}delDuplePlayerInfo/{1}/{2}/{3}";

        //プレイヤー認証情報あり、プレイヤーLogout
        //  {0}urlStr GateURL
        //  {1}playerId
        public const string URL_GET_AUTHENTICATION_LOGOUT_INFO = "{0}logout/{1}/?uiid={2}";

        //プレイヤー認証 Token発行
        //  {0}urlStr GateURL
        //  {1}playerId
        public const string URL_GET_AUTHENTICATION_TOKEN = "{0}authenticationTokenGet/{1}/{2}/?token={3}&imei={4}&os={5}&localLanguageCode={6}&localCountryCode={7}&appVersion={8}";

        //プレイヤー友達リスト更新
        // {0} urlStr GateURL
        // {1} playerNo
        public const string URL_SET_PLAYER_FRIEND_LISTS = "{0}setPlayerFriendLists/{1}/";

        //プレイヤー友達リスト取得
        // {0} urlStr GateURL
        // {1} playerNo
        // {2} getStatus
        public const string URL_GET_PLAYER_FRIEND_LISTS = "{0}getPlayerFriendLists/{1}/{2}";

        /// <summary>
        /// Same shape as the friend list template: gate path plus two path values.
        /// </summary>
        public const string URL_GET_PLAYER_HELPER_LISTS = "{0}getPlayerHelperLists/{1}/{2}";

        //フレンド検索
        // {0} urlStr GateURL
        // {1} playerNo
        // {2} code
        public const string URL_GET_FRIEND_SEARCH = "{0}friendSearchFromUid/{1}/{2}/";

        //ランダム訪問 遊びに行く相手情報保存
        // {0} urlStr GateURL
        // {1} playerNo
        // {2} toPlayerNo
        public const string URL_SET_BATTLE_BRING_INFO = "{0}setBattleBringInfo/{1}/{2}/";

        //お友達申請リスト取得
        // {0} urlStr GateURL
        // {1} playerNo
        // {2} reqPlayerNo
        public const string URL_GET_FRIEND_PETITION = "{0}getFriendPetition/{1}/{2}/";

        //お友達申請 受諾更新
        // {0} urlStr GateURL
        // {1} playerNo
        // {2} reqLists
        public const string URL_GET_FRIEND_PETITION_CONFIRM = "{0}setFriendPetitionConfirm/{1}/{2}";

        //プレゼント送信
        //{0} urlStr GateURL
        // {1} playerNo 
        // {2} toPlayerNo 
        // {3} presentType
        // {4} count
        public const string URL_SET_SEND_GIFT = "{0}setSendGift/{1}/{2}/{3}/{4}";

        //プレゼント受信チェック
        //{0} urlStr GateURL
        //{1} playerNo
        public const string URL_GET_CHECK_RECEIPT_GIFT = "{0}checkReceiptGift/{1}/";

        //プレゼント受信済みに更新
        //{0} urlStr GateURL
        //{1} receipId
        public const string URL_GET_SET_GIFT_COMPLETE = "{0}setGiftComplete/{1}/";

        //ランダム訪問 訪問可能相手ID取得
        //{0} urlStr GateURL
        //{1} playerNo
        //{2} tyarget
        public const string URL_GET_RAMDOM_VISIT_PLAYER_ID = "{0}getRamdomVisitPlayerId/{1}/{2}/";

        //友達のお気に入り機能 お気に入り更新
        // {0} urlStr GateURL
        // {1} playerNo
        // {2} targetPlayerNo
        // {3} favoriteStatus
        public const string URL_SET_FRIEND_FAVORITE = "{0}SetFriendFavorite/{1}/{2}/{3}/";

        //フレンドステータス更新
        // {0} urlStr GateURL
        // {1} targetPlayerNo
        // {2} mode
        // {3} friendStatus
        public const string URL_SET_FRIEND_STATUS = "{0}setFriendStatus/{1}/{2}/{3}";

        //引き継ぎ認証情報発行
        // {0} urlStr GateURL
        // {1} playerNo
        // {2} imei
        // {3} pass
        // {4} gcCd
        public const string URL_GET_DEVICE_CHANGE_CODE = "{0}makeContinueInfo/{1}/?imei={2}&pass={3}&gcId={4}";

        //引き継ぎ認証情報プレイヤー最新日時の取得
        // {0} urlStr GateURL
        // {1} playerNo
        // {2} imei
        // {3} pass
        // {4} gcCd
        public const string URL_GET_DEVICE_CHANGE = "{0}userContinue/{1}/{2}/{3}/{4}";

        //引き継ぎパスワード更新
        // {0} urlStr GateURL
        // {1} playerNo
        public const string URL_GET_UPDATE_CONTINUE_PASSWORD = "{0}updateContinuePassword/{1}/";

        //ID/PW認証方式
        //  {1}playerNo
        public const string URL_GET_AUTHENTICATION_ID_PW = "{0}authenticationPlayerIdPw/{1}";

        //契約番号登録
        //  {1}playerNo
        public const string URL_GET_REGIST_CONTRACT = "{0}registContract/{1}/";

        //init map 座標情報 playrNo 0:最新  
        public const string URL_GET_INIT_MAP_INFO = "{0}getMasterInitMapInfo/{1}/";

        //全体管理用 DLする、側で大枠の入れ物を持ち、DL処理が完了次第、代入する
        public const string URL_GET_ALL_INIT_MAP_INFO = "{0}getMasterInitMapInfo/1";

        /// <summary>
        /// Push通知用トークン送信
        /// </summary>
        public const string URL_PUSH_NOTIFICATION_TOKEN = "{0}setPushNotificationToken/{1}/{2}";

        /// <summary>
        /// FCM 送信
        /// </summary>
        public const string URL_FCM_TOKEN = "{0}setFcmRegistId/{1}?registrationId={2}";

        //戦闘エリア情報要約取得
        public const string URL_GET_BATTLE_AREA_INFO_SUMMARTY = "{0}getAreaInfoSummary/";

        //戦闘エリア情報取得
        public const string URL_GET_BATTLE_STAGE_INFO = "{0}getAreaInfo/{1}";

        //アリーナ対戦相手情報取得
        public const string URL_GET_ARENA_COMPETITION_PLAYER_INFO = "{0}ArenaCompetitionPlayer/{1}/{2}/{3}/{4}/{5}/?battleMembers={6}";

        //自分のアリーナ情報取得
        public const string URL_GET_ARENA_PLAYER_INFO = "{0}ArenaPlayerInfo/{1}/{2}";
        //アリーナバトル履歴保存
        public const string URL_GET_ARENA_BATTLE_HISTORY = @"{0}setArenaBattleHistory/{1}/{2}/{3}/{4}/{5}/{6}/{7}/{8}/{9}/{10}/{11}/{12}/?battleMembers={13}&overlapCode={14}";

        /// <summary>
        /// The verbatim prefix changes nothing here because the string holds no backslashes; it
        /// formats like the others.
        /// </summary>
        public const string URL_GET_ARENA_POINT_RANKING_LIST = @"{0}getArenaPointRankingList/{1}";

        //リーグ情報取得
        public const string URL_GET_LEAGUE_INFO = "{0}getLeagueInfo/{1}";

        //オーブロードエリア履歴保存
        public const string URL_SET_ORB_RECOVERY = "{0}setOrbRecovery/{1}/{2}/{3}?overlapCode={4}";

        //走破リーグ可否判定情報取得
        public const string URL_CHECK_TRY_ARENA_LEAGUE = "{0}checkTryArenaLeague/{1}/{2}/?battleMembers={3}";

        #region ギルド関連
        //ギルド情報取得
        public const string URL_GET_GUILD_INFO = "{0}getGuildInfo/{1}";

        //ギルド情報取得
        public const string URL_GET_GUILD_INFO_FOR_ID = "{0}getGuildInfoForId/{1}";

        //ギルド作成処理
        public const string URL_POST_CREAT_GUILD = "{0}createGuild/{1}";

        //ギルド検索処理
        public const string URL_POST_SEARCH_GUILD = "{0}searchGuild/{1}";

        //ギルド検索処理（PR）
        public const string URL_POST_SEARCH_FEATURED_GUILDS = "{0}searchFeaturedGuilds/{1}";

        //ギルド房町設定処理
        public const string URL_POST_EDIT_GUILD = "{0}editGuildSetting/{1}";

        //ギルドタイムライン
        public const string URL_GET_GUILD_TIME_LIME = "{0}getGuildTimeLine/{1}/{2}/{3}/{4}";

        //ギルドチャットデータ保存
        public const string URL_POST_SET_CHAT_LOG = "{0}setChatLog/{1}/{2}";

        //ギルドプレイヤー詳細情報取得
        public const string URL_POST_USER_INFO_DETAIL = "{0}guildUserInfoDetail/{1}/{2}/{3}";

        //ギルド参加申請
        public const string URL_GET_GUILD_JOIN_RESQUEST = "{0}guildJoinRequest/{1}/{2}";

        //ギルド参加許可、承認
        public const string URL_GET_GUILD_JOIN_APPROVAL = "{0}guildJoinApproval/{1}/{2}/{3}/{4}";

        //ギルド脱退申請、リーダー以上
        public const string URL_GET_GUILD_LEAVE_RESQUEST = "{0}guildLeaveRequest/{1}/{2}";

        //ギルド拡張機能:昇進処理
        public const string URL_GET_GUILD_PROMOTION_RESQUEST = "{0}guildMemberPromotion/{1}/{2}/{3}/{4}";

        //ギルド拡張機能:キック、脱退処理
        public const string URL_GET_GUILD_KICK_RESQUEST = "{0}guildKickRequest/{1}/{2}/{3}";

        //ランキング情報取得（ギルド、個人）
        public const string URL_GET_RANKING_INFO = "{0}getRankingInfo/{1}";

        //ギルド招待
        public const string URL_GET_INVITE_GUILD = "{0}inviteGuild/{1}/{2}/{3}";

        /// <summary>
        /// ギルド招待メッセージ取得
        /// </summary>
        public const string URL_GET_FRIEND_MESSAGE = "{0}getFriendMessage/{1}";

        /// <summary>
        /// ギルド招待結果？
        /// </summary>
        public const string URL_SET_INVITE_GUILD = "{0}setInviteGuild/{1}/{2}/{3}";

        /// <summary>
        /// タイムライン更新状況取得
        /// </summary>
        public const string URL_GET_GUILD_TIME_LINE_UPDATE = "{0}getTimeLineUpdate/{1}";

        /// <summary>
        /// 総決戦宝箱情報取得
        /// </summary>
        public const string URL_GET_GUILD_TREASURE_INFO = "{0}getGuildTreasureInfo/{1}";

        /// <summary>
        /// ギルド決戦の獲得したアイテムの履歴登録API
        /// </summary>
        public const string URL_SET_GUILD_TREASURE_ITEM_HISTORY = "{0}setTreasureGetItemHistories/{1}";

        #endregion

        /// <summary>
        /// // それ以外(新規ユーザー)
        /// </summary>
        public const int USER_REGIST_FALSE = 0;
        /// <summary>
        /// 機種変更対象ユーザー
        /// </summary>
        public const int USER_REGIST_TRUE = 1;

        /// <summary>
        /// This string has no placeholders, so it is not a URL template; it is a plain name string
        /// kept among the URL constants.
        /// </summary>
        public const string POST_PLAYER_DATA = "playerData";

        /// <summary>
        /// Only the gate path is inserted; the result ends with the page path and a trailing slash.
        /// </summary>
        public const string URL_GET_HELP_PAGE = "{0}ddhelp/";

        #endregion

        /// <summary>
        /// 送信方法
        /// </summary>
        protected GameObject gameObj;
        /// <summary>
        /// Set together with gameObj by the two-argument constructor and by SetSendMsg; apart from
        /// resultData these are the only instance fields.
        /// </summary>
        protected string receiveMethod;

        // 初期化フラグON
        public const int INIT_OFF = 0;
        /// <summary>
        /// Paired 0/1 values, with 0 meaning off and 1 meaning on.
        /// </summary>
        public const int INIT_ON = 1;

        // 確認フラグON
        public const int CHECK_OFF = 0;
        /// <summary>
        /// Same 0/1 convention as the init flags above.
        /// </summary>
        public const int CHECK_ON = 1;

        // 最初のスターターパック購入商品ID
        public const int FIRST_STARTER_PACK_PURCHASE_ID = 20;


        /// <summary>
        /// Leaves gameObj and receiveMethod at their defaults and starts with no stored result.
        /// </summary>
        public DApiAccess()
        {
            resultData = null;
        }

        /// <summary>
        /// Stores the target object and method name, and starts with no stored result.
        /// </summary>
        public DApiAccess(GameObject obj, string method)
        {
            this.gameObj = obj;
            this.receiveMethod = method;
            resultData = null;
        }

        /// <summary>
        /// Returns whatever resultData holds; the constructors and ClearResultData reset it to
        /// null, so callers must handle a null result.
        /// </summary>
        public DApiAccessResult GetResultData()
        {
            return resultData;
        }

        /// <summary>
        /// Drops the stored result so a later GetResultData returns null.
        /// </summary>
        public void ClearResultData()
        {
            resultData = null;
        }

        /// <summary>
        /// Replaces the target object and method name without touching resultData.
        /// </summary>
        public void SetSendMsg(GameObject obj, string method)
        {
            this.gameObj = obj;
            this.receiveMethod = method;
        }

        /// <summary>
        /// アクセス用
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        protected IEnumerator UnityHttpRequestDownload(string url, UnityEngine.WWWForm form = null)
        {
            // Starts empty, so if every attempt fails the caller receives an empty string rather
            // than null.
            string response = string.Empty;

            // Up to four attempts, and each one gets a longer timeout from 5 + retry * 15: 5, 20,
            // 35 and 50 seconds. Together with the 1.5-second pauses after each failed attempt, a
            // fully failing call takes roughly two minutes.
            for (int retry = 0; retry < 4; retry++)
            {
                // 秒数
                float sec = 0;
                // Set only when the send operation reports done. The loop below can also end by
                // the local timeout, which leaves this false.
                bool downloadDone = false;

                DebugPlayMode.Log("[UnityHttpRequestDownload] retry:" + retry + " url:" + url + " " + System.DateTime.Now.ToString());

                UnityWebRequest www = null;

                // No form means a plain GET; a form switches the request to a POST that carries
                // its fields, as ValidateReceipt does with the receipt.
                if (form == null)
                {
                    www = UnityWebRequest.Get(url);
                }
                else
                {
                    www = UnityWebRequest.Post(url, form);
                }

                //作成からの時間に制限
                www.timeout = 5 + retry * 15;
                // Turning off HTTP 100-continue stops a POST from sending an Expect header and
                // waiting for the server's interim reply before the body goes out.
                www.useHttpContinue = false;

                // Starts the request asynchronously; the operation's isDone is polled below
                // instead of yielding the operation directly, so elapsed time can be measured per
                // frame.
                var sendOp = www.Send();

                // Polls once per frame until the request finishes or the locally measured time
                // reaches the request's timeout.
                while (true)
                {
                    if (sendOp.isDone)
                    {
                        DebugPlayMode.Log("[UnityHttpRequestDownload] Download Done " + " addTime:" + sec + " progress:" + www.downloadProgress);
                        downloadDone = true;
                        break;
                    }

                    // Waits one frame before adding that frame's duration to the elapsed time.
                    yield return null;

                    // Elapsed time is summed from frame durations, so it tracks game time, not
                    // wall-clock time.
                    sec += Time.deltaTime;
                    DebugPlayMode.Log("[UnityHttpRequestDownload] time:" + sec + " progress:" + www.downloadProgress);

                    // The cast truncates, so the loop ends only once a whole timeout is reached.
                    // With a 5-second timeout, sec = 4.98 gives 4 and polling continues; sec =
                    // 5.01 gives 5 and the loop ends.
                    if ((int)sec >= www.timeout)
                    {
                        DebugPlayMode.LogError("[UnityHttpRequestDownload] timeout:" + sec + " progress:" + www.downloadProgress);
                        break;
                    }
                }

                // A network-level failure skips straight to logging. Otherwise the body must be
                // non-empty and the send operation must have finished in the poll loop.
                if (!www.isError)
                {
                    //isDownloadは機能してない
                    if (www.downloadHandler.text.Length > 0 && downloadDone)
                    {
                        // The first non-empty completed body ends the retries and becomes the
                        // coroutine's final value.
                        response = www.downloadHandler.text;

                        DebugPlayMode.Log("[UnityHttpRequestDownload] text: " + response + " " + System.DateTime.Now.ToString());
                        break;
                    }
                    else
                    {
                        // Reached when the request had no error but either returned an empty body
                        // or the poll loop ended by timeout before the operation finished.
                        DebugPlayMode.LogError("[UnityHttpRequestDownload] download no done " + " textsize:" + www.downloadHandler.text.Length + "  " + System.DateTime.Now.ToString());
                    }
                }
                else
                {
                    DebugPlayMode.LogError("[UnityHttpRequestDownload] error: " + www.error + " " + System.DateTime.Now.ToString());
                }

                // A failed attempt aborts the request, pauses half a second, then disposes it. A
                // further one-second pause follows before the next attempt.
                www.Abort();
                yield return new WaitForSeconds(0.5f);
                www.Dispose();

                yield return new WaitForSeconds(1f);
            }

            // Yielding the string last makes it the enumerator's Current after StartCoroutine
            // finishes, which is how every caller here reads the result.
            yield return response;
        }
        #region DINOSAURParameter取得

        public IEnumerator GetDinosaurApiVersion()
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            DinosaurApiVersion apiVersion = null;

            // The gate path fills {0} and the value from Util.osJudgment fills {1}.
            string url = string.Format(URL_GET_DINOSAUR_API_VERSION, Setting.DINOSAUR_API_HTTP_PATH, Util.osJudgment());

            DebugPlayMode.Log("DinosaurAPI  url:" + url);

            DApiAccessResult msg = new DApiAccessResult();

            // Three attempts, with a five-second pause after each failure, including the last one
            // before the result is sent.
            for (int i = 0; i < 3; i++)
            {
                WWW www = new WWW(url);

                //ダウンロードの完了を待つ
                yield return www;

                // A null return from setDinosaurApiData skips parsing, so dlFlag stays false and
                // the attempt counts as a failure.
                string webdata = setDinosaurApiData(www);

                try
                {
                    if (webdata != null)
                    {
                        JSONObject json = new JSONObject(webdata);

                        JSONObject code = json.GetField("code");

                        DebugPlayMode.Log("code:" + (int)code.n);

                        // Only code 1 counts as success; any other number is kept in the error
                        // text. For example, code 0 gives "DinosaurAPI error code:0".
                        if ((int)code.n == 1)
                        {
                            JSONObject doc = json.GetField("datas");
                            // The "datas" object is re-serialised and mapped by LitJson onto
                            // DinosaurApiVersion.
                            apiVersion = JsonMapper.ToObject<DinosaurApiVersion>(doc.ToString());

                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + (int)code.n;
                        }

                        // This logs the stored UTC time, which this method does not change.
                        DebugPlayMode.Log("utcDateTime:" + DApiReceiverData.apiUtcDateTime);
                    }
                }
                catch (Exception exp)
                {
                    // Any exception while parsing or mapping, such as a missing "code" field,
                    // becomes the error text for this attempt.
                    errorMsg = "not json data:" + exp;
                    DebugPlayMode.Log("not json data:" + exp);
                }

                // The message is copied every attempt, so a success still carries the initial
                // "DinosaurAPI down" text, or the last earlier error.
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    msg.apiObjData = apiVersion;
                    break;
                }
                else
                {
                    // The error code is rewritten on each failed attempt, so after three failures
                    // the result carries this code and the last error text.
                    msg.code = DApiAccessResult.EnumResult.DINOSAUR_API_VERSION_RECEV_ERROR;
                    //pc端末の安定につまってので5秒待機
                    yield return new WaitForSeconds(5);
                }
            }

            // The single result, success or failure, is handed to SendMsg after the loop.
            SendMsg(msg);

            msg = null;
            yield break;
        }

        #region 日時
        /// <summary>
        /// Fetches the server date and stores it in DApiReceiverData.apiUtcDateTime. The URL is
        /// built by concatenation onto the player-data path instead of from a template.
        /// </summary>
        public IEnumerator GetUtcDateTime()
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            string url = Setting.DINOSAUR_API_PLAYER_DATA_PATH + "getPstDate/";

            DebugPlayMode.Log("DinosaurAPI  url:" + url);

            DApiAccessResult msg = new DApiAccessResult();


            // Three attempts, each of which first waits for NetworkChecker to report a connection.
            for (int i = 0; i < 3; i++)
            {
                //一応ネットワーク接続を確認する
                while (!NetworkChecker.CheckNetwork())
                {
                    // Yields one frame at a time for as long as the check fails, so with no
                    // network the coroutine stays here indefinitely.
                    yield return 0;
                }

                WWW www = null;

                // Construction is guarded so an exception leaves www null instead of ending the
                // coroutine.
                try
                {
                    www = new WWW(url);
                }
                catch(Exception exp)
                {
                    DebugPlayMode.Log("WWW error message:" + exp);
                }

                // With a null www there is nothing to wait on. setDinosaurApiData still receives
                // the null inside the try below, so any exception it raises becomes the error
                // text.
                if (www != null)
                {
                    //ダウンロードの完了を待つ
                    yield return www;
                }

                try
                {
                    string webdata = setDinosaurApiData(www);
                    if (webdata != null)
                    {
                        JSONObject json = new JSONObject(webdata);

                        JSONObject code = json.GetField("code");

                        DebugPlayMode.Log("code:" + (int)code.n);

                        if ((int)code.n == 1)
                        {
                            JSONObject doc = json.GetField("datas");

                            // The server's "utcDateTime" string inside "datas" is the value parsed
                            // below.
                            var dateTime = doc.GetField("utcDateTime");

                            string pstDateTime = dateTime.str;

                            // DateTime.Parse uses the current culture's rules, and the parsed
                            // value is stored statically for the other methods, which log it.
                            DApiReceiverData.apiUtcDateTime = DateTime.Parse(pstDateTime);
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + (int)code.n;
                        }

                        DebugPlayMode.Log("utcDateTime:" + DApiReceiverData.apiUtcDateTime);
                    }
                }
                catch (Exception exp)
                {
                    errorMsg = "not json data:" + exp;
                    DebugPlayMode.Log("not json data:" + exp);
                }

                msg.msg = errorMsg;
                // The stored time is attached even on a failed attempt, so a failure carries the
                // previous value, or default(DateTime) if none was ever parsed.
                msg.apiObjData = DApiReceiverData.apiUtcDateTime;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    break;
                }
                else
                {
                    // After three failures this code goes out with the last error text, following
                    // a final five-second wait.
                    msg.code = DApiAccessResult.EnumResult.UTCDATE_TIME_RECEV_ERROR;
                    //pc端末の安定につまってので5秒待機
                    yield return new WaitForSeconds(5);
                }
            }

            SendMsg(msg);

            msg = null;
            yield break;
        }
        #endregion

        #region プレイヤーステータス情報データ取得

        /// <summary>
        /// プレイヤーステータス情報データ取得 フレンド情報で使用
        /// </summary>
        /// <param name="playerNo">プレイヤーＮｏ</param>
        /// <returns></returns>
        public IEnumerator GetPlayerStatusData(int playerNo, bool friend, Action<DApiAccessResult> callback = null)
        {
            // Downloads one player's status, up to three times. With friend false it fills the
            // signed-in player's data, goals, league info and billing numbers; with friend true it
            // fills only friendPlayerData. The result goes to SendMsg and then to the optional
            // callback.
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            // The player number fills {1}; the template itself supplies the trailing 0 segment.
            string url = string.Format(URL_GET_PLAYER_STATUS, Setting.DINOSAUR_API_PLAYER_DATA_PATH, playerNo);

            DebugPlayMode.Log("DinosaurAPI  url:" + url);

            DApiAccessResult msg = new DApiAccessResult();

            for (int i = 0; i < 3; i++)
            {
                //データを取得する
                var ie = UnityHttpRequestDownload(url);
                // Running the inner coroutine and yielding on it suspends this method until all of
                // the inner coroutine's retries are over.
                yield return StartCoroutine(ie);

                // The inner coroutine's final yield is always a string, an empty one after total
                // failure, so this cast holds.
                string webData = (string)ie.Current;

                try
                {
                    // The body is decoded in order: undo URL escaping, Base64-decode to bytes,
                    // pass through Util.UnGZip, then read as ASCII. Any failure along the way
                    // lands in the catch as "not json data".
                    webData = UnityWebRequest.UnEscapeURL(webData);

                    byte[] tmpData = Convert.FromBase64String(webData);

                    tmpData = Util.UnGZip(tmpData);
                    // ASCII decoding turns every byte above 127 into '?', so the payload is
                    // expected to be plain ASCII text.
                    string strData = System.Text.Encoding.ASCII.GetString(tmpData);

                    // A null result skips parsing and leaves dlFlag false, so the attempt is
                    // retried.
                    string dinosaurHashTable = setDinosaurApiData(strData);

                    if (dinosaurHashTable != null)
                    {

                        JSONObject json = new JSONObject(dinosaurHashTable);

                        JSONObject code = json.GetField("code");

                        DebugPlayMode.Log("code:" + (int)code.n);

                        if ((int)code.n == 1)
                        {
                            JSONObject datas = json.GetField("datas");

                            // The friend flag chooses which static field receives statusInfo. Only
                            // the own-player path reads goals, league and billing data.
                            if (!friend)
                            {
                                //プレイヤーのステータスデータ

                                JSONObject doc = datas.GetField("statusInfo");

                                // An object is mapped into playerData, and an explicit JSON null
                                // means the player has no status. Any other type falls through
                                // without setting playerData.
                                if (doc.type == JSONObject.Type.OBJECT)
                                {
                                    DApiReceiverData.playerData = JsonMapper.ToObject<PlayerData>(doc.ToString());
                                }
                                else if (doc.type == JSONObject.Type.NULL)
                                {
                                    //  ダウンロードしたデータが存在しない時にはfalseで落とす
                                    msg.code = DApiAccessResult.EnumResult.PLAYER_STATUS_DATA_NOTHING;
                                    // This break leaves the retry loop itself, not just the if. No
                                    // retry happens, msg.msg is not set, and SendMsg receives
                                    // PLAYER_STATUS_DATA_NOTHING at once.
                                    break;
                                }

                                //ゴール情報
                                doc = datas.GetField("goalInfo");

                                // Goals are replaced only when an array arrives; otherwise
                                // playerGoals keeps its previous value.
                                if (doc.type == JSONObject.Type.ARRAY)
                                {
                                    DApiReceiverData.playerGoals = JsonMapper.ToObject<PlayerGoalJsonFormat[]>(doc.ToString());
                                }

                                //リーグ情報
                                doc = datas.GetField("leagueInfo");

                                if (doc.type == JSONObject.Type.OBJECT)
                                {
                                    DApiReceiverData.leagueData = JsonMapper.ToObject<LeagueData>(doc.ToString());
                                }

                                doc = datas.GetField("billingCnt");

                                // Each billing field must exist and be numeric; otherwise the
                                // stored value stays as it was. This also applies to
                                // giftReceiveLimitTime below.
                                if (doc != null &&
                                    doc.type == JSONObject.Type.NUMBER)
                                {
                                    // The cast truncates the JSON number, so 12.9 would be stored
                                    // as 12.
                                    DApiReceiverData.billingCnt = (int)doc.n;
                                }

                                doc = datas.GetField("billingTotalPrice");

                                if (doc != null &&
                                    doc.type == JSONObject.Type.NUMBER)
                                {
                                    DApiReceiverData.billingTotalPrice = (int)doc.n;
                                }

                                doc = datas.GetField("giftReceiveLimitTime");

                                if (doc != null &&
                                    doc.type == JSONObject.Type.NUMBER)
                                {
                                    DApiReceiverData.giftReceiveLimitTime = (int)doc.n;
                                }

                            }
                            else
                            {
                                //フレンドのステータスデータ

                                JSONObject doc = datas.GetField("statusInfo");

                                // Only a JSON object is mapped; any other type leaves
                                // friendPlayerData unchanged, and the attempt still counts as a
                                // success.
                                if (doc.type == JSONObject.Type.OBJECT)
                                {
                                    DApiReceiverData.friendPlayerData = JsonMapper.ToObject<PlayerData>(doc.ToString());
                                }
                            }

                            // Success here depends only on code 1. Sections missing from "datas"
                            // do not make the attempt fail.
                            dlFlag = true;

                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + (int)code.n;
                        }

                        DebugPlayMode.Log("utcDateTime:" + DApiReceiverData.apiUtcDateTime);
                    }
                }
                catch (Exception exp)
                {
                    errorMsg = "not json data:" + exp;
                    DebugPlayMode.Log("not json data:" + exp);
                }

                // The error text is attached even on success, as in the other downloads.
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;

                    break;
                }
                else
                {
                    // Rewritten on every failed attempt, so after three failures this code and the
                    // last error text are reported, following a final five-second wait.
                    msg.code = DApiAccessResult.EnumResult.PLAYER_STATUS_INFO_RECEV_ERROR;
                    //pc端末の安定につまってので5秒待機
                    yield return new WaitForSeconds(5);
                }
            }

            // SendMsg and the callback receive the same result object, SendMsg first.
            SendMsg(msg);

            if (callback != null)
            {
                callback(msg);
            }

            msg = null;
            yield break;
        }

        #endregion
        #region プレイヤーマップオブジェクト全データ取得

        /// <summary>
        /// プレイヤーマップオブジェクト全データ取得
        /// </summary>
        /// <param name="playerNo"></param>
        /// <returns></returns>
        public IEnumerator GetMapAllLists(int playerNo)
        {
            // Downloads every map list for a player, up to three times, decoding the body the same
            // way as the status download. It replaces the static lists in DApiReceiverData and
            // reports once through SendMsg.
            string errorMsg = "DinosaurAPI down";
            bool dlFlag = false;

            string url = string.Format(URL_GET_ALL_MAP_OBJECT_DATA, Setting.DINOSAUR_API_PLAYER_DATA_PATH, playerNo);

            DebugPlayMode.Log("DinosaurAPI  url:" + url);

            DApiAccessResult msg = new DApiAccessResult();

            for (int i = 0; i < 3; i++)
            {
                //データを取得する
                var ie = UnityHttpRequestDownload(url);
                yield return StartCoroutine(ie);

                string webData = (string)ie.Current;

                try
                {
                    // webData is never null here because the download coroutine always ends with a
                    // string, so Length is safe to read; an empty body logs 0 and fails later in
                    // decoding or parsing.
                    DebugPlayMode.Log("indata:" + webData.Length);

                    webData = UnityWebRequest.UnEscapeURL(webData);
                    byte[] tmpData = Convert.FromBase64String(webData);

                    tmpData = Util.UnGZip(tmpData);
                    string strData = System.Text.Encoding.ASCII.GetString(tmpData);

                    string dinosaurHashTable = setDinosaurApiData(strData);

                    if (dinosaurHashTable != null)
                    {

                        JSONObject json = new JSONObject(dinosaurHashTable);

                        JSONObject code = json.GetField("code");
                        DebugPlayMode.Log("code:" + (int)code.n);

                        if ((int)code.n == 1)
                        {

                            JSONObject datas = json.GetField("datas");

                            // Runs before any list is assigned. A key below that is absent or not
                            // an array therefore leaves its list as MapObjectInit left it.
                            DApiReceiverData.MapObjectInit();

                            JSONObject doc = datas.GetField("dinosaurData");
                            // Each section follows the same pattern: read the key, and only if it
                            // is a JSON array, map it with LitJson into the matching typed list.
                            if (doc.type == JSONObject.Type.ARRAY)
                            {
                                DApiReceiverData.dinosaurDatas = JsonMapper.ToObject<List<DinosaurData>>(doc.ToString());
                            }

                            doc = datas.GetField("mapHabitatData");
                            if (doc.type == JSONObject.Type.ARRAY)
                            {
                                DApiReceiverData.habitatDataLists = JsonMapper.ToObject<List<HabitatData>>(doc.ToString());
                            }

                            doc = datas.GetField("mapDecorationData");
                            if (doc.type == JSONObject.Type.ARRAY)
                            {
                                DApiReceiverData.decorationDataLists = JsonMapper.ToObject<List<DecorationData>>(doc.ToString());
                            }

                            doc = datas.GetField("mapNestData");
                            if (doc.type == JSONObject.Type.ARRAY)
                            {
                                DApiReceiverData.nestDataLists = JsonMapper.ToObject<List<NestData>>(doc.ToString());
                            }

                            doc = datas.GetField("mapLabData");
                            if (doc.type == JSONObject.Type.ARRAY)
                            {
                                DApiReceiverData.labDataLists = JsonMapper.ToObject<List<LabData>>(doc.ToString());
                            }

                            doc = datas.GetField("mapFoodHouseData");
                            if (doc.type == JSONObject.Type.ARRAY)
                            {
                                DApiReceiverData.foodHouseDataLists = JsonMapper.ToObject<List<FoodHouseData>>(doc.ToString());
                            }

                            doc = datas.GetField("mapObstacleData");
                            if (doc.type == JSONObject.Type.ARRAY)
                            {
                                DApiReceiverData.obstacleDataLists = JsonMapper.ToObject<List<ObstacleData>>(doc.ToString());
                            }

                            doc = datas.GetField("mapCoinPotData");
                            if (doc.type == JSONObject.Type.ARRAY)
                            {
                                DApiReceiverData.coinPotDataLists = JsonMapper.ToObject<List<CoinPotData>>(doc.ToString());
                            }

                            doc = datas.GetField("mapJewelMineData");
                            if (doc.type == JSONObject.Type.ARRAY)
                            {
                                DApiReceiverData.jewelMineDataLists = JsonMapper.ToObject<List<JewelMineData>>(doc.ToString());
                            }

                            doc = datas.GetField("mapStorageData");
                            if (doc.type == JSONObject.Type.ARRAY)
                            {
                                DApiReceiverData.storageDataLists = JsonMapper.ToObject<List<StorageData>>(doc.ToString());
                            }

                            doc = datas.GetField("mapEvolutionData");
                            if (doc.type == JSONObject.Type.ARRAY)
                            {
                                DApiReceiverData.evolutionTempleDataLists = JsonMapper.ToObject<List<EvolutionTempleData>>(doc.ToString());
                            }

                            doc = datas.GetField("mapMagicTempleData");
                            if (doc.type == JSONObject.Type.ARRAY)
                            {
                                DApiReceiverData.magicTempleDataLists = JsonMapper.ToObject<List<MagicTempleData>>(doc.ToString());
                            }

                            doc = datas.GetField("mapMelranorMansionData");
                            if (doc.type == JSONObject.Type.ARRAY)
                            {
                                DApiReceiverData.melranorMansionDataLists = JsonMapper.ToObject<List<MelranorMansionData>>(doc.ToString());
                            }

                            doc = datas.GetField("mapVariousData");
                            // The mapVariousData node is handed over without a type check, so
                            // DApiReceiverData.SetMapVariousDataJsonToOject decides how to treat a
                            // missing or non-object value.
                            DApiReceiverData.SetMapVariousDataJsonToOject(doc);
                            dlFlag = true;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + (int)code.n;
                        }
                    }
                }
                catch (Exception exp)
                {
                    errorMsg = "not json data:" + exp;
                    DebugPlayMode.Log("not json data:" + exp);
                }

                // Every attempt first marks the result as an error; only a successful attempt
                // replaces this with RECEV_OK before leaving the loop.
                msg.code = DApiAccessResult.EnumResult.MAP_ALL_DATA_INFO_RECEV_ERROR;
                msg.msg = errorMsg;

                if (dlFlag)
                {
                    msg.code = DApiAccessResult.EnumResult.RECEV_OK;
                    break;
                }
                else
                {
                    //pc端末の安定につまってので5秒待機 
                    yield return new WaitForSeconds(5);
                }
            }

            // Sent once after the loop. Unlike the status download, no callback is offered here.
            SendMsg(msg);
            yield break;
        }

        #endregion

        #endregion
        #region POST プレイヤーステータス


        #endregion

        #region IOS.課金処理

        /// <summary>
        /// Posts an iOS purchase receipt for server validation, up to three times. Code 1 with
        /// result true confirms the product through BillingManager, and status 3 clears the stored
        /// receipt info. The attempt count is logged, and the component then destroys itself
        /// without calling SendMsg.
        /// </summary>
        public IEnumerator ValidateReceipt(int uid, string productId, string Receipt)
        {
            bool dlFlag = false;
            string errorMsg = "DinosaurAPI down";

            // Started without waiting, so the log request runs alongside the validation.
            StartCoroutine(SetUserActionLog("ValidateReceipt", "ValidateReceipt begin productId:" + productId));

            // The receipt is compressed, encoded and URL-escaped once, and the same string is
            // reused in every attempt's form.
            string receipt = ConvertCompressGZipBase64(Receipt);

            receipt = UnityWebRequest.EscapeURL(receipt);

            // The purchase path template is filled with the uid as {0}, an empty string as {1} and
            // the product id as {2}; the receipt travels in the POST form instead of the URL.
            string url = String.Format(Setting.DINOSAUR_API_IOS_PURCHASE_PATH,
            uid, String.Empty, productId);

            DebugPlayMode.Log("DinosaurAPI  url:" + url);

            int i = 0;
            // The counter is declared outside the loop so its final value can be logged after the
            // loop ends.
            for (; i < 3; i++)
            {
                //一応ネットワーク接続を確認する
                while (!NetworkChecker.CheckNetwork())
                {
                    yield return 0;
                }

                // A fresh form is built each attempt because each download request is created from
                // the form it is given.
                WWWForm form = new WWWForm();
                form.AddField("receiptData", receipt);

                //ダウンロードの完了を待つ
                var ie = UnityHttpRequestDownload(url, form);
                // Passing the form makes the shared downloader issue a POST, with its own four
                // attempts inside each of these three.
                yield return StartCoroutine(ie);

                string response = (string)ie.Current;

                // The reply is only URL-unescaped; unlike the GET downloads, it is parsed as plain
                // JSON with no Base64 or decompression step.
                response = UnityWebRequest.UnEscapeURL(response);

                try
                {
                    // An empty reply, which is what a fully failed download returns, skips parsing
                    // and counts as a failed attempt.
                    if (response.Length > 0)
                    {
                        JSONObject json = new JSONObject(response);

                        JSONObject code = json.GetField("code");
                        DebugPlayMode.Log("code:" + (int)code.n);

                        if ((int)code.n == 1)
                        {
                            JSONObject doc = json.GetField("datas");

                            // "result" says whether validation passed, and "status" gives the
                            // detail that is checked when it did not.
                            bool result = doc.GetField("result").b;

                            int checkStatus = (int)doc.GetField("status").n;

                            if (result)
                            {
                                DebugPlayMode.Log("DB Validate OK");
                                // Only a passed validation reaches BillingManager with the product
                                // id.
                                BillingManager.ValificationProductId(productId);
                                dlFlag = true;
                            }
                            else
                            {
                                //これは多重リクエストの際に発生する
                                if (checkStatus == 3)
                                {
                                    // Status 3 clears the stored receipt info through
                                    // BillingManager.dellReceiptInfo.
                                    BillingManager.dellReceiptInfo();
                                    DebugPlayMode.Log("ValidateReceipt RECEIPT_OVERLAP dellReceiptInfo");
                                }

                                DebugPlayMode.Log("DB Validate Failed");
                            }
                            // Any code-1 reply ends the retries, whether validation passed or
                            // failed, because the server gave a definite answer.
                            break;
                        }
                        else
                        {
                            errorMsg = "DinosaurAPI error code:" + (int)code.n;
                        }
                    }
                }
                catch (Exception exp)
                {

                    errorMsg = "not json data:" + exp;
                    DebugPlayMode.Log("not json data:" + exp);
                }

                if (!dlFlag)
                {
                    // The five-second pause happens only after the first two failures, so a third
                    // failure goes straight to the closing log.
                    if (i < 2)
                    {
                        //pc端末の安定につまってので5秒待機
                        yield return new WaitForSeconds(5);
                    }
                }
            }

            // The logged counter is the attempt index at the break, 0 to 2, or 3 when all three
            // attempts ended without a code-1 reply.
            StartCoroutine(SetUserActionLog("ValidateReceipt", "ValidateReceipt begin i:" + i));

            // The component is removed once validation ends. Destroy takes effect at the end of
            // the frame, and coroutines running on a destroyed MonoBehaviour stop, including the
            // log coroutines started on it.
            Destroy(this);
        }

        #endregion

    }

}

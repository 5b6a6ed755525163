/*
 * Defines the shared vocabulary of the guild feature. GuildSettingParam holds numbered enums for
 * screens, request results, roles, membership, event states, timeline entries and activity-point
 * reasons, plus the chat channel format string. The remaining classes are property containers for
 * guild profiles, members, user details, timeline entries, request results, rankings, invitations,
 * event points and point history. Apart from GuildTreasureResultData.Init, they carry no logic.
 * Several int fields document numbers that match these enums, such as GuildCreateRequest.result
 * with CreateRequestReturnKind, so the explicit enum values are what connect the two.
 */
using System;

namespace DinosaurLib
{
    /// <summary>
    /// ギルド関連のug_setting.csvの変数を定義したクラスです
    /// </summary>
    public class GuildSettingParam
    {
        /// <summary>
        ///ギルドのプロフィール画面を表す種類
        /// </summary>
        public enum GuildViewType
        {
            /// <summary>
            /// The values start at 1, so an int left at its default of 0 matches none of these
            /// views.
            /// </summary>
            Chat = 1,
            Make = 2,
            Search = 3,
            MessageBox = 4,
            Info = 5
        }

        /// <summary>
        /// 招待しようとした結果の種類
        /// </summary>
        public enum InviteRequestReturnKind
        {
            OK = 1,
            MaxMember = 2,
            Overlap = 3,
            Other = 4,
            NoMember = 5
        }

        /// <summary>
        /// 参加・離脱・追放の申請の種類
        /// </summary>
        public enum JoinRequest
        {
            /// <summary>
            /// Join, Withdrawal and Kick use the same numbers, 1 to 3, that TimeLineType gives its
            /// Join, Withdrawal and Kick entries.
            /// </summary>
            Join = 1,
            Withdrawal = 2,
            Kick = 3,
        }

        /// <summary>
        /// 参加しようとした結果の種類
        /// </summary>
        public enum JoinRequestReturnKind
        {
            /// <summary>
            /// The 1/2/3 numbering matches the "1:OK 2:pending 3:NG" list in the comment on
            /// GuildLeaveRequest.datas.
            /// </summary>
            ApprovalOK = 1,
            ApprovalWait = 2,
            ApprovalNg = 3,
        }

        /// <summary>
        /// 離脱しようとした結果の種類
        /// </summary>
        public enum LeaveRequestReturnKind
        {
            /// <summary>
            /// LeaveRequestReturnKind, PromotionRequestReturnKind, RelegationRequestReturnKind and
            /// KickRequestReturnKind each define only ApprovalOK = 1. This matches the "1:OK"
            /// documented on the result fields of GuildPromotionRequest and GuildKickRequest.
            /// </summary>
            ApprovalOK = 1,
        }


        /// <summary>
        /// Promotion and relegation are numbered 7 and 8, the same numbers TimeLineType uses for
        /// PetitionPromotion and PetitionRelegation. A value can therefore be compared with a
        /// timeline type by its int.
        /// </summary>
        public enum PromotionMemberType
        {
            GUILD_ROLE_PROMOTION = 7,
            GUILD_ROLE_RELEGATION = 8,
        }


        /// <summary>
        /// リーダーもしくは副リーダーに上げる、もしくは、一般メンバーに下げようとした結果の種類
        /// </summary>
        public enum PromotionRequestReturnKind
        {
            ApprovalOK = 1,
        }

        /// <summary>
        /// リーダーもしくは副リーダーから下げようとした結果の種類
        /// </summary>
        public enum RelegationRequestReturnKind
        {
            ApprovalOK = 1,
        }

        /// <summary>
        ///  追放しようとした結果の種類
        /// </summary>
        public enum KickRequestReturnKind
        {
            ApprovalOK = 1
        }

        /// <summary>
        /// ギルドの作成しようとした結果の種類
        /// </summary>
        public enum CreateRequestReturnKind
        {
            /// <summary>
            /// Matches the "1:OK 2:NG" documented on GuildCreateRequest.result.
            /// </summary>
            OK = 1,
            NG = 2,
        }

        /// <summary>
        /// 国コードを選択する画面の種類
        /// </summary>
        public enum ScreenCountryCodeChoosean
        {
            /// <summary>
            /// Three screens share the country-code choice, and the value tells which of them
            /// opened it.
            /// </summary>
            Guild_Search_View = 1,
            Guild_Make_View = 2,
            Guild_Edit_Dialog = 3,
        }

        /// <summary>
        ///クライアントとサーバーとの送信経路の種類
        /// </summary>
        public enum SendType
        {
            /// <summary>
            /// Only 1 and 2 are defined, so an int sendType left at 0 matches neither route.
            /// </summary>
            Photon = 1,   /// <summary>photon経由のもの</summary>
            Server = 2   /// <summary>サーバーとのやり取りのもの</summary>
        }

        /// <summary>
        ///加入タイプの種類
        /// </summary>
        public enum GuildType
        {
            Anyone = 1,               // 誰でも参加可能
            ApplicationRequired = 2,  // 申請承認
            NotParticipation = 3      // 不参加
        }

        /// <summary>
        ///加入タイプの種類
        /// </summary>
        public enum JoinType
        {
            /// <summary>
            /// JoinType repeats GuildType's numbers 1 to 3 with prefixed names. Casting through int
            /// therefore converts between them, for example GuildType.Anyone to
            /// JoinType.GuildAnyOne.
            /// </summary>
            GuildAnyOne = 1,
            GuildApplicationRequired = 2,
            GuildNotParticipation = 3
        }

        /// <summary>
        ///ギルド内役職
        /// </summary>
        public enum GuildRole
        {
            /// <summary>
            /// None = 0 is also the default of an int field, so a role field that was never set
            /// reads as no role. Leader has the lowest number and Members the highest.
            /// </summary>
            None = 0,
            Leader = 1,
            SubLeader = 2,
            Presbyterian = 3,
            Members = 4,
        }

        /// <summary>
        ///自分のステータス（自分がギルドのメンバーか申請中か）
        /// </summary>
        public enum GuildStatus
        {
            /// <summary>
            /// As with GuildRole, 0 means neither a member nor an applicant, and it is what an
            /// unset int status holds.
            /// </summary>
            None = 0,
            Join = 1,
            Petition = 2,   // 申請中
        }

        /// <summary>
        ///ギルドイベント中の状況
        /// </summary>
        public enum GuildTreasureState
        {
            /// <summary>
            /// The states run from 0 to 3 in time order, from before the event to after it. 0 is
            /// the enum default, which an unset GuildInviteParam.treasureState also holds.
            /// </summary>
            BeforeEvent = 0,           // イベント前
            BeforeEventCountDown = 1,  // カウントダウン
            InSession = 2,             // イベント中
            AfterEvent = 3,            // イベント後
        }

        /// <summary>
        /// timelineの更新口
        /// </summary>
        public enum TimeLineMode
        {
            Init = 1, // 初期化
            Older = 2,  // 下に追加
            Newer = 3,   // 上に追加
        }

        /// <summary>
        /// チャット時の表示の種類
        /// </summary>
        public enum TimeLineType
        {
            /// <summary>
            /// The numbers 9 and 10 are not assigned, so ChatLog and CardRequest start at 11.
            /// Checks by range must not treat the numbers as contiguous. Approval and Rejection are
            /// both documented as the answer to a join or withdrawal request.
            /// </summary>
            None = 0,
            Join = 1,                // 参加
            Withdrawal = 2,          // 離脱
            Kick = 3,                // 追放
            Approval = 4,            // 参加Joinorwith 申請に対する結果
            Rejection = 5,           // 参加Joinorwith 申請に対する結果
            Petition = 6,            // 参加申請
            PetitionPromotion = 7,   // 昇格申請
            PetitionRelegation = 8,  // 降格申請
            ChatLog = 11,             // チャットログ
            CardRequest = 12,            // カード依頼
        }

        /// <summary>
        ///招待結果の種類
        /// </summary>
        public enum InviteStatus
        {
            /// <summary>
            /// The same 1/2/3 numbering is listed for FriendMessageInfo.status.
            /// </summary>
            GUILD_INVITE_STATUS_INVITED = 1,     //招待
            GUILD_INVITE_STATUS_APPROVAL = 2,    //承認
            GUILD_INVITE_STATUS_REJECTION = 3,   //拒否
        }

        /// <summary>
        /// ギルド活動ポイントを増やす理由
        /// </summary>
        public enum ActionPointType
        {
            /// <summary>
            /// These are the reasons for adding guild activity points, which
            /// GuildActPointHistory.kind documents as its meaning. None = 0 matches a kind left
            /// unset. Wins and losses each get their own value, for both ordinary and league
            /// battles.
            /// </summary>
            None = 0,
            HabitatBalloonTap = 1,
            FoodFarmBalloonTap = 2,
            BreedCaveBalloonTap = 3,
            EvolutionBalloonTap = 4,
            NestBalloonTap = 5,
            BattleWin = 6,
            BattleLose = 7,
            LeagueWin = 8,
            LeagueLose = 9
        }

        /// <summary>
        /// This is a composite format string: string.Format(PhotonChatChannel, 42) gives
        /// "guild_42".
        /// </summary>
        public const string PhotonChatChannel = "guild_{0}";
    }

    /// <summary>
    /// 一覧で作る登録ギルドのプロフィール画面を作る際に使う変数
    /// このレイアウトを廃止し、個人チャットの親玉としてGuildBaseInfo導入
    /// </summary>
    public class GuildBaseInfoSearch
    {
        /// <summary>国コード</summary>
        public string localCountryCode { get; set; }

        /// <summary>最低人数</summary>
        public int memberMin { get; set; }

        /// <summary>最大人数</summary>
        public int memberMax { get; set; }

        /// <summary>最低NEC獲得数</summary>
        public int necPointMin { get; set; }

        /// <summary>検索時なし、それ以外はあり</summary>
        public bool  type { get; set; }

        /// <summary>検索用 ギルド名</summary>
        public string guildName { get; set; }

        /// <summary>検索用 ギルドタグ</summary>
        public string guildTag { get; set; }

    }

    /// <summary>ギルドプロフィール基本情報</summary>
    public class GuildBaseInfo
    {
        /// <summary>ギルドのID</summary>
        public int id{ get; set; }

        /// <summary>ギルド名</summary>
        public string name{ get; set; }

        /// <summary>獲得トロフィー数</summary>
        public int necTrophy{ get; set; }

        /// <summary>エンブレム</summary>
        public int coatArms{ get; set; }

        /// <summary>ギルド紹介文</summary>
        public string Introduction{ get; set; }

        /// <summary>承認タイプ</summary>
        public int type{ get; set; }

        /// <summary>国のコード</summary>
        public string localCountryCode{ get; set; }

        /// <summary>ギルド総トロフィー</summary>
        public int guildTotalTrophy{ get; set; }

        /// <summary>ギルドイベント獲得ポイント</summary>
        public int guildTreasurePoint{ get; set; }

        /// <summary>メンバーの数</summary>
        public int memberCount{ get; set; }

        /// <summary>ギルドタグ</summary>
        public string guildTag{ get; set; }

        /// <summary>ギルドのランク</summary>
        public int lastRanking{ get; set; }

        /// <summary>称号</summary>
        public int titleMark{ get; set; }

        /// <summary>
        /// The array is not created here, so it stays null until it is assigned. Its length is kept
        /// apart from memberCount, and nothing in this class ties the two together.
        /// </summary>
        public GuildMemberInfo[]members{ get;set;}
    }

    /// <summary>ギルド情報</summary>
    public class GuildMemberInfo
    {
        /// <summary>ユーザーのID</summary>
        public int uid {get;set;}
	
        /// <summary>名前</summary>
        public string name {get;set;}
	
        /// <summary>ギルド 内役職</summary>
        public int role {get;set;}
	
        /// <summary>申請の可否</summary>
        public int status {get;set;}

        /// <summary>申請・承認された日時</summary>
        public DateTime approvalDateTime {get;set;}

        /// <summary>リーグポイント</summary>
        public int trophyPoint {get;set;}

        /// <summary>称号</summary>
        public int titleMark {get;set;}

        /// <summary>レベル</summary>
        public int playerLv {get;set;}
	
        /// <summary>ギルド活動ポイントの過去三ヶ月の合算</summary>
        public int donation {get;set;}

        /// <summary>最高レベル</summary>
        public int dragonMasId {get;set;}

        /// <summary>最高レベル経験値</summary>
        public int dragonExp {get;set;}
		
		/// <summary>
		/// actionPoint and treasurePoint have no stated period, unlike donation, which is
		/// documented as a three-month sum. Both default to 0.
		/// </summary>
		public int actionPoint{get;set;}
		public int treasurePoint{get;set;}
        
    }

    /// <summary>
    /// 国のコードとその中身
    /// </summary>
    public class ContryCodeInfos
    {
        /// <summary>国の名前</summary>
        public string Name{get;set;}

        /// <summary>国のコード</summary>
        public string Code{get;set;}
    }

    /// <summary>
    /// ギルドユーザー詳細 
    /// </summary>
    public class GuildUserDetailInfo
    {
        /// <summary>ユーザーのID</summary>
        public int uid{get;set;}

        /// <summary>ユーザー名</summary>
        public string name{get;set;}

        /// <summary>リーグポイント</summary>
        public int trophy{get;set;}

        /// <summary>ランキング順位</summary>
        /// <remarks>リーグ順位を使用することにしました（変数名は過去の遺産）</remarks>
        public int leagueRanking{get;set;}

        /// <summary>レベル</summary>
        public int level{get;set;}

        /// <summary>最高レベルのドラゴンの種別ID</summary>
        public int dragonMasId{get;set;}

        /// <summary>最高レベルのドラゴンのexp</summary>
        public int dragonExp{get;set;}

        /// <summary>
        /// Each element pairs a dragon master ID with its exp. The array is null until it is
        /// assigned.
        /// </summary>
        public UserDragonInfo []battleMemberData {get;set;}

        /// <summary>ギルド内役職</summary>
        public int role{get;set;}

        /// <summary>参加ギルドID</summary>
        public int guildIdNow{get;set;}

        /// <summary>ギルド名</summary>
        public string guildName{get;set;}

        /// <summary>ギルド エンブレム</summary>
        public int coatArms{get;set;}

        /// <summary>リーグタイプ</summary>
        /// <remarks>処理を見る限りでは、リーグタイプの間違い</remarks>
        public int leagueClassId{get;set;}

        /// <summary>リーグ名</summary>
        public string leagueName{get;set;}

        /// <summary>総勝利数</summary>
        public int totalWinCount{get;set;}

        /// <summary>ランキングを象徴するマーク</summary>
        public int titleMark{get;set;}

        /// <summary>最高獲得リーグポイント</summary>
        public int maxTotalPoint{get;set;}

        /// <summary>さいこうちーど</summary>
        public int maxLeagueClassId{get;set;}

        /// <summary>最高リーグ名</summary>
        public string maxLeagueName{get;set;}

        /// <summary>所持龍数</summary>
        public int dragonCount{get;set;}

        /// <summary>前週1位スコア</summary>
        public int beforeTopPlayerRanking	{get;set;}
        /// <summary>前週リーグ順位</summary>
        public int beforeLeagueRanking	{get;set;}
        /// <summary>前週棚に上げたリーグポイント</summary>
        public int beforeTotalPoint	{get;set;}
        /// <summary>前週参加したリーグタイプ</summary>
        public int beforeLeagueClassId	{get;set;}
        
    }

    /// <summary>
    /// 自分のギルドメンバー情報
    /// </summary>
    public class UserDragonInfo
    {
        /// <summary>最も高いレベルのドラゴンID</summary>
        public int dragonMasId{get;set;}

        /// <summary>最もたかいレベルのドラゴンのexp</summary>
        public int dragonExp{get;set;}
    }

    /// <summary>
    /// タイムラインでやり取りするデータ
    /// </summary>
    public class GuildTimeLine
    {
        /// <summary>タイムライン固有のid</summary>
        public int id{get;set;}

        /// <summary>相手のID</summary>
        public int uid{get;set;}

        /// <summary>中身</summary>
        public GuildTimeLineData timeLineData{get;set;}
    }

    /// <summary>
    /// タイムラインの中身
    /// </summary>
    public class GuildTimeLineData
    {
        /// <summary>表示するデータの経路</summary>
        public int sendType{get;set;}

        /// <summary>表示するデータの種類</summary>
        public int timeLineType{get;set;}

        /// <summary>対象者の名前</summary>
        public string targetName{get;set;}

        /// <summary>表示するデータがChatLogのとき表示した言葉</summary>
        public string optionName{get;set;}

        /// <summary>対象者の役職</summary>
        /// <remarks>displayTypeが参加リクエストの際、表示させる申請者の役職名</remarks>
        public int role{get;set;}

        /// <summary>データを表示した時間</summary>
        public DateTime actDateTime{get;set;}

        /// <summary>表示するデータの内容</summary>
        public string message{get;set;}
    }

    /// <summary>
    /// ギルドの作成の結果
    /// </summary>
    public class GuildCreateRequest
    {
        /// <summary>作成の結果、ReturnKindと同じ (1:OK 2:NG)</summary>
        public int result{get;set;}
    }

    /// <summary>
    /// ギルドの編集時に扱う変数
    /// </summary>
    public class EditGuildSetting
    {
        /// <summary>最後に更新したuid</summary>
        /// <remarks>名前の通り実際は更新しているのはサーバー側で</remarks>
        public int editted_by{get;set;}

        /// <summary>作成中のギルド設定</summary>
        public GuildBaseInfo guild_info{get;set;}
    }

    /// <summary>
    /// ギルドの参加の申請
    /// </summary>
    public class GuildJoinRequest
    {
        /// <summary>タイムラインの生成に必要なデータ</summary>
        public int datas{get;set;}
    }

    /// <summary>
    /// ギルドの参加の承認結果
    /// </summary>
    public class GuildJoinApproval
    {
        /// <summary>結果 1:OK</summary>
        public int result{get;set;}

        /// <summary>申請者の名前</summary>
        public string targetName{get;set;}
    }

    /// <summary>
    /// ギルドの離脱申請の結果
    /// </summary>
    public class GuildLeaveRequest
    {
        /// <summary>結果 JoinOrWithdrawalRequestReturnKindと同じ (1:OK 2:申請中（承認待ち） 3:NG)</summary>
        public int datas{get;set;}
    }

    /// <summary>
    /// ギルドマークを作成する際に使うもの
    /// </summary>
    public class MarkIconInfo
    {
        /// <summary>ギルドマークの名前安定化のためつけた</summary>
        public string MarkName { get; set; }

        /// <summary>アトラス内のパス</summary>
        public string url { get; set; }
    }

    /// <summary>
    /// ギルドの昇格および降格申請の結果
    /// </summary>
    public class GuildPromotionRequest
    {
        /// <summary>結果 (1:OK)</summary>
        public int result{get;set;}

        /// <summary>昇格者の名前</summary>
        public string targetName{get;set;}
    }

    /// <summary>
    /// メンバーを追放する際の結果
    /// </summary>
    public class GuildKickRequest
    {
        /// <summary>結果 (1:OK)</summary> 
        public int result{get;set;}

        /// <summary>申請者の名前</summary>
        public string targetName{get;set;}
    }

    /// <summary>
    /// ギルドから友達に対して招待する申請
    /// </summary>
    public class GuildInviteRequest
    {
        /// <summary>結果 InviteRequestReturnKindと同じ (1:OK 2:MAXメンバー 3:ギルド未加入)</summary>
        public int datas{get;set;}
    }

    /// <summary>
    /// ギルドから友達に対して招待する申請を承認する
    /// 天下統一が終了した場合表示を変える為追加
    /// </summary>
    public class GuildInviteApprovalRequest
    {
        /// <summary>結果 InviteRequestReturnKindと同じ (1:OK 2:MAXメンバー 3:ギルド未加入)</summary>
        public int datas{get;set;}
    }

    /// <summary>
    /// ギルドランキングの表示
    /// </summary>
    public class GuildTopRankInfo
    {
        /// <summary>ギルド固有のID</summary>
        public int guildId { get; set; }

        /// <summary>ランキング順位</summary>
        public int ranking { get; set; }

        /// <summary>ギルド名</summary>
        public string name { get; set; }

        /// <summary>ギルの合計トロフィ数</summary>
        public int totalPoint { get; set; }

        /// <summary>ギルド エンブレム画像のID</summary>
        public int coatArms { get; set; }

        /// <summary>メンバー数</summary>
        public int memberCount { get; set; }

        /// <summary>前週順位</summary>
        public int lastRanking { get; set; }

        /// <summary>ランキングを象徴するマーク</summary>
        public int titleMark { get; set; }
    }

    /// <summary>
    /// 招待状の内容を確認するメッセージボックスの中身
    /// </summary>
    public class FriendMessageInfo
    {
        /// <summary>招待ID 招待と結果と同じ</summary>
        public int id { get; set; }

        /// <summary>友達のID</summary>
        public int friendId { get; set; }

        /// <summary>友達の名前</summary>
        public string friendName { get; set; }

        /// <summary>ギルドID</summary>
        public int guildId { get; set; }

        /// <summary>ギルド名</summary>
        public string guildName { get; set; }

        /// <summary>ギルド エンプレム</summary>
        public int coatArms { get; set; }

        /// <summary>状態 招待結果と同じ (1:招待 2:承認 3:拒否)</summary>
        public int status { get; set; }

        /// <summary>コメント（使用しないかも）</summary>
        public string petitionMessage { get; set; }

        /// <summary>招待した時間</summary>
        public DateTime petitionDateTime { get; set; }
    }

    /// <summary>
    /// ギルド招待IDの結果
    /// </summary>
    public class GuildInviteParam
    {
        /// <summary>
        /// Unlike the other classes, this one uses public fields rather than properties and holds a
        /// Unity GameObject reference alongside its data.
        /// </summary>
        public UnityEngine.GameObject           root;
        /// <summary>
        /// When it is not set, this field holds BeforeEvent, the value 0.
        /// </summary>
        public GuildSettingParam.GuildTreasureState treasureState;

        /// <summary>
        /// guildBaseInfo and info are null until they are assigned. FriendMessageInfo.id is
        /// documented as the invitation ID.
        /// </summary>
        public GuildBaseInfo		guildBaseInfo;
        public FriendMessageInfo	info;
    }

    /// <summary>
    /// Holds a record id and two timestamps. DateTime properties that are never assigned read as
    /// DateTime.MinValue.
    /// </summary>
    public class GuildTimeLineUpdateData
    {
        public int id { get; set; }
        public DateTime timeLineUpdate { get; set; }
        public DateTime timeLineAdminUpdate { get; set; }
    }

    /// <summary>
    /// ギルドイベントのデータ
    /// </summary>
    public class GuildTreasureInfo
    {
        /// <summary>ギルドID</summary>
        public int guildId { get; set; }

        /// <summary>ギルド獲得ポイント</summary>
        public int guildTreasurePoint { get; set; }

        /// <summary>ユーザー獲得ポイント</summary>
        public int userTreasurePoint { get; set; }

        /// <summary>対象日</summary>
        public DateTime approvalDateTime { get; set; }
    }

    /// <summary>
    /// ギルドイベントの最終結果
    /// </summary>
    public class GuildTreasureResultData
    {
        /// <summary>イベントID</summary>
        public int treasureId { get; set; }

        /// <summary>現在レベル</summary>
        public int currentLevel { get; set; }

        /// <summary>最大レベル</summary>
        public int maxLevel { get; set; }

        /// <summary>現在ポイント</summary>
        public int currentPoint { get; set; }

        /// <summary>次のレベルに必要なポイント</summary>
        public int necPoint { get; set; }

        /// <summary>進捗</summary>
        public float progress { get; set; }

        /// <summary>
        /// Sets every property back to zero, the same state a new instance starts in, so one object
        /// can be reused for another result.
        /// </summary>
        public void Init() {
            treasureId = 0;
            currentLevel = 0;
            maxLevel = 0;
            currentPoint = 0;
            necPoint = 0;
            progress = 0.0f;
        }
    }

    /// <summary>
    /// ギルド活動ポイントの履歴
    /// </summary>
    public class GuildActPointHistory {

        /// <summary>履歴固有のID</summary>
        public int no { get; set; }

        /// <summary>活動ポイントを増やした理由</summary>
        public int kind { get; set; }

        /// <summary>変更したドラゴン等固有のID</summary>
        public int masterId { get; set; }

        /// <summary>ポイント</summary>
        public int point { get; set; }

        /// <summary>活動ポイントを増やしたのがギルド戦のとき所属マッチID</summary>
        public int guildMatchID { get; set; }

        /// <summary>活動ポイントを増やしたのがリーグ戦のとき所属マッチID</summary>
        public int leagueMatchID { get; set; }

        /// <summary>どの日時か</summary>
        public DateTime actTime { get; set; }

        /// <summary>
        /// overlapCode is the only string among the history fields and is null until it is set.
        /// </summary>
        public string overlapCode { get; set; }
    }
}

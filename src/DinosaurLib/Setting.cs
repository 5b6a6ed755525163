/*
 * Holds game-wide constants: server base paths, retry counts and combination odds settings, plus
 * two mode flags read through static methods. The API paths are static readonly strings, so
 * DINOSAUR_API_PATH can come from an environment variable at startup. The asset bundle paths are
 * compile-time constants fixed in the build.
 */
using UnityEngine;

namespace DinosaurLib
{
    /// <summary>
    /// 設定
    /// </summary>
    public class Setting
    {
        /// <summary>
        /// Static field initializers run in textual order, so this field must stay above every
        /// field that appends to it; the fallback ends in a slash so each appended segment forms a
        /// path.
        /// </summary>
        public static readonly string DINOSAUR_API_PATH = System.Environment.GetEnvironmentVariable("DINOSAUR_API_PATH") ?? "https://api.example/dinosaurPuzzleApi/";
        public const string WIKI_PAGE = "http://wiki.example/";
        public const string GCM_PROJECT_NUMBER = "YOUR_GCM_PROJECT_NUMBER";

        /// <summary>
        /// Every endpoint path is built on DINOSAUR_API_PATH (the environment variable of that name,
        /// else its default), so changing that one setting moves all of them.
        /// </summary>
        public static readonly string DINOSAUR_API_HTTP_PATH = DINOSAUR_API_PATH + "HttpRequests/";
        public static readonly string DINOSAUR_API_MASTERDATA_PATH = DINOSAUR_API_PATH + "HttpRequestsMasterdata/";
        public static readonly string DINOSAUR_API_PLAYER_DATA_PATH = DINOSAUR_API_PATH + "HttpRequestsPlayerdata/";
        public static readonly string DINOSAUR_API_AUTHENTICATION_PATH = DINOSAUR_API_PATH + "HttpRequestsGameAuthentication/";
        public static readonly string DINOSAUR_API_FRIEND_PATH = DINOSAUR_API_PATH + "HttpRequestsFriend/";
        public static readonly string DINOSAUR_API_GAME_HELP_PATH = DINOSAUR_API_PATH + "GameHelps/";

		/// <summary>
		/// {0}, {1} and {2} are string.Format placeholders, and string.Format inserts values as
		/// given, so receipt data or signatures bound for the query string need URL-encoding first.
		/// </summary>
		public static readonly string DINOSAUR_API_IOS_PURCHASE_PATH = DINOSAUR_API_PATH + "HttpRequestsPayment/iosItunesVerifyReceipt/{0}/?receiptData={1}&productId={2}";
        public static readonly string DINOSAUR_API_ANDROID_PURCHASE_PATH = DINOSAUR_API_PATH + "HttpRequestsPayment/androidVerifyReceipt/{0}/?signed_data={1}&signature={2}";

        public static readonly string DINOSAUR_API_GUILD_DATA_PATH = DINOSAUR_API_PATH + "HttpRequestsGuild/";

        /// AssetBundleサーバパス(BASE)
        public const string ASSETBUNDLE_SERVER_PATH_BASE = "https://assets.example/dinosaurAssetBundles/";

        /// AssetBundleサーバパス(Android)
        public const string ASSETBUNDLE_SERVER_PATH = ASSETBUNDLE_SERVER_PATH_BASE + "Android/";

        /// ディノサーバアクセスのリトライ回数
        public const int DINOSAUR_ACCESS_RETRY_CNT = 3;

        /// HTTPリクエスト リトライ回数
        public const int HTTP_REQUEST_RETRY_CNT = 4;

        /// ディノサーバアクセスのリトライ時のスリープ時間
        public const int DINOSAUR_ACCESS_RETRY_SLEEP_TIME = 5;

        ///	合体時の生成限界回数
        public const int COMBINATION_DINOSAUR_RETRY = 1000;

        ///	合体時の確率計算用マスターID（常に1固定）
        public const int COMBINATION_DINOSAUR_MAS_ID = 1;

        ///	合体時の確率の合計値
        public const int COMBINATION_ODDS_MAX = 100;

        ///	属性カテゴリー:魔獣
        public const int DINO_ATTRIBUTE_BEAST = 1;

        /// <summary>
		/// 本番判別フラグ
		/// </summary>
		public static bool IsProd()
		{
			bool isProd = false;

			isProd = true;
			return isProd;
		}

		/// <summary>
		/// 管理人モード判別フラグ
		/// </summary>
		public static bool IsAdminMode()
		{
			bool isAdmin = false;

			return isAdmin;
		}

    }
}

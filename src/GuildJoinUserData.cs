/*
 * Shows one player row in guild member search results. Initialize keeps the SearchUserData and
 * fills the name, league badge and trophy count. Any of the row's info buttons opens the player
 * detail dialog through GuildRoom, using the stored uid and guild id.
 */
using UnityEngine;
using DinosaurLib;

/// <summary>
/// ギルド加入者検索結果
/// </summary>
public class GuildJoinUserData : MonoBehaviour
{
    [SerializeField]
    private UILabel userNameLabel; //プレイヤー名

    [SerializeField]
    private UISprite leagueBadge; //リーグバッジ

    [SerializeField]
    private UILabel trophyCountLabel; //トロフィー枚数

    //初期化データ
    private SearchUserData initData;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize(SearchUserData data)
    {
        //初期化データ格納
        this.initData = data;

        //プレイヤー名設定
        userNameLabel.text = data.searchedPlayerName;

        //リーグバッジ設定
        leagueBadge.spriteName = string.Format(GuildUserInfoDetailDialog.BELONG_LEAGUE_SPRITE_NAME, data.searchedPlayerLeagueClass);

        //トロフィー枚数設定
        trophyCountLabel.text = data.searchedPlayerTrophyCount.ToString();
    }

    /// <summary>
    /// 各コンポーネントからのイベントに対して適切な処理を行う
    /// </summary>
    private void ButtonMessageReceiver(string buttonName)
    {
        switch (buttonName)
        {
            // All three button names lead to the same detail view.
            case "PlayerInfoButton":
            case "PlayerInfoButtonMini":
            case "InfoBtn":
                this.DisplayPlayerInfo();
                break;
        }
    }

    /// <summary>
    /// ユーザー情報表示
    /// </summary>
    private void DisplayPlayerInfo()
    {
		// initData comes from Initialize, so a click before Initialize has run would read a null
		// reference.
		GuildRoom.GetGUI().SetGuildUserInfoDetailDialog(gameObject, initData.searchedPlayerUid, initData.currentPlayerGuildId, (int)GuildSettingParam.GuildViewType.Info, true);
    }

    #region データ定義部
    //ギルド加入者検索データクラス
    public class SearchUserData
    {
        //プレイヤー名
        public string searchedPlayerName;

        //リーグクラス
        public int searchedPlayerLeagueClass;

        //トロフィー枚数
        public int searchedPlayerTrophyCount;

        //ユーザーUID
        public int searchedPlayerUid;

        //現在のプレイヤーのギルドID
        public int currentPlayerGuildId;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SearchUserData()
        {
            // The defaults keep the labels filled before real search data is assigned.
            this.searchedPlayerName = string.Empty;
            // The league class defaults to 1, not 0, so the badge sprite name is built with 1.
            this.searchedPlayerLeagueClass = 1;
            this.searchedPlayerTrophyCount = 0;
            this.searchedPlayerUid = 0;
            this.currentPlayerGuildId = 0;
        }
    }
    #endregion
}

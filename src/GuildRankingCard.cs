/*
 * Fills one ranking row from a GuildTopRankInfo and reports taps back to its owner. Initalize
 * stores the data, rank change, position and callback, and then SetData sets the background, rank
 * icon, badge, member count, points, rank change marker and title mark. SetData sets visibility,
 * sprites and layout anew on each call, so a card reused by the list does not carry over the
 * previous guild's look.
 */
using UnityEngine;
using DinosaurLib;

public class GuildRankingCard : MonoBehaviour
{
    #region Constant
    public const string PB_PATH = "Prefab/Guild/GuildRankingCard";

    /// <summary>
    /// Text shown instead of a number for a guild that is new to the ranking.
    /// </summary>
    private const string RANK_IN = "NEW";

    public	enum	Rank{
		None = 0,
		/// <summary>
		/// Matches the 1000 that GuildRanking.GetDiffRank returns for a guild absent from the
		/// previous snapshot.
		/// </summary>
		RankIn = 1000,
	};
	#endregion

    #region MEMBER
	private GuildTopRankInfo _clanRankingInfo;
	private int _userGuildId;
	private int _index;
	private int _diffRank;
	private System.Action<GuildTopRankInfo> _callback;

    [SerializeField]
    private UISprite _cardBg;
    [SerializeField]
    private UISprite _rankStar;
    [SerializeField]
    private UISprite _badgeIcon;
    [SerializeField]
    private UISprite _fluctIcon;
    [SerializeField]
    private UISprite _titleMark;
    [SerializeField]
    private UILabel _rank;
    [SerializeField]
    private UILabel _nickName;
    [SerializeField]
    private UILabel _member;
    [SerializeField]
    private UILabel _point;
    [SerializeField]
    private UILabel _fluctPoint;

    /// <summary>
    /// Captured in Awake so SetData can undo the title-mark shift when a card is reused.
    /// </summary>
    private Vector3 _nickNameOriginPos;
    private int _nickNameOriginWidth;
    #endregion

    #region UNITY_CALLBACK
    private void Awake()
    {
        this._nickNameOriginPos = _nickName.transform.localPosition;
        this._nickNameOriginWidth = _nickName.GetComponent<UIWidget>().width;
    }
    #endregion


    #region PUBLIC_METHOD
    public void Initalize(GuildTopRankInfo clanRankingInfo, int userGuildId, int diffRank, int index, System.Action<GuildTopRankInfo> callback)
	{
		_clanRankingInfo = clanRankingInfo;
		_userGuildId = userGuildId;
		_index = index;
		_diffRank = diffRank;
		_callback = callback;
		SetData();
	}
	#endregion

	#region PRIVATE_METHOD
	//---------------------------------------------
	private void SetData()
	{
		// The player's own guild gets the highlight, and other rows alternate, with odd indices
		// grey and even ones white: index 0 is white and index 1 is grey.
		if (_userGuildId == _clanRankingInfo.guildId)
		{
			_cardBg.color = new Color32(212, 255, 156, 255);
		}
		else if ((_index + 1) % 2 == 0)
		{
			_cardBg.color	= new Color32(228, 228, 228, 255);
		}
		else
		{
			_cardBg.color	= new Color32(255, 255, 255, 255);
		}

		int ranking = _clanRankingInfo.ranking;
		_rank.text = ranking.ToString();
        // Ranks 1 to 3 show a rank sprite with white text, while other ranks hide it and use dark
        // text.
        if (ranking == 1)
		{
			_rankStar.gameObject.SetActive(true);
            _rankStar.spriteName = "Icon_Clan_Clan_RankingIcon1";
            _rank.color = new Color32(255, 255, 255, 255);
		}
        else if (ranking == 2)
		{
			_rankStar.gameObject.SetActive(true);
			_rankStar.spriteName = "Icon_Clan_Clan_RankingIcon2";
            _rank.color = new Color32(255, 255, 255, 255);
        }
        else if (ranking == 3)
		{
			_rankStar.gameObject.SetActive(true);
			_rankStar.spriteName = "Icon_Clan_Clan_RankingIcon3";
            _rank.color = new Color32(255, 255, 255, 255);
        }
		else
		{
			_rankStar.gameObject.SetActive(false);
			_rank.color = new Color32(72, 72, 72, 255);
		}

        // The badge sprite name is padded with zeros, e.g. coatArms 7 gives
        // Icon_Clan_Clan_Badge007.
        _badgeIcon.spriteName = string.Format("Icon_Clan_Clan_Badge{0:d3}", _clanRankingInfo.coatArms);
        _nickName.text = _clanRankingInfo.name;
        // Member count is shown over a fixed 10.
        _member.text = string.Format("{0}/{1}", _clanRankingInfo.memberCount, 10);
        _point.text = _clanRankingInfo.totalPoint.ToString();

		// RankIn is tested first because 1000 is also positive. A rise shows green with the
		// number, a fall shows red with its absolute value (-2 shows 2), and zero hides the
		// number.
		if (_diffRank == (int)Rank.RankIn)
		{
            _fluctIcon.spriteName = "Icon_Clan_Rnk_RankChange1";
            _fluctPoint.color = new Color32(62, 150, 15, 255);
            _fluctPoint.text = RANK_IN;
            _fluctPoint.enabled = true;
        }
        else if(0 < _diffRank)
        {
			_fluctIcon.spriteName = "Icon_Clan_Rnk_RankChange1";
            _fluctPoint.color = new Color32(62, 150, 15, 255);
            _fluctPoint.text = _diffRank.ToString();
            _fluctPoint.enabled = true;
        }
        else if(0 > _diffRank)
        {
            _fluctIcon.spriteName = "Icon_Clan_Rnk_RankChange2";
			_fluctPoint.color = new Color32(205, 43, 10, 255);
            _fluctPoint.text = (_diffRank * -1).ToString();
            _fluctPoint.enabled = true;
        }
        else
        {
			_fluctIcon.spriteName = "Icon_Clan_Rnk_RankChange3";
			_fluctPoint.enabled = false;
        }
		
		this._titleMark.gameObject.SetActive(false);
		int titleMark = this._clanRankingInfo.titleMark;
		// Title marks 1 to 3 shift the name 48 units right and narrow it by 48, while any other
		// value restores the original position and width.
		if(1 <= titleMark && titleMark <= 3) {
			this._titleMark.gameObject.SetActive(true);
			this._titleMark.spriteName = string.Format("Icon_Clan_Clan_TitleClan{0}", titleMark);
			this._nickName.transform.localPosition = new Vector3(this._nickNameOriginPos.x + 48, this._nickNameOriginPos.y, this._nickNameOriginPos.z);
			UIWidget widget = this._nickName.GetComponent<UIWidget>();
			widget.width = this._nickNameOriginWidth - 48;
		}
		else {
			this._titleMark.gameObject.SetActive(false);
			this._nickName.transform.localPosition = this._nickNameOriginPos;
			UIWidget widget = this._nickName.GetComponent<UIWidget>();
			widget.width = this._nickNameOriginWidth;
		}
    }

    //--------------------------------------
    void ButtonMessageReceiver(string val)
	{
		// Taps are ignored while a dialog is busy; otherwise the row's info goes to the callback
		// if one is set.
		if (Dialog.BusyDialog()){
			return;
		}
		
		if(_callback != null){
			_callback(_clanRankingInfo);
		}
	}
    #endregion
}

/*
 * Fills one ranking row. Initalize stores the guild data, its index and its rank change, then
 * SetData sets every visual: background tint, top-three rank icon, badge, name, member and point
 * text, change arrow and title mark. Awake records the name label's position and width so SetData
 * can restore them when a reused card gets a guild without a title mark.
 */
using UnityEngine;

using GuildTopRankInfo = DinosaurLib.GuildTopRankInfo;

public class ClanRankingCard : MonoBehaviour {
	
	/// <summary>
	/// RankIn matches the 1000 that ClanRanking.GetDiffRank returns for a guild that is new to the
	/// snapshot.
	/// </summary>
	public enum Rank {
		None = 0,
		RankIn = 1000
	}
	
	public const string PB_PATH = "Prefab/Dialog/ClanRankingCard";
	
	private GameObject _root;
	
	private GuildTopRankInfo _clanRankingInfo;
	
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

	private int _userGuildId;
	private int _diffRank;
	private int _index;

	private Vector3		_nickNameOriginPos;
	private int			_nickNameOriginWidth;

	private const string RANK_IN = "1";

	private void Awake()
	{
		_nickNameOriginPos = _nickName.transform.localPosition;
		_nickNameOriginWidth = _nickName.GetComponent<UIWidget>().width;
	}
	
	public void Initalize(GuildTopRankInfo clanRankingInfo, int userGuildId, int diffRank, int index, GameObject root){
		_root = root;
		_clanRankingInfo = clanRankingInfo;
		_userGuildId = userGuildId;
		_index = index;
		_diffRank = diffRank;

		SetData();
	}

	private void SetData(){
		// The player's own guild gets a highlight. Other rows alternate, so indexes 1, 3 and 5 are
		// gray while 0, 2 and 4 are white.
		if(_userGuildId == _clanRankingInfo.guildId) {
			_cardBg.color = new Color32(212, 255, 156, 255);
		} else {
			if ((_index + 1) % 2 == 0) {
				_cardBg.color = new Color32(228, 228, 228, 255);
			} else {
				_cardBg.color = new Color32(255, 255, 255, 255);
			}
		}
		
		int rank = _clanRankingInfo.ranking;
		_rank.text = rank.ToString();
		// Ranks 1 to 3 get an icon and white text; all other ranks hide the icon.
		if(rank == 1) {
			_rankStar.gameObject.SetActive(true);
			_rankStar.spriteName = "Icon_Clan_Clan_RankingIcon1";
			_rank.color = new Color32(255, 255, 255, 255);
		} else if(rank == 2) {
			_rankStar.gameObject.SetActive(true);
			_rankStar.spriteName = "Icon_Clan_Clan_RankingIcon2";
			_rank.color = new Color32(255, 255, 255, 255);
		} else if(rank == 3) {
			_rankStar.gameObject.SetActive(true);
			_rankStar.spriteName = "Icon_Clan_Clan_RankingIcon3";
			_rank.color = new Color32(255, 255, 255, 255);
		} else {
			_rankStar.gameObject.SetActive(false);
			_rank.color = new Color32(72, 72, 72, 255);
		}
			
		_badgeIcon.spriteName = string.Format("Icon_Clan_Clan_Badge{0:d3}", _clanRankingInfo.coatArms);
		_nickName.text = _clanRankingInfo.name;
		_member.text = string.Format("{0}/{1}", 
						  _clanRankingInfo.memberCount, 
						  10);
		_point.text = _clanRankingInfo.totalPoint.ToString();
		
		// RankIn shows the up arrow with the text "1" instead of 1000. A positive change shows
		// green with the count, and a negative one shows red with its absolute value, so -2 shows
		// 2. Zero hides the number.
		if(_diffRank == (int)Rank.RankIn) {
			_fluctIcon.spriteName = "Icon_Clan_Rnk_RankChange1";
			_fluctPoint.color = new Color32(62, 150, 15, 255);
			_fluctPoint.text = RANK_IN;
			_fluctPoint.enabled = true;
		} else if(0 < _diffRank) {
			_fluctIcon.spriteName = "Icon_Clan_Rnk_RankChange1";
			_fluctPoint.color = new Color32(62, 150, 15, 255);
			_fluctPoint.text = _diffRank.ToString();
			_fluctPoint.enabled = true;
		} else if(0 > _diffRank) {
			_fluctIcon.spriteName = "Icon_Clan_Rnk_RankChange2";
			_fluctPoint.color = new Color32(205, 43, 10, 255);	// myoji_red
			_fluctPoint.text = (_diffRank*-1).ToString();
			_fluctPoint.enabled = true;
		} else {
			_fluctIcon.spriteName = "Icon_Clan_Rnk_RankChange3";
			_fluctPoint.enabled = false;
		}
		
		// 大会マーク
		_titleMark.gameObject.SetActive(false);

		int type;
		type = _clanRankingInfo.titleMark;

		// A title mark in the inclusive range from Gold to Bronze is shown, and the name moves 48
		// units right and narrows by 48 to make room. Other values restore the recorded layout.
		if( (type >= (int)GuildBase.TitleMark.Gold) && (type <= (int)GuildBase.TitleMark.Bronze) )
		{
			_titleMark.gameObject.SetActive(true);
			_titleMark.spriteName = string.Format("Icon_Clan_Clan_TitleClan{0}", type);		

			_nickName.transform.localPosition = new Vector3(_nickNameOriginPos.x + 48f, _nickNameOriginPos.y, _nickNameOriginPos.z);
			var _nickNameWidget = _nickName.GetComponent<UIWidget>();
			_nickNameWidget.width = _nickNameOriginWidth - 48;
		}
		else
		{
			_titleMark.gameObject.SetActive(false);
			_nickName.transform.localPosition = _nickNameOriginPos;
			var _nickNameWidget = _nickName.GetComponent<UIWidget>();
			_nickNameWidget.width = _nickNameOriginWidth;
		}
	}
}

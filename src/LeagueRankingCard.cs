/*
 * Fills one row of the league ranking from a player's arena battle data. The row shows a
 * background tint, the rank number with a star for the top three, the leader dragon's frame and
 * icon, the level, name and points. It also shows the rank change and an optional title mark.
 * Initalize stores the data and picks SetDataMyLeague or SetDataTopPlayers by isMyLeague. Both
 * paths apply the same display rules.
 */
using UnityEngine;

public class LeagueRankingCard : MonoBehaviour {
	public enum Rank{
		None = 0,
		/// <summary>
		/// Sentinel diffRank value that is shown as "NEW" instead of a number.
		/// </summary>
		RankIn	= 1000,
	}

	public const string PB_PATH = "Prefab/Dialog/LeagueRankingCard";
	private GameObject _root;
	private const string RANK_IN = "NEW";
	/// <summary>
	/// X offset added to the nickname label's local position when a title mark is shown.
	/// </summary>
	private const float DIFF_POS_TITLE_MARK = 44f;
	private ArenaBattle.DinoArenaBattleData _battleData;
	private int _index;
	private int _diffRank;

	[SerializeField] private UISprite	_cardBg;
	[SerializeField] private UISprite	_rankStar;
	[SerializeField] private UISprite	_charaFrame;
	[SerializeField] private UISprite	_charaIcon;
	[SerializeField] private UISprite	_fluctIcon;
	[SerializeField] private UISprite	_titleMark;

	[SerializeField] private UILabel	_rank;
	[SerializeField] private UILabel	_level;
	[SerializeField] private UILabel	_nickName;
	[SerializeField] private UILabel	_point;
	[SerializeField] private UILabel	_fluctPoint;

	/// <summary>
	/// index is the zero-based row position and only drives the alternating background. For
	/// diffRank, 1000 shows "NEW", a positive value shows green, a negative value shows red as its
	/// magnitude, and zero hides the number.
	/// </summary>
	public void Initalize(ArenaBattle.DinoArenaBattleData battleData, int diffRank, int index,GameObject root, bool isMyLeague) {
		_root = root;
		_battleData = battleData;
		_index = index;
		_diffRank = diffRank;

		if (isMyLeague) {
			SetDataMyLeague();
		} else {
			SetDataTopPlayers();
		}
	}

	private void SetDataMyLeague(){
		// 自身のカードか、指定があったらカラーを付ける
		if(AccountManager.GetStoragePlayerId() == _battleData.uid){
			_cardBg.color = new Color32(212, 255, 156, 255);
		}else if((_index + 1) % 2 == 0){
			_cardBg.color = new Color32(228, 228, 228, 255);
		}else{
		}
		
		// ランク
		int rank = _battleData.leagueRanking;
		_rank.text = rank.ToString();
		// Ranks 1 to 3 get a star sprite; any other rank hides the star and darkens the number.
		if(rank == 1){
			_rankStar.spriteName = "Icon_Battle_Arn_RankingIcon1";
		}else if(rank == 2){
			_rankStar.spriteName = "Icon_Battle_Arn_RankingIcon2";
		}else if(rank == 3){
			_rankStar.spriteName = "Icon_Battle_Arn_RankingIcon3";
		}else{
			_rankStar.gameObject.SetActive(false);
			_rank.color = new Color32(72, 72, 72, 255);
		}
		
		// キャラ
		int dragonId = 0;
		Dinosaur.Generation generation = Dinosaur.Generation.GENERATION_1ST;
		// The first leader found supplies the icon, and its generation comes from its experience.
		// With no leader, dragonId falls back to 1 with the first generation.
		foreach(ArenaBattle.DragonInfo info in _battleData.dragonInfo){
			if(info.leader){
				dragonId = info.dragonMasId;
				generation = Dinosaur.CalcGenerationFromExp(info.dragonExp);
				break;
			}
		}
		if(dragonId == 0){
			dragonId = 1;
		}
		_charaFrame.spriteName = Dinosaur.AttributeIconName(Dinosaur.GetAttributeId(dragonId), Dinosaur.AttributeIconStatus.Thumbnail);
		_charaIcon.spriteName = Dinosaur.DinosaurIconName(dragonId, Dinosaur.DinoStatus.Battle1St);
		if(generation == Dinosaur.Generation.GENERATION_2ND){
			_charaIcon.spriteName = Dinosaur.DinosaurIconName(dragonId, Dinosaur.DinoStatus.Battle2nd);
		}else{
			_charaIcon.spriteName = Dinosaur.DinosaurIconName(dragonId, Dinosaur.DinoStatus.Battle1St);
		}
		
		// レベル
		_level.text = CalcPlayerLv.CalcLv(_battleData.exp).ToString();
		
		// 名前・ポイント
		_nickName.text = _battleData.name;
		_point.text = _battleData.leaguePoint.ToString();
		
		// 変動量
		if((int)LeagueRankingCard.Rank.RankIn == _diffRank){
			_fluctIcon.spriteName = "Icon_Clan_Rnk_RankChange1";
			_fluctPoint.color = new Color32(62, 150, 15, 255);
			_fluctPoint.text = RANK_IN;
			_fluctPoint.enabled = true;
		}else if(0 < _diffRank){
			_fluctIcon.spriteName = "Icon_Clan_Rnk_RankChange1";
			_fluctPoint.color = new Color32(62, 150, 15, 255);
			_fluctPoint.text = _diffRank.ToString();
			_fluctPoint.enabled = true;
		}else if(0 > _diffRank){
			_fluctIcon.spriteName = "Icon_Clan_Rnk_RankChange2";
			_fluctPoint.color = new Color32(205, 43, 10, 255);
			// A negative change is shown as its magnitude, e.g. -3 shows "3" in red.
			_fluctPoint.text = (_diffRank * -1).ToString();
			_fluctPoint.enabled = true;
		}else{
			_fluctIcon.spriteName = "Icon_Clan_Rnk_RankChange3";
			_fluctPoint.enabled = false;
		}

		// 称号
		_titleMark.gameObject.SetActive(false);
		// The mark is hidden first and shown only for titleMark > 0, e.g. 2 selects
		// "Icon_Battle_Mlt_TitlePlayer2". The nickname then moves right by 44.
		if(_battleData.titleMark > 0){
			_titleMark.spriteName = string.Format("Icon_Battle_Mlt_TitlePlayer{0}",_battleData.titleMark);
			_titleMark.gameObject.SetActive(true);
			Vector3 pos = _nickName.transform.localPosition;
			pos.x += DIFF_POS_TITLE_MARK;
			_nickName.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// Applies the same rules as SetDataMyLeague for rows on the top-players tab.
	/// </summary>
	private void SetDataTopPlayers(){
		// 自身のカードか、指定があったらカラーを付ける
		if(AccountManager.GetStoragePlayerId() == _battleData.uid){
			_cardBg.color = new Color32(212, 255, 156, 255);
		}else if((_index + 1) % 2 == 0){
			_cardBg.color = new Color32(228, 228, 228, 255);
		}else{
		}
		
		// ランク
		int rank = _battleData.leagueRanking;
		_rank.text = rank.ToString();
		if(rank == 1){
			_rankStar.spriteName = "Icon_Battle_Arn_RankingIcon1";
		}else if(rank == 2){
			_rankStar.spriteName = "Icon_Battle_Arn_RankingIcon2";
		}else if(rank == 3){
			_rankStar.spriteName = "Icon_Battle_Arn_RankingIcon3";
		}else{
			_rankStar.gameObject.SetActive(false);
			_rank.color = new Color32(72, 72, 72, 255);
		}
		
		// キャラ
		int dragonId = 0;
		Dinosaur.Generation generation = Dinosaur.Generation.GENERATION_1ST;
		foreach(ArenaBattle.DragonInfo info in _battleData.dragonInfo){
			if(info.leader){
				dragonId = info.dragonMasId;
				generation = Dinosaur.CalcGenerationFromExp(info.dragonExp);
				break;
			}
		}
		if(dragonId == 0){
			dragonId = 1;
		}
		_charaFrame.spriteName = Dinosaur.AttributeIconName(Dinosaur.GetAttributeId(dragonId), Dinosaur.AttributeIconStatus.Thumbnail);
		if(generation == Dinosaur.Generation.GENERATION_2ND){
			_charaIcon.spriteName = Dinosaur.DinosaurIconName(dragonId, Dinosaur.DinoStatus.Battle2nd);
		}else{
			_charaIcon.spriteName = Dinosaur.DinosaurIconName(dragonId, Dinosaur.DinoStatus.Battle1St);
		}
		
		// レベル
		_level.text = CalcPlayerLv.CalcLv(_battleData.exp).ToString();
		
		// 名前・ポイント
		_nickName.text = _battleData.name;
		_point.text = _battleData.leaguePoint.ToString();
		
		// 変動量
		if((int)LeagueRankingCard.Rank.RankIn == _diffRank){
			_fluctIcon.spriteName = "Icon_Clan_Rnk_RankChange1";
			_fluctPoint.color = new Color32(62, 150, 15, 255);
			_fluctPoint.text = RANK_IN;
			_fluctPoint.enabled = true;
		}else if(0 < _diffRank){
			_fluctIcon.spriteName = "Icon_Clan_Rnk_RankChange1";
			_fluctPoint.color = new Color32(62, 150, 15, 255);
			_fluctPoint.text = _diffRank.ToString();
			_fluctPoint.enabled = true;
		}else if(0 > _diffRank){
			_fluctIcon.spriteName = "Icon_Clan_Rnk_RankChange2";
			_fluctPoint.color = new Color32(205, 43, 10, 255);
			_fluctPoint.text = (_diffRank * -1).ToString();
			_fluctPoint.enabled = true;
		}else{
			_fluctIcon.spriteName = "Icon_Clan_Rnk_RankChange3";
			_fluctPoint.enabled = false;
		}
		
		// 称号
		_titleMark.gameObject.SetActive(false);
		if(_battleData.titleMark > 0){
			_titleMark.spriteName = string.Format("Icon_Battle_Mlt_TitlePlayer{0}",_battleData.titleMark);
			_titleMark.gameObject.SetActive(true);
			Vector3 pos = _nickName.transform.localPosition;
			pos.x += DIFF_POS_TITLE_MARK;
			_nickName.transform.localPosition = pos;
		}
	}
}

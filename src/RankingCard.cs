/*
 * Fills one arena league ranking row from a player's battle data: background tint, rank number and
 * star, leader dinosaur frame and icon, level, nickname and points. Initalize stores the data and
 * list position, then SetDataTopPlayers writes every widget in one pass. The row index only drives
 * alternate-row striping. The rank-change icon and point are always hidden.
 */
using UnityEngine;
using ArenaBattle;

public class RankingCard : MonoBehaviour
{
	public const string PB_PATH = "Prefab/Arena/RankingCard";

	public enum Rank
	{
		None = 0,
		RankIn = 1000,
	}

	private DinoArenaBattleData _battleData;
	private int _index;
	private int _diffRank;

	[SerializeField]
	private UISprite _cardBg;
	[SerializeField]
	private UISprite _rankStar;
	[SerializeField]
	private UISprite _charaFrame;
	[SerializeField]
	private UISprite _charaIcon;
	[SerializeField]
	private UISprite _fluctIcon;
	[SerializeField]
	private UILabel _rank;
	[SerializeField]
	private UILabel _level;
	[SerializeField]
	private UILabel _nickName;
	[SerializeField]
	private UILabel _point;
	[SerializeField]
	private UILabel _fluctPoint;

	private const string RANK_IN = "NEW";

	/// <summary>
	/// Call once after instantiating the prefab; nothing is shown until this runs.
	/// </summary>
	public void Initalize(DinoArenaBattleData battleData, int index)
	{
		_battleData = battleData;
		_index = index;

		SetDataTopPlayers();
	}

	private void SetDataTopPlayers()
	{
		if (AccountManager.GetStoragePlayerId() == _battleData.uid)
		{
			_cardBg.color = new Color32(212, 255, 156, 255);
		}
		else
		{
			// The player's own row is always green, whatever its index; other rows are striped.
			// For example, index 1 gives (1+1)%2 == 0 and turns grey, while index 0 keeps the
			// prefab's colour.
			if (((_index + 1) % 2) == 0)
			{
				_cardBg.color = new Color32(228, 228, 228, 255);
			}
			else
			{
				// none
			}
		}

		// 順位
		int r = _battleData.leagueRanking;
		
		_rank.text = r.ToString();

		// Only ranks 1 to 3 show a star and a white number; any other value, including 0, hides
		// the star and greys the number.
		if (r == 1)
		{
			_rankStar.spriteName = "Icon_Battle_Arn_RankingIcon1";
			_rank.color = new Color32(255, 255, 255, 255);
		}
		else if (r == 2)
		{
			_rankStar.spriteName = "Icon_Battle_Arn_RankingIcon2";
			_rank.color = new Color32(255, 255, 255, 255);
		}
		else if (r == 3)
		{
			_rankStar.spriteName = "Icon_Battle_Arn_RankingIcon3";
			_rank.color = new Color32(255, 255, 255, 255);
		}
		else
		{
			_rankStar.gameObject.SetActive(false);
			_rank.color = new Color32(111, 111, 111, 255);
		}

		// 属性
		int leaderDragonMasId = 0;
		Dinosaur.Generation generation = Dinosaur.Generation.GENERATION_1ST;

		// Takes the first entry flagged as leader; any later leaders are ignored.
		foreach (var data in _battleData.dragonInfo)
		{
			if (data.leader)
			{
				leaderDragonMasId = data.dragonMasId;
				generation = Dinosaur.CalcGenerationFromExp(data.dragonExp);
				break;
			}
		}

		// With no leader, or an empty list, the id falls back to 1 and the generation stays first,
		// so the icon names can still be built.
		if (leaderDragonMasId == 0)
		{
			leaderDragonMasId = 1;
		}

		_charaFrame.spriteName = Dinosaur.AttributeIconName(Dinosaur.GetAttributeId(leaderDragonMasId), Dinosaur.AttributeIconStatus.Thumbnail);

		// Only the second generation uses the Battle2nd icon; every other generation shows the
		// first-generation icon.
		if (generation == Dinosaur.Generation.GENERATION_2ND)
		{
			_charaIcon.spriteName = Dinosaur.DinosaurIconName(leaderDragonMasId, Dinosaur.DinoStatus.Battle2nd);
		}
		else
		{
			_charaIcon.spriteName = Dinosaur.DinosaurIconName(leaderDragonMasId, Dinosaur.DinoStatus.Battle1St);
		}

		// レベル
		_level.text = CalcPlayerLv.CalcLv(_battleData.exp).ToString();
		// ニックネーム
		_nickName.text = _battleData.name;
		// 得点
		_point.text = _battleData.leaguePoint.ToString();

		// 増減ランキング
		_fluctIcon.enabled = false;

		// 増減得点取得
		_fluctPoint.enabled = false;
	}
}

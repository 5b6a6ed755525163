/*
 * Data holders for the league screen. LeagueInfo gathers the player's points and previous rank,
 * the league's base record, class definitions, nearby and top player rankings, and attack and
 * defense logs. LeagueInfoBase holds the league's class, join count, period, prize data, maximum
 * points and change kind. LeaguePrizeInfo pairs a kind with a count.
 */
using System;
using DinosaurLib;

namespace ArenaBattle
{
public class LeagueInfoBase
{
    public int id { get; set; }
    public int leagueClassId { get; set; }
    public int leagueJoinCount { get; set; }
    public int beforeLeagueClassId { get; set; }
    /// <summary>
    /// Prizes are typed as MastermRankingPrize here, not as LeaguePrizeInfo.
    /// </summary>
    public MastermRankingPrize[] leaguePrizeInfo { get; set; }
    public int[] leagueTopPrizeInfo { get; set; }
    public DateTime beginDatetime { get; set; }
    public DateTime endDatetime { get; set; }
    public DateTime leagueClassUpdate { get; set; }
    public int leagueMaxPoint { get; set; }
    public int leagueChangeKind { get; set; }
}

public class LeaguePrizeInfo 
{
	public int kind { get; set; }
	public int count { get; set; }
}

public class LeagueInfo
{
    public int playerLeaguePoint { get; set; }            //ユーザのリーグポイント
    public int beforeLeagueRanking { get; set; }          //ユーザの前リーグランキング
    public LeagueInfoBase infoBase { get; set; }                            //リーグ情報
    public MasterLeagueClassInfo[] masterLeagueClassInfos { get; set; }     //リーグランク情報
    public DinoArenaBattleData[] leagueRankings { get; set; }               //近くにいるリーグプレイヤーの情報
    public DinoArenaBattleData[] topPlayerRankings { get; set; }            //今のリーグ1位のプレイヤー
    public DinoArenaBattleLeagueLogBase[] attackLogs { get; set; }          //リーグ戦で件結果ログ
    public DinoArenaBattleLeagueLogBase[] defenseLogs { get; set; }         //リーグ戦守結果ログ
}
}

/*
 * Describes one arena player: identity, experience, win, lose and withdrawal counts, global and
 * league rank, league points, title mark, snatch points and dragon lineup.
 */
namespace ArenaBattle
{
public class DinoArenaBattleData
{
    public int uid { get; set; }
    public int exp { get; set; }
    public string name { get; set; }
    public int win { get; set; }
    public int lose { get; set; }
    public int withDrawal { get; set; }
    public int globalRanking { get; set; }
    public int leagueRanking { get; set; }
    public int leaguePoint { get; set; }

    public int titleMark { get; set; }
    public SnatchPoint snatchPoint { get; set; }
    public DragonInfo[] dragonInfo { get; set; }
}
}

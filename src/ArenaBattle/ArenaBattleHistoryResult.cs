/*
 * Holds the treasure season kind, treasure id, point-gain kind and treasure points of a battle
 * result.
 */
namespace ArenaBattle
{
public class ArenaBattleHistoryResult
{
    public int treasureSeasonKind { get; set; }
    public int treasureId { get; set; }
    public int treasurePointGetKind { get; set; }
    public int treasurePoint { get; set; }
}
}

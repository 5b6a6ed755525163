/*
 * One league battle log entry: a player's uid, experience and name, a dragon id, action time and
 * point change.
 */
using System;

namespace ArenaBattle
{
public class DinoArenaBattleLeagueLogBase
{
    public int id { get; set; }
    public int uid { get; set; }
    public int exp { get; set; }
    public string name { get; set; }
    public int dragonId { get; set; }
    public DateTime actionDatetime { get; set; }
    public int fluctuationPoint { get; set; }
}
}

/*
 * Stats of one dragon in a player's lineup: master id, name, experience, attack, defense, heal,
 * strength and a leader flag.
 */
using UnityEngine;

namespace ArenaBattle
{
public class DragonInfo
{
    public int dragonMasId { get; set; }
    public string dragonName { get; set; }
    public int dragonExp { get; set; }
    public int dragonAttack { get; set; }
    public int dragonDef { get; set; }
    public int dragonHeal { get; set; }
    public int dragonStrength { get; set; }
    public bool leader { get; set; }
}
}

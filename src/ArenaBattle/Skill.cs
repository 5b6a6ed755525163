/*
 * Gives the arena code an ArenaBattle.Skill type that adds nothing to Battle.Skill.
 */
using Battle;
using DinosaurLib;
using UnityEngine;

namespace ArenaBattle
{
    public class Skill : Battle.Skill { }
}

/*
 * League class record: id, name, and its minimum and maximum points.
 */
namespace ArenaBattle
{
public class MasterLeagueClassInfo
{
    public int id { get; set; }
    public string name { get; set; }
    public int pointMin { get; set; }
    public int pointMax { get; set; }
}
}

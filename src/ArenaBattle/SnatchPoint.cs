/*
 * Groups the win, lose and bonus values of snatch points.
 */
namespace ArenaBattle
{
public class SnatchPoint
{
	public int snatchWin { get; set; }
	public int snatchLose { get; set; }
	public int snatcBonus { get; set; }
}
}

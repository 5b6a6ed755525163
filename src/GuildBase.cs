/// <summary>
/// A guild's base rules. TitleMark is the tournament mark a guild holds (titleMark in the
/// ranking data, the number in its sprite name); 0 means none.
/// </summary>
public class GuildBase
{
	public enum TitleMark
	{
		Gold = 1,
		Silver = 2,
		Bronze = 3
	}
}

/// <summary>
/// Formats a second count as zero-padded hours:minutes:seconds without wrapping hours, so 3725
/// gives 01:02:05 and 90000 gives 25:00:00.
/// </summary>
public class CalcDateTime {
	public static string IntToString(int time)
	{
		string hours = string.Format("{0:d2}", time / 3600);
		time %= 3600;
		string minutes = string.Format("{0:d2}", time / 60);
		string seconds = string.Format("{0:d2}", time % 60);
		return hours + ":" + minutes + ":" + seconds;
	}
}

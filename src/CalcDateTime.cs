public class CalcDateTime {
	/// <summary>
	/// Formats seconds as hh:mm:ss. Hours are not wrapped, so 90061 gives "25:01:01", and 3725
	/// gives "01:02:05". Negative input yields negative parts.
	/// </summary>
	public static string IntToString(int time)
	{
		string text = string.Format("{0:d2}", time / 3600);
		time %= 3600;
		string text2 = string.Format("{0:d2}", time / 60);
		string text3 = string.Format("{0:d2}", time % 60);
		return text + ":" + text2 + ":" + text3;
	}
}

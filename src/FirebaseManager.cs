using Firebase.Analytics;

/// <summary>
/// Firebase Analytics の窓口: the game's events go to the SDK by name.
/// </summary>
public static class FirebaseManager
{
	public static void LogEvent(string eventName)
	{
		FirebaseAnalytics.LogEvent(eventName);
	}
}

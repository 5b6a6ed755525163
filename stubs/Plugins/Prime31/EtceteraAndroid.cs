// Stand-in for Prime31's Etcetera Android plug-in (native alerts and local notifications). There
// is no device: an alert is not shown, and no button is pressed by itself; only a test presses one,
// through the manager's callback method (named as the plug-in's native callback). A notification
// is only given an id.
using System;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		static int lastNotificationId;

		public static void showAlert(string title, string message, string positiveButton) { }
		public static void showAlert(string title, string message, string positiveButton, string negativeButton) { }

		/// Returns the id under which the notification would be scheduled (never 0).
		public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, string smallIcon, string largeIcon, int requestCode)
		{
			return ++lastNotificationId;
		}

		public static void cancelNotification(int notificationId) { }
	}

	public static class EtceteraAndroidManager
	{
		public static event Action<string> alertButtonClickedEvent;

		public static void alertButtonClicked(string buttonText) { if (alertButtonClickedEvent != null) alertButtonClickedEvent(buttonText); }
	}
}

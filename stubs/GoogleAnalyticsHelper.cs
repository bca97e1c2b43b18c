// Stand-in for the Google Analytics helper the game calls at start-up: it records nothing and sends nothing.
public static class GoogleAnalyticsHelper
{
	public static void Settings(string account, string domain) { }

	public static void LogEvent(string category, string action, string label, string url, int value) { }
}

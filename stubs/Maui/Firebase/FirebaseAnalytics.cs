// Stand-in for Firebase.Analytics.FirebaseAnalytics: takes the events it is given and keeps none.
using Android.Content;
using Android.OS;

namespace Firebase.Analytics;

public class FirebaseAnalytics
{
	private static readonly FirebaseAnalytics _instance = new();

	private FirebaseAnalytics()
	{
	}

	public static FirebaseAnalytics GetInstance(Context context) => _instance;

	public void LogEvent(string name, Bundle parameters)
	{
	}
}

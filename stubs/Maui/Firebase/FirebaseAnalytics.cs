// Stand-in for Firebase.Analytics.FirebaseAnalytics: keeps the events it is given (Events).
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

	/// <summary>The events logged, in order.</summary>
	public List<(string Name, Bundle Parameters)> Events { get; } = new();

	public void LogEvent(string name, Bundle parameters)
	{
		lock (Events)
			Events.Add((name, parameters));
	}
}

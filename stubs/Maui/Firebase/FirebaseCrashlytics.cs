// Stand-in for Firebase.Crashlytics.FirebaseCrashlytics: keeps the exceptions it is given (Recorded); nothing is unsent.
using Java.Lang;

namespace Firebase.Crashlytics;

public class FirebaseCrashlytics
{
	public static FirebaseCrashlytics Instance { get; } = new();

	private FirebaseCrashlytics()
	{
	}

	/// <summary>The exceptions recorded, in order.</summary>
	public List<Throwable> Recorded { get; } = new();

	/// <summary>
	/// Does nothing here, unlike Crashlytics, which uploads reports cached on the device.
	/// </summary>
	public void SendUnsentReports()
	{
	}

	public void RecordException(Throwable throwable)
	{
		lock (Recorded)
			Recorded.Add(throwable);
	}
}

/*
 * Sends analytics events and crash reports through Firebase on Android. Initialise must run first:
 * it stores the analytics and Crashlytics instances in static fields shared by every instance, and
 * until then tracking calls do nothing. Errors inside tracking are swallowed, so they never reach
 * callers.
 */
using Debate.Services.Interfaces;
using Firebase;
using Firebase.Analytics;
using Firebase.Crashlytics;
using Java.Lang;

namespace Debate.Services;

public class AnalyticsService : IAnalyticsService
{
	/// <summary>
	/// Set by the first report through TrackErrorOnce and kept for the life of the process, so
	/// later calls report nothing.
	/// </summary>
	private static bool _once;
	private static FirebaseAnalytics? _firebaseAnalytics;
	private static FirebaseCrashlytics? _firebaseCrashlytics;

	public void Initialise()
	{
		FirebaseApp.InitializeApp(Android.App.Application.Context);
		_firebaseAnalytics = FirebaseAnalytics.GetInstance(Android.App.Application.Context);
		_firebaseCrashlytics = FirebaseCrashlytics.Instance;
		_firebaseCrashlytics.SendUnsentReports();
	}

	public void TrackError(System.Exception exception)
	{
		try
		{
			_firebaseCrashlytics?.RecordException(Throwable.FromException(exception));
		}
		catch { }
	}

	public void TrackErrorOnce(System.Exception exception)
	{
		// Returning before Crashlytics exists leaves the flag unset, so an error before Initialise
		// does not use up the single report.
		if (_once || _firebaseCrashlytics == null)
			return;

		_once = true;
		TrackError(exception);
	}

	public void TrackEvent(string eventName)
	{
		try
		{
			// Spaces become underscores, e.g. "Idea Sent" is logged as "Idea_Sent".
			_firebaseAnalytics?.LogEvent(eventName.Replace(" ", "_"), null);
		}
		catch { }
	}

	Dictionary<string, string> GetSystemProperties()
	{
		return new Dictionary<string, string>
		{
			{ "Model", Android.OS.Build.Model },
			{ "Manufacturer", Android.OS.Build.Manufacturer },
			{ "Hardware", Android.OS.Build.Hardware },
			{ "Device", Android.OS.Build.Device },
			{ "CpuAbi", Android.OS.Build.CpuAbi },
			{ "OS", $"Android {Android.OS.Build.VERSION.Release}" },
			{ "Installer", Android.App.Application.Context.PackageManager.GetInstallerPackageName(Android.App.Application.Context.PackageName) },
		};
	}
}

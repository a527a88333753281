[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Debate.Tests;

/// <summary>Starts the app on the host stand-in with a data folder of its own.</summary>
public abstract class AppTest : IDisposable
{
	/// <summary>
	/// One folder per test instance, and every Start in the test reuses it, so a restart sees what
	/// the previous run saved.
	/// </summary>
	protected readonly string DataDirectory = Directory.CreateTempSubdirectory("debate-test").FullName;
	protected PhoneHost Host;

	/// <summary>The store and remote config stand-ins are one per process: each test starts from an empty store and server.</summary>
	protected AppTest()
	{
		Store.Reset();
		Firebase.RemoteConfig.FirebaseRemoteConfig.Instance.Reset();
		lock (Firebase.Crashlytics.FirebaseCrashlytics.Instance.Recorded)
			Firebase.Crashlytics.FirebaseCrashlytics.Instance.Recorded.Clear();
	}

	protected static Plugin.InAppBilling.InAppBillingImplementation Store => (Plugin.InAppBilling.InAppBillingImplementation)Plugin.InAppBilling.CrossInAppBilling.Current;

	protected PhoneHost Start()
	{
		// Only one host runs at a time: a restart disposes the previous one before starting again.
		Host?.Dispose();
		Host = PhoneHost.Start(MauiProgram.CreateMauiApp, DataDirectory);
		return Host;
	}

	protected PhoneHost StartOnMain()
	{
		Start().WaitFor("Classroom");
		return Host;
	}

	public virtual void Dispose()
	{
		Host?.Dispose();
		// Errors the host collected fail the test, checked after disposing; with no host started
		// there is nothing to check.
		Assert.Empty(Host?.Errors ?? []);
	}
}

/*
 * Checks services reached through the running app: review prompts, the pack warning, the support
 * mail, remote config with its version gate, and error reporting. Calls the app hands outward are
 * recorded in Phone.Handed as What and Item pairs, and Handed polls that list under its lock.
 * Remote config values are set on the shared instance before Start, so the app sees them when it
 * launches.
 */
using Debate.Models;
using Debate.Services.Interfaces;
using Microsoft.Maui.ApplicationModel.Communication;

namespace Debate.Tests;

public class ServicesTests : AppTest
{
	/// <summary>
	/// Badge is the review pack's icon line. DebatePage is the home icon that the debate page
	/// shows.
	/// </summary>
	const string Badge = "(materialicons_thumb_up_fill_24.png)", DebatePage = "materialicons_home_fill_24.png";

	/// <summary>The screen line at the offset from the pack's name: -1 its badge, +2 its button.</summary>
	string Near(string pack, int offset) => Host.Screen()[Host.Find(pack).Number - 1 + offset].Text;

	static object Handed(string what)
	{
		// Polls under the lock for up to five seconds and returns the first item handed under that
		// name.
		for (var until = DateTime.UtcNow.AddSeconds(5); DateTime.UtcNow < until; Thread.Sleep(20))
			lock (Phone.Handed)
				if (Phone.Handed.Any(h => h.What == what))
					return Phone.Handed.First(h => h.What == what).Item;
		throw new TimeoutException($"Nothing handed as {what}");
	}

	T Service<T>() => Host.App.Services.GetRequiredService<T>();

	[Fact]
	public void ReviewPackYesOpensTheReviewPageThanksPlaysAndAsksNoMore()
	{
		StartOnMain();
		// Before any review, Everyday Life shows the review badge and the review button.
		Assert.Equal((Badge, "[Review the app]"), (Near("Everyday Life", -1), Near("Everyday Life", 2)));
		Host.Tap("Review the app");
		Host.WaitFor("Your view counts");
		Host.Tap("Yes!");
		Host.WaitFor("Thankyou!");
		// Yes hands the app id to the store review page.
		Assert.Equal("YOUR_ANDROID_APP_ID", Handed("review"));
		Host.Tap("Not now");
		Host.WaitFor(DebatePage);
		Host.Back();
		Host.WaitFor("Everyday Life");
		// Once answered, the pack shows its own icon and a plain Play button, and a restart keeps
		// that.
		Assert.Equal(("(pack_everyday.png)", "[Play]"), (Near("Everyday Life", -1), Near("Everyday Life", 2)));

		StartOnMain();
		Assert.Equal(("(pack_everyday.png)", "[Play]"), (Near("Everyday Life", -1), Near("Everyday Life", 2)));
	}

	[Fact]
	public void ReviewPackNoStillPlaysAndSettingsLeaveAReviewOpensTheReviewPage()
	{
		StartOnMain().Tap("Review the app");
		Host.WaitFor("Your view counts");
		Host.Tap("No");
		Host.WaitFor("Thanks anyway!");
		Host.Tap("Not now");
		Host.WaitFor(DebatePage);
		Host.Back();
		Host.WaitFor("Review the app");
		// Answering No hands nothing outward, yet the debate page still opens.
		lock (Phone.Handed)
			Assert.Empty(Phone.Handed);

		Host.Tap("materialicons_settings_fill_40.png");
		Host.WaitFor("Leave a review");
		Host.Tap("Leave a review");
		Assert.Equal("YOUR_ANDROID_APP_ID", Handed("review"));
	}

	[Fact]
	public void WarningPackAsksFirstCancelStaysAcceptPlays()
	{
		// Index 1 picks the second Play button, the one for Grown-up Topics.
		StartOnMain().Tap("Play", 1);
		Host.WaitFor("Adults only");
		Assert.True(Host.Shows("These questions cover mature topics"));
		Host.Tap("🚫 Cancel");
		Thread.Sleep(300);
		Assert.Equal("Grown-up Topics", Host.Find("Grown-up Topics").Text);

		Host.Tap("Play", 1);
		Host.WaitFor("Adults only");
		Host.Tap("📺 Watch");
		Host.WaitFor(DebatePage);
	}

	[Fact]
	public void EmailUsHandsTheMailAppTheSupportAddressAndDiagnostics()
	{
		StartOnMain().Tap("materialicons_settings_fill_40.png");
		Host.WaitFor("Email us");
		Host.Tap("Email us");
		var mail = (EmailMessage)Handed("mail");
		Assert.Equal(("support@appmaker.example", "Debate"), (string.Join(",", mail.To), mail.Subject));
		// Each line ends in CRLF. With no purchase made, both diagnostics lines are empty.
		foreach (var line in new[] { "App Version: 1.0\r\n", "Device Platform: Android\r\n", "Device OS: 14\r\n", "Device Model: Host stand-in\r\n", "Diagnostics-Restore: \r\n", "Diagnostics-Purchase: \r\n" })
			Assert.Contains(line, mail.Body);
	}

	[Fact]
	public async Task RemoteConfigAnswersFetchedValuesOverTheDefaultsAndAllowsABuildAtOrAboveMinVersion()
	{
		// A MinVersion of 1.0.0 against the 1.0 build passes the gate: no alert, no quit and
		// nothing handed.
		Firebase.RemoteConfig.FirebaseRemoteConfig.Instance.ServerValues["MinVersion"] = "1.0.0";
		Firebase.RemoteConfig.FirebaseRemoteConfig.Instance.ServerValues["Rounds"] = "7";
		Start();
		Assert.Equal("1.0.0", await Service<IRemoteConfigService>().GetValueAsync("MinVersion", "none"));
		Assert.Equal(7L, await Service<IRemoteConfigService>().GetValueAsync("Rounds", 0L));
		Host.WaitFor("Classroom");
		Thread.Sleep(300);
		Assert.False(Host.Shows("Outdated version") || Host.HasQuit);
		lock (Phone.Handed)
			Assert.Empty(Phone.Handed);

		// With the fetched values cleared, MinVersion answers its default, and an unknown key
		// answers the caller's default.
		Firebase.RemoteConfig.FirebaseRemoteConfig.Instance.Reset();
		StartOnMain();
		Assert.Equal("1.0.1", await Service<IRemoteConfigService>().GetValueAsync("MinVersion", "none"));
		Assert.Equal("none", await Service<IRemoteConfigService>().GetValueAsync("Missing", "none"));
	}

	[Fact]
	public void ABuildBelowMinVersionGetsTheOldVersionAlertThenTheListingAndQuits()
	{
		// 1.0.5 is above the 1.0 build.
		Firebase.RemoteConfig.FirebaseRemoteConfig.Instance.ServerValues["MinVersion"] = "1.0.5";
		Start().WaitFor("Outdated version");
		Host.Answer("Go to app update page?");
		Assert.Equal("YOUR_ANDROID_APP_ID", Handed("listing"));
		Handed("quit");
		Assert.True(Host.HasQuit);
	}

	[Fact]
	public async Task AnErrorAServiceCatchesIsAlertedAndRecorded()
	{
		StartOnMain();
		// Runs on a worker thread because the load waits on the error alert.
		var questions = Task.Run(() => Service<IQuestionService>().LoadQuestionsAsync(new QuestionPack { Name = "Lost", QuestionsFile = "missing.csv" }));
		Host.WaitFor("Error");
		Assert.True(Host.Shows("missing.csv"));
		Host.Answer("OK");
		Assert.Empty(await questions);
		lock (Firebase.Crashlytics.FirebaseCrashlytics.Instance.Recorded)
			Assert.IsType<FileNotFoundException>(Assert.Single(Firebase.Crashlytics.FirebaseCrashlytics.Instance.Recorded).InnerException);
	}
}

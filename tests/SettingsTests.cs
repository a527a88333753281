/*
 * Opens the settings page on a freshly started app and works the timer switch and the minutes
 * stepper. The tests check that the values shown and stored in ISettingsService survive a restart
 * with the same data folder.
 */
namespace Debate.Tests;

public class SettingsTests : AppTest
{
	ScreenLine OpenSettings()
	{
		StartOnMain().Tap("materialicons_settings_fill_40.png");
		// Returns the stepper line. Tap steps it up and StepDown steps it down.
		return Host.WaitFor("[stepper:");
	}

	[Fact]
	public void CountDownAndMinutesAreKeptAcrossARestart()
	{
		var stepper = OpenSettings();
		Host.Tap("[switch: on]");
		Host.Tap(stepper);
		// Two steps up from the default 5 give 7.
		Host.Tap(stepper);
		Host.WaitFor("[stepper: - 7 +]");

		OpenSettings();
		Assert.True(Host.Shows("[switch: off]"));
		Assert.True(Host.Shows("[stepper: - 7 +]"));
		var settings = Host.Run(() => Service.Ioc.GetService<Services.Interfaces.ISettingsService>());
		Assert.False(settings.DebateTimerEnabled);
		Assert.Equal(7, settings.DebateTimerMinutes);

		settings.PreferQuestionShortForm = true;
		// Reset puts the defaults back: timer on, 5 minutes and the long question form.
		settings.Reset();
		Assert.Equal((true, 5, false), (settings.DebateTimerEnabled, settings.DebateTimerMinutes, settings.PreferQuestionShortForm));
		settings.DebateTimerMinutes = 7;
		OpenSettings();
		Assert.True(Host.Shows("[switch: on]") && Host.Shows("[stepper: - 7 +]"));
		Assert.False(Host.Run(() => Service.Ioc.GetService<Services.Interfaces.ISettingsService>()).PreferQuestionShortForm);
	}

	[Fact]
	public void StepperStopsAtItsBounds()
	{
		var stepper = OpenSettings();
		for (var i = 0; i < 6; i++)
			Host.StepDown(stepper);
		Host.WaitFor("[stepper: - 1 +]");

		for (var i = 0; i < 35; i++)
			Host.Tap(stepper);
		Host.WaitFor("[stepper: - 30 +]");
		Assert.Equal(30, Host.Run(() => Service.Ioc.GetService<Services.Interfaces.ISettingsService>()).DebateTimerMinutes);
	}
}

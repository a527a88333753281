/*
 * Plays the Classroom pack on the running app and matches the screen against rows of
 * questions_classroom.csv, which is read from beside the test binaries. Screen lines are found by
 * text: buttons appear in brackets and icon buttons by their image file name. Until polls for up
 * to five seconds. The tests debate a question with the timer, step through every question to the
 * game-over alert, check how settings change what is shown, and check how RoundCountDownButton
 * finishes.
 */
using Android.Views;
using Debate.Controls;
using Debate.Services.Interfaces;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace Debate.Tests;

public class DebateTests : AppTest
{
	// QuestionShortHeader, QuestionShort, QuestionLong, For, Against
	static readonly string[][] Rows = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "questions_classroom.csv")).Skip(1).Select(l => l.Split(',')).ToArray();
	/// <summary>
	/// GameOver is the alert text shown after the last question.
	/// </summary>
	const string Next = "materialicons_skip_next_fill_24.png", Previous = "materialicons_skip_previous_fill_24.png", GameOver = "✋ Debating completed!";

	static void Until(Func<bool> condition)
	{
		for (var end = DateTime.UtcNow.AddSeconds(5); !condition(); Thread.Sleep(20))
			Assert.True(DateTime.UtcNow < end, "timed out");
	}

	ISettingsService Settings => Service.Ioc.GetRequiredService<ISettingsService>();
	/// <summary>
	/// Read from the current activity's window flags, so it reflects what the app itself set.
	/// </summary>
	static bool Fullscreen => Platform.CurrentActivity.Window.Attributes.Flags.HasFlag(WindowManagerFlags.Fullscreen);
	/// <summary>
	/// Single fails if the screen shows no round timer or more than one.
	/// </summary>
	ScreenLine Timer() => Host.Screen().Single(l => l.Target is RoundCountDownButton);

	/// <summary>Waits for a question of the pack other than the given one (column 2 long form, 1 short form).</summary>
	string[] Question(string[] other = null, int column = 2)
	{
		string[] row = null;
		// Finds the single CSV row whose column text is on screen. SingleOrDefault throws if two
		// rows match, and the loop keeps polling while the match is still the previous question.
		Until(() => (row = Rows.SingleOrDefault(r => Host.Screen().Any(l => l.Text == r[column]))) != null && row != other);
		return row;
	}

	void OpenClassroom()
	{
		Host.Tap("Play");
		Host.WaitFor(Next);
	}

	[Fact]
	public void PlayingAPackDebatesAQuestionThenMovesOn()
	{
		StartOnMain();
		OpenClassroom();
		var question = Question();
		Host.Tap("Play");
		// 300 is the timer in seconds: 5 minutes, the default that SettingsTests checks.
		Host.WaitFor("[300]");
		// The first two screen lines are the For and Against sides, compared without regard to
		// order.
		Assert.Equal(new[] { question[3], question[4] }.Order(), Host.Screen().Take(2).Select(l => l.Text).Order());
		Host.WaitFor("[299]", 3);
		// Tapping the running timer ends the count early, which shows Stop and brings up the
		// confetti.
		Host.Tap(Timer());
		Host.WaitFor("[Stop]");
		Until(() => Host.All<SkiaSharp.Extended.UI.Controls.SKConfettiView>().Count > 0);
		Host.Tap("Stop");
		Question(question);
	}

	[Fact]
	public void QuestionsRunFromFirstToLastThenHome()
	{
		// The flag is cleared first, so the later asserts show that entering the classroom sets
		// fullscreen and leaving clears it.
		Platform.CurrentActivity.Window.ClearFlags(WindowManagerFlags.Fullscreen);
		StartOnMain();
		OpenClassroom();
		Assert.True(Fullscreen);
		var question = Question();
		Assert.False(Host.Shows(Previous));
		for (var i = 1; i < Rows.Length; i++)
		{
			Host.Tap(Next);
			question = Question(question);
		}
		Assert.True(Host.Shows(Previous));
		Host.Tap(Next);
		Host.WaitFor(GameOver);
		Host.Answer("Leave");
		// After the game-over alert the last question is still on screen: Question finds the same
		// row instance again.
		Assert.Same(question, Question());

		// Playing the last question and ending its timer leads straight to game over, because no
		// question follows it.
		Host.Tap("Play");
		Host.WaitFor("[300]");
		Host.Tap(Timer());
		Host.Tap(Host.WaitFor("[Stop]"));
		Host.WaitFor(GameOver);
		Host.Answer("Leave");
		Host.WaitFor("Classroom");
		Assert.False(Fullscreen);
	}

	[Fact]
	public void SettingsShapeTheDebate()
	{
		StartOnMain();
		Settings.DebateTimerEnabled = false;
		Settings.PreferQuestionShortForm = true;
		OpenClassroom();
		string[] question = null;
		for (var i = 0; i < Rows.Length; i++)
		{
			if (i > 0)
				Host.Tap(Next);
			question = Question(question, 1);
			// The short header appears only when the row has a non-empty one.
			Assert.Equal(question[0] != "", Host.Screen().Any(l => l.Text == question[0]));
		}

		Host.Tap("Play");
		// With the timer disabled, the button shows Stop at once instead of a count.
		Host.WaitFor("[Stop]");
		var team1 = (Label)Host.Screen()[0].Target;
		Assert.Equal(0, Host.Run(() => team1.Rotation));
		// The rotation button turns the first team's label by 180 degrees, and after a restart the
		// choice is still stored as FlipWhiteTeamText.
		Host.Tap("materialicons_screen_rotation_40.png");
		Until(() => Host.Run(() => team1.Rotation) == 180);
		Start().WaitFor("Classroom");
		Assert.True(Settings.FlipWhiteTeamText);
	}

	[Fact]
	public void CountDownRunsItsFinishedCommandOnceAtZeroOrOnAnEarlyTapThenStops()
	{
		Start();
		int finished = 0, pulses = 0;
		RoundCountDownButton Count(int seconds) => Host.Run(() =>
		{
			// Pulsing below one minute puts both the 1-second and the 60-second counts in range,
			// so Scale changes are counted as pulses.
			var button = new RoundCountDownButton { FinishedText = "Stop", PulseWhenTimeRemainingLessThan = TimeSpan.FromMinutes(1), CountDownFinishedCommand = new Command(() => finished++) };
			button.PropertyChanged += (_, e) => Interlocked.Add(ref pulses, e.PropertyName == nameof(button.Scale) ? 1 : 0);
			button.TimeRemaining = TimeSpan.FromSeconds(seconds);
			return button;
		});
		var button = Count(1);
		// 1.5 seconds covers the 1-second count. The next 1.2 seconds with no new Scale change
		// show the timer has stopped.
		Thread.Sleep(1500);
		Assert.Equal((1, "Stop"), Host.Run(() => (finished, button.Text)));
		var pulsed = pulses;
		Thread.Sleep(1200);
		Assert.Equal(pulsed, pulses);

		// A tap early in a 60-second count runs the finished command at once and pulses no more.
		Host.Tap(new ScreenLine(0, "", Count(60)));
		Thread.Sleep(1200);
		Assert.Equal((2, pulsed), (Host.Run(() => finished), pulses));
	}
}

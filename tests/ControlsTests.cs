/*
 * Drives the count-down buttons, FlowWrapLayout and the Pulse attached property directly, building
 * each control inside Host.Run so it belongs to the app's main thread. The buttons' commands bump
 * counters that are also read back through Host.Run, and Until polls for timer-driven changes
 * instead of sleeping a fixed time. The count-down tests check the ticks, the finished command,
 * the button being released after zero and what a tap does mid-count. The others check sizing,
 * arrangement, painting and fading.
 */
using Debate.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SkiaSharp;

namespace Debate.Tests;

/// <summary>CountDownButton and AnimatedProperties.Pulse; no page uses them, the host gives the main thread and the tap.</summary>
public class ControlsTests : AppTest
{
	/// <summary>
	/// Bumped by the commands that NewButton wires up. xUnit builds a new instance for each test,
	/// so both start at zero.
	/// </summary>
	int _finished, _tapped;

	/// <summary>
	/// Starts a fresh host and builds the button on its main thread. Both commands are set before
	/// TimeRemaining, so they are in place when the count starts.
	/// </summary>
	CountDownButton NewButton(TimeSpan time) => Start().Run(() => new CountDownButton
	{
		Command = new Command(() => _tapped++),
		CommandCountDownFinished = new Command(() => _finished++),
		TimeRemaining = time,
	});

	/// <summary>
	/// Checks done every 20 ms and fails the test once the deadline passes.
	/// </summary>
	static void Until(Func<bool> done, double seconds = 3)
	{
		for (var until = DateTime.UtcNow.AddSeconds(seconds); !done(); Thread.Sleep(20))
			Assert.True(DateTime.UtcNow < until, "timed out");
	}

	[Fact]
	public void CountDownTicksEachSecondAndFinishesAtZero()
	{
		var button = NewButton(TimeSpan.FromSeconds(2));
		// Waits for the first tick. From 2 seconds that tick leaves 1 second, and the finished
		// command has not run yet.
		Until(() => Host.Run(() => button.TimeRemaining) != TimeSpan.FromSeconds(2));
		Assert.Equal((1, 0), Host.Run(() => (button.TimeRemaining.TotalSeconds, _finished)));
		// At zero the finished command runs once, and the count itself never invokes the plain
		// Command.
		Until(() => Host.Run(() => _finished) > 0);
		Assert.Equal((0, 1, 0), Host.Run(() => (button.TimeRemaining.TotalSeconds, _finished, _tapped)));
	}

	/// <summary>
	/// NoInlining keeps the strong reference inside this frame, so the test holds only the
	/// WeakReference and the button can be collected once its timer lets it go.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	WeakReference CountedButton(TimeSpan time) => new(NewButton(time));

	[Fact]
	public void CountDownStopsItsTimerAtZeroWhenNothingPulses()
	{
		var button = CountedButton(TimeSpan.FromSeconds(1));
		Until(() => Host.Run(() => _finished) > 0);
		// This only succeeds if nothing, such as a timer still running, keeps the finished button
		// reachable. Five seconds are allowed.
		Until(() =>
		{
			Host.Run(() => { }); // the main loop holds the work it ran last
			GC.Collect();
			GC.WaitForPendingFinalizers();
			return !button.IsAlive;
		}, 5);
	}

	[Fact]
	public void FinishedCommandsNotifyUnderTheirOwnNames()
	{
		var names = new List<string>();
		Start().Run(() =>
		{
			var button = new CountDownButton();
			var round = new RoundCountDownButton();
			button.PropertyChanged += (s, e) => names.Add(e.PropertyName);
			round.PropertyChanged += (s, e) => names.Add(e.PropertyName);
			button.CommandCountDownFinished = new Command(() => { });
			round.CountDownFinishedCommand = new Command(() => { });
		});
		// Each assignment raises PropertyChanged once, under the property's own name, so exactly
		// these two names are recorded, in this order.
		Assert.Equal([nameof(CountDownButton.CommandCountDownFinished), nameof(RoundCountDownButton.CountDownFinishedCommand)], names);
	}

	[Fact]
	public void CountDownButtonIsAsWideAsItsTextAndHorizontalPadding()
	{
		var (width, height) = Start().Run(() =>
		{
			var button = new CountDownButton { Padding = new Thickness(10, 2), Text = "Go" };
			return (button.WidthRequest, button.HeightRequest);
		});
		using var paint = new SKPaint { TextSize = 16, FakeBoldText = true };
		// Width is the bold text measured at size 16 plus 10 of padding on each side. Height is 16
		// plus 2 above and 2 below, which gives 20.
		Assert.Equal((paint.MeasureText("Go") + 20.0, 20.0), (width, height));
	}

	[Fact]
	public void FlowWrapLayoutArrangesItemsAtTheWidthItMeasuredWithItsPadding()
	{
		var items = new[] { new Label(), new Label() };
		var layout = new FlowWrapLayout { Padding = new Thickness(10, 0), ContentWidth = 100 };
		foreach (var item in items)
			layout.Add(item);
		var manager = new FlowWrapLayoutManager(layout);

		var size = manager.Measure(300, double.PositiveInfinity);
		manager.ArrangeChildren(new Rect(Point.Zero, size));
		Assert.Equal(300, size.Width);
		// Padding of 10 on each side leaves 280 of the 300, shared as two 140-wide items: the
		// first at x 10, the second at 10 + 140 = 150, each 16 high.
		Assert.Equal([new Rect(10, 0, 140, 16), new Rect(150, 0, 140, 16)], items.Select(i => i.Bounds));
	}

	[Fact]
	public void TapEndsTheCountThenRunsCommand()
	{
		var button = NewButton(TimeSpan.FromSeconds(2));
		var line = new ScreenLine(0, "", button);
		// A tap mid-count ends the count and runs only the finished command. The next tap, at
		// zero, runs Command.
		Host.Tap(line);
		Assert.Equal((0, 1, 0), Host.Run(() => (button.TimeRemaining.TotalSeconds, _finished, _tapped)));
		Host.Tap(line);
		Assert.Equal((1, 1), Host.Run(() => (_finished, _tapped)));
	}

	[Fact]
	public void PaintsTextInTextColorOnItsBackgroundOrNone()
	{
		var snapshot = Start().Run(() =>
		{
			var button = new CountDownButton { BackgroundColor = Colors.White, TextColor = Colors.Red, TextSize = 40 };
			// Arranged before Text is set, so the snapshot is painted at 200 by 80.
			button.Arrange(new Rect(0, 0, 200, 80));
			button.Text = "Go";
			return button.Snapshot;
		});
		Assert.Equal(SKColors.White, snapshot.GetPixel(0, 0));
		Assert.Contains(SKColors.Red, snapshot.Pixels);

		snapshot = Host.Run(() =>
		{
			var button = new CountDownButton { TextColor = Colors.Red };
			button.Arrange(new Rect(0, 0, 200, 80));
			button.Text = "Go";
			return button.Snapshot;
		});
		// Without a background colour the corner pixel is fully transparent.
		Assert.Equal(0, snapshot.GetPixel(0, 0).Alpha);
	}

	[Fact]
	public void PulseFalseFadesOutAndHidesTrueShowsAgain()
	{
		var label = Start().Run(() => new Label { Text = "x" });
		(double, bool, bool) State() => Host.Run(() => (label.Opacity, label.IsVisible, label.InputTransparent));
		Host.Run(() => AnimatedProperties.SetPulse(label, false));
		// The state is read straight after the call: false gives opacity 0, hidden and
		// input-transparent, and true restores all three.
		Assert.Equal((0, false, true), State());
		Host.Run(() => AnimatedProperties.SetPulse(label, true));
		Assert.Equal((1, true, false), State());
	}
}

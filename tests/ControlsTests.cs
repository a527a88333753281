using Debate.Controls;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SkiaSharp;

namespace Debate.Tests;

/// <summary>CountDownButton and AnimatedProperties.Pulse; no page uses them, the host gives the main thread and the tap.</summary>
public class ControlsTests : AppTest
{
	int _finished, _tapped;

	CountDownButton NewButton(TimeSpan time) => Start().Run(() => new CountDownButton
	{
		Command = new Command(() => _tapped++),
		CommandCountDownFinished = new Command(() => _finished++),
		TimeRemaining = time,
	});

	static void Until(Func<bool> done)
	{
		for (var until = DateTime.UtcNow.AddSeconds(3); !done(); Thread.Sleep(20))
			Assert.True(DateTime.UtcNow < until, "timed out");
	}

	[Fact]
	public void CountDownTicksEachSecondAndFinishesAtZero()
	{
		var button = NewButton(TimeSpan.FromSeconds(2));
		Until(() => Host.Run(() => button.TimeRemaining) != TimeSpan.FromSeconds(2));
		Assert.Equal((1, 0), Host.Run(() => (button.TimeRemaining.TotalSeconds, _finished)));
		Until(() => Host.Run(() => _finished) > 0);
		Assert.Equal((0, 1, 0), Host.Run(() => (button.TimeRemaining.TotalSeconds, _finished, _tapped)));
	}

	[Fact]
	public void TapEndsTheCountThenRunsCommand()
	{
		var button = NewButton(TimeSpan.FromSeconds(2));
		var line = new ScreenLine(0, "", button);
		Host.Tap(line);
		Assert.Equal((0, 1, 0), Host.Run(() => (button.TimeRemaining.TotalSeconds, _finished, _tapped)));
		Host.Tap(line);
		Assert.Equal((1, 1), Host.Run(() => (_finished, _tapped)));
	}

	[Fact]
	public void PaintsTextInTextColorOnBackground()
	{
		var snapshot = Start().Run(() =>
		{
			var button = new CountDownButton { BackgroundColor = Colors.White, TextColor = Colors.Red, TextSize = 40 };
			button.Arrange(new Rect(0, 0, 200, 80));
			button.Text = "Go";
			return button.Snapshot;
		});
		Assert.Equal(SKColors.White, snapshot.GetPixel(0, 0));
		Assert.Contains(SKColors.Red, snapshot.Pixels);
	}

	[Fact]
	public void PulseFalseFadesOutAndHidesTrueShowsAgain()
	{
		var label = Start().Run(() => new Label { Text = "x" });
		(double, bool, bool) State() => Host.Run(() => (label.Opacity, label.IsVisible, label.InputTransparent));
		Host.Run(() => AnimatedProperties.SetPulse(label, false));
		Assert.Equal((0, false, true), State());
		Host.Run(() => AnimatedProperties.SetPulse(label, true));
		Assert.Equal((1, true, false), State());
	}
}

/*
 * Draws a tappable label on a SkiaSharp canvas that shows the remaining seconds instead of Text
 * while TimeRemaining is positive. Setting TimeRemaining from outside starts a timer whose ticks
 * move to the main thread, subtract one second and redraw, and the change handler treats those
 * one-second steps as ticks rather than restarting. Reaching zero, or tapping during the
 * countdown, runs CommandCountDownFinished, while a tap with no countdown runs Command. Text,
 * size, colour and padding changes recompute the size request and repaint.
 */
using System;
using System.Threading;
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Extensions;
using Debate.Models;
using Debate.ViewModels;
using Microsoft.Maui.ApplicationModel;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;


namespace Debate.Controls
{
	public class CountDownButton : SKCanvasView
	{
		public CountDownButton()
		{
			// Without this, SKCanvasView raises no touch events and OnTouch is never called.
			EnableTouchEvents = true;
		}

		public static readonly BindableProperty PaddingProperty =
		    BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(CountDownButton), new Thickness(16), BindingMode.OneWay, propertyChanged: MiscChanged);

		public Thickness Padding
		{
			get => (Thickness) GetValue(PaddingProperty);
			set => SetValue(PaddingProperty, value);
		}

		public static readonly BindableProperty TextSizeProperty =
			BindableProperty.Create(nameof(TextSize), typeof(int), typeof(CountDownButton), 16, BindingMode.OneWay, propertyChanged: MiscChanged);

		public int TextSize
		{
			get => (int)GetValue(TextSizeProperty);
			set => SetValue(TextSizeProperty, value);
		}

		public static readonly BindableProperty TextColorProperty =
			BindableProperty.Create(nameof(TextColor), typeof(Microsoft.Maui.Graphics.Color), typeof(CountDownButton), Colors.Black, BindingMode.OneWay, propertyChanged: MiscChanged);

		public Microsoft.Maui.Graphics.Color TextColor
		{
			get => (Microsoft.Maui.Graphics.Color)GetValue(TextColorProperty);
			set => SetValue(TextColorProperty, value);
		}

		public static readonly BindableProperty TextProperty =
			BindableProperty.Create(nameof(Text), typeof(string), typeof(CountDownButton), "", BindingMode.OneWay, propertyChanged: MiscChanged);

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		public static readonly BindableProperty CommandProperty =
			BindableProperty.Create(nameof(Command), typeof(Command), typeof(CountDownButton), null, BindingMode.OneWay);

		public Command Command
		{
			get => (Command)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}
		
		public static readonly BindableProperty CommandCountDownFinishedProperty =
			BindableProperty.Create(nameof(CommandCountDownFinished), typeof(Command), typeof(CountDownButton), null, BindingMode.OneWay);

		public Command CommandCountDownFinished
		{
			get => (Command)GetValue(CommandCountDownFinishedProperty);
			set => SetValue(CommandCountDownFinishedProperty, value);
		}

		/// <summary>
		/// Two-way so each decreasing value is written back to a bound source; every change runs
		/// TimeRemainingChanged, which may start a new timer.
		/// </summary>
		public static readonly BindableProperty TimeRemainingProperty =
			BindableProperty.Create(nameof(TimeRemaining), typeof(TimeSpan), typeof(CountDownButton), TimeSpan.Zero, BindingMode.TwoWay, propertyChanged: TimeRemainingChanged);

		public TimeSpan TimeRemaining
		{
			get => (TimeSpan)GetValue(TimeRemainingProperty);
			set
			{ SetValue(TimeRemainingProperty, value);
				// Bindings set the value through SetValue and skip this setter, so the
				// propertyChanged handler also repaints.
				InvalidateSurface();
			}
		}

		/// <summary>
		/// Each tick plays a grow-and-shrink pulse while TimeRemaining is below this value, and the
		/// timer keeps running after zero to keep pulsing.
		/// </summary>
		public static readonly BindableProperty PulseWhenTimeRemainingLessThanProperty = BindableProperty.Create(nameof(PulseWhenTimeRemainingLessThan), typeof(TimeSpan), typeof(CountDownButton), TimeSpan.Zero, BindingMode.OneWay);

		public TimeSpan PulseWhenTimeRemainingLessThan
		{
			get => (TimeSpan)GetValue(PulseWhenTimeRemainingLessThanProperty);
			set => SetValue(PulseWhenTimeRemainingLessThanProperty, value);
		}

		private System.Threading.Timer Timer { get; set; }

		protected override void OnTouch(SkiaSharp.Views.Maui.SKTouchEventArgs e)
		{
			base.OnTouch(e);
			if (e.ActionType == SKTouchAction.Pressed)
			{
				// A press during a countdown cancels it: TimeRemaining drops to zero, the finished
				// command runs at once, and Command is not run for this press.
				if (TimeRemaining.TotalSeconds > 0)
				{
					TimeRemaining = TimeSpan.Zero;
					CommandCountDownFinished?.Execute(CancellationToken.None);
					return;
				}
			}

            if (e.ActionType == SKTouchAction.Pressed)
            {
                Command?.Execute(CancellationToken.None);
            }
        }

		private void UpdateMinHeightAndWidth()
		{
			using SKPaint paint = new SKPaint
			{
				Color = TextColor.ToSKColor(),
				TextSize = TextSize,
				IsAntialias = true,
				FakeBoldText = true,
				TextAlign = SKTextAlign.Center
			};
			
			// Uses the unscaled text size; e.g. TextSize 16 with the default padding of 16 per
			// side gives 16 + 32 = 48, and width never goes below MinimumWidthRequest.
			HeightRequest = TextSize + Padding.VerticalThickness;
			WidthRequest = Math.Max(MinimumWidthRequest, paint.MeasureText(Text) + Padding.HorizontalThickness);
			this.InvalidateMeasure();
		}

		protected override void OnPaintSurface(SkiaSharp.Views.Maui.SKPaintSurfaceEventArgs e)
		{
			base.OnPaintSurface(e);

            var canvas = e.Surface.Canvas;
            var size = e.Info.Size;
			// Ratio of canvas pixels to device-independent units, so text is drawn at TextSize in
			// pixels; e.g. a 200 px surface on a 100 unit view gives 2.
			var scale = (float)(size.Width / Width);
			
			canvas.Clear(BackgroundColor?.ToSKColor() ?? SKColors.Transparent);

			using var paint =
				new SKPaint
				{
					Color = TextColor.ToSKColor(),
					TextSize = TextSize * scale,
					IsAntialias = true,
					FakeBoldText = true,
					TextAlign = SKTextAlign.Center
				};

			// The baseline sits half a text height below the centre so the glyphs look roughly
			// centred; e.g. 100 px high, TextSize 16, scale 2 gives 50 + 16 = 66.
			var y = (size.Height / 2f) + (TextSize * scale / 2f);
			var x = (size.Width / 2f);

			if (TimeRemaining.TotalSeconds > 0)
			{
				canvas.DrawText($"{TimeRemaining.TotalSeconds}", x, y, paint);
			} else
				canvas.DrawText(Text ?? "", x, y, paint);
        }

		public static void MiscChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var button = (CountDownButton)bindable;
			button.UpdateMinHeightAndWidth();
			button.InvalidateSurface();
		}

		public static void TimeRemainingChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var control = (CountDownButton)bindable;

			control.InvalidateSurface();

			// A value exactly one second below the old one counts as the timer's own tick and
			// returns here; e.g. 10 s to 9 s returns, while 0 s to 10 s starts a fresh timer.
			var oldTS = (TimeSpan)oldValue;
			var oldMinusOne = oldTS.Subtract(new TimeSpan(0, 0, 1));
			var newTS = (TimeSpan)newValue;
			if (oldMinusOne == newTS)
				return;


			control.Timer?.Dispose();

            // First tick after one second, then every second; the callback runs on a pool thread,
            // so all work is posted to the main thread before touching the control.
            control.Timer = new Timer(o => 
			{
				MainThread.BeginInvokeOnMainThread(
					() =>
					{
						if(control.TimeRemaining.TotalSeconds <= 0)
						{
							// The countdown is already over: keep pulsing while below the
							// threshold, otherwise stop the timer.
							if (control.TimeRemaining < control.PulseWhenTimeRemainingLessThan)
							{
                                control.ScaleTo(1.1, 250)
                                    .ContinueWith(m => control.ScaleTo(1, 250));
                            }
                            else
                                control.Timer?.Dispose();
                            
							return;
						}

						control.TimeRemaining = control.TimeRemaining.Subtract(new TimeSpan(0, 0, 1));
						control.InvalidateSurface();

						// Runs on the tick that reaches zero or below; later ticks take the early
						// branch above, so the timer runs it once per countdown.
						if (control.TimeRemaining.TotalSeconds <= 0)
						{
							control.CommandCountDownFinished?.Execute(CancellationToken.None);
						}

                        if (control.TimeRemaining < control.PulseWhenTimeRemainingLessThan)
                        {
                            control.ScaleTo(1.1, 250)
								.ContinueWith(m => control.ScaleTo(1, 250));
                        }
                    });
            }, null, 1000, 1000);
        }
	}
}

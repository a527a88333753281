/*
 * Shows a countdown of whole seconds on a round button and switches it to a finished look when the
 * count reaches zero or the button is tapped. Setting TimeRemaining from outside redraws the text
 * and corner radius and restarts a one-second System.Threading.Timer. Each tick runs on the main
 * thread and subtracts one second, and TimeRemainingChanged spots that exact one-second drop and
 * returns early so a tick does not restart its own timer. SwitchToFinishedState stops the timer,
 * shows FinishedText, animates the corner from CountDownCorner to FinishedCorner and runs
 * CountDownFinishedCommand; a tap after that runs FinishedCommand instead.
 */
using System;
using System.Threading;

namespace Debate.Controls
{
    public class RoundCountDownButton : Button
    {
        /// <summary>
        /// The control owns this timer: it is disposed and replaced on each external TimeRemaining
        /// change, and disposed when the finished state is entered. Its callback runs on a
        /// thread-pool thread, not the UI thread.
        /// </summary>
        private Timer Timer { get; set; }

        public RoundCountDownButton()
        {
            MinimumHeightRequest = 60;
            MinimumWidthRequest = 60;
            // Starts in the finished look, which matches the zero default of TimeRemaining.
            CornerRadius = FinishedCorner;
            // Command_Click builds a new Command on every read, so it is read once here and this
            // one instance stays bound.
            Command = Command_Click;
        }

        #region Properties

        public bool FixedSize
        {
            get => (bool)GetValue(FixedSizeProperty);
            set => SetValue(FixedSizeProperty, value);
        }

        public void UpdateFixedSized()
        {
        }

        public static readonly BindableProperty FinishedTextProperty = BindableProperty.Create("FinishedText", typeof(string), typeof(RoundCountDownButton), "",
                BindingMode.TwoWay, propertyChanged: FinishedTextChanged);

        /// <summary>
        /// Both corner properties share this handler, which reapplies the radius for the current
        /// state, so changing CountDownCorner while finished shows nothing until the next
        /// countdown.
        /// </summary>
        static void CornerSizeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // property changed
            RoundCountDownButton b = (RoundCountDownButton)bindable;

            if (b.TimeRemaining.TotalSeconds > 0)
                b.CornerRadius = b.CountDownCorner;
            else
                b.CornerRadius = b.FinishedCorner;
        }

        public TimeSpan PulseWhenTimeRemainingLessThan
        {
            get => (TimeSpan)GetValue(PulseWhenTimeRemainingLessThanProperty);
            set => SetValue(PulseWhenTimeRemainingLessThanProperty, value);
        }
        public static readonly BindableProperty PulseWhenTimeRemainingLessThanProperty = BindableProperty.Create("PulseWhenTimeRemainingLessThan", typeof(TimeSpan), typeof(RoundCountDownButton), TimeSpan.Zero,
                BindingMode.TwoWay);

        public string FinishedText
        {
            get => (string)GetValue(FinishedTextProperty);
            set => SetValue(FinishedTextProperty, value);
        }

        public static readonly BindableProperty FinishedCornerProperty = BindableProperty.Create("FinishedCorner", typeof(int), typeof(RoundCountDownButton), 0,
                 BindingMode.TwoWay, propertyChanged: CornerSizeChanged);

        /// <summary>
        /// Only touches the display while finished; during a countdown the text shows seconds and
        /// the new FinishedText appears when SwitchToFinishedState runs.
        /// </summary>
        static void FinishedTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // property changed
            RoundCountDownButton b = (RoundCountDownButton)bindable;

            if (b.TimeRemaining.TotalSeconds <= 0)
            {
                b.CornerRadius = b.FinishedCorner;
                b.Text = b.FinishedText;
            }
        }

        public int FinishedCorner
        {
            get => (int)GetValue(FinishedCornerProperty);
            set => SetValue(FinishedCornerProperty, value);
        }

        public static readonly BindableProperty FinishedCommandProperty = BindableProperty.Create("FinishedCommand", typeof(Command), typeof(RoundCountDownButton), null,
                BindingMode.TwoWay);

        public Command FinishedCommand
        {
            get => (Command)GetValue(FinishedCommandProperty);
            set => SetValue(FinishedCommandProperty, value);
        }

        public static readonly BindableProperty CountDownFinishedCommandProperty = BindableProperty.Create("CountDownFinishedCommand", typeof(Command), typeof(RoundCountDownButton), null,
                BindingMode.TwoWay);

        public Command CountDownFinishedCommand
        {
            get => (Command)GetValue(CountDownFinishedCommandProperty);
            set => SetValue(CountDownFinishedCommandProperty, value);
        }

        public static readonly BindableProperty CountDownCornerProperty = BindableProperty.Create("CountDownCorner", typeof(int), typeof(RoundCountDownButton), 30,
                BindingMode.TwoWay, propertyChanged: CornerSizeChanged);

        public int CountDownCorner
        {
            get => (int)GetValue(CountDownCornerProperty);
            set => SetValue(CountDownCornerProperty, value);
        }

        public static readonly BindableProperty TimeRemainingProperty = BindableProperty.Create("TimeRemaining", typeof(TimeSpan), typeof(RoundCountDownButton), TimeSpan.Zero,
                BindingMode.TwoWay, propertyChanged: TimeRemainingChanged);

        public TimeSpan TimeRemaining
        {
            get => (TimeSpan)GetValue(TimeRemainingProperty);
            set => SetValue(TimeRemainingProperty, value);
        }
        public static readonly BindableProperty FixedSizeProperty = BindableProperty.Create("FixedSize", typeof(bool), typeof(RoundCountDownButton), false,
                BindingMode.TwoWay);


        #endregion


        #region events

        /// <summary>
        /// Runs on every TimeRemaining change, including the timer's own decrements, so it must
        /// tell those apart from values set from outside.
        /// </summary>
        static void TimeRemainingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // time remaining changed, we set the timer, at the end of the timer, we check the time remaining. if it has changed, we know that the user has updated it.

            // property changed
            RoundCountDownButton control = (RoundCountDownButton)bindable;
            // A drop of exactly one second counts as a tick: 10s to 9s returns here and leaves the
            // running timer alone. Setting 10s to 30s falls through, shows 30 and restarts the
            // timer, so the first tick comes a full second later. A value set from outside that is
            // exactly one second lower is handled like a tick.
            if (((TimeSpan)oldValue).Subtract(new TimeSpan(0, 0, 1)) == (TimeSpan)newValue)
            {
                // the set timer caused this call
                return;
            }
            else
            // time remaining has changed, animate to remaining number
            {
                if (control.TimeRemaining.TotalSeconds > 0)
                {
                    control.CornerRadius = control.CountDownCorner;
                    // TotalSeconds is printed as is, so 1:30 shows as 90 and a fractional value
                    // shows its decimals.
                    control.Text = control.TimeRemaining.TotalSeconds.ToString();
                }
                else
                {
                    control.CornerRadius = control.FinishedCorner;
                    control.Text = control.FinishedText;
                }
            }

            // The previous timer is disposed before it is replaced, so two timers do not decrement
            // the same value.
            control.Timer?.Dispose();
            // Due time and period are both 1000 ms; the callback marshals to the main thread
            // because it changes bindable UI properties.
            control.Timer = new Timer(_ =>
            {
                MainThread.BeginInvokeOnMainThread(delegate
                {
                    {
                        if (control.TimeRemaining.TotalSeconds > 0)
                        {
                            control.CornerRadius = control.CountDownCorner;
                            // This assignment re-enters TimeRemainingChanged, which sees the
                            // one-second drop and returns early.
                            control.TimeRemaining = control.TimeRemaining.Subtract(new TimeSpan(0, 0, 1));
                            control.Text = control.TimeRemaining.TotalSeconds.ToString();
                            // At zero the finished state takes over and disposes this timer.
                            if (control.TimeRemaining.TotalSeconds <= 0)
                            {
                                SwitchToFinishedState(control);
                            }
                        }

                        // The test compares full TimeSpans, so with a 10s threshold pulsing starts
                        // at 9s; each pulse grows to 1.1 and back over 500 ms in total.
                        if (control.TimeRemaining < control.PulseWhenTimeRemainingLessThan)
                        {
                            // pulse
                            control.ScaleTo(1.1, 250).ContinueWith(m =>
                            {
                                return control.ScaleTo(1, 250);
                            });
                        }
                    }
                });
            }, null, 1000, 1000);
        }

        private static void SwitchToFinishedState(RoundCountDownButton control)
        {
            // Disposing first stops further ticks, so a tap ends the countdown for good.
            control.Timer?.Dispose();
            control.Text = control.FinishedText;


            // animate the corners changes
            var animation = new Animation(v => control.CornerRadius = (int)v, control.CountDownCorner, control.FinishedCorner, Easing.Linear);
            // Steps every 16 ms over 500 ms; the finish callback sets the exact final radius and
            // text, because animated values are truncated to int.
            animation.Commit(control, "RectangularTransformation", 16, 500, Easing.Linear, (v, c) =>
            {
                control.CornerRadius = control.FinishedCorner;
                control.Text = control.FinishedText;
            });

            // CancellationToken.None is passed as the command parameter.
            control.CountDownFinishedCommand?.Execute(CancellationToken.None);
        }

        /// <summary>
        /// A tap while counting zeroes the time and finishes at once; a tap when already finished
        /// runs FinishedCommand.
        /// </summary>
        private Command Command_Click => new Command(async () =>
        {
            if (TimeRemaining.TotalSeconds > 0)
            {
                // Setting zero goes through TimeRemainingChanged, which shows FinishedText and
                // starts a new timer unless the old value was exactly one second;
                // SwitchToFinishedState disposes that timer right after.
                TimeRemaining = TimeSpan.Zero;
                SwitchToFinishedState(this);
            }
            else
                FinishedCommand?.Execute(CancellationToken.None);
        });
        #endregion
    }
}

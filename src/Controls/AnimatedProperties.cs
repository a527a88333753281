/*
 * Three attached boolean properties that show and hide a View with 250 ms opacity fades instead of
 * abrupt toggles. Pulse and Visible behave the same way. A change to false blocks input, fades out
 * and then hides the view. A change to true shows the view, turns input back on and fades in.
 * ShowAndHideOnce plays one fade-in, a two-second hold and a fade-out, then drops its binding. All
 * visual changes are posted to the main thread, and each path cancels running animations before
 * starting a new one.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace Debate.Controls;

public class AnimatedProperties
{
    public static readonly BindableProperty PulseProperty = BindableProperty.CreateAttached("Pulse", typeof(bool), typeof(AnimatedProperties), true, BindingMode.OneWay, null, OnPulseChanged, null, null, null);

    public static bool GetPulse(BindableObject view)
    {
        return (bool)view.GetValue(PulseProperty);
    }

    public static void SetPulse(BindableObject view, bool value)
    {
        view.SetValue(PulseProperty, value);
    }

    private static void OnPulseChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not View view)
        {
            return;
        }

        // When the old and new values match, no fade runs and IsVisible is simply set to the
        // value.
        if ((bool)oldValue == (bool)newValue)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                view.IsVisible = (bool)newValue;
            });

            return;
        }

        MainThread.BeginInvokeOnMainThread(() =>
        {
            if (!(bool)newValue)
            {
                // Input is blocked before the fade starts, so the view cannot be tapped during its
                // 250 ms fade-out.
                view.InputTransparent = true;
                view.CancelAnimations();
                // IsVisible becomes false only after the fade task completes, so the view stays in
                // the layout while it fades.
                view.FadeTo(0, 250).ContinueWith((m) => view.IsVisible = false, TaskContinuationOptions.ExecuteSynchronously);

                return;
            }

            // The view must be visible before fading to opacity 1, or the fade-in would not be
            // seen.
            view.CancelAnimations();
            view.IsVisible = true;
            view.InputTransparent = false;
            view.FadeTo(1, 250);
        });
    }

    public static readonly BindableProperty ShowAndHideOnceProperty = BindableProperty.CreateAttached("ShowAndHideOnce", typeof(bool), typeof(AnimatedProperties), true, BindingMode.OneWay, null, OnShowAndHideOnceChanged, null, null, null);

    public static bool GetShowAndHideOnce(BindableObject view)
    {
        return (bool)view.GetValue(ShowAndHideOnceProperty);
    }

    public static void SetShowAndHideOnce(BindableObject view, bool value)
    {
        view.SetValue(ShowAndHideOnceProperty, value);
    }

    private static void OnShowAndHideOnceChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not View view)
        {
            return;
        }

        MainThread.BeginInvokeOnMainThread(() =>
        {
            // Setting false hides the view at once, with no fade, and leaves input blocked.
            if (!(bool)newValue)
            {
                view.CancelAnimations();
                view.IsVisible = false;
                view.InputTransparent = true;

                return;
            }

            // Input stays blocked for the whole show-and-hide sequence, and no step here turns it
            // back on.
            view.InputTransparent = true;
            view.CancelAnimations();
            view.IsVisible = true;
            // The sequence takes about 2.5 seconds: a 250 ms fade-in, a 2000 ms hold and a 250 ms
            // fade-out.
            Task.Run(async () =>
            {
                await view.FadeTo(1, 250);

                await Task.Delay(2000);

                await view.FadeTo(0, 250);

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    view.IsVisible = false;
                });

                // Removing the binding stops a bound source from starting the sequence again
                // through later changes.
                view.RemoveBinding(ShowAndHideOnceProperty);
            });
        });
    }

    public static readonly BindableProperty VisibleProperty = BindableProperty.CreateAttached("Visible", typeof(bool), typeof(AnimatedProperties), true, BindingMode.OneWay, null, OnVisibleChanged, null, null, null);

    public static bool GetVisible(BindableObject view)
    {
        return (bool)view.GetValue(VisibleProperty);
    }

    public static void SetVisible(BindableObject view, bool value)
    {
        view.SetValue(VisibleProperty, value);
    }

    /// <summary>
    /// Same logic as OnPulseChanged, driven by the Visible property.
    /// </summary>
    private static void OnVisibleChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not View view)
        {
            return;
        }

        if ((bool)oldValue == (bool)newValue)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                view.IsVisible = (bool)newValue;
            });

            return;
        }

        MainThread.BeginInvokeOnMainThread(() =>
        {
            if (!(bool)newValue)
            {
                view.InputTransparent = true;
                view.CancelAnimations();
                view.FadeTo(0, 250).ContinueWith((m) => view.IsVisible = false, TaskContinuationOptions.ExecuteSynchronously);

                return;
            }

            view.CancelAnimations();
            view.IsVisible = true;
            view.InputTransparent = false;
            view.FadeTo(1, 250);
        });
    }
}

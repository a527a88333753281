/*
 * Attached boolean that, once set true on a Page, ties Android full-screen mode to that page's
 * visibility. The window gets the Fullscreen flag when the page appears and loses it when the page
 * disappears. The flag goes to whichever activity is current at that moment.
 */
using Android.Views;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace Debate.Controls;

public class AndroidPage
{
    public static readonly BindableProperty PrefersStatusBarHiddenProperty = BindableProperty.CreateAttached("PrefersStatusBarHidden", typeof(bool), typeof(AndroidPage), false, BindingMode.OneWay, null, OnPrefersStatusBarHiddenChanged, null, null, null);

    public static bool GetPrefersStatusBarHidden(BindableObject view)
    {
        return (bool)view.GetValue(PrefersStatusBarHiddenProperty);
    }

    public static void SetPrefersStatusBarHidden(BindableObject view, bool value)
    {
        view.SetValue(PrefersStatusBarHiddenProperty, value);
    }

    private static void OnPrefersStatusBarHiddenChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (!(bindable is Page page))
        {
            return;
        }

        if (!(bool)newValue)
        {
            return;
        }

        page.Appearing += (s, e) =>
        {
            // The null-conditional calls skip the flag when no current activity or window is
            // available.
            Platform.CurrentActivity?.Window?.AddFlags(WindowManagerFlags.Fullscreen);
        };

        page.Disappearing += (s, e) =>
        {
            Platform.CurrentActivity?.Window?.ClearFlags(WindowManagerFlags.Fullscreen);
        };
    }
}

/*
 * Builds the page from its XAML, binds it to the injected DebateViewModel and asks iOS to hide the
 * status bar.
 */
using CommunityToolkit.Maui.Behaviors;
using Debate.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Microsoft.Maui.Controls.Xaml;

namespace Debate.Views;

public partial class DebatePage : ContentPage
{
    public DebatePage(DebateViewModel model)
    {
        InitializeComponent();

        BindingContext = model;
        // The status-bar setting goes on the application's current main page, not on this page
        // instance.
        Application.Current.MainPage.On<Microsoft.Maui.Controls.PlatformConfiguration.iOS>().SetPrefersStatusBarHidden(Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.StatusBarHiddenMode.True);
    }
}

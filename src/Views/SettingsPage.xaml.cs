/*
 * Builds the settings page's XAML-defined controls, then binds them to the injected settings view
 * model.
 */
namespace Debate.Views;

using CommunityToolkit.Maui.Behaviors;
using Debate.Resources.Strings;
using Debate.ViewModels;

public partial class SettingsPage : ContentPage
{
    public SettingsPage(SettingsViewModel model)
    {
        InitializeComponent();

        // Bindings declared in the page's XAML resolve against this view model.
        BindingContext = model;
    }
}

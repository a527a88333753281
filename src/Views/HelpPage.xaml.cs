/*
 * Builds the help page's XAML-declared controls, then binds them to the view model passed into the
 * constructor.
 */
using CommunityToolkit.Maui.Core;
using Debate.ViewModels;
using SkiaSharp;
using SkiaSharp.Extended.UI.Controls;

namespace Debate.Views;

public partial class HelpPage : ContentPage
{
    public HelpPage(HelpViewModel model)
    {
        InitializeComponent();
        BindingContext = model;
    }
}

using static Debate.Service;

namespace Debate.Views;

/// <summary>
/// Main page of the application.
/// </summary>
public partial class MainPage : ContentPage
{
    #region Constructors

    /// <summary>
    /// Constructor for MainPage.
    /// </summary>
    public MainPage()
    {
        // Builds the XAML-defined controls, which inherit the binding context set below.
        InitializeComponent();

        //	Set binding context.
        BindingContext = Ioc.GetService<ViewModels.MainViewModel>();
    }

    #endregion
}

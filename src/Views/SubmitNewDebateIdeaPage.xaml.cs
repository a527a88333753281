/*
 * Builds the page's XAML layout, then binds it to the passed-in view model.
 */
using Debate.Controls;
using Debate.ViewModels;

namespace Debate.Views
{
    public partial class SubmitNewDebateIdeaPage : ContentPage
    {
        public SubmitNewDebateIdeaPage(SubmitNewDebateIdeaViewModel model)
        {
            InitializeComponent();

            // Bindings declared in the page's XAML resolve against this view model.
            BindingContext = model;
        }
    }
}

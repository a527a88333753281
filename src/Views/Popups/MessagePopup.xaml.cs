/*
 * Code-behind for the message popup page; it only loads the XAML layout.
 */
using Debate.ViewModels.Popups;

namespace Debate.Views.Popups;

public partial class MessagePopup : Mopups.Pages.PopupPage
{
    public MessagePopup()
    {
        InitializeComponent();
    }
}

/*
 * Code-behind for the accept-or-cancel prompt popup page; its constructor only loads the XAML
 * markup.
 */
using Debate.ViewModels.Popups;
using Mopups.Pages;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Debate.Views.Popups;

public partial class MessagePromptPopup : PopupPage
{
	public MessagePromptPopup()
	{
		InitializeComponent();
	}
}

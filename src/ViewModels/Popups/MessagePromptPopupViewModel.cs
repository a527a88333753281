/*
 * Holds the text and result of a prompt popup; both commands close the popup stack.
 */
using Debate.Services.Interfaces;

namespace Debate.ViewModels.Popups;


public class MessagePromptPopupViewModel
{
	public string Title { get; set; }
	public string Message { get; set; }
	public string Accept { get; set; }
	public string Close { get; set; }
	public bool Accepted { get; set; }

	public Command Command_Close { get { return new Command(async () => { await Ioc.GetService<IViewService>().PopPopupsAsync(); }); } }

	/// <summary>
	/// Accepted lets the caller tell, after closing, which button was used.
	/// </summary>
	public Command Command_Accept { get { return new Command(async () => { Accepted = true; await Ioc.GetService<IViewService>().PopPopupsAsync(); }); } }
}

/*
 * Holds a popup's title, message and close-button text. Closing dismisses the open popups through
 * the view service.
 */
using Debate.Services.Interfaces;

namespace Debate.ViewModels.Popups;

public class MessagePopupViewModel
{
    public string Title { get; set; }
    public string Message { get; set; }

    public string Close { get; set; }
    public Command Command_Close
    {
        get => new Command(async () =>
        {
            await Ioc.GetService<IViewService>().PopPopupsAsync();
        });
    }
}

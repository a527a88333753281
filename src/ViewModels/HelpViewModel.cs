/*
 * Offers only a close command, which pops the current page through the view service.
 */
using Debate.Services.Interfaces;

namespace Debate.ViewModels;

public class HelpViewModel : BaseViewModel
{
    public Command Command_Close
    {
        get => new Command(async () =>
        {
            await Ioc.GetService<IViewService>().PopAsync();
        });
    }
}

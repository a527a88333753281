/*
 * Builds the root page inside a NavigationPage, then on start initialises analytics and remote
 * config and starts purchase setup and question-pack loading without awaiting them.
 */
using Debate.Services.Interfaces;

namespace Debate;

public partial class App : Application
{
    public App()
    {
        InitializeComponent();

        MainPage = new NavigationPage(new Views.MainPage());
    }

    protected override void OnStart()
    {
        Ioc.GetService<IAnalyticsService>().Initialise();
        Ioc.GetService<IRemoteConfigService>().Initialise(true);
        _ = Ioc.GetService<IPurchaseService>().InitialiseAsync();
        _ = Ioc.GetService<IQuestionService>().LoadQuestionPacksAsync();
    }
}

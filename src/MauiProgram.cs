/*
 * Configures and builds the MAUI app: it hooks in the community toolkit, popup support and
 * SkiaSharp, registers the app's services as singletons so one instance is shared, and registers
 * its view models as transients so each resolve gives a new one.
 */
using CommunityToolkit.Maui;
using Debate.Services;
using Debate.Services.Interfaces;
using Debate.ViewModels;
using Microsoft.Maui.Hosting;
using Mopups.Hosting;
using SkiaSharp.Views.Maui.Controls.Hosting;

namespace Debate;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .ConfigureMopups()
            .UseSkiaSharp();

        builder.Services.AddSingleton<IQuestionService, QuestionService>();
        builder.Services.AddSingleton<IReviewService, ReviewService>();
        builder.Services.AddSingleton<IPurchaseService, PurchaseService>();
        builder.Services.AddSingleton<ISettingsService, SettingsService>();
        builder.Services.AddSingleton<IViewService, ViewService>();
        builder.Services.AddSingleton<IAnalyticsService, AnalyticsService>();
        builder.Services.AddSingleton<IRemoteConfigService, RemoteConfigService>();
        builder.Services.AddSingleton<IDebateIdeaService, DebateIdeaService>();

        builder.Services.AddTransient<MainViewModel>();
        builder.Services.AddTransient<HelpViewModel>();
        builder.Services.AddTransient<SettingsViewModel>();
        builder.Services.AddTransient<SubmitNewDebateIdeaViewModel>();

        var app = builder.Build();
        // Service.Ioc stays null until this line, so any code that reads it must run after
        // CreateMauiApp returns.
        Service.Ioc = app.Services;
        return app;
    }
}

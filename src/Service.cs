namespace Debate;

/// <summary>
/// The app's services, set by MauiProgram once the app is built.
/// </summary>
public static class Service
{
    public static IServiceProvider Ioc { get; set; }
}

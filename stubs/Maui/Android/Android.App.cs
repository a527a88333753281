// Stand-in for Android.App.Application and Android.App.Activity: the application context, and an activity with a window.
using Android.Content;

namespace Android.App;

public class Application : Context
{
	public static Context Context { get; } = new Application();
}

public class Activity : Context
{
	public Views.Window Window { get; } = new();
}

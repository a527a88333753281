// Stand-in for Microsoft.Maui.ApplicationModel.Platform (Android): the phone stand-in's one activity, with its window.
namespace Microsoft.Maui.ApplicationModel;

public static class Platform
{
	private static readonly global::Android.App.Activity _currentActivity = new();

	public static global::Android.App.Activity CurrentActivity => _currentActivity;
}

// Stand-in for Android.Content.Context and Android.Content.PM.PackageManager: the app's package name, and an
// installer that is not known, as for a sideloaded app.
namespace Android.Content;

public class Context
{
	public string PackageName => Microsoft.Maui.ApplicationModel.AppInfo.PackageName;

	public PM.PackageManager PackageManager { get; } = new();
}

// Stand-in for Android.Content.PM.PackageManager: the app was not installed from a store, so no installer is known.
namespace Android.Content.PM;

public class PackageManager
{
	public string GetInstallerPackageName(string packageName) => null;
}

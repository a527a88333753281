// Stand-in for Microsoft.Maui.ApplicationModel.VersionTracking: the current version and build, as AppInfo gives them.
namespace Microsoft.Maui.ApplicationModel;

public static class VersionTracking
{
	public static string CurrentVersion => AppInfo.VersionString;

	public static string CurrentBuild => AppInfo.BuildString;
}

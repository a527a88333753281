// Stand-in for Microsoft.Maui.ApplicationModel.VersionTracking: the current build, as AppInfo gives it.
namespace Microsoft.Maui.ApplicationModel;

public static class VersionTracking
{
	public static string CurrentBuild => AppInfo.BuildString;
}

// Stand-in for Microsoft.Maui.ApplicationModel.AppInfo: name and version from the app's assembly
// (the ApplicationDisplayVersion and ApplicationVersion of its project).
namespace Microsoft.Maui.ApplicationModel;

public static class AppInfo
{
	public static string Name => Stubs.AppPackage.Assembly.GetName().Name;

	public static string PackageName => "com.companyname." + Name.ToLowerInvariant();

	public static string VersionString => Stubs.AppPackage.Metadata("ApplicationDisplayVersion");

	public static string BuildString => Stubs.AppPackage.Metadata("ApplicationVersion");
}

// Stand-in for the app's package on the phone: which assembly is the app, and the version its project gives it
// (ApplicationDisplayVersion, ApplicationVersion). Not part of any real package; AppInfo and VersionTracking read it.
using System.Reflection;

namespace Stubs;

public static class AppPackage
{
	/// <summary>The app's assembly; the host sets it at start.</summary>
	public static Assembly Assembly { get; set; }

	internal static string Metadata(string key) =>
		Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == key).Value;
}

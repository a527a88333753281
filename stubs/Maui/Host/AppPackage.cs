// Stand-in for the app's package on the phone: which assembly is the app, and the version its project gives it
// (ApplicationDisplayVersion, ApplicationVersion). Not part of any real package; AppInfo and VersionTracking read it.
using System.Reflection;

namespace Stubs;

public static class AppPackage
{
	private static Assembly _assembly;

	/// <summary>The app's assembly; the host sets it at start. Unset, it is the loaded assembly that carries the app project's version.</summary>
	public static Assembly Assembly
	{
		get => _assembly ?? AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => Metadata(a, "ApplicationVersion") != null)
			?? throw new InvalidOperationException("No app assembly: set Stubs.AppPackage.Assembly.");
		set => _assembly = value;
	}

	internal static string Metadata(string key) =>
		Metadata(Assembly, key) ?? throw new InvalidOperationException($"The app assembly {Assembly.GetName().Name} has no AssemblyMetadata \"{key}\".");

	private static string Metadata(Assembly assembly, string key) =>
		assembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == key)?.Value;
}

// Stand-in for Android.OS.Build and Android.OS.Bundle: the phone stand-in's own fixed description.
namespace Android.OS;

/// <summary>
/// Fixed values here, unlike Android, which reports the running device's own.
/// </summary>
public static class Build
{
	public static string Model => "Host stand-in";

	public static string Manufacturer => "Stubs";

	public static string Hardware => "host";

	public static string Device => "host";

	public static string CpuAbi => "x86_64";

	public static class VERSION
	{
		public static string Release => "14";
	}
}

public class Bundle
{
}

// Stand-in for Microsoft.Maui.Devices.DeviceInfo and DevicePlatform: the device is the phone stand-in, an Android
// phone described by Android.OS.Build (as MAUI reads it on Android).
namespace Microsoft.Maui.Devices;

public static class DeviceInfo
{
	/// <summary>
	/// Always Android, unlike MAUI, which reports the platform it runs on.
	/// </summary>
	public static DevicePlatform Platform => DevicePlatform.Android;

	public static string VersionString => global::Android.OS.Build.VERSION.Release;

	public static string Model => global::Android.OS.Build.Model;
}

public readonly struct DevicePlatform
{
	private readonly string _name;

	private DevicePlatform(string name) => _name = name;

	public static DevicePlatform Android { get; } = new("Android");

	public override string ToString() => _name;
}

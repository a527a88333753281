// Stand-in for Microsoft.Maui.Storage.FileSystem: the app's data folder is the one the host gives the phone,
// and the app's raw assets are the files copied beside the app.
namespace Microsoft.Maui.Storage;

public static class FileSystem
{
	public static string AppDataDirectory => Directory.CreateDirectory(Stubs.Phone.DataDirectory).FullName;

	public static Task<Stream> OpenAppPackageFileAsync(string filename)
	{
		var path = Path.Combine(AppContext.BaseDirectory, filename);
		return Task.FromResult<Stream>(File.OpenRead(path));
	}
}

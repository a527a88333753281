/*
 * Reads typed Firebase Remote Config values, returning the caller's default for absent keys. One
 * shared startup task loads the bundled defaults, then fetches and activates remote values, and
 * can optionally enforce a minimum version. Every getter awaits this task first. Fetch errors are
 * swallowed, so getters still see the defaults.
 */
using Debate.Resources.Strings;
using Debate.Services.Interfaces;
using Firebase.RemoteConfig;

namespace Debate.Services;

public class RemoteConfigService : IRemoteConfigService
{
	FirebaseRemoteConfig? _instance;
	Task? _startupTask;

	public async Task<bool> GetValueAsync(string key, bool defaultValue)
	{
		await InitialiseAsync();

		if (!_instance!.All.ContainsKey(key))
			return defaultValue;

		return _instance.GetBoolean(key);
	}

	public async Task<string> GetValueAsync(string key, string defaultValue)
	{
		await InitialiseAsync();

		if (!_instance!.All.ContainsKey(key))
			return defaultValue;

		return _instance.GetString(key);
	}

	public async Task<long> GetValueAsync(string key, long defaultValue)
	{
		await InitialiseAsync();

		if (!_instance!.All.ContainsKey(key))
			return defaultValue;

		return _instance.GetLong(key);
	}

	async Task InitialiseAsync()
	{
		Initialise(false);

		await _startupTask!;
	}

	public void Initialise(bool enforceMinVersion)
	{
		// Only the first call decides enforceMinVersion; getters reuse the existing task.
		if (_startupTask != null)
			return;

		// Unwrap makes the stored task finish only when the async lambda does.
		_startupTask = Task.Factory.StartNew(async () =>
		{
			_instance = FirebaseRemoteConfig.Instance;

			await _instance.SetDefaultsAsync(Resource.Xml.remoteconfig);

			try
			{
				await _instance.FetchAsync();
				_instance.Activate();

				if (enforceMinVersion)
					await EnforceMinVerstionAsync();
			}
			catch { }
		}).Unwrap();
	}

	async Task EnforceMinVerstionAsync()
	{
		if (!IsUpdateRequiredAsync())
			return;

		// Repeats the alert, update page and quit request while the process keeps running.
		while (true)
		{
			await MainThread.InvokeOnMainThreadAsync(async () =>
			{
				await Ioc.GetService<IViewService>().DisplayAlertAsync(GeneralText.General_OldVersion_Title, GeneralText.General_OldVersion_Message, GeneralText.General_OldVersion_Accept);
				Ioc.GetService<IReviewService>().OpenUpdatePage();
			});
			Microsoft.Maui.Controls.Application.Current?.Quit();
		}
	}

	bool IsUpdateRequiredAsync()
	{
		try
		{
			if (!_instance!.All.ContainsKey("MinVersion"))
				return false;

			string minVersion = _instance.GetString("MinVersion");
			// Keeps the text after the last dot, e.g. "2.1.45" becomes "45", so only build numbers
			// are compared.
			while (minVersion.Contains(@"."))
				minVersion = minVersion.Substring(minVersion.IndexOf(@".") + 1);

			int minVersionBuild = int.Parse(minVersion);

			string currentVersion = VersionTracking.CurrentBuild;
			while (currentVersion.Contains(@"."))
				currentVersion = currentVersion.Substring(currentVersion.IndexOf(@".") + 1);

			int currentVersionBuild = int.Parse(currentVersion);

			return currentVersionBuild < minVersionBuild;
		}
		catch { }

		// A non-numeric version lets the app run.
		return false;
	}
}

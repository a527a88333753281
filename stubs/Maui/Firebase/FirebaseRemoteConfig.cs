// Stand-in for Firebase.RemoteConfig.FirebaseRemoteConfig: defaults from the defaults-map xml that a resource id
// names; there is no server, so FetchAsync changes nothing unless a test's own call put values in ServerValues;
// Activate makes the fetched values current.
using System.Globalization;
using System.Xml.Linq;

namespace Firebase.RemoteConfig;

public class FirebaseRemoteConfig
{
	private readonly object _lock = new();
	private Dictionary<string, string> _defaults = new();
	private Dictionary<string, string> _fetched;
	private Dictionary<string, string> _activated = new();

	public static FirebaseRemoteConfig Instance { get; } = new();

	private FirebaseRemoteConfig()
	{
	}

	/// <summary>What the server would answer; empty, as there is no server, unless a test fills it.</summary>
	public Dictionary<string, string> ServerValues { get; } = new();

	public IDictionary<string, FirebaseRemoteConfigValue> All
	{
		get
		{
			lock (_lock)
			{
				var all = _defaults.ToDictionary(e => e.Key, e => new FirebaseRemoteConfigValue(e.Value));
				foreach (var entry in _activated)
					all[entry.Key] = new FirebaseRemoteConfigValue(entry.Value);
				return all;
			}
		}
	}

	public Task SetDefaultsAsync(int resourceId)
	{
		var document = XDocument.Load(Android.Content.Res.Resources.PathOf(resourceId));
		var defaults = document.Root.Elements("entry").ToDictionary(e => (string)e.Element("key"), e => (string)e.Element("value"));
		lock (_lock)
			_defaults = defaults;
		return Task.CompletedTask;
	}

	/// <summary>A fetch is a round trip to the server: it ends a moment later.</summary>
	public async Task FetchAsync()
	{
		await Task.Delay(100);
		lock (_lock)
		{
			lock (ServerValues)
			{
				if (ServerValues.Count > 0)
					_fetched = new Dictionary<string, string>(ServerValues);
			}
		}
	}

	/// <summary>Makes the fetched values current; true when there were fetched values to activate.</summary>
	public Task<bool> Activate()
	{
		lock (_lock)
		{
			if (_fetched == null)
				return Task.FromResult(false);
			_activated = _fetched;
			_fetched = null;
			return Task.FromResult(true);
		}
	}

	public string GetString(string key) => Value(key).AsString();

	public bool GetBoolean(string key) => Value(key).AsBoolean();

	public long GetLong(string key) => Value(key).AsLong();

	/// <summary>For tests: forgets the defaults, the fetched and activated values and the server's values.</summary>
	public void Reset()
	{
		lock (_lock)
		{
			_defaults = new();
			_fetched = null;
			_activated = new();
			lock (ServerValues)
				ServerValues.Clear();
		}
	}

	/// <summary>
	/// A key in neither map throws KeyNotFoundException here; Firebase instead gives its static
	/// defaults: an empty string, false or zero.
	/// </summary>
	private FirebaseRemoteConfigValue Value(string key) => All[key];
}

public class FirebaseRemoteConfigValue
{
	private static readonly string[] _true = { "1", "true", "t", "yes", "y", "on" };
	private readonly string _value;

	internal FirebaseRemoteConfigValue(string value) => _value = value ?? "";

	public string AsString() => _value;

	public bool AsBoolean() => _true.Contains(_value, StringComparer.OrdinalIgnoreCase);

	public long AsLong() => long.Parse(_value, CultureInfo.InvariantCulture);
}

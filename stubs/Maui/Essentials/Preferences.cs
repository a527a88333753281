// Stand-in for Microsoft.Maui.Storage.Preferences: kept in preferences.json in FileSystem.AppDataDirectory,
// read on each Get and written on each Set, so a restart on the same folder sees the values again.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Microsoft.Maui.Storage;

public static class Preferences
{
	private static readonly object _lock = new();

	public static void Remove(string key)
	{
		lock (_lock)
		{
			var values = Load();
			if (values.Remove(key))
				Save(values);
		}
	}

	public static string Get(string key, string defaultValue) => GetValue(key, defaultValue);
	public static int Get(string key, int defaultValue) => GetValue(key, defaultValue);
	public static bool Get(string key, bool defaultValue) => GetValue(key, defaultValue);

	public static void Set(string key, string value) => SetValue(key, value == null ? null : JsonValue.Create(value));
	public static void Set(string key, int value) => SetValue(key, JsonValue.Create(value));
	public static void Set(string key, bool value) => SetValue(key, JsonValue.Create(value));

	private static T GetValue<T>(string key, T defaultValue)
	{
		lock (_lock)
		{
			var values = Load();
			return values.TryGetPropertyValue(key, out var value) ? value.GetValue<T>() : defaultValue;
		}
	}

	// Set with null removes the key, as MAUI does.
	private static void SetValue(string key, JsonNode value)
	{
		lock (_lock)
		{
			var values = Load();
			if (value == null)
				values.Remove(key);
			else
				values[key] = value;
			Save(values);
		}
	}

	private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

	private static JsonObject Load()
	{
		var path = FilePath;
		return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject();
	}

	private static void Save(JsonObject values) =>
		File.WriteAllText(FilePath, values.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
}

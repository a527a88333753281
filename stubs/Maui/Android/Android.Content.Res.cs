// Stand-in for Android.Content.Res.Resources' lookup of a resource by id: the id names a kind and a name in
// Debate.Resource (Xml.remoteconfig), and the file is Platforms/Android/Resources/<kind>/<name>.* beside the app.
namespace Android.Content.Res;

internal static class Resources
{
	public static string PathOf(int id)
	{
		foreach (var kind in typeof(global::Debate.Resource).GetNestedTypes())
		{
			var field = kind.GetFields().FirstOrDefault(f => f.IsLiteral && f.FieldType == typeof(int) && (int)f.GetRawConstantValue() == id);
			if (field == null)
				continue;

			var folder = Path.Combine(AppContext.BaseDirectory, "Platforms", "Android", "Resources", kind.Name.ToLowerInvariant());
			var file = Directory.Exists(folder) ? Directory.GetFiles(folder, field.Name + ".*").FirstOrDefault() : null;
			return file ?? throw new FileNotFoundException($"No file for resource {kind.Name}.{field.Name} in {folder}.");
		}
		throw new KeyNotFoundException($"No resource with id 0x{id:x8}.");
	}
}

// Stand-in for Android.Content.Res.Resources' lookup of a resource by id: the id names a kind and a name in
// Debate.Resource (Xml.remoteconfig), and the file is Platforms/Android/Resources/<kind>/<name>.* beside the app.
namespace Android.Content.Res;

internal static class Resources
{
	public static string PathOf(int id)
	{
		var field = typeof(global::Debate.Resource).GetNestedTypes().SelectMany(kind => kind.GetFields()).First(f => f.IsLiteral && f.FieldType == typeof(int) && (int)f.GetRawConstantValue() == id);
		var folder = Path.Combine(AppContext.BaseDirectory, "Platforms", "Android", "Resources", field.DeclaringType.Name.ToLowerInvariant());
		return Directory.GetFiles(folder, field.Name + ".*").First();
	}
}

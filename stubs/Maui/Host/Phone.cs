// Stand-in for the phone itself: what the stand-ins hand to the host (the mail app, the store, quitting)
// and the folder the host gives the app for its data. Not part of any real package.
namespace Stubs;

public static class Phone
{
	public static string DataDirectory { get; set; }

	/// <summary>What the app handed to the phone, in order: ("mail", EmailMessage), ("review", appId), ("listing", appId), ("quit", null).</summary>
	public static List<(string What, object Item)> Handed { get; } = new();

	public static event Action<string, object> HandedOver;

	public static void Hand(string what, object item)
	{
		lock (Handed)
			Handed.Add((what, item));
		HandedOver?.Invoke(what, item);
	}
}

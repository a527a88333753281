// Stand-in for Android.Views.Window: it keeps its flags (Attributes.Flags), added and cleared by the app.
namespace Android.Views;

[Flags]
public enum WindowManagerFlags
{
	/// <summary>
	/// Only Fullscreen exists here, unlike Android's full flag set.
	/// </summary>
	Fullscreen = 1024,
}

public class Window
{
	public WindowManagerLayoutParams Attributes { get; } = new();

	public void AddFlags(WindowManagerFlags flags)
	{
		lock (Attributes)
			Attributes.Flags |= flags;
	}

	public void ClearFlags(WindowManagerFlags flags)
	{
		lock (Attributes)
			Attributes.Flags &= ~flags;
	}
}

public class WindowManagerLayoutParams
{
	public WindowManagerFlags Flags { get; set; }
}

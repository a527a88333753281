// Stand-in for Microsoft.Maui.Controls' animations: every animation ends at once at its final value.
namespace Microsoft.Maui
{
	public class Easing
	{
		public static readonly Easing Linear = new();
	}
}

namespace Microsoft.Maui.Controls
{
	public interface IAnimatable { }

	public class Animation(Action<double> callback, double start = 0, double end = 1, Easing easing = null)
	{
		public void Commit(IAnimatable owner, string name, uint rate = 16, uint length = 250, Easing easing = null, Action<double, bool> finished = null)
		{
			callback(end);
			finished?.Invoke(end, false);
		}
	}

	public static class ViewExtensions
	{
		public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250)
		{
			view.Opacity = opacity;
			// True here; MAUI returns true only for a cancelled animation and false when it
			// finishes.
			return Task.FromResult(true);
		}

		public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250)
		{
			view.Scale = scale;
			return Task.FromResult(true);
		}

		public static void CancelAnimations(this VisualElement view) { }
	}
}

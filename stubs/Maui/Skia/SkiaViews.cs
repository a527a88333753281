// Stand-in for SkiaSharp.Views.Maui and SkiaSharp.Extended.UI.Maui: SKCanvasView paints on a real SkiaSharp
// raster surface of its size when invalidated and takes the host's tap as a touch; SKLottieView and
// SKConfettiView show nothing.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using SkiaSharp;

namespace SkiaSharp.Views.Maui
{
	public enum SKTouchAction { Pressed }

	public class SKTouchEventArgs(SKTouchAction type) : EventArgs
	{
		public SKTouchAction ActionType { get; } = type;
	}

	public class SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info) : EventArgs
	{
		public SKSurface Surface { get; } = surface;
		public SKImageInfo Info { get; } = info;
	}

	public static class Extensions
	{
		public static SKColor ToSKColor(this Microsoft.Maui.Graphics.Color color)
			=> new((byte)(color.Red * 255), (byte)(color.Green * 255), (byte)(color.Blue * 255), (byte)(color.Alpha * 255));
	}
}

namespace SkiaSharp.Views.Maui.Controls
{
	public class SKCanvasView : View
	{
		public static readonly BindableProperty EnableTouchEventsProperty = BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

		public bool EnableTouchEvents { get => (bool)GetValue(EnableTouchEventsProperty); set => SetValue(EnableTouchEventsProperty, value); }

		/// <summary>The pixels of the last paint.</summary>
		public SKBitmap Snapshot { get; private set; }

		/// <summary>
		/// Paints at once on the calling thread into a surface sized from Width and Height rounded
		/// up (10.2 by 5 gives 11 by 5), and does nothing while either is zero or less, whereas
		/// SkiaSharp schedules a redraw.
		/// </summary>
		public void InvalidateSurface()
		{
			var width = (int)Math.Ceiling(Width);
			var height = (int)Math.Ceiling(Height);
			if (width <= 0 || height <= 0)
				return;
			var info = new SKImageInfo(width, height);
			using var surface = SKSurface.Create(info);
			OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
			using var image = surface.Snapshot();
			Snapshot = SKBitmap.FromImage(image);
		}

		protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) { }

		protected virtual void OnTouch(SKTouchEventArgs e) { }

		/// <summary>The host's tap: a press.</summary>
		internal void SendTap()
		{
			// Raises the touch with no location and whether or not EnableTouchEvents is set,
			// unlike SkiaSharp, which sends touches only when that is true.
			OnTouch(new SKTouchEventArgs(SKTouchAction.Pressed));
		}
	}
}

namespace SkiaSharp.Views.Maui.Controls.Hosting
{
	public static class AppHostBuilderExtensions
	{
		public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
	}
}

namespace SkiaSharp.Extended.UI.Controls
{
	public class SKLottieView : ContentView
	{
		public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(string), typeof(SKLottieView), null);
		public static readonly BindableProperty RepeatCountProperty = BindableProperty.Create(nameof(RepeatCount), typeof(int), typeof(SKLottieView), 0);
		public static readonly BindableProperty IsAnimationEnabledProperty = BindableProperty.Create(nameof(IsAnimationEnabled), typeof(bool), typeof(SKLottieView), true);

		public string Source { get => (string)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
		public int RepeatCount { get => (int)GetValue(RepeatCountProperty); set => SetValue(RepeatCountProperty, value); }
		public bool IsAnimationEnabled { get => (bool)GetValue(IsAnimationEnabledProperty); set => SetValue(IsAnimationEnabledProperty, value); }
	}

	public class SKConfettiView : ContentView { }
}

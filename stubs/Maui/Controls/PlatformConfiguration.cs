// Stand-in for Microsoft.Maui.Controls' platform-specific calls (On<iOS>(), On<Android>()): the values are kept
// on the element, as plain bindable values.
namespace Microsoft.Maui.Controls
{
	public interface IConfigPlatform { }

	public interface IPlatformElementConfiguration<out TPlatform, out TElement> where TPlatform : IConfigPlatform where TElement : Element
	{
		TElement Element { get; }
	}

	internal sealed class PlatformElementConfiguration<TPlatform, TElement>(TElement element) : IPlatformElementConfiguration<TPlatform, TElement>
		where TPlatform : IConfigPlatform where TElement : Element
	{
		public TElement Element { get; } = element;
	}
}

namespace Microsoft.Maui.Controls.PlatformConfiguration
{
	public sealed class iOS : IConfigPlatform { }
	public sealed class Android : IConfigPlatform { }
}

namespace Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific
{
	using FormsElement = Microsoft.Maui.Controls.Page;

	/// <summary>
	/// Lacks MAUI's False member of StatusBarHiddenMode and Slide member of UIStatusBarAnimation.
	/// </summary>
	public enum StatusBarHiddenMode { Default, True }
	public enum UIStatusBarAnimation { None, Fade }

	public static class Page
	{
		public static readonly BindableProperty PrefersStatusBarHiddenProperty = BindableProperty.CreateAttached("PrefersStatusBarHidden", typeof(StatusBarHiddenMode), typeof(Page), StatusBarHiddenMode.Default);
		public static readonly BindableProperty PreferredStatusBarUpdateAnimationProperty = BindableProperty.CreateAttached("PreferredStatusBarUpdateAnimation", typeof(UIStatusBarAnimation), typeof(Page), UIStatusBarAnimation.None);

		/// <summary>
		/// Only stores the value on the page, whereas on iOS MAUI also hides or shows the status
		/// bar.
		/// </summary>
		public static IPlatformElementConfiguration<iOS, FormsElement> SetPrefersStatusBarHidden(this IPlatformElementConfiguration<iOS, FormsElement> config, StatusBarHiddenMode value)
		{
			config.Element.SetValue(PrefersStatusBarHiddenProperty, value);
			return config;
		}
	}
}

namespace Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific
{
	using FormsElement = Microsoft.Maui.Controls.Application;

	public enum WindowSoftInputModeAdjust { Pan, Resize }

	public static class Application
	{
		public static readonly BindableProperty WindowSoftInputModeAdjustProperty = BindableProperty.Create("WindowSoftInputModeAdjust", typeof(WindowSoftInputModeAdjust), typeof(Application), WindowSoftInputModeAdjust.Pan);

		public static WindowSoftInputModeAdjust GetWindowSoftInputModeAdjust(BindableObject element) => (WindowSoftInputModeAdjust)element.GetValue(WindowSoftInputModeAdjustProperty);

		public static IPlatformElementConfiguration<Android, FormsElement> UseWindowSoftInputModeAdjust(this IPlatformElementConfiguration<Android, FormsElement> config, WindowSoftInputModeAdjust value)
		{
			config.Element.SetValue(WindowSoftInputModeAdjustProperty, value);
			return config;
		}
	}
}


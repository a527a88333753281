// Stand-in for CommunityToolkit.Maui: StatusBarBehavior, IconTintColorBehavior and AvatarView keep their
// values as plain bindable values; nothing is drawn.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
	public static class AppBuilderExtensions
	{
		/// <summary>
		/// Adds nothing to the builder here, whereas the toolkit's own call registers its handlers
		/// and services.
		/// </summary>
		public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
	}
}

namespace CommunityToolkit.Maui.Core
{
	/// <summary>
	/// Lacks the toolkit's LightContent member, so DarkContent has a different underlying number
	/// here.
	/// </summary>
	public enum StatusBarStyle { Default, DarkContent }
}

namespace CommunityToolkit.Maui.Extensions
{
	// CountDownButton names this namespace; it calls none of its members.
	public static class ColorConversionExtensions { }
}

namespace CommunityToolkit.Maui.Behaviors
{
	using CommunityToolkit.Maui.Core;

	public class StatusBarBehavior : Behavior
	{
		public static readonly BindableProperty StatusBarColorProperty = BindableProperty.Create(nameof(StatusBarColor), typeof(Color), typeof(StatusBarBehavior), Colors.Transparent);
		public static readonly BindableProperty StatusBarStyleProperty = BindableProperty.Create(nameof(StatusBarStyle), typeof(StatusBarStyle), typeof(StatusBarBehavior), StatusBarStyle.Default);

		public Color StatusBarColor { get => (Color)GetValue(StatusBarColorProperty); set => SetValue(StatusBarColorProperty, value); }
		public StatusBarStyle StatusBarStyle { get => (StatusBarStyle)GetValue(StatusBarStyleProperty); set => SetValue(StatusBarStyleProperty, value); }
	}

	public class IconTintColorBehavior : Behavior
	{
		public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(IconTintColorBehavior), null);

		public Color TintColor { get => (Color)GetValue(TintColorProperty); set => SetValue(TintColorProperty, value); }
	}
}

namespace CommunityToolkit.Maui.Views
{
	public class AvatarView : Border
	{
		public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(AvatarView), null);
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(AvatarView), null);
		public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(AvatarView), null);
		public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(AvatarView), 1.0);
		/// <summary>
		/// CornerRadius is a plain double here, whereas the toolkit's AvatarView uses MAUI's
		/// CornerRadius type with one radius per corner.
		/// </summary>
		public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(AvatarView), 24.0);
		public static readonly BindableProperty ShowImageBorderProperty = BindableProperty.Create(nameof(ShowImageBorder), typeof(bool), typeof(AvatarView), false);

		public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
		public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
		public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
		public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
		public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
		public bool ShowImageBorder { get => (bool)GetValue(ShowImageBorderProperty); set => SetValue(ShowImageBorderProperty, value); }
	}
}

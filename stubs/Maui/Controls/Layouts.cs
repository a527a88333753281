// Stand-in for Microsoft.Maui's layouts and layout managers: a layout holds its children; there is no layout
// pass, so no layout manager runs.
using System.Collections;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace Microsoft.Maui
{
	/// <summary>
	/// Lacks MAUI's Hidden member of Visibility and the End and Justify members of TextAlignment,
	/// so Collapsed is 1 here rather than 2.
	/// </summary>
	public enum Visibility { Visible, Collapsed }
	public enum TextAlignment { Start, Center }

	public interface IView
	{
		Visibility Visibility { get; }
		double Width { get; }
		double Height { get; }
		double MinimumWidth { get; }
		double MinimumHeight { get; }
		double MaximumWidth { get; }
		double MaximumHeight { get; }
		Size Measure(double widthConstraint, double heightConstraint);
		Size Arrange(Rect bounds);
	}

	public interface IStackLayout : IView
	{
		double Spacing { get; }
	}

	public struct Thickness(double left, double top, double right, double bottom)
	{
		public static readonly Thickness Zero = new(0);

		public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
		public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }

		public double Left { get; } = left;
		public double Top { get; } = top;
		public double Right { get; } = right;
		public double Bottom { get; } = bottom;
		public double HorizontalThickness => Left + Right;
		public double VerticalThickness => Top + Bottom;

		internal static Thickness Parse(string value)
		{
			var parts = value.Split(',').Select(p => double.Parse(p, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
			return parts.Length switch
			{
				1 => new Thickness(parts[0]),
				2 => new Thickness(parts[0], parts[1]),
				4 => new Thickness(parts[0], parts[1], parts[2], parts[3]),
				_ => throw new FormatException($"Cannot convert \"{value}\" into Thickness"),
			};
		}
	}
}

namespace Microsoft.Maui.Layouts
{
	public interface ILayoutManager
	{
	}

	public abstract class LayoutManager : ILayoutManager
	{
		public abstract Size Measure(double widthConstraint, double heightConstraint);
		public abstract Size ArrangeChildren(Rect bounds);

		public static double ResolveConstraints(double externalConstraint, double explicitLength, double measuredLength, double min = 0, double max = double.PositiveInfinity)
		{
			var length = double.IsNaN(explicitLength) ? measuredLength : explicitLength;
			if (max < length)
				length = max;
			if (min > length)
				length = min;
			return Math.Min(length, externalConstraint);
		}
	}

	public abstract class StackLayoutManager(IStackLayout stack) : LayoutManager
	{
		public IStackLayout Stack { get; } = stack;
	}
}

namespace Microsoft.Maui.Controls
{
	[ContentProperty(nameof(Children))]
	public abstract class Layout : View, IEnumerable<IView>
	{
		public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), Thickness.Zero);

		protected Layout()
		{
			Children = new ElementCollection<IView>(this);
		}

		public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
		public IList<IView> Children { get; }
		public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(Children.OfType<Element>());

		/// <summary>
		/// Returns null here, whereas in MAUI this method is abstract and each layout supplies its
		/// own manager.
		/// </summary>
		protected virtual ILayoutManager CreateLayoutManager() => null;

		public void Add(IView item) => Children.Add(item);
		public void Clear() => Children.Clear();
		public IEnumerator<IView> GetEnumerator() => Children.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public abstract class StackBase : Layout, IStackLayout
	{
		public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackBase), 0.0);
		public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
	}

	public class StackLayout : StackBase
	{
	}

	public class VerticalStackLayout : StackBase
	{
	}

	public class HorizontalStackLayout : StackBase
	{
	}

	public readonly struct GridLength
	{
		/// <summary>
		/// Auto and Star are both the empty default value, so they compare equal here, while in
		/// MAUI they differ in unit type.
		/// </summary>
		public static readonly GridLength Auto = new();
		public static readonly GridLength Star = new();

		/// <summary>
		/// Any text but Auto becomes Star here, so absolute sizes such as 100 and weights such as
		/// 2* are lost, whereas MAUI keeps both.
		/// </summary>
		internal static GridLength Parse(string value) => value.Trim().Equals("Auto", StringComparison.OrdinalIgnoreCase) ? Auto : Star;
	}

	public class RowDefinition : BindableObject
	{
		public GridLength Height { get; set; } = GridLength.Star;
	}

	public class ColumnDefinition : BindableObject
	{
		public GridLength Width { get; set; } = GridLength.Star;
	}

	public class RowDefinitionCollection : List<RowDefinition>
	{
	}

	public class ColumnDefinitionCollection : List<ColumnDefinition>
	{
		internal static ColumnDefinitionCollection Parse(string value)
		{
			var columns = new ColumnDefinitionCollection();
			columns.AddRange(value.Split(',').Select(v => new ColumnDefinition { Width = GridLength.Parse(v) }));
			return columns;
		}
	}

	public class Grid : Layout
	{
		public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
		public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
		public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
		public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 0.0);
		public static readonly BindableProperty RowDefinitionsProperty = BindableProperty.Create(nameof(RowDefinitions), typeof(RowDefinitionCollection), typeof(Grid), null,
			defaultValueCreator: _ => new RowDefinitionCollection());
		public static readonly BindableProperty ColumnDefinitionsProperty = BindableProperty.Create(nameof(ColumnDefinitions), typeof(ColumnDefinitionCollection), typeof(Grid), null,
			defaultValueCreator: _ => new ColumnDefinitionCollection());

		public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }
		public RowDefinitionCollection RowDefinitions { get => (RowDefinitionCollection)GetValue(RowDefinitionsProperty); set => SetValue(RowDefinitionsProperty, value); }
		public ColumnDefinitionCollection ColumnDefinitions { get => (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty); set => SetValue(ColumnDefinitionsProperty, value); }

		public static void SetColumn(BindableObject b, int value) => b.SetValue(ColumnProperty, value);
	}

	public struct LayoutOptions
	{
		/// <summary>
		/// All eight options are the same default value here, whereas MAUI's each carry an
		/// alignment and an expand flag.
		/// </summary>
		public static readonly LayoutOptions Start = new();
		public static readonly LayoutOptions Center = new();
		public static readonly LayoutOptions End = new();
		public static readonly LayoutOptions Fill = new();
		public static readonly LayoutOptions StartAndExpand = new();
		public static readonly LayoutOptions CenterAndExpand = new();
		public static readonly LayoutOptions EndAndExpand = new();
		public static readonly LayoutOptions FillAndExpand = new();
	}
}

// Stand-in for Microsoft.Maui's layouts and layout managers: a layout's manager runs when the layout is
// measured or arranged; there is no layout pass of its own.
using System.Collections;
using System.Collections.Specialized;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace Microsoft.Maui
{
	public enum Visibility { Visible, Hidden, Collapsed }
	public enum TextAlignment { Start, Center, End, Justify }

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

		public double Left { get; set; } = left;
		public double Top { get; set; } = top;
		public double Right { get; set; } = right;
		public double Bottom { get; set; } = bottom;
		public double HorizontalThickness => Left + Right;
		public double VerticalThickness => Top + Bottom;

		public static implicit operator Thickness(double uniformSize) => new(uniformSize);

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
		Size Measure(double widthConstraint, double heightConstraint);
		Size ArrangeChildren(Rect bounds);
	}

	public abstract class LayoutManager(Controls.Layout layout) : ILayoutManager
	{
		public Controls.Layout Layout { get; } = layout;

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

	/// <summary>Stacks the visible children vertically with the layout's spacing.</summary>
	public class StackLayoutManager(IStackLayout stack) : LayoutManager((Controls.Layout)stack)
	{
		public IStackLayout Stack { get; } = stack;

		public override Size Measure(double widthConstraint, double heightConstraint)
		{
			var sizes = Layout.Where(v => v.Visibility != Visibility.Collapsed).Select(v => v.Measure(widthConstraint, heightConstraint)).ToList();
			var height = sizes.Sum(s => s.Height) + Math.Max(0, sizes.Count - 1) * Stack.Spacing + Layout.Padding.VerticalThickness;
			var width = sizes.Select(s => s.Width).DefaultIfEmpty(0).Max() + Layout.Padding.HorizontalThickness;
			return new Size(ResolveConstraints(widthConstraint, Stack.Width, width, Stack.MinimumWidth, Stack.MaximumWidth),
				ResolveConstraints(heightConstraint, Stack.Height, height, Stack.MinimumHeight, Stack.MaximumHeight));
		}

		public override Size ArrangeChildren(Rect bounds)
		{
			var y = bounds.Top + Layout.Padding.Top;
			foreach (var view in Layout.Where(v => v.Visibility != Visibility.Collapsed))
			{
				var height = view.Measure(bounds.Width - Layout.Padding.HorizontalThickness, double.PositiveInfinity).Height;
				view.Arrange(new Rect(bounds.Left + Layout.Padding.Left, y, bounds.Width - Layout.Padding.HorizontalThickness, height));
				y += height + Stack.Spacing;
			}
			return bounds.Size;
		}
	}

	/// <summary>Gives every child the whole of the layout's bounds.</summary>
	public class OverlayLayoutManager(Controls.Layout layout) : LayoutManager(layout)
	{
		public override Size Measure(double widthConstraint, double heightConstraint)
		{
			var sizes = Layout.Where(v => v.Visibility != Visibility.Collapsed).Select(v => v.Measure(widthConstraint, heightConstraint)).ToList();
			return new Size(ResolveConstraints(widthConstraint, ((IView)Layout).Width, sizes.Select(s => s.Width).DefaultIfEmpty(0).Max() + Layout.Padding.HorizontalThickness),
				ResolveConstraints(heightConstraint, ((IView)Layout).Height, sizes.Select(s => s.Height).DefaultIfEmpty(0).Max() + Layout.Padding.VerticalThickness));
		}

		public override Size ArrangeChildren(Rect bounds)
		{
			foreach (var view in Layout.Where(v => v.Visibility != Visibility.Collapsed))
				view.Arrange(bounds);
			return bounds.Size;
		}
	}
}

namespace Microsoft.Maui.Controls
{
	[ContentProperty(nameof(Children))]
	public abstract class Layout : View, IList<IView>
	{
		public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), Thickness.Zero);

		ILayoutManager _layoutManager;

		protected Layout()
		{
			Children = new ElementCollection<IView>(this);
		}

		public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
		public IList<IView> Children { get; }
		public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(Children.OfType<Element>());

		protected abstract ILayoutManager CreateLayoutManager();
		ILayoutManager LayoutManager => _layoutManager ??= CreateLayoutManager();

		protected override Size MeasureOverride(double widthConstraint, double heightConstraint) => LayoutManager.Measure(widthConstraint, heightConstraint);
		protected override void ArrangeOverride(Rect bounds) => LayoutManager.ArrangeChildren(new Rect(0, 0, bounds.Width, bounds.Height));

		internal void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => BindableLayout.Refill(this);

		public IView this[int index] { get => Children[index]; set => Children[index] = value; }
		public int Count => Children.Count;
		public bool IsReadOnly => false;
		public void Add(IView item) => Children.Add(item);
		public void Clear() => Children.Clear();
		public bool Contains(IView item) => Children.Contains(item);
		public void CopyTo(IView[] array, int arrayIndex) => Children.CopyTo(array, arrayIndex);
		public IEnumerator<IView> GetEnumerator() => Children.GetEnumerator();
		public int IndexOf(IView item) => Children.IndexOf(item);
		public void Insert(int index, IView item) => Children.Insert(index, item);
		public bool Remove(IView item) => Children.Remove(item);
		public void RemoveAt(int index) => Children.RemoveAt(index);
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public abstract class StackBase : Layout, IStackLayout
	{
		public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackBase), 0.0);
		public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
	}

	public class StackLayout : StackBase
	{
		protected override ILayoutManager CreateLayoutManager() => new StackLayoutManager(this);
	}

	public class VerticalStackLayout : StackBase
	{
		protected override ILayoutManager CreateLayoutManager() => new StackLayoutManager(this);
	}

	public class HorizontalStackLayout : StackBase
	{
		protected override ILayoutManager CreateLayoutManager() => new OverlayLayoutManager(this);
	}

	public enum GridUnitType { Absolute, Star, Auto }

	public readonly struct GridLength(double value, GridUnitType type = GridUnitType.Absolute)
	{
		public static readonly GridLength Auto = new(1, GridUnitType.Auto);
		public static readonly GridLength Star = new(1, GridUnitType.Star);

		public double Value { get; } = value;
		public GridUnitType GridUnitType { get; } = type;

		public static implicit operator GridLength(double absoluteValue) => new(absoluteValue);

		internal static GridLength Parse(string value)
		{
			value = value.Trim();
			if (value.Equals("Auto", StringComparison.OrdinalIgnoreCase))
				return Auto;
			if (value.EndsWith('*'))
				return new GridLength(value.Length == 1 ? 1 : double.Parse(value[..^1], System.Globalization.CultureInfo.InvariantCulture), GridUnitType.Star);
			return new GridLength(double.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
		}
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
		internal static RowDefinitionCollection Parse(string value)
		{
			var rows = new RowDefinitionCollection();
			rows.AddRange(value.Split(',').Select(v => new RowDefinition { Height = GridLength.Parse(v) }));
			return rows;
		}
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

		public static int GetRow(BindableObject b) => (int)b.GetValue(RowProperty);
		public static void SetRow(BindableObject b, int value) => b.SetValue(RowProperty, value);
		public static int GetColumn(BindableObject b) => (int)b.GetValue(ColumnProperty);
		public static void SetColumn(BindableObject b, int value) => b.SetValue(ColumnProperty, value);
		public static int GetRowSpan(BindableObject b) => (int)b.GetValue(RowSpanProperty);
		public static void SetRowSpan(BindableObject b, int value) => b.SetValue(RowSpanProperty, value);

		protected override ILayoutManager CreateLayoutManager() => new OverlayLayoutManager(this);
	}

	public struct LayoutOptions(LayoutAlignment alignment, bool expands)
	{
		public static readonly LayoutOptions Start = new(LayoutAlignment.Start, false);
		public static readonly LayoutOptions Center = new(LayoutAlignment.Center, false);
		public static readonly LayoutOptions End = new(LayoutAlignment.End, false);
		public static readonly LayoutOptions Fill = new(LayoutAlignment.Fill, false);
		public static readonly LayoutOptions StartAndExpand = new(LayoutAlignment.Start, true);
		public static readonly LayoutOptions CenterAndExpand = new(LayoutAlignment.Center, true);
		public static readonly LayoutOptions EndAndExpand = new(LayoutAlignment.End, true);
		public static readonly LayoutOptions FillAndExpand = new(LayoutAlignment.Fill, true);

		public LayoutAlignment Alignment { get; } = alignment;
		public bool Expands { get; } = expands;
	}

	public enum LayoutAlignment { Start, Center, End, Fill }
}

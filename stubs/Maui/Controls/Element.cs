// Stand-in for Microsoft.Maui.Controls' element tree: parents, BindingContext inherited down the tree,
// resources, styles, behaviours and the measure / arrange calls that a layout manager makes on its children.
using System.Collections.ObjectModel;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ContentPropertyAttribute(string name) : Attribute
{
	public string Name { get; } = name;
}

/// <summary>A collection whose items get the owner as their parent.</summary>
public class ElementCollection<T>(Element owner) : Collection<T>
{
	protected override void InsertItem(int index, T item)
	{
		base.InsertItem(index, item);
		if (item is Element element)
			element.Parent = owner;
	}

	protected override void RemoveItem(int index)
	{
		if (this[index] is Element element && element.Parent == owner)
			element.Parent = null;
		base.RemoveItem(index);
	}

	protected override void ClearItems()
	{
		while (Count > 0)
			RemoveItem(Count - 1);
	}
}

public class Element : BindableObject
{
	Element _parent;

	public Element Parent
	{
		get => _parent;
		set
		{
			if (_parent == value)
				return;
			_parent = value;
			SetInheritedBindingContext(value?.BindingContext);
			OnParentChanged();
		}
	}

	/// <summary>The elements below this one: content, children, gesture recognisers, behaviours.</summary>
	public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

	protected virtual void OnParentChanged() { }

	protected override void OnBindingContextChanged()
	{
		base.OnBindingContextChanged();
		foreach (var child in LogicalChildren.ToList())
			child.SetInheritedBindingContext(BindingContext);
	}

	/// <summary>Loads this class's own .xaml, embedded in its assembly, as MAUI's generated InitializeComponent does.</summary>
	protected void InitializeComponent() => Xaml.Extensions.LoadFromXaml(this, GetType());
}

public class ResourceDictionary : Dictionary<string, object> { }

public class Setter
{
	public BindableProperty Property { get; set; }
	public object Value { get; set; }
}

[ContentProperty(nameof(Setters))]
public class Style
{
	public IList<Setter> Setters { get; } = new List<Setter>();

	/// <summary>
	/// Setters fill only unset properties, and what they store then counts as set, so a later style
	/// skips those properties and the old style's values stay; MAUI ranks style values below local
	/// ones and removes them when the style changes.
	/// </summary>
	internal void Apply(BindableObject target)
	{
		foreach (var setter in Setters)
			if (!target.IsSet(setter.Property))
				target.SetValue(setter.Property, setter.Value);
	}
}

public abstract class Behavior : BindableObject { }

public class VisualElement : Element, IView, IAnimatable
{
	public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
	public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement), false);
	/// <summary>
	/// Any value is kept here; MAUI clamps Opacity to the range 0 to 1.
	/// </summary>
	public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1.0);
	public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1.0);
	public static readonly BindableProperty RotationProperty = BindableProperty.Create(nameof(Rotation), typeof(double), typeof(VisualElement), 0.0);
	public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), null);
	public static readonly BindableProperty BackgroundProperty = BindableProperty.Create(nameof(Background), typeof(Brush), typeof(VisualElement), null);
	public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1.0);
	public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1.0);
	public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Create(nameof(MinimumWidthRequest), typeof(double), typeof(VisualElement), -1.0);
	public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create(nameof(MinimumHeightRequest), typeof(double), typeof(VisualElement), -1.0);
	public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(VisualElement), null,
		propertyChanged: (b, o, n) => ((Style)n)?.Apply(b));
	public static readonly BindableProperty FlowDirectionProperty = BindableProperty.Create(nameof(FlowDirection), typeof(FlowDirection), typeof(VisualElement), FlowDirection.MatchParent);
	public static readonly BindableProperty ZIndexProperty = BindableProperty.Create(nameof(ZIndex), typeof(int), typeof(VisualElement), 0);

	public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
	public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
	public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
	public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
	public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
	public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
	public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
	public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
	public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
	public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
	public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
	public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
	public FlowDirection FlowDirection { get => (FlowDirection)GetValue(FlowDirectionProperty); set => SetValue(FlowDirectionProperty, value); }
	public int ZIndex { get => (int)GetValue(ZIndexProperty); set => SetValue(ZIndexProperty, value); }
	/// <summary>
	/// A plain list: adding a behaviour attaches nothing, whereas MAUI calls the behaviour's
	/// OnAttachedTo with this element.
	/// </summary>
	public IList<Behavior> Behaviors { get; } = new List<Behavior>();

	public Rect Bounds { get; private set; } = new(0, 0, -1, -1);
	public double Width => Bounds.Width;
	public double Height => Bounds.Height;

	// IView: what a layout manager reads and calls.
	public Visibility Visibility => IsVisible ? Visibility.Visible : Visibility.Collapsed;
	double IView.Width => WidthRequest >= 0 ? WidthRequest : double.NaN;
	double IView.Height => HeightRequest >= 0 ? HeightRequest : double.NaN;
	public double MinimumWidth => Math.Max(MinimumWidthRequest, 0);
	public double MinimumHeight => Math.Max(MinimumHeightRequest, 0);
	public double MaximumWidth => double.PositiveInfinity;
	public double MaximumHeight => double.PositiveInfinity;
	public Thickness Margin { get => (Thickness)GetValue(View.MarginProperty); set => SetValue(View.MarginProperty, value); }

	public Size Measure(double widthConstraint, double heightConstraint)
	{
		var margin = Margin;
		var size = MeasureOverride(widthConstraint - margin.HorizontalThickness, heightConstraint - margin.VerticalThickness);
		return new Size(size.Width + margin.HorizontalThickness, size.Height + margin.VerticalThickness);
	}

	/// <summary>
	/// Sizes come only from WidthRequest and HeightRequest, so an element with neither measures 0
	/// by 0, since -1 loses to a minimum of at least 0; MAUI measures the platform view within the
	/// constraints.
	/// </summary>
	protected virtual Size MeasureOverride(double widthConstraint, double heightConstraint)
		=> new(Math.Max(WidthRequest, MinimumWidth), Math.Max(HeightRequest, MinimumHeight));

	public Size Arrange(Rect bounds)
	{
		var margin = Margin;
		Bounds = new Rect(bounds.X + margin.Left, bounds.Y + margin.Top, Math.Max(0, bounds.Width - margin.HorizontalThickness), Math.Max(0, bounds.Height - margin.VerticalThickness));
		ArrangeOverride(Bounds);
		return Bounds.Size;
	}

	protected virtual void ArrangeOverride(Rect bounds) { }

	/// <summary>
	/// Does nothing here; MAUI marks the measure as stale and has the parent lay out again.
	/// </summary>
	public void InvalidateMeasure() { }
}

public class View : VisualElement
{
	public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), Thickness.Zero);
	public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
	public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);

	public View()
	{
		GestureRecognizers = new ElementCollection<GestureRecognizer>(this);
	}

	public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
	public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
	public IList<GestureRecognizer> GestureRecognizers { get; }

	public override IEnumerable<Element> LogicalChildren => GestureRecognizers;
}

public class GestureRecognizer : Element { }

public class TapGestureRecognizer : GestureRecognizer
{
	public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(TapGestureRecognizer), null);

	public System.Windows.Input.ICommand Command { get => (System.Windows.Input.ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
}

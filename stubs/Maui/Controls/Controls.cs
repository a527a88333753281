// Stand-in for Microsoft.Maui.Controls' views: plain bindable values, no drawing.
using System.Collections;
using System.Windows.Input;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls;

public enum FontAttributes { None = 0, Bold = 1 }
public enum Aspect { AspectFit, Center }
public enum FlowDirection { MatchParent, RightToLeft }

public class Brush
{
	/// <summary>
	/// The color is dropped and a plain Brush comes back, whereas MAUI turns a Color into a
	/// SolidColorBrush of that color.
	/// </summary>
	public static implicit operator Brush(Color color) => new Brush();
}

public class ImageSource : Element
{
	/// <summary>
	/// Every string becomes a file source here; MAUI turns an absolute URI that is not a file URI
	/// into a UriImageSource.
	/// </summary>
	public static implicit operator ImageSource(string file) => new FileImageSource { File = file };
}

public class FileImageSource : ImageSource
{
	public static readonly BindableProperty FileProperty = BindableProperty.Create(nameof(File), typeof(string), typeof(FileImageSource), null);
	public string File { get => (string)GetValue(FileProperty); set => SetValue(FileProperty, value); }
}

/// <summary>A view with one content view.</summary>
[ContentProperty(nameof(Content))]
public class ContentView : View
{
	public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView), null,
		propertyChanged: (b, o, n) => Adopt(b, o, n));
	public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(ContentView), Thickness.Zero);

	public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
	public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

	public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Append(Content).Where(e => e != null);

	internal static void Adopt(BindableObject owner, object oldValue, object newValue)
	{
		if (oldValue is Element old && old.Parent == owner)
			old.Parent = null;
		if (newValue is Element element)
			element.Parent = (Element)owner;
	}
}

public class Frame : ContentView { }

public class Border : ContentView { }

public class ScrollView : ContentView { }

public class BoxView : View
{
	public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(BoxView), null);
	public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
}

public class Span : Element
{
	public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Span), "");
	public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Span), null);
	public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Span), 14.0);

	public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
	public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
	public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
}

[ContentProperty(nameof(Spans))]
public class FormattedString : Element
{
	public FormattedString()
	{
		Spans = new ElementCollection<Span>(this);
	}

	public IList<Span> Spans { get; }
	public override IEnumerable<Element> LogicalChildren => Spans;
	public override string ToString() => string.Concat(Spans.Select(s => s.Text));
}

[ContentProperty(nameof(Text))]
public class Label : View
{
	public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Label), null);
	public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Label), null);
	public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Label), 14.0);
	public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(Label), FontAttributes.None);
	public static readonly BindableProperty MaxLinesProperty = BindableProperty.Create(nameof(MaxLines), typeof(int), typeof(Label), -1);
	public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(Label), TextAlignment.Start);
	public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(Label), TextAlignment.Start);
	/// <summary>
	/// No parent is set for the FormattedString, so its spans don't take the label's
	/// BindingContext; MAUI makes the label its parent.
	/// </summary>
	public static readonly BindableProperty FormattedTextProperty = BindableProperty.Create(nameof(FormattedText), typeof(FormattedString), typeof(Label), null);

	public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
	public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
	public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
	public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
	public int MaxLines { get => (int)GetValue(MaxLinesProperty); set => SetValue(MaxLinesProperty, value); }
	public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
	public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
	public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
}

public class Button : View
{
	public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Button), null);
	public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Button), null);
	public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Button), 14.0);
	public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(Button), -1);
	public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Button), Thickness.Zero);
	public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(Button), null);

	public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
	public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
	public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
	public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
	public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
	public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
}

public class Image : View
{
	public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(Image), null);
	public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(Image), Aspect.AspectFit);

	public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
	public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
}

public class ImageButton : View
{
	public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(ImageButton), null);
	public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(ImageButton), Aspect.AspectFit);
	public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ImageButton), null);

	public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
	public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
	public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
}

public class Entry : View
{
	public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Entry), null, BindingMode.TwoWay);
	public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Entry), null);

	public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
	public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
}

public class Switch : View
{
	public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(Switch), false, BindingMode.TwoWay);
	public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
}

public class Stepper : View
{
	/// <summary>
	/// Changing Minimum or Maximum neither re-clamps Value nor checks that Minimum stays below
	/// Maximum, and MAUI does both.
	/// </summary>
	public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double), typeof(Stepper), 0.0);
	public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double), typeof(Stepper), 100.0);
	public static readonly BindableProperty IncrementProperty = BindableProperty.Create(nameof(Increment), typeof(double), typeof(Stepper), 1.0);
	public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(Stepper), 0.0, BindingMode.TwoWay,
		coerceValue: (b, v) => Math.Clamp((double)v, ((Stepper)b).Minimum, ((Stepper)b).Maximum));

	public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
	public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
	public double Increment { get => (double)GetValue(IncrementProperty); set => SetValue(IncrementProperty, value); }
	public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
}

public static class SemanticProperties
{
	public static readonly BindableProperty DescriptionProperty = BindableProperty.CreateAttached("Description", typeof(string), typeof(SemanticProperties), null);
}

public class Command : ICommand
{
	readonly Action<object> _execute;
	readonly Func<object, bool> _canExecute;

	public Command(Action execute) : this(_ => execute()) { }
	public Command(Action execute, Func<bool> canExecute) : this(_ => execute(), _ => canExecute()) { }
	/// <summary>
	/// A null execute is stored and fails only when Execute runs; MAUI's Command throws
	/// ArgumentNullException in the constructor.
	/// </summary>
	public Command(Action<object> execute, Func<object, bool> canExecute = null)
	{
		_execute = execute;
		_canExecute = canExecute;
	}

	/// <summary>
	/// Nothing raises this event here; MAUI's Command raises it from ChangeCanExecute, a method
	/// this class lacks.
	/// </summary>
	public event EventHandler CanExecuteChanged;
	public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;
	public void Execute(object parameter) => _execute(parameter);
}

public class DataTemplate
{
	readonly Func<object> _loadTemplate;

	public DataTemplate(Func<object> loadTemplate) => _loadTemplate = loadTemplate;
	public object CreateContent() => _loadTemplate?.Invoke();
}

/// <summary>Fills a layout from ItemsSource with ItemTemplate, each item its BindingContext, again when the source changes.</summary>
public static class BindableLayout
{
	public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(BindableLayout), null,
		propertyChanged: (b, o, n) => Refill((Layout)b));
	public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(BindableLayout), null);
	public static readonly BindableProperty EmptyViewTemplateProperty = BindableProperty.CreateAttached("EmptyViewTemplate", typeof(DataTemplate), typeof(BindableLayout), null);

	public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
	public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);

	/// <summary>
	/// Only a new ItemsSource value refills the layout: collection-changed events of the source
	/// aren't followed, a new ItemTemplate doesn't refill, and EmptyViewTemplate is never used,
	/// while MAUI does all three.
	/// </summary>
	static void Refill(Layout layout)
	{
		layout.Clear();
		foreach (var item in GetItemsSource(layout)?.Cast<object>() ?? [])
		{
			var view = (View)GetItemTemplate(layout).CreateContent();
			view.BindingContext = item;
			layout.Add(view);
		}
	}
}

// Stand-in for Microsoft.Maui.Controls' bindable objects, properties and bindings: values kept per
// BindableProperty object, property-changed callbacks, and bindings in the modes MAUI defines.
using System.ComponentModel;
using System.Reflection;

namespace Microsoft.Maui.Controls;

public enum BindingMode { Default, TwoWay, OneWay }

public sealed class BindableProperty
{
	public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
	public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
	public delegate object CoerceValueDelegate(BindableObject bindable, object value);
	public delegate object CreateDefaultValueDelegate(BindableObject bindable);

	BindableProperty(string propertyName, Type returnType, object defaultValue, BindingMode defaultBindingMode,
		BindingPropertyChangedDelegate propertyChanged, CoerceValueDelegate coerceValue, CreateDefaultValueDelegate defaultValueCreator)
	{
		PropertyName = propertyName;
		ReturnType = returnType;
		DefaultValue = defaultValue;
		DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode;
		PropertyChanged = propertyChanged;
		CoerceValue = coerceValue;
		DefaultValueCreator = defaultValueCreator;
	}

	public string PropertyName { get; }
	public Type ReturnType { get; }
	public object DefaultValue { get; }
	public BindingMode DefaultBindingMode { get; }
	internal BindingPropertyChangedDelegate PropertyChanged { get; }
	internal CoerceValueDelegate CoerceValue { get; }
	internal CreateDefaultValueDelegate DefaultValueCreator { get; }

	public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay,
		BindingPropertyChangedDelegate propertyChanged = null, CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
		=> new(propertyName, returnType, defaultValue, defaultBindingMode, propertyChanged, coerceValue, defaultValueCreator);

	/// <summary>
	/// validateValue and propertyChanging are accepted but dropped, whereas MAUI throws an
	/// ArgumentException for a value that fails validateValue and calls propertyChanging before
	/// each change.
	/// </summary>
	public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode = BindingMode.OneWay,
		ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangedDelegate propertyChanging = null,
		CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
		=> new(propertyName, returnType, defaultValue, defaultBindingMode, propertyChanged, coerceValue, defaultValueCreator);

	internal object Convert(object value)
	{
		if (value == null || ReturnType.IsInstanceOfType(value))
			return value;
		return Xaml.ValueConverter.Convert(value, ReturnType);
	}
}

public abstract class BindableObject : INotifyPropertyChanged
{
	readonly Dictionary<BindableProperty, object> _values = new();
	readonly Dictionary<BindableProperty, BindingBase> _bindings = new();
	object _bindingContext;
	bool _bindingContextSet;

	public event PropertyChangedEventHandler PropertyChanged;

	public object BindingContext
	{
		get => _bindingContext;
		set
		{
			_bindingContextSet = true;
			ChangeBindingContext(value);
		}
	}

	internal void SetInheritedBindingContext(object value)
	{
		if (!_bindingContextSet)
			ChangeBindingContext(value);
	}

	void ChangeBindingContext(object value)
	{
		if (ReferenceEquals(_bindingContext, value))
			return;
		_bindingContext = value;
		foreach (var binding in _bindings.Values.ToList())
			binding.Apply(value);
		OnBindingContextChanged();
	}

	protected virtual void OnBindingContextChanged()
	{
		OnPropertyChanged(nameof(BindingContext));
	}

	public object GetValue(BindableProperty property)
	{
		if (_values.TryGetValue(property, out var value))
			return value;
		if (property.DefaultValueCreator == null)
			return property.DefaultValue;
		return _values[property] = property.DefaultValueCreator(this);
	}

	public bool IsSet(BindableProperty property) => _values.ContainsKey(property);

	public void SetValue(BindableProperty property, object value) => SetValue(property, value, fromBinding: false);

	internal void SetValue(BindableProperty property, object value, bool fromBinding)
	{
		value = property.Convert(value);
		if (property.CoerceValue != null)
			value = property.CoerceValue(this, value);

		var old = GetValue(property);
		_values[property] = value;
		if (Equals(old, value))
			return;

		OnPropertyChanged(property.PropertyName);
		property.PropertyChanged?.Invoke(this, old, value);
		if (!fromBinding && _bindings.TryGetValue(property, out var binding))
			binding.PushToSource(value);
	}

	public void SetBinding(BindableProperty targetProperty, BindingBase binding)
	{
		_bindings[targetProperty] = binding;
		binding.Attach(this, targetProperty);
		binding.Apply(BindingContext);
	}

	public void RemoveBinding(BindableProperty property)
	{
		if (_bindings.Remove(property, out var binding))
			binding.Detach();
	}

	protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

public abstract class BindingBase
{
	public BindingMode Mode { get; set; } = BindingMode.Default;

	internal abstract void Attach(BindableObject target, BindableProperty property);
	internal abstract void Detach();
	internal abstract void Apply(object context);
	internal abstract void PushToSource(object value);
}

/// <summary>A binding to a property of the source or of the target's BindingContext.</summary>
public class Binding : BindingBase
{
	BindableObject _target;
	BindableProperty _property;
	INotifyPropertyChanged _observed;
	object _context;

	public Binding(string path, BindingMode mode = BindingMode.Default, object source = null)
	{
		Path = path;
		Mode = mode;
		Source = source;
	}

	public string Path { get; set; }
	public object Source { get; set; }

	BindingMode EffectiveMode => Mode == BindingMode.Default ? _property.DefaultBindingMode : Mode;

	internal override void Attach(BindableObject target, BindableProperty property)
	{
		_target = target;
		_property = property;
	}

	internal override void Detach()
	{
		Observe(null);
		_target = null;
	}

	internal override void Apply(object context)
	{
		if (_target == null)
			return;
		_context = Source ?? context;
		Observe(_context as INotifyPropertyChanged);
		if (_context == null)
			return;
		if (TryRead(out var value))
			_target.SetValue(_property, value, fromBinding: true);
	}

	internal override void PushToSource(object value)
	{
		if (_target == null || EffectiveMode != BindingMode.TwoWay)
			return;
		var owner = _context;
		var property = owner?.GetType().GetProperty(Path, BindingFlags.Public | BindingFlags.Instance);
		if (property == null)
			return;
		property.SetValue(owner, value == null || property.PropertyType.IsInstanceOfType(value) ? value : Xaml.ValueConverter.Convert(value, property.PropertyType));
	}

	bool TryRead(out object value)
	{
		// Path is looked up as one public property name, so a dotted path such as A.B or an
		// indexer finds nothing and the target keeps its value; MAUI walks each part of the path.
		var property = _context?.GetType().GetProperty(Path, BindingFlags.Public | BindingFlags.Instance);
		value = property?.GetValue(_context);
		return property != null;
	}

	void Observe(INotifyPropertyChanged source)
	{
		if (_observed != null)
			_observed.PropertyChanged -= OnSourceChanged;
		_observed = source;
		if (_observed != null)
			_observed.PropertyChanged += OnSourceChanged;
	}

	void OnSourceChanged(object sender, PropertyChangedEventArgs e)
	{
		// Only an event that names Path itself refreshes the target; MAUI also refreshes on a null
		// or empty property name, which signals that every property changed.
		if (_target != null && e.PropertyName == Path && TryRead(out var value))
			_target.SetValue(_property, value, fromBinding: true);
	}
}

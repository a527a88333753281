/*
 * Shows a caption, the current whole-number value and a Stepper in one grid row. Each inner view
 * binds to this control's own bindable properties, not to a binding context. Value is the shared
 * state: it is bound two-way both to the outside and to the Stepper, so a step updates Value and
 * the value label together. Every set of Value is clamped into MinValue..MaxValue.
 */
using Microsoft.Maui.Controls;

namespace Debate.Controls;

public class CellStepper : Grid
{
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CellStepper), null);
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CellStepper), null);
    public static readonly BindableProperty MinValueProperty = BindableProperty.Create(nameof(MinValue), typeof(int), typeof(CellStepper), 0);
    public static readonly BindableProperty MaxValueProperty = BindableProperty.Create(nameof(MaxValue), typeof(int), typeof(CellStepper), 100);
    /// <summary>
    /// Coercion runs on each set of Value: with the defaults 0 and 100, setting 150 stores 100 and
    /// setting -5 stores 0. Changing MinValue or MaxValue later does not re-coerce the current
    /// Value, and Math.Clamp throws if MinValue exceeds MaxValue when Value is set.
    /// </summary>
    public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(int), typeof(CellStepper), 0, BindingMode.TwoWay,
        coerceValue: (b, v) => Math.Clamp((int)v, ((CellStepper)b).MinValue, ((CellStepper)b).MaxValue));

    public CellStepper()
    {
        // The caption column takes the remaining width, while the value and stepper columns size
        // to their content.
        ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var label = new Label { VerticalOptions = LayoutOptions.Center };
        label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
        label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));

        var value = new Label { VerticalOptions = LayoutOptions.Center };
        value.SetBinding(Label.TextProperty, new Binding(nameof(Value), source: this));
        value.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
        SetColumn(value, 1);

        var stepper = new Stepper { Increment = 1, VerticalOptions = LayoutOptions.Center };
        stepper.SetBinding(Stepper.MinimumProperty, new Binding(nameof(MinValue), source: this));
        stepper.SetBinding(Stepper.MaximumProperty, new Binding(nameof(MaxValue), source: this));
        // The Stepper works in doubles, and the binding converts a step back to int on its way
        // into Value, where it passes through the clamp; one tap on plus raises Value by the
        // Increment of 1.
        stepper.SetBinding(Stepper.ValueProperty, new Binding(nameof(Value), BindingMode.TwoWay, source: this));
        SetColumn(stepper, 2);

        Add(label);
        Add(value);
        Add(stepper);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public Color TextColor
    {
        get => (Color)GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }

    public int MinValue
    {
        get => (int)GetValue(MinValueProperty);
        set => SetValue(MinValueProperty, value);
    }

    public int MaxValue
    {
        get => (int)GetValue(MaxValueProperty);
        set => SetValue(MaxValueProperty, value);
    }

    public int Value
    {
        get => (int)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }
}

/*
 * Shows a caption beside a Switch in one grid row, with the Switch's state bound two-way to this
 * control's IsToggled, so a binding on the control sees both user toggles and changes made in
 * code.
 */
using Microsoft.Maui.Controls;

namespace Debate.Controls;

public class CellSwitch : Grid
{
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CellSwitch), null);
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CellSwitch), null);
    /// <summary>
    /// IsToggled defaults to two-way, so a binding set on it without a mode still writes user
    /// toggles back to its source.
    /// </summary>
    public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(CellSwitch), false, BindingMode.TwoWay);

    public CellSwitch()
    {
        // The caption column takes the remaining width and the switch column sizes to the Switch.
        ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var label = new Label { VerticalOptions = LayoutOptions.Center };
        label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
        label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));

        var toggle = new Switch { VerticalOptions = LayoutOptions.Center };
        toggle.SetBinding(Switch.IsToggledProperty, new Binding(nameof(IsToggled), BindingMode.TwoWay, source: this));
        SetColumn(toggle, 1);

        Add(label);
        Add(toggle);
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

    public bool IsToggled
    {
        get => (bool)GetValue(IsToggledProperty);
        set => SetValue(IsToggledProperty, value);
    }
}

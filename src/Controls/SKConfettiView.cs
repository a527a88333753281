/*
 * Restarts a SkiaSharp confetti effect each time IsVisible is set to true by replacing the grid's
 * children with a fresh confetti view; setting it to false leaves the current children in place.
 */
using SkiaSharp.Extended.UI.Controls;

namespace Debate.Controls;

public class SKConfettiView : Grid
{
    public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible", typeof(bool), typeof(SKConfettiView), false,
            BindingMode.TwoWay, propertyChanged: IsVisibleChanged);

    /// <summary>
    /// Hides the base IsVisible behind this class's own bindable property.
    /// </summary>
    public new bool IsVisible
    {
        get => (bool)GetValue(IsVisibleProperty);
        set => SetValue(IsVisibleProperty, value);
    }

    public static void IsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
    {
        SKConfettiView b = (SKConfettiView)bindable;
        if (false == (bool)newValue)
        {
            return;
        }

        b.Clear();
        b.Add(new SkiaSharp.Extended.UI.Controls.SKConfettiView());
    }
}

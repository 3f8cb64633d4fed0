// Stand-in for Syncfusion.Maui.Inputs.SfNumericEntry: holds a nullable number; any change of Value (typed by the
// finger through the setter, or pushed in by a binding) raises ValueChanged with the old and new values.
namespace Syncfusion.Maui.Inputs;

public enum ValueChangeMode { OnKeyFocus, OnLostFocus }

public class NumericEntryValueChangedEventArgs : EventArgs
{
    public NumericEntryValueChangedEventArgs(double? oldValue, double? newValue) { OldValue = oldValue; NewValue = newValue; }
    public double? OldValue { get; }
    public double? NewValue { get; }
}

public class SfNumericEntry : View
{
    public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double?), typeof(SfNumericEntry), null, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => ((SfNumericEntry)b).ValueChanged?.Invoke(b, new NumericEntryValueChangedEventArgs((double?)o, (double?)n)));
    public static readonly BindableProperty ShowClearButtonProperty = BindableProperty.Create(nameof(ShowClearButton), typeof(bool), typeof(SfNumericEntry), true);
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfNumericEntry));
    /// <summary>
    /// Stored but ignored, since this stub has no text box. In Syncfusion's control it decides
    /// whether typing updates Value per key or on losing focus.
    /// </summary>
    public static readonly BindableProperty ValueChangeModeProperty = BindableProperty.Create(nameof(ValueChangeMode), typeof(ValueChangeMode), typeof(SfNumericEntry), ValueChangeMode.OnLostFocus);

    public double? Value { get => (double?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
    public bool ShowClearButton { get => (bool)GetValue(ShowClearButtonProperty); set => SetValue(ShowClearButtonProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public ValueChangeMode ValueChangeMode { get => (ValueChangeMode)GetValue(ValueChangeModeProperty); set => SetValue(ValueChangeModeProperty, value); }

    public event EventHandler<NumericEntryValueChangedEventArgs> ValueChanged;
}

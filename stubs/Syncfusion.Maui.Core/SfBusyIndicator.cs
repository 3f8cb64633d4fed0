// Stand-in for Syncfusion.Maui.Core.SfBusyIndicator: keeps its state, draws nothing; shown only while running.
namespace Syncfusion.Maui.Core;

/// <summary>
/// This stub defines only two animation styles, while Syncfusion's AnimationType enum has more,
/// such as CircularMaterial.
/// </summary>
public enum AnimationType { Cupertino, HorizontalPulsingBox }

public class SfBusyIndicator : ContentView
{
    public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(nameof(IsRunning), typeof(bool), typeof(SfBusyIndicator), false,
        propertyChanged: (b, o, n) => ((SfBusyIndicator)b).IsVisible = (bool)n);
    public static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(nameof(IndicatorColor), typeof(Color), typeof(SfBusyIndicator));
    public static readonly BindableProperty AnimationTypeProperty = BindableProperty.Create(nameof(AnimationType), typeof(AnimationType), typeof(SfBusyIndicator), AnimationType.Cupertino);

    public SfBusyIndicator() => IsVisible = false;

    public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
    public Color IndicatorColor { get => (Color)GetValue(IndicatorColorProperty); set => SetValue(IndicatorColorProperty, value); }
    public AnimationType AnimationType { get => (AnimationType)GetValue(AnimationTypeProperty); set => SetValue(AnimationTypeProperty, value); }
}

// Stand-in for Syncfusion.Maui.Buttons.SfButton: its Content is a DataTemplate whose view is built into MAUI's element
// tree; SendClicked is the finger's tap and raises Clicked.
namespace Syncfusion.Maui.Buttons;

public class SfButton : Grid
{
    public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(DataTemplate), typeof(SfButton),
        propertyChanged: (b, o, n) => ((SfButton)b).Build((DataTemplate)n));
    public static readonly BindableProperty StrokeThicknessProperty = BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(SfButton), 1d);
    public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(SfButton));

    public DataTemplate Content { get => (DataTemplate)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
    public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }

    public event EventHandler Clicked;

    /// <summary>The finger taps the button; a disabled button ignores it.</summary>
    public void SendClicked()
    {
        if (IsEnabled) Clicked?.Invoke(this, EventArgs.Empty);
    }

    void Build(DataTemplate template)
    {
        Children.Clear();
        if (template?.CreateContent() is View view) Children.Add(view);
    }
}

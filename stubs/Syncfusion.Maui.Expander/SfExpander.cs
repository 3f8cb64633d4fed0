// Stand-in for Syncfusion.Maui.Expander.SfExpander: a header and a content kept in MAUI's element tree; tapping the
// header (its TapGestureRecognizer, or Toggle) expands or collapses the content, which is visible only when expanded.
namespace Syncfusion.Maui.Expander;

public class SfExpander : VerticalStackLayout
{
    public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(SfExpander),
        propertyChanged: (b, o, n) => ((SfExpander)b).header.Content = (View)n);
    public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(SfExpander),
        propertyChanged: (b, o, n) => ((SfExpander)b).content.Content = (View)n);
    public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(SfExpander), false, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => ((SfExpander)b).content.IsVisible = (bool)n);
    /// <summary>
    /// The duration is stored but nothing animates here, whereas Syncfusion's expander animates
    /// expanding and collapsing over this time.
    /// </summary>
    public static readonly BindableProperty AnimationDurationProperty = BindableProperty.Create(nameof(AnimationDuration), typeof(double), typeof(SfExpander), 300d);

    public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
    public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }
    public double AnimationDuration { get => (double)GetValue(AnimationDurationProperty); set => SetValue(AnimationDurationProperty, value); }

    readonly ContentView header = new();
    readonly ContentView content = new() { IsVisible = false };

    public SfExpander()
    {
        var tap = new TapGestureRecognizer();
        tap.Tapped += (s, e) => Toggle();
        header.GestureRecognizers.Add(tap);
        Add(header);
        Add(content);
    }

    public void Toggle() => IsExpanded = !IsExpanded;
}

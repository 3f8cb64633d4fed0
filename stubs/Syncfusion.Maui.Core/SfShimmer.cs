// Stand-in for Syncfusion.Maui.Shimmer.SfShimmer (in assembly Syncfusion.Maui.Core): while active it shows the
// placeholder CustomView instead of its Content; both stay in the element tree, so x:Name fields and bindings work.
namespace Syncfusion.Maui.Shimmer;

public class SfShimmer : ContentView
{
    public static readonly BindableProperty IsActiveProperty = BindableProperty.Create(nameof(IsActive), typeof(bool), typeof(SfShimmer), true,
        propertyChanged: (b, o, n) => ((SfShimmer)b).Update());
    public static readonly BindableProperty CustomViewProperty = BindableProperty.Create(nameof(CustomView), typeof(View), typeof(SfShimmer),
        propertyChanged: (b, o, n) => ((SfShimmer)b).OnCustomViewChanged((View)o, (View)n));
    public static readonly BindableProperty RepeatCountProperty = BindableProperty.Create(nameof(RepeatCount), typeof(int), typeof(SfShimmer), 1);

    public bool IsActive { get => (bool)GetValue(IsActiveProperty); set => SetValue(IsActiveProperty, value); }
    public View CustomView { get => (View)GetValue(CustomViewProperty); set => SetValue(CustomViewProperty, value); }
    public int RepeatCount { get => (int)GetValue(RepeatCountProperty); set => SetValue(RepeatCountProperty, value); }

    void OnCustomViewChanged(View oldView, View newView)
    {
        if (oldView != null) RemoveLogicalChild(oldView);
        if (newView != null) AddLogicalChild(newView);
        Update();
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == ContentProperty.PropertyName) Update();
    }

    // Which of the two a user sees: the placeholder while loading, the content once IsActive is cleared.
    void Update()
    {
        if (CustomView != null) CustomView.IsVisible = IsActive;
        if (Content != null) Content.IsVisible = !IsActive;
    }
}

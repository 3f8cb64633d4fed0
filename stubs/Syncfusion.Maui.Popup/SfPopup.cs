// Stand-in for Syncfusion.Maui.Popup.SfPopup: when it opens it builds its content and footer templates into
// MAUI's element tree (so their views get the popup's BindingContext); closed, it is empty and hidden.
namespace Syncfusion.Maui.Popup;

public enum PopupAnimationMode { Zoom, Fade, SlideOnLeft, SlideOnRight, SlideOnTop, SlideOnBottom, None }

public class SfPopup : ContentView
{
    static BindableProperty Create<T>(string name, T defaultValue = default) => BindableProperty.Create(name, typeof(T), typeof(SfPopup), defaultValue);

    public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopup), false, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => ((SfPopup)b).Build((bool)n));
    public static readonly BindableProperty ContentTemplateProperty = Create<DataTemplate>(nameof(ContentTemplate));
    public static readonly BindableProperty FooterTemplateProperty = Create<DataTemplate>(nameof(FooterTemplate));
    public static readonly BindableProperty ShowHeaderProperty = Create(nameof(ShowHeader), true);
    public static readonly BindableProperty ShowFooterProperty = Create(nameof(ShowFooter), false);
    public static readonly BindableProperty ShowCloseButtonProperty = Create(nameof(ShowCloseButton), false);
    /// <summary>
    /// Ignored here: nothing closes this popup on an outside tap, which Syncfusion's popup does
    /// when StaysOpen is false.
    /// </summary>
    public static readonly BindableProperty StaysOpenProperty = Create(nameof(StaysOpen), false);
    public static readonly BindableProperty FooterHeightProperty = Create(nameof(FooterHeight), 48d);
    public static readonly BindableProperty AnimationModeProperty = Create(nameof(AnimationMode), PopupAnimationMode.Zoom);

    public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
    public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
    public DataTemplate FooterTemplate { get => (DataTemplate)GetValue(FooterTemplateProperty); set => SetValue(FooterTemplateProperty, value); }
    public bool ShowHeader { get => (bool)GetValue(ShowHeaderProperty); set => SetValue(ShowHeaderProperty, value); }
    public bool ShowFooter { get => (bool)GetValue(ShowFooterProperty); set => SetValue(ShowFooterProperty, value); }
    public bool ShowCloseButton { get => (bool)GetValue(ShowCloseButtonProperty); set => SetValue(ShowCloseButtonProperty, value); }
    public bool StaysOpen { get => (bool)GetValue(StaysOpenProperty); set => SetValue(StaysOpenProperty, value); }
    public double FooterHeight { get => (double)GetValue(FooterHeightProperty); set => SetValue(FooterHeightProperty, value); }
    public PopupAnimationMode AnimationMode { get => (PopupAnimationMode)GetValue(AnimationModeProperty); set => SetValue(AnimationModeProperty, value); }

    public SfPopup() => IsVisible = false;

    public void Show() => IsOpen = true;

    /// <summary>
    /// ShowHeader, ShowCloseButton and AnimationMode are ignored, and no header is built, unlike
    /// Syncfusion's popup, which shows a header by default.
    /// </summary>
    void Build(bool open)
    {
        var parts = new VerticalStackLayout();
        if (open && ContentTemplate?.CreateContent() is View content) parts.Add(content);
        if (open && ShowFooter && FooterTemplate?.CreateContent() is View footer) parts.Add(footer);
        Content = open ? parts : null;
        IsVisible = open;
    }
}

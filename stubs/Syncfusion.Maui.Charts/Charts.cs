// Stand-in for Syncfusion.Maui.Charts' charts, axes, legend and zoom behaviour: they keep what the XAML and code set;
// nothing is drawn. A chart holds its series as logical children (they share its BindingContext) and puts each
// series' CenterView in its content, so those views are in MAUI's element tree.
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Syncfusion.Maui.Charts;

public enum LegendPlacement { Top, Bottom, Left, Right }

[ContentProperty(nameof(Series))]
public abstract class ChartBase : ContentView
{
    readonly Grid plotArea = new();

    protected ChartBase()
    {
        Content = plotArea;
        Series.CollectionChanged += OnSeriesChanged;
    }

    public ObservableCollection<ChartSeries> Series { get; } = new();

    void OnSeriesChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (ChartSeries series in e.OldItems ?? Array.Empty<ChartSeries>()) RemoveLogicalChild(series);
        foreach (ChartSeries series in e.NewItems ?? Array.Empty<ChartSeries>()) AddLogicalChild(series);
        UpdateViews();
    }

    internal void UpdateViews()
    {
        plotArea.Clear();
        foreach (var view in Series.OfType<RadialBarSeries>().Select(s => s.CenterView).Where(v => v != null)) plotArea.Add(view);
    }
}

/// <summary>
/// In this stub, the circular chart has no Legend property, unlike the library, where the legend
/// belongs to every chart type.
/// </summary>
public class SfCircularChart : ChartBase { }

public class SfCartesianChart : ChartBase
{
    public static readonly BindableProperty ZoomPanBehaviorProperty = BindableProperty.Create(nameof(ZoomPanBehavior), typeof(ChartZoomPanBehavior), typeof(SfCartesianChart));
    public static readonly BindableProperty LegendProperty = BindableProperty.Create(nameof(Legend), typeof(ChartLegend), typeof(SfCartesianChart));

    public ChartZoomPanBehavior ZoomPanBehavior { get => (ChartZoomPanBehavior)GetValue(ZoomPanBehaviorProperty); set => SetValue(ZoomPanBehaviorProperty, value); }
    public ChartLegend Legend { get => (ChartLegend)GetValue(LegendProperty); set => SetValue(LegendProperty, value); }
    public ObservableCollection<ChartAxis> XAxes { get; } = new();
    public ObservableCollection<ChartAxis> YAxes { get; } = new();
}

/// <summary>
/// This behaviour is empty: it has no settings and does nothing. The library's zoom-pan behaviour
/// zooms and pans the chart by pinch and drag, with settings such as EnablePanning.
/// </summary>
public class ChartZoomPanBehavior : BindableObject { }

public class ChartLegend : BindableObject
{
    public static readonly BindableProperty PlacementProperty = BindableProperty.Create(nameof(Placement), typeof(LegendPlacement), typeof(ChartLegend), LegendPlacement.Top);
    public static readonly BindableProperty ToggleSeriesVisibilityProperty = BindableProperty.Create(nameof(ToggleSeriesVisibility), typeof(bool), typeof(ChartLegend), false);

    public LegendPlacement Placement { get => (LegendPlacement)GetValue(PlacementProperty); set => SetValue(PlacementProperty, value); }
    public bool ToggleSeriesVisibility { get => (bool)GetValue(ToggleSeriesVisibilityProperty); set => SetValue(ToggleSeriesVisibilityProperty, value); }
}

public class ChartAxisLabelStyle : BindableObject
{
    public static readonly BindableProperty LabelFormatProperty = BindableProperty.Create(nameof(LabelFormat), typeof(string), typeof(ChartAxisLabelStyle));
    public string LabelFormat { get => (string)GetValue(LabelFormatProperty); set => SetValue(LabelFormatProperty, value); }
}

public class ChartAxisTitle : BindableObject
{
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ChartAxisTitle));
    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
}

public abstract class ChartAxis : BindableObject
{
    public static readonly BindableProperty ShowMajorGridLinesProperty = BindableProperty.Create(nameof(ShowMajorGridLines), typeof(bool), typeof(ChartAxis), true);
    public static readonly BindableProperty LabelStyleProperty = BindableProperty.Create(nameof(LabelStyle), typeof(ChartAxisLabelStyle), typeof(ChartAxis));
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(ChartAxisTitle), typeof(ChartAxis));

    public bool ShowMajorGridLines { get => (bool)GetValue(ShowMajorGridLinesProperty); set => SetValue(ShowMajorGridLinesProperty, value); }
    public ChartAxisLabelStyle LabelStyle { get => (ChartAxisLabelStyle)GetValue(LabelStyleProperty); set => SetValue(LabelStyleProperty, value); }
    public ChartAxisTitle Title { get => (ChartAxisTitle)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
}

public class DateTimeAxis : ChartAxis { }

public class NumericalAxis : ChartAxis
{
    public static readonly BindableProperty IntervalProperty = BindableProperty.Create(nameof(Interval), typeof(double), typeof(NumericalAxis), double.NaN);
    public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double), typeof(NumericalAxis), double.NaN);
    public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double), typeof(NumericalAxis), double.NaN);

    /// <summary>NaN: worked out from the data.</summary>
    public double Interval { get => (double)GetValue(IntervalProperty); set => SetValue(IntervalProperty, value); }
    public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
    public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
}

// Stand-in for Syncfusion.Maui.Charts' series and data point selection: a series keeps its data and settings;
// SelectDataPoint is the finger's tap on a point and goes through the series' DataPointSelectionBehavior, which
// raises SelectionChanged with ChartSelectionChangedEventArgs.
namespace Syncfusion.Maui.Charts;

public enum ChartLegendIconType { SeriesType }
public enum ChartSelectionType { None, Single, SingleDeselect, Multiple }

public abstract class ChartSeries : Element
{
    static BindableProperty Create<T>(string name, T defaultValue = default) => BindableProperty.Create(name, typeof(T), typeof(ChartSeries), defaultValue);

    public static readonly BindableProperty ItemsSourceProperty = Create<object>(nameof(ItemsSource));
    public static readonly BindableProperty XBindingPathProperty = Create<string>(nameof(XBindingPath));
    public static readonly BindableProperty YBindingPathProperty = Create<string>(nameof(YBindingPath));
    public static readonly BindableProperty LabelProperty = Create<string>(nameof(Label));
    public static readonly BindableProperty FillProperty = Create<Brush>(nameof(Fill));
    public static readonly BindableProperty PaletteBrushesProperty = Create<IList<Brush>>(nameof(PaletteBrushes));
    public static readonly BindableProperty EnableAnimationProperty = Create<bool>(nameof(EnableAnimation));
    public static readonly BindableProperty EnableTooltipProperty = Create<bool>(nameof(EnableTooltip));
    public static readonly BindableProperty IsVisibleOnLegendProperty = Create(nameof(IsVisibleOnLegend), true);
    public static readonly BindableProperty LegendIconProperty = Create(nameof(LegendIcon), ChartLegendIconType.SeriesType);
    public static readonly BindableProperty SelectionBehaviorProperty = Create<DataPointSelectionBehavior>(nameof(SelectionBehavior));

    public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public string XBindingPath { get => (string)GetValue(XBindingPathProperty); set => SetValue(XBindingPathProperty, value); }
    public string YBindingPath { get => (string)GetValue(YBindingPathProperty); set => SetValue(YBindingPathProperty, value); }
    public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
    public Brush Fill { get => (Brush)GetValue(FillProperty); set => SetValue(FillProperty, value); }
    public IList<Brush> PaletteBrushes { get => (IList<Brush>)GetValue(PaletteBrushesProperty); set => SetValue(PaletteBrushesProperty, value); }
    public bool EnableAnimation { get => (bool)GetValue(EnableAnimationProperty); set => SetValue(EnableAnimationProperty, value); }
    public bool EnableTooltip { get => (bool)GetValue(EnableTooltipProperty); set => SetValue(EnableTooltipProperty, value); }
    public bool IsVisibleOnLegend { get => (bool)GetValue(IsVisibleOnLegendProperty); set => SetValue(IsVisibleOnLegendProperty, value); }
    public ChartLegendIconType LegendIcon { get => (ChartLegendIconType)GetValue(LegendIconProperty); set => SetValue(LegendIconProperty, value); }
    public DataPointSelectionBehavior SelectionBehavior { get => (DataPointSelectionBehavior)GetValue(SelectionBehaviorProperty); set => SetValue(SelectionBehaviorProperty, value); }

    /// <summary>The finger taps the data point at <paramref name="index"/> of ItemsSource.</summary>
    public void SelectDataPoint(int index) => SelectionBehavior?.OnTapped(index);
}

public class ColumnSeries : ChartSeries { }

public class LineSeries : ChartSeries
{
    public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(nameof(StrokeWidth), typeof(double), typeof(LineSeries), 1d);
    public static readonly BindableProperty ShowMarkersProperty = BindableProperty.Create(nameof(ShowMarkers), typeof(bool), typeof(LineSeries), false);

    public double StrokeWidth { get => (double)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }
    public bool ShowMarkers { get => (bool)GetValue(ShowMarkersProperty); set => SetValue(ShowMarkersProperty, value); }
}

public class RadialBarSeries : ChartSeries
{
    public static readonly BindableProperty RadiusProperty = BindableProperty.Create(nameof(Radius), typeof(double), typeof(RadialBarSeries), 0.8);
    public static readonly BindableProperty InnerRadiusProperty = BindableProperty.Create(nameof(InnerRadius), typeof(double), typeof(RadialBarSeries), 0.4);
    public static readonly BindableProperty CenterViewProperty = BindableProperty.Create(nameof(CenterView), typeof(View), typeof(RadialBarSeries),
        propertyChanged: (b, o, n) => (((Element)b).Parent as ChartBase)?.UpdateViews());

    public double Radius { get => (double)GetValue(RadiusProperty); set => SetValue(RadiusProperty, value); }
    public double InnerRadius { get => (double)GetValue(InnerRadiusProperty); set => SetValue(InnerRadiusProperty, value); }
    public View CenterView { get => (View)GetValue(CenterViewProperty); set => SetValue(CenterViewProperty, value); }
}

public class ChartSelectionChangedEventArgs : EventArgs
{
    public ChartSelectionChangedEventArgs(IList<int> newIndexes, IList<int> oldIndexes) { NewIndexes = newIndexes; OldIndexes = oldIndexes; }
    /// <summary>The indexes selected after the change, the latest first; [-1] when none is.</summary>
    public IList<int> NewIndexes { get; }
    /// <summary>The indexes selected before the change, in the same form.</summary>
    public IList<int> OldIndexes { get; }
}

public class DataPointSelectionBehavior : BindableObject
{
    public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(ChartSelectionType), typeof(DataPointSelectionBehavior), ChartSelectionType.Single);
    public static readonly BindableProperty SelectionBrushProperty = BindableProperty.Create(nameof(SelectionBrush), typeof(Brush), typeof(DataPointSelectionBehavior));

    public ChartSelectionType Type { get => (ChartSelectionType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }
    public Brush SelectionBrush { get => (Brush)GetValue(SelectionBrushProperty); set => SetValue(SelectionBrushProperty, value); }

    /// <summary>The selected indexes in the order they were selected.</summary>
    public List<int> SelectedIndexes { get; } = new();

    public event EventHandler<ChartSelectionChangedEventArgs> SelectionChanged;

    // Single keeps a tapped selected point selected; SingleDeselect and Multiple deselect it; Multiple adds to the selection.
    internal void OnTapped(int index)
    {
        var wasSelected = SelectedIndexes.Contains(index);
        if (Type == ChartSelectionType.None || (Type == ChartSelectionType.Single && wasSelected)) return;
        var old = Latest();
        if (Type != ChartSelectionType.Multiple) SelectedIndexes.Clear();
        if (wasSelected) SelectedIndexes.Remove(index); else SelectedIndexes.Add(index);
        // The change is applied and reported straight away. No SelectionChanging event is raised
        // first, unlike the library, whose handlers can cancel a selection before it takes effect.
        SelectionChanged?.Invoke(this, new ChartSelectionChangedEventArgs(Latest(), old));
    }

    List<int> Latest() => SelectedIndexes.Count == 0 ? [-1] : Enumerable.Reverse(SelectedIndexes).ToList();
}

// Stand-in for Syncfusion.Maui.ListView.SfListView: builds a view per item (and per group when its DataSource groups)
// into MAUI's element tree; TapItem and LoadMore are the finger's tap on a row and scroll to the end.
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using SfDataSource = Syncfusion.Maui.DataSource.DataSource;

namespace Syncfusion.Maui.ListView;

public enum LoadMorePosition { Top, Bottom }
public enum LoadMoreOption { None, Manual, Auto, AutoOnScroll }

public class ItemTappedEventArgs : EventArgs
{
    public object DataItem { get; init; }
}

/// <summary>The busy indicator a list shows while it loads more items.</summary>
public class ListViewLoadMoreIndicator : ActivityIndicator
{
    public ListViewLoadMoreIndicator() => IsRunning = true;
}

public class SfListView : ContentView
{
    static BindableProperty Create<T>(string name, T defaultValue = default, bool rebuild = false) =>
        BindableProperty.Create(name, typeof(T), typeof(SfListView), defaultValue, propertyChanged: rebuild ? (b, o, n) => ((SfListView)b).OnSourceChanged(o, n) : null);

    public static readonly BindableProperty ItemsSourceProperty = Create<IEnumerable>(nameof(ItemsSource), rebuild: true);
    public static readonly BindableProperty DataSourceProperty = Create<SfDataSource>(nameof(DataSource), rebuild: true);
    public static readonly BindableProperty ItemTemplateProperty = Create<DataTemplate>(nameof(ItemTemplate), rebuild: true);
    public static readonly BindableProperty GroupHeaderTemplateProperty = Create<DataTemplate>(nameof(GroupHeaderTemplate), rebuild: true);
    public static readonly BindableProperty LoadMoreTemplateProperty = Create<DataTemplate>(nameof(LoadMoreTemplate), rebuild: true);
    public static readonly BindableProperty IsLazyLoadingProperty = Create<bool>(nameof(IsLazyLoading), rebuild: true);
    public static readonly BindableProperty LoadMorePositionProperty = Create(nameof(LoadMorePosition), LoadMorePosition.Bottom, rebuild: true);
    public static readonly BindableProperty LoadMoreOptionProperty = Create(nameof(LoadMoreOption), LoadMoreOption.None);
    public static readonly BindableProperty LoadMoreCommandProperty = Create<ICommand>(nameof(LoadMoreCommand));
    public static readonly BindableProperty LoadMoreCommandParameterProperty = Create<object>(nameof(LoadMoreCommandParameter));
    public static readonly BindableProperty IsStickyGroupHeaderProperty = Create<bool>(nameof(IsStickyGroupHeader));
    public static readonly BindableProperty GroupHeaderSizeProperty = Create(nameof(GroupHeaderSize), 40d);
    /// <summary>
    /// ItemSize, GroupHeaderSize, IsStickyGroupHeader and SelectionBackground are stored but never
    /// shape these rows. The real control sizes rows and headers, pins headers and colors the
    /// selected row with them.
    /// </summary>
    public static readonly BindableProperty ItemSizeProperty = Create(nameof(ItemSize), 40d);
    public static readonly BindableProperty SelectionBackgroundProperty = Create<Brush>(nameof(SelectionBackground));

    public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public SfDataSource DataSource { get => (SfDataSource)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
    public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
    public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
    public DataTemplate LoadMoreTemplate { get => (DataTemplate)GetValue(LoadMoreTemplateProperty); set => SetValue(LoadMoreTemplateProperty, value); }
    public bool IsLazyLoading { get => (bool)GetValue(IsLazyLoadingProperty); set => SetValue(IsLazyLoadingProperty, value); }
    public LoadMorePosition LoadMorePosition { get => (LoadMorePosition)GetValue(LoadMorePositionProperty); set => SetValue(LoadMorePositionProperty, value); }
    public LoadMoreOption LoadMoreOption { get => (LoadMoreOption)GetValue(LoadMoreOptionProperty); set => SetValue(LoadMoreOptionProperty, value); }
    public ICommand LoadMoreCommand { get => (ICommand)GetValue(LoadMoreCommandProperty); set => SetValue(LoadMoreCommandProperty, value); }
    public object LoadMoreCommandParameter { get => GetValue(LoadMoreCommandParameterProperty); set => SetValue(LoadMoreCommandParameterProperty, value); }
    public bool IsStickyGroupHeader { get => (bool)GetValue(IsStickyGroupHeaderProperty); set => SetValue(IsStickyGroupHeaderProperty, value); }
    public double GroupHeaderSize { get => (double)GetValue(GroupHeaderSizeProperty); set => SetValue(GroupHeaderSizeProperty, value); }
    public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
    public Brush SelectionBackground { get => (Brush)GetValue(SelectionBackgroundProperty); set => SetValue(SelectionBackgroundProperty, value); }

    /// <summary>
    /// Only TapItem raises this, and nothing gets selected, unlike the real list, which also
    /// selects a tapped item in its default single selection mode.
    /// </summary>
    public event EventHandler<ItemTappedEventArgs> ItemTapped;

    readonly VerticalStackLayout rows = new();
    readonly Dictionary<object, View> itemViews = new(ReferenceEqualityComparer.Instance);

    public SfListView() => Content = rows;

    /// <summary>The finger taps the row of <paramref name="item"/>.</summary>
    public void TapItem(object item) => ItemTapped?.Invoke(this, new ItemTappedEventArgs { DataItem = item });

    /// <summary>The finger scrolls to the end of the list: more items are asked for when the command allows.</summary>
    public void LoadMore()
    {
        if (LoadMoreOption != LoadMoreOption.None && LoadMoreCommand?.CanExecute(LoadMoreCommandParameter) == true)
            LoadMoreCommand.Execute(LoadMoreCommandParameter);
    }

    void OnSourceChanged(object oldValue, object newValue)
    {
        if (oldValue is INotifyCollectionChanged oldItems) oldItems.CollectionChanged -= OnItemsChanged;
        if (newValue is INotifyCollectionChanged newItems) newItems.CollectionChanged += OnItemsChanged;
        if (oldValue is SfDataSource oldSource) oldSource.GroupDescriptors.CollectionChanged -= OnItemsChanged;
        if (newValue is SfDataSource newSource) newSource.GroupDescriptors.CollectionChanged += OnItemsChanged;
        if (oldValue is DataTemplate || newValue is DataTemplate) itemViews.Clear();
        Rebuild();
    }

    void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

    // Rows in the order a user sees them: load-more indicator, group headers each followed by their items.
    void Rebuild()
    {
        // Every row is built at once, unlike the real list view, which virtualizes and creates
        // only the rows in view.
        var items = ItemsSource?.Cast<object>().ToList() ?? [];
        foreach (var gone in itemViews.Keys.Except(items, ReferenceEqualityComparer.Instance).ToList()) itemViews.Remove(gone);
        rows.Clear();
        if (IsLazyLoading && LoadMorePosition == LoadMorePosition.Top) AddRow(LoadMoreTemplate, this);
        var groups = DataSource?.Group(items) ?? [];
        if (groups.Count == 0)
            foreach (var item in items) AddItem(item);
        foreach (var group in groups)
        {
            AddRow(GroupHeaderTemplate, group);
            foreach (var item in group.Items) AddItem(item);
        }
        if (IsLazyLoading && LoadMorePosition == LoadMorePosition.Bottom) AddRow(LoadMoreTemplate, this);
    }

    void AddItem(object item)
    {
        if (!itemViews.TryGetValue(item, out var view)) itemViews[item] = view = CreateRow(ItemTemplate, item);
        if (view != null) rows.Add(view);
    }

    void AddRow(DataTemplate template, object context)
    {
        var view = CreateRow(template, context);
        if (view != null) rows.Add(view);
    }

    static View CreateRow(DataTemplate template, object context)
    {
        var content = template?.CreateContent();
#pragma warning disable CS0618 // the XAML wraps group headers in a ViewCell
        var view = content as View ?? (content as ViewCell)?.View;
#pragma warning restore CS0618
        if (view != null) view.BindingContext = context;
        return view;
    }
}

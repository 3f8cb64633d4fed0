// Stand-in for Syncfusion.Maui.DataSource: the grouping a list view applies to its items (DataSource, GroupDescriptor, GroupResult).
using System.Collections;
using System.Collections.ObjectModel;

namespace Syncfusion.Maui.DataSource;

public class GroupDescriptor : BindableObject
{
    public static readonly BindableProperty PropertyNameProperty = BindableProperty.Create(nameof(PropertyName), typeof(string), typeof(GroupDescriptor));
    public string PropertyName { get => (string)GetValue(PropertyNameProperty); set => SetValue(PropertyNameProperty, value); }
}

/// <summary>One group: the key shared by its items, in their original order.</summary>
public class GroupResult
{
    public object Key { get; init; }
    public IList<object> Items { get; init; }
}

public class DataSource : BindableObject
{
    public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new();

    /// <summary>Groups the items by the first descriptor's property, groups in order of first appearance; none when no descriptor is set.</summary>
    public IReadOnlyList<GroupResult> Group(IEnumerable items)
    {
        var name = GroupDescriptors.FirstOrDefault()?.PropertyName;
        if (string.IsNullOrEmpty(name) || items == null) return [];
        return items.Cast<object>()
            .GroupBy(item => item.GetType().GetProperty(name)?.GetValue(item))
            .Select(g => new GroupResult { Key = g.Key, Items = g.ToList() })
            .ToList();
    }
}

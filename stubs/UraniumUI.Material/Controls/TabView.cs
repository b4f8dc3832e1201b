// Stand-in for UraniumUI.Material's TabView (the package is not served): a row of tab headers, each
// built from TabHeaderItemTemplate with its TabItem as binding context, above the selected tab's
// content, built from that tab's ContentTemplate.
using System.Collections.ObjectModel;

namespace UraniumUI.Material.Controls;

[ContentProperty(nameof(Items))]
public class TabView : ContentView
{
    public static readonly BindableProperty TabHeaderItemTemplateProperty = BindableProperty.Create(
        nameof(TabHeaderItemTemplate), typeof(DataTemplate), typeof(TabView), propertyChanged: (b, o, n) => ((TabView)b).Refresh());

    readonly Grid headers = new();
    readonly ContentView body = new();
    TabItem selected;

    public TabView()
    {
        Items.CollectionChanged += (s, e) => Refresh();
        var grid = new Grid { RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) } };
        grid.Add(headers);
        grid.Add(body, 0, 1);
        Content = grid;
    }

    public DataTemplate TabHeaderItemTemplate
    {
        get => (DataTemplate)GetValue(TabHeaderItemTemplateProperty);
        set => SetValue(TabHeaderItemTemplateProperty, value);
    }

    public ObservableCollection<TabItem> Items { get; } = new();

    /// <summary>
    /// Rebuilds the headers and keeps the selected tab, or selects the first one.
    /// </summary>
    internal void Refresh()
    {
        headers.Clear();
        headers.ColumnDefinitions.Clear();
        foreach (var item in Items)
        {
            item.Owner = this;
            item.Command ??= new Command(() => Select(item));
            var header = Build(TabHeaderItemTemplate) ?? new Button { Text = item.Title, Command = item.Command };
            header.BindingContext = item;
            headers.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            headers.Add(header, headers.Count);
        }
        Select(Items.Contains(selected) ? selected : Items.FirstOrDefault());
    }

    /// <summary>
    /// Null for a missing or empty template (an empty XAML DataTemplate has no LoadTemplate).
    /// </summary>
    internal static View Build(DataTemplate template) => template?.LoadTemplate == null ? null : template.CreateContent() as View;

    void Select(TabItem item)
    {
        selected = item;
        foreach (var tab in Items)
            tab.IsSelected = tab == item;
        body.Content = item?.View;
    }
}

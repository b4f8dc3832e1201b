// Stand-in for UraniumUI.Material's TabItem (the package is not served): one tab of a TabView, and
// the binding context of its header (Title, the Command that selects it, IsSelected).
using System.Windows.Input;

namespace UraniumUI.Material.Controls;

public class TabItem : BindableObject
{
    string title;
    DataTemplate contentTemplate;
    bool isSelected;
    View view;

    internal TabView Owner;

    public string Title
    {
        get => title;
        set { title = value; OnPropertyChanged(); }
    }

    public DataTemplate ContentTemplate
    {
        get => contentTemplate;
        set { contentTemplate = value; view = null; Owner?.Refresh(); }
    }

    public bool IsSelected
    {
        get => isSelected;
        internal set { isSelected = value; OnPropertyChanged(); }
    }

    public ICommand Command { get; internal set; }

    /// <summary>
    /// Built when the tab is first shown and kept, so a tab keeps its state while another is shown.
    /// </summary>
    internal View View => view ??= TabView.Build(ContentTemplate);
}

// Stand-in for the device and screen of a MAUI platform (see README): the screen as text. The
// current page is walked through its visual children; list items are made from their templates
// (kept per list, bound to the item in the list now, children of the list); invisible elements are
// skipped; what a user can act on gets an index #n and the names a command can call it by.
using System.Runtime.CompilerServices;
using System.Text;

namespace MauiHost;

/// <summary>Something to act on: its index, element (or dialog), names, and what a tap does.</summary>
sealed class Target(int index, object element)
{
    public int Index { get; } = index;
    public object Element { get; } = element;
    public List<string> Names { get; } = new();
    public Action Tap { get; set; }
}

sealed class Screen
{
    static readonly ConditionalWeakTable<Element, Dictionary<object, (DataTemplate Template, Element View)>> Made = new();
    static readonly System.Reflection.MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

    public List<Target> Targets { get; } = new();
    readonly StringBuilder _text = new();
    readonly bool _interactive;
    int _depth;
    Target _container;

    public Screen(Host host)
    {
        var window = host.Window;
        if (window == null)
        {
            Line("(no window)");
            return;
        }
        var dialog = host.DialogOf(window);
        _interactive = dialog == null;
        var windows = host.App.Windows;
        if (windows.Count > 1)
            Line("window " + (windows.ToList().IndexOf(window) + 1) + " of " + windows.Count);
        var (page, chain) = Host.Current(window);
        if (page == null)
        {
            Line("(no page)");
            return;
        }
        Line("== " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title) + " ==");
        if (chain.Any(p => p.IsBusy))
            Line("(busy)");
        foreach (var p in chain)
        {
            if (p is TabbedPage tabs)
                foreach (var tab in tabs.Children)
                    Act(tab, "tab [" + tab.Title + "]" + (tab == tabs.CurrentPage ? " (current)" : ""), () => tabs.CurrentPage = tab, tab.Title);
            foreach (var item in p.ToolbarItems)
                Act(item, "[" + item.Text + "] (toolbar)", ((IMenuItemController)item).Activate, item.Text);
        }
        Render(page);
        if (Host.Question != null)
            Line("? " + Host.Question);
        if (dialog != null)
        {
            _interactive = true;
            Line("-- " + dialog.Kind + ": " + dialog.Title + " --");
            _depth++;
            if (!string.IsNullOrEmpty(dialog.Message))
                Line(dialog.Message);
            if (dialog.Prompt)
                Act(dialog, "entry [" + dialog.Placeholder + "] = \"" + dialog.Text + "\"", null, dialog.Placeholder);
            for (int i = 0; i < dialog.Buttons.Length; i++)
            {
                var button = i;
                Act(dialog, "[" + dialog.Buttons[i] + "]", () => host.Answer(dialog, button), dialog.Buttons[i]);
            }
        }
    }

    public override string ToString() => _text.ToString();

    void Line(string text) => _text.Append(' ', 2 * _depth).AppendLine(text.ReplaceLineEndings(" / "));

    /// <summary>Shows an actionable line: with its index if the screen takes input now.</summary>
    Target Act(object element, string text, Action tap = null, params string[] names)
    {
        if (!_interactive)
        {
            Line(text);
            return new Target(0, element);
        }
        var target = new Target(Targets.Count + 1, element) { Tap = tap };
        target.Names.AddRange(names.Where(n => !string.IsNullOrEmpty(n)));
        if (element is Element e)
            target.Names.AddRange(new[] { e.AutomationId, e.StyleId }.Where(n => !string.IsNullOrEmpty(n)));
        Targets.Add(target);
        Line("#" + target.Index + " " + text);
        return target;
    }

    static string Id(Element e) => e.AutomationId ?? e.StyleId ?? "";

    static string Named(string kind, Element e) => Id(e) is { Length: > 0 } id ? kind + " " + id : kind;

    static string Disabled(VisualElement e) => e.IsEnabled ? "" : " (disabled)";

    static bool HasTaps(Element e) => e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

    static void Taps(View view)
    {
        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            SendTapped.Invoke(tap, [view, null]);
    }

    static void Click(IButton button)
    {
        // Pressed, Released and Clicked are raised back to back, with no touch in between, as one
        // full press would give.
        button.Pressed();
        button.Released();
        button.Clicked();
    }

    /// <summary>
    /// Nothing is laid out or drawn: sizes, colors and images do not appear, only text and what can
    /// be acted on.
    /// </summary>
    void Render(Element e, bool itemRoot = false)
    {
        if (e is VisualElement { IsVisible: false })
            return;
        if (!itemRoot && HasTaps(e) && e is not (Button or ImageButton or InputView or Picker))
        {
            var text = e is Label l ? l.FormattedText?.ToString() ?? l.Text : null;
            Within(Act(e, "tap " + (text ?? Id(e)), () => Taps((View)e), text), () => RenderChildren(e));
            return;
        }
        switch (e)
        {
            case Label label:
                var labelText = label.FormattedText?.ToString() ?? label.Text;
                if (!string.IsNullOrEmpty(labelText))
                {
                    Line(labelText);
                    _container?.Names.Add(labelText);
                }
                break;
            case Button button:
                Act(button, "[" + (string.IsNullOrEmpty(button.Text) ? Id(button) : button.Text) + "]" + Disabled(button), () => Click(button), button.Text);
                break;
            case ImageButton image:
                Act(image, "[image " + (Id(image) is { Length: > 0 } id ? id : image.Source?.ToString()) + "]" + Disabled(image), () => Click(image));
                break;
            case Entry entry:
                Act(entry, "entry [" + entry.Placeholder + "] = " + Shown(entry.Text, entry.IsPassword) + Disabled(entry), null, entry.Placeholder, entry.Text);
                break;
            case InputView input:
                Act(input, (input is Editor ? "editor [" : "search [") + input.Placeholder + "] = " + Shown(input.Text, false) + Disabled(input), null, input.Placeholder, input.Text);
                break;
            case Picker picker:
                Act(picker, "picker [" + picker.Title + "] = " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "(none)")
                    + "  (" + string.Join(" | ", picker.Items) + ")" + Disabled(picker), null, picker.Title);
                break;
            case Switch sw:
                Act(sw, Named("switch", sw) + " = " + (sw.IsToggled ? "on" : "off") + Disabled(sw));
                break;
            case CheckBox box:
                Act(box, Named("checkbox", box) + " = [" + (box.IsChecked ? "x" : " ") + "]" + Disabled(box));
                break;
            case RadioButton radio:
                Act(radio, "radio (" + (radio.IsChecked ? "o" : " ") + ") " + (radio.Content as string ?? Id(radio)) + Disabled(radio), null, radio.Content as string);
                break;
            case DatePicker date:
                Act(date, Named("date", date) + " = " + date.Date?.ToString("yyyy-MM-dd") + Disabled(date));
                break;
            case TimePicker time:
                // A time picker is printed but gets no index, so no command can act on it here.
                Line(Named("time", time) + " = " + time.Time);
                break;
            case ActivityIndicator busy:
                if (busy.IsRunning)
                    Line("(busy)");
                break;
            case ItemsView items:
                RenderItems(items, items.ItemsSource, items.EmptyView);
                break;
            case ListView list:
                RenderItems(list, list.ItemsSource, null);
                break;
            case GraphicsView graphics:
                Act(graphics, Named("drawing", graphics) + " = " + Ink.Of(graphics) + Disabled(graphics));
                break;
            case SwipeView swipe:
                foreach (var item in new[] { swipe.LeftItems, swipe.RightItems, swipe.TopItems, swipe.BottomItems }.SelectMany(s => s).OfType<SwipeItem>().Where(i => i.IsVisible))
                    Act(item, "swipe [" + item.Text + "]", ((Microsoft.Maui.ISwipeItem)item).OnInvoked, item.Text);
                RenderChildren(swipe);
                break;
            default:
                RenderChildren(e);
                break;
        }
    }

    static string Shown(string text, bool password) => string.IsNullOrEmpty(text) ? "\"\"" : password ? "****" : "\"" + text + "\"";

    void RenderChildren(Element e)
    {
        foreach (var child in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>())
            Render(child);
    }

    /// <summary>Renders inside a target: its lines are indented and name it.</summary>
    void Within(Target target, Action render)
    {
        var outer = _container;
        _container = target;
        _depth++;
        render();
        _depth--;
        _container = outer;
    }

    /// <summary>Lists the items of a CollectionView/ListView, each made from its template (a selector too).</summary>
    void RenderItems(Element list, System.Collections.IEnumerable source, object empty)
    {
        // Every item is made at once, with none virtualized as a platform's list would; null items
        // are skipped and get no view.
        var items = source?.Cast<object>().Where(i => i != null).ToList() ?? [];
        if (items.Count == 0)
        {
            if (empty is Element view)
                Render(view);
            else if (empty != null)
                Line(empty.ToString());
            return;
        }
        var made = Made.GetOrCreateValue(list);
        foreach (var stale in made.Keys.Except(items).ToList())
        {
            list.RemoveLogicalChild(made[stale].View);
            made.Remove(stale);
        }
        for (int i = 0; i < items.Count; i++)
        {
            var item = items[i];
            var template = list is ItemsView iv ? iv.ItemTemplate : ((ListView)list).ItemTemplate;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, list);
            if (!made.TryGetValue(item, out var entry) || entry.Template != template)
            {
                if (entry.View != null)
                    list.RemoveLogicalChild(entry.View);
                // With no template, or one whose content is not an Element, a Label with the
                // item's ToString stands in.
                var view = template?.CreateContent() as Element ?? new Label { Text = item.ToString() };
                // As a platform's item holder does: the item's context first, then the parent.
                view.BindingContext = item;
                list.AddLogicalChild(view);
                made[item] = entry = (template, view);
            }
            else if (!ReferenceEquals(entry.View.BindingContext, item))
                entry.View.BindingContext = item; // an item equal to the one the view was made for: rebound, as an item holder is on reuse
            var root = entry.View is ViewCell cell ? cell.View : entry.View as View;
            var selected = list switch
            {
                SelectableItemsView { SelectionMode: SelectionMode.Single } s => Equals(s.SelectedItem, item),
                SelectableItemsView { SelectionMode: SelectionMode.Multiple } s => s.SelectedItems.Contains(item),
                ListView l => Equals(l.SelectedItem, item),
                _ => false,
            };
            var index = i;
            Action tap = list switch
            {
                SelectableItemsView { SelectionMode: not SelectionMode.None } or ListView => () => Select(list, item, index, entry.View, root),
                _ when root != null && HasTaps(root) => () => Taps(root),
                _ => null,
            };
            var target = tap != null ? Act(entry.View, "item" + (selected ? " (selected)" : ""), tap) : null;
            if (target == null)
                Line("- item");
            Within(target ?? _container, () =>
            {
                if (entry.View is TextCell text)
                {
                    Line(text.Text);
                    if (!string.IsNullOrEmpty(text.Detail))
                        Line(text.Detail);
                    target?.Names.Add(text.Text);
                }
                else if (root != null)
                    Render(root, itemRoot: true);
            });
        }
    }

    /// <summary>A tap on a list item: it is selected (a second tap unselects in multiple mode), then its own taps run.</summary>
    static void Select(Element list, object item, int index, Element made, View root)
    {
        switch (list)
        {
            case SelectableItemsView { SelectionMode: SelectionMode.Single } s:
                s.SelectedItem = item;
                break;
            case SelectableItemsView { SelectionMode: SelectionMode.Multiple } s:
                if (!s.SelectedItems.Remove(item))
                    s.SelectedItems.Add(item);
                break;
            case ListView l:
                // The ListView is told of a row tap by index and cell, as a platform's row would
                // do.
                l.NotifyRowTapped(index, made as Cell);
                break;
        }
        if (root != null)
            Taps(root);
    }
}

/// <summary>What a GraphicsView's drawable draws, told as text: its paths are counted on a canvas that draws nothing.</summary>
class Ink : System.Reflection.DispatchProxy
{
    int _strokes, _points;

    public static string Of(GraphicsView view)
    {
        var canvas = Create<ICanvas, Ink>();
        // The drawable is drawn once, at the view's current size, onto a canvas that keeps
        // nothing; only DrawPath calls are counted, so lines, rectangles, text and images alone
        // read as blank.
        view.Drawable?.Draw(canvas, new RectF(0, 0, (float)view.Width, (float)view.Height));
        var ink = (Ink)(object)canvas;
        return ink._strokes == 0 ? "blank" : ink._strokes + " strokes, " + ink._points + " points";
    }

    protected override object Invoke(System.Reflection.MethodInfo method, object[] args)
    {
        if (method.Name == nameof(ICanvas.DrawPath) && args[0] is PathF path)
        {
            _strokes++;
            _points += path.Count;
        }
        // Every other canvas call is ignored; a value-type result comes back as its default, and
        // any other result as null.
        return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
    }
}

// Stand-in for the device and screen of a MAUI platform (see README): starts a part the way a
// platform does (CreateMauiApp, the IApplication from its services, IApplication.CreateWindow),
// keeps its windows and dialogs, and runs the commands typed at the prompt or passed by tests.
using System.Reflection;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace MauiHost;

public sealed class Host : IDisposable
{
    static readonly Dictionary<string, string> Parts = new()
    {
        ["001"] = "CylaLia.Client.Net",
        ["002"] = "OgrenciYurduTakipMobil",
    };

    static readonly StringBuilder Output = new();
    static TaskCompletionSource<string> _question;
    internal static string Question { get; private set; }
    static int _running;

    /// <summary>Set by the console program: reports made between commands are printed at once.</summary>
    internal static bool Echo;

    readonly Assembly _part;
    readonly List<Dialog> _dialogs = new();
    IMauiContext _context;
    Window _shown;

    Host(Assembly part) => _part = part;

    public Microsoft.Maui.Controls.Application App { get; private set; }
    public IServiceProvider Services { get; private set; }
    public Window Window => OnUiThread(() => App.Windows.Contains(_shown) ? _shown : App.Windows.LastOrDefault());
    public Page CurrentPage => OnUiThread(() => Window is { } w ? Current(w).Page : null);

    /// <summary>
    /// Installs the platform stand-ins (once per process; the data folder may change), then starts the
    /// part "001" or "002" and returns when the UI thread is idle.
    /// </summary>
    public static Host Start(string part, string dataFolder = null)
    {
        if (!Parts.TryGetValue(part, out var name))
            throw new ArgumentException("Unknown part " + part + ": use 001 or 002", nameof(part));
        var assembly = Assembly.Load(name);
        Platform.Part = assembly;
        Platform.Install(dataFolder);
        var host = new Host(assembly);
        host.OnUiThread(host.Launch);
        host.Settle();
        return host;
    }

    /// <summary>True once the program has asked to quit (Application.Quit).</summary>
    public bool HasQuit { get; private set; }

    bool Launch()
    {
        var program = _part.GetType(_part.GetName().Name + ".MauiProgram", true);
        var mauiApp = (MauiApp)program.GetMethod("CreateMauiApp").Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
        Services = mauiApp.Services;
        _context = new MauiContext(new HostServices(Services.CreateScope().ServiceProvider, this));
        App = (Microsoft.Maui.Controls.Application)Services.GetRequiredService<IApplication>();
        App.Handler = new HostHandler(_context, new CommandMapper<IApplication, HostHandler>
        {
            [nameof(IApplication.OpenWindow)] = (h, app, request) => OnUiThread(() => Open(((OpenWindowRequest)request).State)),
            [nameof(IApplication.CloseWindow)] = (h, app, window) => OnUiThread(() => Close((Window)window)),
            ["Terminate"] = (h, app, _) => { HasQuit = true; Report("host: the program quit"); },
        });
        return Open(null);
    }

    /// <summary>A platform enables each page; a NavigationPage's handler shows each navigation at once, so MAUI raises NavigatedTo/From.</summary>
    void Enable(Page page)
    {
        page.IsPlatformEnabled = true;
        if (page is NavigationPage { Handler: null } nav)
            nav.Handler = new NavigationHandler(_context);
    }

    bool Open(IPersistedState state)
    {
        var window = (Window)((IApplication)App).CreateWindow(new ActivationState(_context, state ?? new PersistedState()));
        window.Handler = new HostHandler(_context);
        // A platform subscribes the window's alerts and enables its pages when they get handlers; pages get none here.
        var alerts = typeof(Window).GetProperty("AlertManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
        alerts.GetType().GetMethod("Subscribe", Type.EmptyTypes).Invoke(alerts, null);
        window.DescendantAdded += (s, e) => { if (e.Element is Page page) Enable(page); };
        foreach (var page in window.GetVisualTreeDescendants().OfType<Page>())
            Enable(page);
        ((IWindow)window).Created();
        return Show(window);
    }

    bool Close(Window window)
    {
        ((IWindow)window).Destroying();
        window.Handler = null;
        if (_shown == window && App.Windows.LastOrDefault() is { } last)
            Show(last);
        return true;
    }

    bool Show(Window window)
    {
        if (_shown != null && _shown != window && App.Windows.Contains(_shown))
            ((IWindow)_shown).Deactivated();
        _shown = window;
        ((IWindow)window).Activated();
        return true;
    }

    public T OnUiThread<T>(Func<T> f) => UiThread.Current.Invoke(f);

    public string Screen() => OnUiThread(() => new Screen(this).ToString());

    /// <summary>Runs one command line; returns what the host printed for it: reports, then the screen.</summary>
    public string Run(string commandLine)
    {
        Interlocked.Increment(ref _running);
        try
        {
            var question = Interlocked.Exchange(ref _question, null);
            if (question != null)
            {
                Question = null;
                question.SetResult(commandLine);
            }
            else
                Execute(commandLine.Trim());
            Settle();
        }
        catch (Exception e)
        {
            Report("error: " + e);
        }
        finally
        {
            Interlocked.Decrement(ref _running);
        }
        string reports;
        lock (Output)
        {
            reports = Output.ToString();
            Output.Clear();
        }
        return reports + Screen();
    }

    void Execute(string line)
    {
        var verb = line.Split(' ', 2)[0];
        var rest = line.Length > verb.Length ? line[(verb.Length + 1)..].Trim() : "";
        var (target, text) = Argument(rest);
        switch (verb)
        {
            case "":
            case "screen":
            case "quit":
                break;
            case "tap":
                Act(Unquote(rest), t => t.Tap != null, t => t.Tap());
                break;
            case "type":
                Act(target, t => t.Element is InputView || t.Element is Dialog { Prompt: true }, t => Enter(t.Element, text));
                break;
            case "pick":
                Act(target, t => t.Element is Picker, t => Pick((Picker)t.Element, text));
                break;
            case "check":
                Act(Unquote(rest), t => t.Element is CheckBox or Switch or RadioButton, t => Check((VisualElement)t.Element));
                break;
            case "date" when DateTime.TryParseExact(text, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date):
                Act(target, t => t.Element is DatePicker, t => ((DatePicker)t.Element).Date = date);
                break;
            case "scroll":
                // The list scrolls until the item is the last one shown, as a finger would.
                Act(Unquote(rest), t => t.Element is Element { Parent: ItemsView }, t => { var e = (Element)t.Element; ((ItemsView)e.Parent).SendScrolled(new ItemsViewScrolledEventArgs { LastVisibleItemIndex = ((ItemsView)e.Parent).ItemsSource.Cast<object>().ToList().IndexOf(e.BindingContext) }); });
                break;
            case "draw":
                Act(target, t => t.Element is GraphicsView, t => Draw((IGraphicsView)t.Element, text));
                break;
            case "drag":
                OnUiThread(() => Drag(target, Unquote(text)));
                break;
            case "back":
                OnUiThread(Back);
                break;
            case "scan":
                OnUiThread(() => Receive("ScanReceiver", "OnReceive", rest));
                break;
            case "key" when text is "down" or "up":
                OnUiThread(() => Receive("KeyReceiver", text == "down" ? "OnKeyDown" : "OnKeyUp", target));
                break;
            case "wait" when int.TryParse(rest == "" ? "200" : rest, out var ms):
                Thread.Sleep(ms);
                GC.Collect();
                GC.WaitForPendingFinalizers();
                break;
            case "window" when int.TryParse(rest, out var n) && n >= 1 && n <= OnUiThread(() => App.Windows.Count):
                OnUiThread(() => Show(App.Windows[n - 1]));
                break;
            default:
                Report("host: unknown command: " + line + Environment.NewLine
                    + "host: commands: screen, tap <target>, type <target> <text>, pick <target> <item>, check <target>, date <target> <yyyy-MM-dd>, draw <target> <x,y> <x,y>…, drag <source> <target>, back, scroll <item>, scan <text>, key <name> down|up, wait [ms], window <n>, quit");
                break;
        }
    }

    /// <summary>Splits "target rest": the target is the first word, or a "quoted text".</summary>
    static (string, string) Argument(string text)
    {
        if (text.StartsWith('"') && text.IndexOf('"', 1) is var end and > 0)
            return (text[1..end], text[(end + 1)..].Trim());
        var parts = text.Split(' ', 2);
        return (parts[0], parts.Length > 1 ? parts[1] : "");
    }

    static string Unquote(string text) => text.Length > 1 && text[0] == '"' && text[^1] == '"' ? text[1..^1] : text;

    /// <summary>Finds the target on the screen as it is now and acts on it, on the UI thread.</summary>
    void Act(string name, Func<Target, bool> fits, Action<Target> act) => OnUiThread(() =>
    {
        if (Find(new Screen(this), name, fits) is { } target)
            act(target);
        return true;
    });

    /// <summary>The enabled target of that name among those that fit, else null and a report.</summary>
    static Target Find(Screen screen, string name, Func<Target, bool> fits)
    {
        var targets = screen.Targets.Where(fits).ToList();
        var target = name.StartsWith('#') && int.TryParse(name[1..], out var n)
            ? targets.FirstOrDefault(t => t.Index == n)
            : targets.FirstOrDefault(t => t.Names.Contains(name, StringComparer.OrdinalIgnoreCase))
                ?? targets.FirstOrDefault(t => t.Names.Any(s => s.Contains(name, StringComparison.OrdinalIgnoreCase)));
        if (target == null)
            Report("host: nothing on the screen fits '" + name + "'");
        else if (target.Element is VisualElement { IsEnabled: false })
            Report("host: #" + target.Index + " is disabled");
        else
            return target;
        return null;
    }

    /// <summary>Types as a user does: focus, text, focus leaves, then Enter (Completed).</summary>
    static void Enter(object element, string text)
    {
        if (element is Dialog dialog)
        {
            dialog.Text = text;
            return;
        }
        var input = (InputView)element;
        ((IView)input).IsFocused = true;
        input.Text = text;
        ((IView)input).IsFocused = false;
        switch (input)
        {
            case Entry entry: ((IEntry)entry).Completed(); break;
            case Editor editor: ((IEditor)editor).Completed(); break;
            case SearchBar search: ((ISearchBar)search).SearchButtonPressed(); break;
        }
    }

    static void Pick(Picker picker, string item)
    {
        var items = picker.Items;
        var index = items.IndexOf(item);
        if (index < 0)
            index = items.ToList().FindIndex(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase));
        if (index < 0 && (!int.TryParse(item, out index) || index >= items.Count))
            Report("host: the picker has no item '" + item + "'");
        else
            picker.SelectedIndex = index;
    }

    /// <summary>One stroke of a finger: down at the first point, moved through the others, lifted at the last.</summary>
    static void Draw(IGraphicsView view, string points)
    {
        var touches = points.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Split(',')).Select(p => new PointF(float.Parse(p[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture))).ToList();
        if (touches.Count == 0)
            return;
        view.StartInteraction([touches[0]]);
        foreach (var touch in touches.Skip(1))
            view.DragInteraction([touch]);
        view.EndInteraction([touches[^1]], true);
    }

    static readonly MethodInfo SendDragStarting = typeof(DragGestureRecognizer).GetMethod("SendDragStarting", BindingFlags.Instance | BindingFlags.NonPublic);
    static readonly MethodInfo SendDropCompleted = typeof(DragGestureRecognizer).GetMethod("SendDropCompleted", BindingFlags.Instance | BindingFlags.NonPublic);
    static readonly MethodInfo SendDrop = typeof(DropGestureRecognizer).GetMethod("SendDrop", BindingFlags.Instance | BindingFlags.NonPublic);

    /// <summary>
    /// A finger drags the source onto the target, as a platform's drag-and-drop handler does: the
    /// source's DragGestureRecognizer starts the drag, the target's DropGestureRecognizer gets the drag
    /// over it and the drop (each runs its command with its parameter), then the drag is completed.
    /// </summary>
    bool Drag(string source, string target)
    {
        var screen = new Screen(this);
        var from = Find(screen, source, t => Gesture<DragGestureRecognizer>(t.Element).Gesture is { CanDrag: true });
        var to = from == null ? null : Find(screen, target, t => Gesture<DropGestureRecognizer>(t.Element).Gesture != null);
        if (to == null)
            return true;
        var (view, drag) = Gesture<DragGestureRecognizer>(from.Element);
        var started = (DragStartingEventArgs)SendDragStarting.Invoke(drag, BindingFlags.DoNotWrapExceptions, null, [view, null, null], null);
        if (started.Cancel)
            return true;
        var drop = Gesture<DropGestureRecognizer>(to.Element).Gesture;
        drop.SendDragOver(new DragEventArgs(started.Data));
        SendDrop.Invoke(drop, BindingFlags.DoNotWrapExceptions, null, [new DropEventArgs(started.Data.View)], null);
        SendDropCompleted.Invoke(drag, BindingFlags.DoNotWrapExceptions, null, [new DropCompletedEventArgs()], null);
        return true;
    }

    /// <summary>The recognizer a finger on the element meets, and its view: on the content the element shows (a row's frame shows its grid), else on the element or an ancestor.</summary>
    static (View View, T Gesture) Gesture<T>(object element) where T : GestureRecognizer
    {
        var e = element as Element;
        while (e is IContentView { PresentedContent: Element content })
            e = content;
        for (; e != null; e = e.Parent)
            if (e is View view && view.GestureRecognizers.OfType<T>().FirstOrDefault() is { } gesture)
                return (view, gesture);
        return default;
    }

    static void Check(VisualElement element)
    {
        switch (element)
        {
            case CheckBox box: box.IsChecked = !box.IsChecked; break;
            case Switch sw: sw.IsToggled = !sw.IsToggled; break;
            case RadioButton radio: radio.IsChecked = true; break;
        }
    }

    /// <summary>The hardware back button: a dialog is cancelled; else the top page is asked, and a modal page pops if it doesn't handle it.</summary>
    bool Back()
    {
        var window = Window;
        if (DialogOf(window) is { } dialog)
            Answer(dialog, -1);
        else if (window.Navigation.ModalStack.LastOrDefault() is { } modal)
        {
            if (!modal.SendBackButtonPressed())
                window.Navigation.PopModalAsync();
        }
        else
            window.Page?.SendBackButtonPressed();
        return true;
    }

    /// <summary>
    /// Delivers a scan or a key as Android's receivers would: a new instance of the part's public class
    /// of that name (its constructor's parameters come from the app's services) gets the call.
    /// </summary>
    bool Receive(string className, string methodName, string data)
    {
        var type = _part.GetExportedTypes().FirstOrDefault(t => t.Name == className);
        var method = type?.GetMethod(methodName, [typeof(string)]);
        if (method == null)
            Report("host: the part has no " + className + " with " + methodName + "(string)");
        else
            method.Invoke(ActivatorUtilities.CreateInstance(Services, type), BindingFlags.DoNotWrapExceptions, null, [data], null);
        return true;
    }

    void Settle() => UiThread.Current.WaitIdle(5000, () => _question != null || _dialogs.Count > 0);

    /// <summary>What the host reports (errors, shares, questions) goes out with the next command's screen.</summary>
    internal static void Report(string text)
    {
        lock (Output)
        {
            if (Echo && _running == 0)
                Console.WriteLine(text);
            else
                Output.AppendLine(text);
        }
    }

    /// <summary>Asks the user; the next command line is the answer.</summary>
    internal static Task<string> Ask(string question)
    {
        var answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        _question = answer;
        Question = question;
        Report("? " + question);
        return answer.Task;
    }

    /// <summary>The page shown in a window: top of the modal stack, else the window's page, then down through navigation, tabs and flyout.</summary>
    internal static (Page Page, List<Page> Chain) Current(Window window)
    {
        var chain = new List<Page>();
        for (var page = window.Navigation.ModalStack.LastOrDefault() ?? window.Page; page != null;)
        {
            chain.Add(page);
            page = page switch
            {
                NavigationPage nav => nav.CurrentPage,
                TabbedPage tabs => tabs.CurrentPage,
                FlyoutPage flyout => flyout.IsPresented ? flyout.Flyout : flyout.Detail,
                Shell shell => shell.CurrentPage,
                _ => null,
            };
        }
        return (chain.LastOrDefault(), chain);
    }

    internal Task<bool> Alert(Page page, AlertArguments a)
    {
        var result = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        Display(new Dialog(page, "alert", a.Title, a.Message, a.Accept == null ? [a.Cancel] : [a.Accept, a.Cancel], (i, _) => result.SetResult(i == 0 && a.Accept != null)));
        return result.Task;
    }

    internal Task<string> ActionSheet(Page page, ActionSheetArguments a)
    {
        var result = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        var buttons = (a.Buttons ?? []).Append(a.Destruction).Append(a.Cancel).Where(b => b != null).ToArray();
        Display(new Dialog(page, "action sheet", a.Title, null, buttons, (i, _) => result.SetResult(i < 0 ? a.Cancel : buttons[i])));
        return result.Task;
    }

    internal Task<string> Prompt(Page page, PromptArguments a)
    {
        var result = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        Display(new Dialog(page, "prompt", a.Title, a.Message, [a.Accept, a.Cancel], (i, d) => result.SetResult(i == 0 ? d.Text : null))
        {
            Prompt = true,
            Placeholder = a.Placeholder,
            Text = a.InitialValue ?? "",
        });
        return result.Task;
    }

    void Display(Dialog dialog)
    {
        lock (_dialogs)
            _dialogs.Add(dialog);
    }

    internal Dialog DialogOf(Window window)
    {
        lock (_dialogs)
            return _dialogs.FirstOrDefault(d => d.Page.Window == null || d.Page.Window == window);
    }

    /// <summary>Presses a dialog's button (-1: dismissed by back).</summary>
    internal void Answer(Dialog dialog, int button)
    {
        lock (_dialogs)
            _dialogs.Remove(dialog);
        dialog.Answer(button, dialog);
    }

    public void Dispose() => OnUiThread(() =>
    {
        foreach (var window in App?.Windows.ToList() ?? [])
            Close(window);
        return true;
    });
}

/// <summary>An alert, action sheet or prompt shown over the page until a button is tapped.</summary>
sealed class Dialog(Page page, string kind, string title, string message, string[] buttons, Action<int, Dialog> answer)
{
    public Page Page { get; } = page;
    public string Kind { get; } = kind;
    public string Title { get; } = title;
    public string Message { get; } = message;
    public string[] Buttons { get; } = buttons;
    public Action<int, Dialog> Answer { get; } = answer;
    public bool Prompt { get; init; }
    public string Placeholder { get; init; }
    public string Text { get; set; }
}

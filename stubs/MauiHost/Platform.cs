// Stand-in for the device and screen of a MAUI platform (see README): what a platform supplies to
// Essentials, installed through MAUI's own (internal) hooks, and the handler that gives Application
// and Window a MauiContext. Preferences live in a JSON file in the data folder; FileSystem's folders
// are there too. Permissions have no hook: they are granted by patching (Harmony).
using System.Reflection;
using System.Text.Json;
using HarmonyLib;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Animations;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace MauiHost;

static class Platform
{
    public static string DataFolder { get; private set; }
    public static Assembly Part { get; set; }
    static readonly Store Prefs = new();
    static bool _installed;

    public static void Install(string dataFolder)
    {
        DataFolder = Path.GetFullPath(dataFolder ?? Environment.GetEnvironmentVariable("MAUIHOST_DATA") ?? ".mauihost");
        Directory.CreateDirectory(Path.Combine(DataFolder, "cache"));
        Prefs.Load();
        if (!_installed)
            InstallOnce();
        Hook(typeof(VersionTracking), "SetDefault", Activator.CreateInstance(typeof(VersionTracking).Assembly.GetType("Microsoft.Maui.ApplicationModel.VersionTrackingImplementation"), Prefs, AppInfo.Current));
    }

    static void InstallOnce()
    {
        _installed = true;
        var ui = UiThread.Current;
        DispatcherProvider.SetCurrent(ui);
        Hook(typeof(MainThread), "SetCustomImplementation", (Func<bool>)(() => !ui.IsDispatchRequired), (Action<Action>)(a => ui.Dispatch(a)));
        Hook(typeof(Preferences), "SetDefault", Prefs);
        Hook(typeof(FileSystem), "SetCurrent", new Files());
        Hook(typeof(DeviceInfo), "SetCurrent", new Device());
        Hook(typeof(AppInfo), "SetCurrent", new App());
        Hook(typeof(Clipboard), "SetDefault", new Board());
        Hook(typeof(Share), "SetDefault", new Sharer());
        Hook(typeof(FilePicker), "SetDefault", new Picker());
        Hook(typeof(MediaPicker), "SetDefault", new Picker());
        Hook(typeof(Connectivity), "SetCurrent", new Network());
        Hook(typeof(SemanticScreenReader), "SetDefault", new Reader());
        DependencyService.RegisterSingleton<Microsoft.Maui.Controls.Internals.IFontNamedSizeService>(new FontSizes());
        var harmony = new Harmony("MauiHost");
        foreach (var name in new[] { "CheckStatusAsync", "RequestAsync" })
            harmony.Patch(typeof(Permissions.BasePlatformPermission).GetMethod(name), prefix: new HarmonyMethod(typeof(Platform).GetMethod(nameof(Granted), BindingFlags.Static | BindingFlags.NonPublic)));
        TaskScheduler.UnobservedTaskException += (s, e) => { Host.Report("error (unobserved task): " + e.Exception); e.SetObserved(); };
        AppDomain.CurrentDomain.UnhandledException += (s, e) => Host.Report("error: " + e.ExceptionObject);
    }

    static void Hook(Type type, string method, params object[] args) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);

    static bool Granted(ref Task<PermissionStatus> __result)
    {
        // Every permission check and request is answered Granted at once, with no prompt, where a
        // platform asks the OS and the user; a Harmony prefix that returns false skips the
        // original method.
        __result = Task.FromResult(PermissionStatus.Granted);
        return false;
    }

    /// <summary>Preferences: shared name → key → value as invariant text, in preferences.json.</summary>
    sealed class Store : IPreferences
    {
        Dictionary<string, Dictionary<string, string>> _all = new();
        string File => Path.Combine(DataFolder, "preferences.json");

        public void Load()
        {
            lock (this)
                _all = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(System.IO.File.ReadAllText(File)) : new();
        }

        Dictionary<string, string> Of(string sharedName)
        {
            sharedName ??= "";
            if (!_all.TryGetValue(sharedName, out var values))
                _all[sharedName] = values = new();
            return values;
        }

        void Save() => System.IO.File.WriteAllText(File, JsonSerializer.Serialize(_all, new JsonSerializerOptions { WriteIndented = true }));

        public bool ContainsKey(string key, string sharedName = null) { lock (this) return Of(sharedName).ContainsKey(key); }

        public void Remove(string key, string sharedName = null) { lock (this) { Of(sharedName).Remove(key); Save(); } }

        public void Clear(string sharedName = null) { lock (this) { Of(sharedName).Clear(); Save(); } }

        public void Set<T>(string key, T value, string sharedName = null)
        {
            lock (this)
            {
                if (value == null)
                    Of(sharedName).Remove(key);
                else
                    Of(sharedName)[key] = value is DateTime d ? d.ToString("O") : value is DateTimeOffset o ? o.ToString("O") : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                Save();
            }
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            string text;
            lock (this)
                if (!Of(sharedName).TryGetValue(key, out text))
                    return defaultValue;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            return (T)(type == typeof(DateTime) ? DateTime.Parse(text, inv, System.Globalization.DateTimeStyles.RoundtripKind)
                : type == typeof(DateTimeOffset) ? DateTimeOffset.Parse(text, inv)
                : Convert.ChangeType(text, type, inv));
        }
    }

    sealed class Files : IFileSystem
    {
        public string CacheDirectory => Path.Combine(DataFolder, "cache");
        public string AppDataDirectory => DataFolder;
        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
    }

    sealed class Device : IDeviceInfo
    {
        public string Model => "MauiHost";
        public string Manufacturer => "MauiHost";
        public string Name => Environment.MachineName;
        public string VersionString => Environment.OSVersion.VersionString;
        public Version Version => Environment.OSVersion.Version;
        public DevicePlatform Platform => DevicePlatform.Create("MauiHost");
        /// <summary>
        /// Idiom and type are fixed values, Phone and Virtual, whatever the machine, unlike a
        /// platform, which reports the real device.
        /// </summary>
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Virtual;
    }

    sealed class App : IAppInfo
    {
        static AssemblyName Assembly => (Part ?? typeof(Platform).Assembly).GetName();
        public string PackageName => Assembly.Name;
        public string Name => Assembly.Name;
        public string VersionString => Version.ToString(3);
        public Version Version => Assembly.Version;
        public string BuildString => Version.Revision.ToString();
        /// <summary>
        /// Opening settings only prints a line; no settings page is shown.
        /// </summary>
        public void ShowSettingsUI() => Host.Report("host: the app opened its settings");
        /// <summary>
        /// The theme is always Light here, where a platform follows the system setting.
        /// </summary>
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    }

    /// <summary>
    /// The clipboard is a field inside this process, not the system clipboard, so text copied in
    /// other programs never shows up here.
    /// </summary>
    sealed class Board : IClipboard
    {
        string _text;
        public bool HasText => !string.IsNullOrEmpty(_text);
        public event EventHandler<EventArgs> ClipboardContentChanged;
        public Task<string> GetTextAsync() => Task.FromResult(_text);

        public Task SetTextAsync(string text)
        {
            _text = text;
            ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }
    }

    /// <summary>Named font sizes (FontSize="Small"), as a platform gives them.</summary>
    sealed class FontSizes : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
    {
        /// <summary>
        /// Sizes are fixed: Micro 10, Small 12, Large 20 and every other name 14; the element type
        /// and useOldSizes are ignored.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch { NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Large => 20, _ => 14 };
    }

    /// <summary>The screen reader: what the program announces is printed.</summary>
    sealed class Reader : ISemanticScreenReader
    {
        public void Announce(string text) => Host.Report("announce: " + text);
    }

    sealed class Sharer : IShare
    {
        /// <summary>
        /// No share sheet appears: title, text, URI or file paths are printed, empty ones left out,
        /// and the task completes at once.
        /// </summary>
        public Task RequestAsync(ShareTextRequest request) => Shared(request.Title, request.Text, request.Uri);
        public Task RequestAsync(ShareFileRequest request) => Shared(request.Title, request.File?.FullPath);
        public Task RequestAsync(ShareMultipleFilesRequest request) => Shared(request.Title, request.Files?.Select(f => f.FullPath).ToArray() ?? []);

        static Task Shared(string title, params string[] what)
        {
            Host.Report("share: " + string.Join(" ", new[] { title }.Concat(what).Where(s => !string.IsNullOrEmpty(s))));
            return Task.CompletedTask;
        }
    }

    /// <summary>File and media pickers: the host asks for a path; the next input line answers.</summary>
    sealed class Picker : IFilePicker, IMediaPicker
    {
        static async Task<FileResult> Ask(string what)
        {
            var path = await Host.Ask(what + ": type the path of a file (empty line: cancel)");
            return string.IsNullOrWhiteSpace(path) ? null : new FileResult(Path.GetFullPath(path.Trim()));
        }

        static async Task<List<FileResult>> AskMany(string what) => (await Ask(what)) is { } f ? [f] : [];

        /// <summary>
        /// The options are ignored, so requested file types are not enforced, and the typed path is
        /// not checked here.
        /// </summary>
        public Task<FileResult> PickAsync(PickOptions options = null) => Ask("pick a file");
        public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null) => await AskMany("pick files");
        /// <summary>
        /// Capture is reported as supported though no camera exists; a capture, too, just asks for
        /// a path.
        /// </summary>
        public bool IsCaptureSupported => true;
        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Ask("pick a photo");
        public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => AskMany("pick photos");
        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Ask("take a photo");
        public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => Ask("pick a video");
        public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => AskMany("pick videos");
        public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => Ask("record a video");
    }

    sealed class Network : IConnectivity
    {
        /// <summary>
        /// Network state is fixed as Ethernet with Internet access, and handlers added to
        /// ConnectivityChanged are dropped, so it never fires.
        /// </summary>
        public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.Ethernet];
        public NetworkAccess NetworkAccess => NetworkAccess.Internet;
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
    }
}

/// <summary>
/// The handler the host gives Application and Window: it carries the MauiContext (so elements
/// without handlers find the animation manager and the alert delegates) and takes the application's
/// OpenWindow/CloseWindow requests.
/// </summary>
sealed class HostHandler : ElementHandler<IElement, object>
{
    public HostHandler(IMauiContext context, CommandMapper commands = null) : base(new PropertyMapper<IElement, HostHandler>(), commands) => SetMauiContext(context);

    protected override object CreatePlatformElement() => new();
}

/// <summary>A NavigationPage's handler: each navigation it is asked for is shown at once.</summary>
sealed class NavigationHandler : ViewHandler<IStackNavigationView, object>
{
    static readonly CommandMapper<IStackNavigationView, NavigationHandler> Commands = new()
    {
        [nameof(IStackNavigation.RequestNavigation)] = (h, view, request) => view.NavigationFinished(((NavigationRequest)request).NavigationStack),
    };

    public NavigationHandler(IMauiContext context) : base(new PropertyMapper<IStackNavigationView, NavigationHandler>(), Commands) => SetMauiContext(context);

    protected override object CreatePlatformView() => new();
}

/// <summary>The MauiContext's services: the app's, plus the animation manager and the alert delegates.</summary>
sealed class HostServices(IServiceProvider app, Host host) : IKeyedServiceProvider
{
    readonly IAnimationManager _animations = new AnimationManager(new UiThread.Ticker());

    public object GetService(Type serviceType) =>
        serviceType == typeof(IAnimationManager) ? _animations
        : serviceType == typeof(IDispatcher) ? UiThread.Current
        : app.GetService(serviceType);

    public object GetKeyedService(Type serviceType, object serviceKey) => serviceKey switch
    {
        "Microsoft.Maui.Controls.DisplayAlert" => (Func<Page, AlertArguments, Task<bool>>)host.Alert,
        "Microsoft.Maui.Controls.DisplayActionSheet" => (Func<Page, ActionSheetArguments, Task<string>>)host.ActionSheet,
        "Microsoft.Maui.Controls.DisplayPrompt" => (Func<Page, PromptArguments, Task<string>>)host.Prompt,
        _ => (app as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey),
    };

    public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException("No service " + serviceType + " keyed " + serviceKey);
}

/*
 * One shared toast state that the UI binds to. Show sets the kind, icon, message, visibility and
 * opacity, waits, and then hides the toast. The colour properties are derived from the kind each
 * time they are read. Each Show cancels the previous wait through _cts, so only the latest toast's
 * timer can hide it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.Maui.ApplicationModel;
using OgrenciYurduTakipMobil;

namespace OgrenciYurduTakipMobil.Helpers;

/// <summary>
/// Info is also the fallback for any kind not matched in the switches below.
/// </summary>
public enum ToastKind
{
    Success,
    Error,
    Info
}

/// <summary>Singleton servis.</summary>
public sealed partial class InAppToastService : INotifyPropertyChanged
{
    public static InAppToastService Default { get; } = new();

    /// <summary>
    /// Icon font glyphs, chosen by kind in Show.
    /// </summary>
    private const string IconCheck = "\uE86C";
    private const string IconError = "\uE000";
    private const string IconInfo  = "\uE88E";

    private string _message = string.Empty;
    private string _iconGlyph = IconInfo;
    private bool _isVisible;
    private ToastKind _kind = ToastKind.Info;
    private double _opacity;
    /// <summary>
    /// The token source of the toast now waiting. Each Show replaces it.
    /// </summary>
    private CancellationTokenSource? _cts;

    public string Message
    {
        get => _message;
        // These setters raise PropertyChanged on every assignment, even when the value is
        // unchanged.
        private set { _message = value; OnPropertyChanged(); }
    }

    public string IconGlyph
    {
        get => _iconGlyph;
        private set { _iconGlyph = value; OnPropertyChanged(); }
    }

    public bool IsVisible
    {
        get => _isVisible;
        private set { _isVisible = value; OnPropertyChanged(); }
    }

    public double ToastOpacity
    {
        get => _opacity;
        private set { _opacity = value; OnPropertyChanged(); }
    }

    public ToastKind Kind
    {
        get => _kind;
        private set { _kind = value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Success and Info share the stroke, icon and text colours and differ only in background.
    /// </summary>
    public string BackgroundColorHex => _kind switch
    {
        ToastKind.Success => "#FFF9F5",
        ToastKind.Error   => "#FFF5F5",
        _                 => "#F5F3FF"
    };

    public string StrokeColorHex => _kind switch
    {
        ToastKind.Success => "#7035B8",
        ToastKind.Error   => "#C93030",
        _                 => "#7035B8"
    };

    public string IconColorHex => _kind switch
    {
        ToastKind.Success => "#7035B8",
        ToastKind.Error   => "#A62424",
        _                 => "#7035B8"
    };

    public string TextColorHex => _kind switch
    {
        ToastKind.Success => "#1A1625",
        ToastKind.Error   => "#A62424",
        _                 => "#1A1625"
    };

    /// <summary>
    /// Shows the message with the kind's icon, then fades it out after the duration (3 s unless
    /// given). A newer toast replaces the one on screen and restarts the wait.
    /// </summary>
    public async void Show(string message, ToastKind kind = ToastKind.Info, TimeSpan? duration = null)
    {
        // Stops the earlier wait so it cannot hide this toast. Show A at 0 s and Show B at 2 s: A
        // returns at 2 s, and B hides at 5 s.
        _cts?.Cancel();
        // A local copy keeps this call on its own token after a later Show replaces _cts.
        var cts = _cts = new CancellationTokenSource();
        Kind = kind;
        IconGlyph = kind switch { ToastKind.Success => IconCheck, ToastKind.Error => IconError, _ => IconInfo };
        Message = message;
        IsVisible = true;
        ToastOpacity = 1;
        try
        {
            // A null duration means 3 seconds.
            await Task.Delay(duration ?? TimeSpan.FromSeconds(3), cts.Token);
        }
        catch (OperationCanceledException)
        {
            // A cancelled wait leaves the state alone, because a newer toast owns it now.
            return;
        }
        ToastOpacity = 0;
        IsVisible = false;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

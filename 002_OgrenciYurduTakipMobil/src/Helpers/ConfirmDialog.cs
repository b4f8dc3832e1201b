using OgrenciYurduTakipMobil.Pages;

namespace OgrenciYurduTakipMobil.Helpers;

public static class ConfirmDialog
{
    /// <summary>
    /// Asks in an alert on the current window; true when accepted. The alert has one style, so kind
    /// and extra do not change it.
    /// </summary>
    public static Task<bool> ShowAsync(string title, string message, string accept, string cancel, ConfirmKind kind, string extra) =>
        Application.Current!.Windows[0].Page!.DisplayAlertAsync(title, message, accept, cancel);
}

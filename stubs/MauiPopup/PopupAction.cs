// Stand-in for the MauiPopup package (not served): shows a BasePopupPage modally on the current
// window and completes with the value given to ClosePopup.
namespace MauiPopup;

public static class PopupAction
{
    static readonly Stack<(INavigation Navigation, TaskCompletionSource<object> Result)> open = new();

    /// <summary>
    /// Pushes the page on the activated window (else the newest) and waits for ClosePopup.
    /// </summary>
    public static async Task<T> DisplayPopup<T>(Views.BasePopupPage page)
    {
        var windows = Application.Current.Windows;
        var window = windows.LastOrDefault(w => (bool)w.GetValue(Window.IsActivatedProperty)) ?? windows.Last();
        var navigation = window.Page.Navigation;
        var closed = new TaskCompletionSource<object>();
        open.Push((navigation, closed));
        await navigation.PushModalAsync(page, false);
        return await closed.Task is T result ? result : default;
    }

    /// <summary>
    /// Closes the newest popup; its DisplayPopup call returns result.
    /// </summary>
    public static async Task ClosePopup(object result)
    {
        if (!open.TryPop(out var popup))
            return;
        await popup.Navigation.PopModalAsync(false);
        popup.Result.TrySetResult(result);
    }
}

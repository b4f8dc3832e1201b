namespace OgrenciYurduTakipMobil.Helpers;

public static class Navigate
{
    /// <summary>
    /// Opens the page over the current one (modal, so it works under any shell); back or the page
    /// itself closes it. The page resolves its own view model.
    /// </summary>
    public static Task confirm(Page page, IServiceProvider serviceProvider) =>
        Application.Current!.Windows[0].Navigation.PushModalAsync(page);
}

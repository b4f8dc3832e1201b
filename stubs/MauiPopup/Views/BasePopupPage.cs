// Stand-in for MauiPopup's BasePopupPage (the package is not served): the root of a popup's XAML.
// It places its content by Margin and VerticalOptions, which a Page lacks.
namespace MauiPopup.Views;

public class BasePopupPage : ContentPage
{
    public Thickness Margin { get; set; }

    public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Fill;

    /// <summary>
    /// Kept as set; there is no background to tap without a platform.
    /// </summary>
    public bool IsCloseOnBackgroundClick { get; set; }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == nameof(Content) && Content != null)
        {
            Content.Margin = Margin;
            Content.VerticalOptions = VerticalOptions;
        }
    }

    /// <summary>
    /// The back key closes the popup with no result, so DisplayPopup still returns.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        _ = PopupAction.ClosePopup(null);
        return true;
    }
}

// Stand-in for the CommunityToolkit.Maui package (not served): one type of each package namespace
// that the code imports by `using` but calls nothing from, so those usings resolve. Empty on purpose.
namespace CommunityToolkit.Maui
{
    /// <summary>In the package: the MauiAppBuilder set-up (UseMauiCommunityToolkit).</summary>
    public static class AppBuilderExtensions
    {
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    /// <summary>In the package: a short message shown over the page.</summary>
    public class Toast
    {
    }
}

namespace CommunityToolkit.Maui.Core
{
    /// <summary>How long a toast stays on screen.</summary>
    public enum ToastDuration
    {
        Short,
        Long
    }
}

namespace CommunityToolkit.Maui.Views
{
    /// <summary>In the package: a view shown over the page.</summary>
    public class Popup : ContentView
    {
    }
}

namespace CommunityToolkit.Maui.Extensions
{
    /// <summary>In the package: extension methods for views and colours.</summary>
    public static class ColorAnimationExtensions
    {
    }
}

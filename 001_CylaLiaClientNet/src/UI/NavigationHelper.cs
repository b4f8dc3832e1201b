using Microsoft.Maui.Controls;
using Splat;
using System.Linq;

namespace CylaLia.Client.Net.UI
{
    public static class NavigationHelper
    {
        /// <summary>
        /// The page the user sees: the top modal page, else the top of the navigation stack.
        /// Null before a LoginPage has registered INavigation.
        /// </summary>
        public static Page GetCurrentPage()
        {
            var navigation = Locator.Current.GetService<INavigation>();
            if (navigation == null)
            {
                return null;
            }
            return navigation.ModalStack.LastOrDefault() ?? navigation.NavigationStack.LastOrDefault();
        }
    }
}

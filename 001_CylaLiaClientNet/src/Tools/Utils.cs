using CylaLia.Client.Net.Models;
using Splat;

namespace CylaLia.Client.Net.Tools
{
    public static class Utils
    {
        /// <summary>
        /// "user @ database" of the signed-in WMS user, for the start menu heading.
        /// </summary>
        public static string GetUserAndDatabase()
        {
            var user = Locator.Current.GetService<ConnectionUser>();
            return $"{user?.UserNameWMS} @ {CompanyManager.Manager.DatabaseName}";
        }
    }
}

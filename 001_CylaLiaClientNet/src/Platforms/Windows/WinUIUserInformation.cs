/*
 * Finds a display name for the signed-in Windows user by picking a locally authenticated local
 * account and reading its account name, with a first and last name fallback.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CylaLia.Client.Net.Settings;
using Windows.System;

namespace CylaLia.Client.Net.Platforms.Windows
{
    internal class WinUIUserInformation : IUserInformation
    {
        public async Task<string> GetUserName()
        {
            var users = await User.FindAllAsync();
            // Only the first user that is both locally authenticated and a local account counts;
            // with none, the result is an empty string.
            var user = users.Where(p => p.AuthenticationStatus == UserAuthenticationStatus.LocallyAuthenticated && p.Type == UserType.LocalUser).FirstOrDefault();
            if (user == null)
            {
                return string.Empty;
            }
            var username = (await user.GetPropertyAsync(KnownUserProperties.AccountName)).ToString();
            if (string.IsNullOrEmpty(username))
            {
                // An empty account name falls back to first and last name joined by a space; if
                // both are empty strings the result is a single space.
                var userFirstName = (await user.GetPropertyAsync(KnownUserProperties.FirstName)).ToString();
                var userLastName = (await user.GetPropertyAsync(KnownUserProperties.LastName)).ToString();
                username = userFirstName + " " + userLastName;
            }
            return username;
        }
    }
}

/*
 * Supplies a fixed user name on Android, returning the same constant string on every call.
 */
using CylaLia.Client.Net.ApplicationManager;
using CylaLia.Client.Net.Settings;

namespace CylaLia.Client.Net.Platforms.Android;

class AndroidUserInformation:IUserInformation{

        public async Task<string> GetUserName()
        {
            return "androidUser";
        }
}

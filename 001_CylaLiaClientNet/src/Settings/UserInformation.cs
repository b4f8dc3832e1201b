using System;
using System.Threading.Tasks;

namespace CylaLia.Client.Net.Settings
{
    /// <summary>
    /// IUserInformation for hosts without a platform project: the account running the program.
    /// </summary>
    public class UserInformation : IUserInformation
    {
        public Task<string> GetUserName()
        {
            return Task.FromResult(Environment.UserName);
        }
    }
}

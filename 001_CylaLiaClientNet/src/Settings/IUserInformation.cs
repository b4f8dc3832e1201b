/*
 * Declares a single asynchronous method returning a user name string.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace CylaLia.Client.Net.Settings
{
    public interface IUserInformation
    {
        Task<string> GetUserName();
    }
}

/*
 * Login form modes: Startup, Logout or Confirmation; Startup is the default.
 */
namespace CylaLia.Client.Net.Models.Enums
{
    public enum LoginFormType
    {
        Startup, Logout, Confirmation
    }
}

/*
 * Identifies the client platform: MAUI on Android, iOS or Windows.
 */
namespace CylaLia.Client.Net.Models.Enums
{
    public enum ClientType
    {
        MAUI_Android,
        MAUI_iOS,
        MAUI_Windows
    }
}

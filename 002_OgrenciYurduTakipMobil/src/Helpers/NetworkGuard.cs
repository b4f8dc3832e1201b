using Microsoft.Maui.Networking;

namespace OgrenciYurduTakipMobil.Helpers;

public static class NetworkGuard
{
    /// <summary>
    /// True while the device has internet access.
    /// </summary>
    public static bool RequireConnection() =>
        Connectivity.Current.NetworkAccess == NetworkAccess.Internet;
}

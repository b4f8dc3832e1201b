namespace OgrenciYurduTakipMobil.Helpers;

/// <summary>
/// The app's clock: the device's local time. No server offset is measured, so both read the same.
/// </summary>
public static class AppTime
{
    public static DateTime Local => DateTime.Now;

    public static DateTime NowWithServerOffset() => Local;
}

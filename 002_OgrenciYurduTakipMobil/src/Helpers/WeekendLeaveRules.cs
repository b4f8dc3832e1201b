using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Helpers;

/// <summary>The weekend-leave ordering window, applied on the device's (server-adjusted) clock.</summary>
public static class OrderingWindowRules
{
    /// <summary>A leave stays editable until its edit window ends.</summary>
    public static void Apply(StudentWeekendLeaveSummaryDto summary, DateTime now)
    {
        foreach (var leave in summary.UpcomingLeaves)
            leave.IsEditable = now < leave.EditWindowEnd;
    }
}

/// <summary>The student's number of saved leaves not yet over, kept on the device.</summary>
public static class SavedReservationCountStore
{
    private const string Key = "saved_reservation_count";

    public static int Count => Preferences.Default.Get(Key, 0);

    /// <summary>Takes the server's count as the one kept.</summary>
    public static void Fold(int serverCount) => Preferences.Default.Set(Key, serverCount);
}

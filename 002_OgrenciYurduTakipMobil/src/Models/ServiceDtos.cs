/*
 * Plain data classes for what the services exchange with the server: a login answer, complaints,
 * laundry usage, weekend leaves with the admin counters, and one student's full record. None of
 * them holds logic beyond one alias property.
 */
namespace OgrenciYurduTakipMobil.Models;

/// <summary>Answer of a successful login.</summary>
public class LoginResultDto
{
    /// <summary>
    /// null! marks these strings as present without giving them a value; if an answer lacks one, it
    /// stays null despite the non-nullable type.
    /// </summary>
    public string Token { get; set; } = null!;
    public int UserId { get; set; }
    public string FullName { get; set; } = null!;
    /// <summary>"Student" or "Admin".</summary>
    public string Role { get; set; } = null!;
}

public class ComplaintItemDto
{
    public int Id { get; set; }
    public string Category { get; set; } = null!;
    public string SubCategory { get; set; } = null!;
    public string Description { get; set; } = null!;
    /// <summary>
    /// These nullable fields may be absent from an answer, in which case they stay null.
    /// </summary>
    public string? RoomNumber { get; set; }
    public string? StudentFullName { get; set; }
    public bool IsResolved { get; set; }
    public DateTime CreatedDate { get; set; }
}

public class LaundryUsageRecordDto
{
    public int Id { get; set; }
    public DateTime UsedAt { get; set; }
    /// <summary>
    /// decimal keeps money amounts exact; for example, 0.1 + 0.2 is exactly 0.3.
    /// </summary>
    public decimal Amount { get; set; }
}

/// <summary>Every student's weekend leaves with the four counters of the admin overview.</summary>
public class AdminWeekendLeaveOverviewDto
{
    public int TodayAwayCount { get; set; }
    public int WeekTotalCount { get; set; }
    public int ReturningTodayCount { get; set; }
    public int UpcomingCount { get; set; }
    /// <summary>
    /// Both lists start empty, so an answer that omits them leaves empty lists rather than null,
    /// and callers can loop over them without a null check.
    /// </summary>
    public List<AdminWeekendLeaveItemDto> Leaves { get; set; } = new();
    public List<string> Destinations { get; set; } = new();
}

public class AdminWeekendLeaveItemDto
{
    public int Id { get; set; }
    public int StudentUserId { get; set; }
    public string StudentFullName { get; set; } = null!;
    public string? RoomNumber { get; set; }
    public string? Department { get; set; }
    public string Destination { get; set; } = null!;
    public DateTime DepartureDate { get; set; }
    public DateTime ReturnDate { get; set; }
    /// <summary>
    /// The three state flags and StatusText are kept as the server gives them; nothing here derives
    /// them from the dates.
    /// </summary>
    public bool IsActiveNow { get; set; }
    public bool IsUpcoming { get; set; }
    public bool IsCompleted { get; set; }
    public string StatusText { get; set; } = null!;
}

/// <summary>
/// One student's full record for the admin detail page. The debts are double, as the page compares
/// them with 0d.
/// </summary>
public class AdminUsersStudentDetailViewModel
{
    public int UserId { get; set; }
    public int StudentProfileId { get; set; }
    public string Username { get; set; } = null!;
    public string FullName { get; set; } = null!;
    public string? StudentNumber { get; set; }
    public string? RoomNumber { get; set; }
    public string? Department { get; set; }
    public string? University { get; set; }
    public string? ClassYear { get; set; }
    /// <summary>
    /// AcademicTerm is a get-only alias of ClassYear: it always reads the same value and changes
    /// only when ClassYear is set.
    /// </summary>
    public string? AcademicTerm => ClassYear;
    public string? Phone { get; set; }
    public string? NationalId { get; set; }
    public DateTime? BirthDate { get; set; }
    public string? CollectionStatus { get; set; }
    public double LaundryDebt { get; set; }
    public double MaintenanceDebt { get; set; }
    public string? StudentNote { get; set; }
    public string? ProfileImagePath { get; set; }
}

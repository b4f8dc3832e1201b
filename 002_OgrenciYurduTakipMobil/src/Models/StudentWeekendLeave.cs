/*
 * Data shapes for the weekend-leave screens. The page state holds its selectable date range,
 * calendar months of day cells and cards for upcoming leaves. Save, update and delete requests
 * carry UserId, and update and delete also carry LeaveId. Dates and destination on save and update
 * are nullable, so a request can be built with them unset. An action answers only with a success
 * flag and a message.
 */
using System;
using System.Collections.Generic;

namespace OgrenciYurduTakipMobil.Models;

public class StudentWeekendLeavePageDto
{
    public int UserId { get; set; }

    public string StudentFullName { get; set; } = null!;

    /// <summary>
    /// The bounds of the date range that can be picked.
    /// </summary>
    public DateTime MinSelectableDate { get; set; }
    public DateTime MaxSelectableDate { get; set; }

    public DateTime DepartureDate { get; set; }
    public DateTime ReturnDate { get; set; }

    public string Destination { get; set; } = null!;
    public List<string> DestinationOptions { get; set; } = new();

    public List<StudentWeekendLeaveMonthDto> CalendarMonths { get; set; } = new();
    public List<StudentWeekendLeaveSummaryCardDto> UpcomingLeaves { get; set; } = new();

    /// <summary>
    /// Read with CreationClosedMessage, which gives the text for when creation is closed.
    /// </summary>
    public bool IsCreationOpen { get; set; }

    public string CreationClosedMessage { get; set; } = null!;
}

public class StudentWeekendLeaveMonthDto
{
    public string MonthTitle { get; set; } = null!;
    public List<StudentWeekendLeaveDayDto> Days { get; set; } = new();
}

public class StudentWeekendLeaveDayDto
{
    public DateTime Date { get; set; }
    public bool IsToday { get; set; }
    /// <summary>
    /// The day flags are separate booleans, each taken as received.
    /// </summary>
    public bool IsLocked { get; set; }
    public bool IsInSavedRange { get; set; }
    /// <summary>
    /// The number of saved leaves that cover this day.
    /// </summary>
    public int SavedLeaveCount { get; set; }
    public bool IsSelectable { get; set; }
}

/// <summary>The student's weekend-leave calendar and the summary of their leaves.</summary>
public class StudentWeekendLeaveMyRequestsDto
{
    public List<StudentWeekendLeaveMonthDto> Months { get; set; } = new();
    public StudentWeekendLeaveSummaryDto Summary { get; set; } = new();
}

public class StudentWeekendLeaveSummaryDto
{
    public bool IsCreationAllowed { get; set; }
    /// <summary>
    /// May be null.
    /// </summary>
    public string? CreationClosedReason { get; set; }
    public List<StudentWeekendLeaveSummaryCardDto> UpcomingLeaves { get; set; } = new();
}

public class StudentWeekendLeaveSummaryCardDto
{
    public int Id { get; set; }
    public string Destination { get; set; } = null!;
    public DateTime DepartureDate { get; set; }
    public DateTime ReturnDate { get; set; }
    /// <summary>
    /// Comes with IsEditable, both as received.
    /// </summary>
    public DateTime EditWindowEnd { get; set; }

    public bool IsEditable { get; set; }
    public string Status { get; set; } = null!;
}

public class StudentWeekendLeaveSaveRequestDto
{
    public int UserId { get; set; }
    public DateTime? DepartureDate { get; set; }
    public DateTime? ReturnDate { get; set; }
    public string? Destination { get; set; }
}

public class StudentWeekendLeaveUpdateRequestDto
{
    public int UserId { get; set; }
    public int LeaveId { get; set; }
    public DateTime? DepartureDate { get; set; }
    public DateTime? ReturnDate { get; set; }
    public string? Destination { get; set; }
}

public class StudentWeekendLeaveDeleteRequestDto
{
    public int UserId { get; set; }
    public int LeaveId { get; set; }
}

public class StudentWeekendLeaveActionResultDto
{
    public bool Success { get; set; }
    public string Message { get; set; } = null!;
}

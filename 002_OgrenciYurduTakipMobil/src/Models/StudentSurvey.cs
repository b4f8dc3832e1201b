/*
 * Data shapes of the student feed, which holds announcements and open surveys with their options.
 * Also holds the requests that mark announcements seen and cast a vote.
 */
using Microsoft.Maui.Graphics;

namespace OgrenciYurduTakipMobil.Models;

public class StudentSurveyOptionItemDto
{
    public int Id { get; set; }
    public string Text { get; set; } = null!;
    public int VoteCount { get; set; }
    /// <summary>
    /// Taken as received; nothing here computes it from VoteCount.
    /// </summary>
    public int Percentage { get; set; }
    public bool IsSelected { get; set; }
}

public class StudentFeedAnnouncementItemDto
{
    public int Id { get; set; }
    public string Title { get; set; } = null!;
    public string Content { get; set; } = null!;
    public string? ImagePath { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime? UpdatedDate { get; set; }
    /// <summary>
    /// Read per announcement.
    /// </summary>
    public bool IsUnread { get; set; }
}

public class StudentFeedSurveyItemDto
{
    public int Id { get; set; }
    public string Title { get; set; } = null!;
    public DateTime CreatedDate { get; set; }
    public DateTime EndDate { get; set; }
    public bool HasVoted { get; set; }
    public int TotalVoteCount { get; set; }
    public List<StudentSurveyOptionItemDto> Options { get; set; } = new();
}

/// <summary>Active announcements and open surveys, as the feed loads them at once.</summary>
public class StudentFeedDto
{
    public List<StudentFeedAnnouncementItemDto> Announcements { get; set; } = new();
    public List<StudentFeedSurveyItemDto> Surveys { get; set; } = new();
}

public class StudentAnnouncementsSeenRequestDto
{
    public int UserId { get; set; }
}

public class StudentSurveyVoteRequestDto
{
    public int UserId { get; set; }
    public int SurveyId { get; set; }
    /// <summary>
    /// A vote names one survey and one of its options by id.
    /// </summary>
    public int SurveyOptionId { get; set; }
}

using Microsoft.Maui.Graphics;

namespace OgrenciYurduTakipMobil.Models;

/// <summary>
/// Percentage is an int, so it holds whole percent values only.
/// </summary>
public class StudentSurveyOptionItemDto
{
    public int Id { get; set; }
    public string Text { get; set; } = null!;
    public int VoteCount { get; set; }
    public int Percentage { get; set; }
    public bool IsSelected { get; set; }
}

public class StudentAnnouncementsSeenRequestDto
{
    public int UserId { get; set; }
}

public class StudentSurveyVoteRequestDto
{
    public int UserId { get; set; }
    public int SurveyId { get; set; }
    public int SurveyOptionId { get; set; }
}

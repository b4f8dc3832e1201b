/*
 * Holds one announcement in the student feed along with its display labels. The date it shows is
 * the last edit if there is one, otherwise the creation date.
 */
namespace OgrenciYurduTakipMobil.ViewModels;

public class StudentAnnouncementFeedItemViewModel : StudentFeedItemViewModel
{
    public int Id { get; set; }
    public string Title { get; set; } = "";
    public string Content { get; set; } = "";
    public string? ImagePath { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime? UpdatedDate { get; set; }

    public override bool IsAnnouncement => true;
    public override bool IsSurvey => false;
    public bool HasImage => !string.IsNullOrWhiteSpace(ImagePath);
    public string MetaText => (UpdatedDate ?? CreatedDate).ToString("dd.MM.yyyy dddd, HH:mm");
    /// <summary>
    /// A 300-character body shows its first 220 characters plus "...". A body of 220 characters or
    /// fewer is shown whole.
    /// </summary>
    public string PreviewText => Content.Length > 220 ? Content[..220] + "..." : Content;
}

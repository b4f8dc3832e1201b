/*
 * Holds one survey in the feed: its options, whether the student voted, and the total votes. Its
 * open or closed labels come from the end date.
 */
using System.Collections.ObjectModel;

namespace OgrenciYurduTakipMobil.ViewModels;

public class StudentSurveyFeedItemViewModel : StudentFeedItemViewModel
{
    private bool _hasVoted;
    private int _totalVoteCount;

    public int Id { get; set; }
    public string Title { get; set; } = "";
    public DateTime CreatedDate { get; set; }
    public DateTime EndDate { get; set; }
    public ObservableCollection<StudentSurveyOptionFeedItemViewModel> Options { get; } = new();

    public override bool IsAnnouncement => false;
    public override bool IsSurvey => true;
    public bool HasVoted
    {
        get => _hasVoted;
        set => SetProperty(ref _hasVoted, value);
    }

    public int TotalVoteCount
    {
        get => _totalVoteCount;
        set => SetProperty(ref _totalVoteCount, value);
    }

    public string MetaText => CreatedDate.ToString("dd.MM.yyyy dddd");
    /// <summary>
    /// Only dates are compared, so a survey ending today reads "Oy Verilebilir" and one that ended
    /// yesterday reads "Sonuc Goruntuleme". The labels are computed on each read, with no notice
    /// when the day changes.
    /// </summary>
    public string StateText => EndDate.Date < DateTime.Now.Date ? "Sonuc Goruntuleme" : "Oy Verilebilir";
    public string RemainingText => EndDate.Date < DateTime.Now.Date ? "Sonlandi" : "Acik";
}

/*
 * Holds one survey option with a link back to its survey, its vote count, percentage and selected
 * state. Each setter also raises the labels derived from it.
 */
namespace OgrenciYurduTakipMobil.ViewModels;

public class StudentSurveyOptionFeedItemViewModel : BaseViewModel
{
    private int _voteCount;
    private int _percentage;
    private bool _isSelected;
    /// <summary>
    /// Set by the hub when it maps a survey. The hub's VoteAsync needs it to send the survey id.
    /// </summary>
    public StudentSurveyFeedItemViewModel? ParentSurvey { get; set; }

    public int Id { get; set; }

    public string Text { get; set; } = "";

    public int VoteCount
    {
        get => _voteCount;
        set { if (SetProperty(ref _voteCount, value)) OnPropertyChanged(nameof(VoteText)); }
    }

    public int Percentage
    {
        get => _percentage;
        set
        {
            if (SetProperty(ref _percentage, value))
            {
                OnPropertyChanged(nameof(PercentageText));
                OnPropertyChanged(nameof(ProgressValue));
            }
        }
    }

    public bool IsSelected
    {
        get => _isSelected;
        set { if (SetProperty(ref _isSelected, value)) OnPropertyChanged(nameof(VoteButtonText)); }
    }

    public string VoteText => $"{VoteCount} oy";

    /// <summary>
    /// Derived from IsSelected; its setter also raises this label's notification.
    /// </summary>
    public string VoteButtonText => IsSelected ? "Oy Verildi" : "Oy Ver";

    public string PercentageText => $"%{Percentage}";

    /// <summary>
    /// A percentage of 45 gives 0.45 here and "%45" as text.
    /// </summary>
    public double ProgressValue => Percentage / 100d;
}

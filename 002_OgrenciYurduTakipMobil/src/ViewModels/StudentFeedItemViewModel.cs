/*
 * Base for feed entries, which the hub sorts by SortDate. Subclasses fix the kind flags, and
 * IsUnread notifies changes.
 */
namespace OgrenciYurduTakipMobil.ViewModels;

public abstract class StudentFeedItemViewModel : BaseViewModel
{
    public DateTime SortDate { get; set; } = DateTime.MinValue;
    public abstract bool IsAnnouncement { get; }
    public abstract bool IsSurvey { get; }

    private bool _isUnread;
    public bool IsUnread
    {
        get => _isUnread;
        set => SetProperty(ref _isUnread, value);
    }
}

using System.Collections.ObjectModel;
using System.Windows.Input;
using OgrenciYurduTakipMobil.Services;

namespace OgrenciYurduTakipMobil.ViewModels;

/// <summary>
/// Drives the admin messaging page: notification feed, student search, message sending and
/// per-student history.
/// </summary>
public class AdminMessagesPageViewModel : BaseViewModel
{
    private readonly AdminMessagesApiService _apiService;
    private readonly UserSessionService _sessionService;

    private int _pendingNotificationCount;
    private int _totalNotificationCount;
    private string _statusText;
    private string _searchTerm;
    private string _messageContent;
    private AdminStudentSearchCardViewModel _selectedStudent;
    private bool _isHistoryExpanded;

    public ObservableCollection<AdminMessageNotificationCardViewModel> Notifications { get; } = new();
    public ObservableCollection<AdminMessageNotificationCardViewModel> HistoryItems { get; } = new();
    public ObservableCollection<AdminStudentSearchCardViewModel> StudentResults { get; } = new();

    public int PendingNotificationCount
    {
        get => _pendingNotificationCount;
        set
        {
            // Pending count feeds both the badge flag and the clear button's enabled state.
            if (SetProperty(ref _pendingNotificationCount, value))
            {
                OnPropertyChanged(nameof(HasPendingNotifications));
                OnPropertyChanged(nameof(CanClearNotifications));
            }
        }
    }

    public int TotalNotificationCount
    {
        get => _totalNotificationCount;
        set
        {
            if (SetProperty(ref _totalNotificationCount, value))
                OnPropertyChanged(nameof(HasNotifications));
        }
    }

    public string StatusText
    {
        get => _statusText;
        set => SetProperty(ref _statusText, value);
    }

    public string SearchTerm
    {
        get => _searchTerm;
        set => SetProperty(ref _searchTerm, value);
    }

    public AdminStudentSearchCardViewModel SelectedStudent
    {
        get => _selectedStudent;
        set
        {
            if (SetProperty(ref _selectedStudent, value))
            {
                OnPropertyChanged(nameof(SelectedStudentSummary));
                OnPropertyChanged(nameof(CanSendMessage));
                OnPropertyChanged(nameof(HistoryButtonText));
            }
        }
    }

    public bool IsHistoryExpanded
    {
        get => _isHistoryExpanded;
        set
        {
            if (SetProperty(ref _isHistoryExpanded, value))
                OnPropertyChanged(nameof(HistoryButtonText));
        }
    }

    public bool HasPendingNotifications => PendingNotificationCount > 0;

    public bool HasNotifications => TotalNotificationCount > 0;

    public bool HasHistory => HistoryItems.Count > 0;

    public bool HasStudentResults => StudentResults.Count > 0;

    /// <summary>
    /// Clearing is offered when anything is shown: pending items, search results or history. The
    /// last two are read from the collections' counts at the moment of the call.
    /// </summary>
    public bool CanClearNotifications => PendingNotificationCount > 0 || HasStudentResults || HasHistory;

    /// <summary>
    /// Only the student selection is checked here. The message text plays no part in this value.
    /// </summary>
    public bool CanSendMessage => SelectedStudent != null;

    public string HistoryButtonText => IsHistoryExpanded ? "Geçmişi Gizle" : "Geçmişi Göster";

    /// <summary>
    /// A blank or whitespace room number shows "Atanmamış". For example, room 204 gives
    /// "&lt;FullName&gt; • Oda: 204".
    /// </summary>
    public string SelectedStudentSummary
    {
        get
        {
            if (SelectedStudent == null)
                return "Henüz öğrenci seçilmedi";

            return string.IsNullOrWhiteSpace(SelectedStudent.RoomNumber)
                ? $"{SelectedStudent.FullName} • Oda: Atanmamış"
                : $"{SelectedStudent.FullName} • Oda: {SelectedStudent.RoomNumber}";
        }
    }

    public string MessageContent
    {
        get => _messageContent;
        set
        {
            if (SetProperty(ref _messageContent, value))
                OnPropertyChanged(nameof(CanSendMessage));
        }
    }

    public ICommand LoadCommand { get; }
    public ICommand PullRefreshCommand { get; }
    public ICommand SearchStudentsCommand { get; }
    public ICommand ToggleHistoryCommand { get; }
    public ICommand SelectStudentCommand { get; }
    public ICommand SendMessageCommand { get; }
    public ICommand ClearNotificationsCommand { get; }
}

/// <summary>
/// Only IsSelected raises change notifications. The other fields should be filled before the card
/// is bound.
/// </summary>
public class AdminStudentSearchCardViewModel : BaseViewModel
{
    private bool _isSelected;
    public int StudentUserId { get; set; }
    public string FullName { get; set; }
    public string StudentNumber { get; set; }
    public string RoomNumber { get; set; }

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }
}

public class AdminMessageNotificationCardViewModel : BaseViewModel
{
    public int NotificationId { get; set; }
    public int? DirectMessageId { get; set; }

    public string Title { get; set; }
    public string Message { get; set; }
    public string StudentReplyText { get; set; }
    public string NotificationType { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime? UpdatedDate { get; set; }
    private bool _isUnread;
    public bool IsUnread
    {
        get => _isUnread;
        set => SetProperty(ref _isUnread, value);
    }

    private string _statusText;
    public string StatusText
    {
        get => _statusText;
        set => SetProperty(ref _statusText, value);
    }

    private string _statusClass;
    public string StatusClass
    {
        get => _statusClass;
        set => SetProperty(ref _statusClass, value);
    }
    /// <summary>
    /// A default CreatedDate shows "-". The ':' in this custom format takes the current culture's
    /// time separator, and seconds are dropped.
    /// </summary>
    public string DateText => CreatedDate == default
        ? "-"
        : CreatedDate.ToString("yyyy-MM-dd HH:mm");

    public bool HasStudentReply => !string.IsNullOrWhiteSpace(StudentReplyText);

    /// <summary>
    /// Types are matched case-insensitively. Any other type leaves both flags false.
    /// </summary>
    public bool IsRepliedStatus => string.Equals(NotificationType, "STUDENT_REPLIED", StringComparison.OrdinalIgnoreCase);
    public bool IsReadStatus => string.Equals(NotificationType, "MESSAGE_READ", StringComparison.OrdinalIgnoreCase);
    /// <summary>
    /// "Yeni" while unread, otherwise "Okundu". It is computed from IsUnread on each read.
    /// </summary>
    public string BadgeText => IsUnread ? "Yeni" : "Okundu";
}

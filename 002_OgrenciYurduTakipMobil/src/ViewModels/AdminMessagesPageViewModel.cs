/*
 * Runs the admin messaging page. LoadAsync fetches notifications and derives the total, the unread
 * count and a status line. A search fills StudentResults, and selecting a student marks that card
 * and resets the history, which loads only while the history panel is expanded. SendMessageAsync
 * needs a selected student and non-blank text, and refreshes an open history after a successful
 * send. Clearing notifications calls the server, empties the local result and history lists,
 * collapses history and reloads. Every list goes through Fill, which also labels notification
 * cards and raises the count-based flags.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using OgrenciYurduTakipMobil.Services;

namespace OgrenciYurduTakipMobil.ViewModels;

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
            // Both HasPendingNotifications and CanClearNotifications read this count.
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
    /// Clearing is offered when anything is pending or either local list has items, because
    /// ClearNotificationsCommand also empties those lists.
    /// </summary>
    public bool CanClearNotifications => PendingNotificationCount > 0 || HasStudentResults || HasHistory;

    /// <summary>
    /// Only the student is checked here; blank message text is rejected later in SendMessageAsync.
    /// </summary>
    public bool CanSendMessage => SelectedStudent != null;

    public string HistoryButtonText => IsHistoryExpanded ? "Geçmişi Gizle" : "Geçmişi Göster";

    public string SelectedStudentSummary
    {
        get
        {
            if (SelectedStudent == null)
                return "Henüz öğrenci seçilmedi";

            // A blank room number is shown as "Atanmamış" instead of an empty value.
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

    public AdminMessagesPageViewModel(AdminMessagesApiService apiService, UserSessionService sessionService)
    {
        _apiService = apiService;
        _sessionService = sessionService;
        LoadCommand = new Command(async () => await RunSafeAsync(LoadAsync));
        // IsRefreshing is reset after the load so the pull indicator stops; LoadCommand leaves it
        // alone.
        PullRefreshCommand = new Command(async () =>
        {
            await RunSafeAsync(LoadAsync);
            IsRefreshing = false;
        });
        SearchStudentsCommand = new Command(async () => await RunSafeAsync(async () =>
        {
            Fill(StudentResults, await _apiService.SearchStudentsAsync(SearchTerm));
            StatusText = HasStudentResults ? $"{StudentResults.Count} öğrenci bulundu" : "Öğrenci bulunamadı.";
        }));
        SelectStudentCommand = new Command<AdminStudentSearchCardViewModel>(async student =>
        {
            // Cards are compared by reference, so only the tapped card is marked selected.
            foreach (var s in StudentResults)
                s.IsSelected = s == student;
            SelectedStudent = student;
            // The previous student's history is dropped first. The new history is fetched only if
            // the panel is open.
            Fill(HistoryItems, []);
            if (IsHistoryExpanded)
                await RunSafeAsync(LoadHistoryAsync);
        });
        ToggleHistoryCommand = new Command(async () =>
        {
            // Toggling does nothing until a student is selected.
            if (SelectedStudent == null)
                return;
            IsHistoryExpanded = !IsHistoryExpanded;
            if (IsHistoryExpanded)
                await RunSafeAsync(LoadHistoryAsync);
            else
                Fill(HistoryItems, []);
        });
        SendMessageCommand = new Command(async () => await RunSafeAsync(SendMessageAsync));
        ClearNotificationsCommand = new Command(async () => await RunSafeAsync(async () =>
        {
            await _apiService.ClearNotificationsAsync();
            Fill(StudentResults, []);
            Fill(HistoryItems, []);
            IsHistoryExpanded = false;
            await LoadAsync();
        }));
    }

    private async Task LoadAsync()
    {
        Fill(Notifications, await _apiService.GetNotificationsAsync());
        TotalNotificationCount = Notifications.Count;
        // With 5 notifications of which 2 are unread, the status reads "2 yeni, 5 bildirim".
        PendingNotificationCount = Notifications.Count(n => n.IsUnread);
        StatusText = HasNotifications ? $"{PendingNotificationCount} yeni, {TotalNotificationCount} bildirim" : "Bildirim yok.";
    }

    /// <summary>
    /// This reads the id from SelectedStudent, so a student must be set before it runs.
    /// </summary>
    private async Task LoadHistoryAsync() => Fill(HistoryItems, await _apiService.GetHistoryAsync(SelectedStudent.StudentUserId));

    private async Task SendMessageAsync()
    {
        if (!CanSendMessage || string.IsNullOrWhiteSpace(MessageContent))
        {
            StatusText = "Öğrenci seçin ve mesajı yazın.";
            return;
        }
        var ok = await _apiService.SendMessageAsync(SelectedStudent.StudentUserId, MessageContent.Trim());
        StatusText = ok ? "Mesaj gönderildi." : "Mesaj gönderilemedi.";
        if (!ok)
            return;
        // The text is cleared only after a successful send, so a failed message stays in the box.
        MessageContent = "";
        if (IsHistoryExpanded)
            await LoadHistoryAsync();
    }

    /// <summary>Fills the list, names each card's state, and raises what reads the lists' counts.</summary>
    private void Fill<T>(ObservableCollection<T> target, IEnumerable<T> items)
    {
        target.Clear();
        foreach (var item in items)
        {
            if (item is AdminMessageNotificationCardViewModel card)
                (card.StatusText, card.StatusClass) = card.IsRepliedStatus ? ("Yanıtlandı", "replied") : card.IsReadStatus ? ("Okundu", "read") : ("Gönderildi", "sent");
            target.Add(item);
        }
        OnPropertyChanged(nameof(HasHistory));
        OnPropertyChanged(nameof(HasStudentResults));
        OnPropertyChanged(nameof(CanClearNotifications));
    }
}

/// <summary>
/// One card in the student search results. IsSelected raises change notification so the selected
/// card can be highlighted.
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

/// <summary>
/// One notification or history card. Only IsUnread, StatusText and StatusClass raise change
/// notification; the other properties are plain values set when the card is created.
/// </summary>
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
    /// An unset date shows "-". Otherwise the format is year-month-day with 24-hour hours and
    /// minutes.
    /// </summary>
    public string DateText => CreatedDate == default
        ? "-"
        : CreatedDate.ToString("yyyy-MM-dd HH:mm");

    public bool HasStudentReply => !string.IsNullOrWhiteSpace(StudentReplyText);

    /// <summary>
    /// The type strings are compared ignoring case.
    /// </summary>
    public bool IsRepliedStatus => string.Equals(NotificationType, "STUDENT_REPLIED", StringComparison.OrdinalIgnoreCase);
    public bool IsReadStatus => string.Equals(NotificationType, "MESSAGE_READ", StringComparison.OrdinalIgnoreCase);
    public string BadgeText => IsUnread ? "Yeni" : "Okundu";
}

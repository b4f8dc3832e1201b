/*
 * Lists the student's direct messages with counts and a status line, and opens one in a detail
 * panel fetched by id. From the panel the student can mark it read or reply, or delete resolved
 * messages. Every action ends by reloading from the server. The mark-read and reply actions need
 * SelectedMessageDetail to be set, and closing clears it.
 */
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace OgrenciYurduTakipMobil.ViewModels;

public class StudentMessagesPageViewModel : BaseViewModel
{
    private readonly StudentMessagesApiService _apiService;
    private readonly UserSessionService _sessionService;

    private int _unreadCount;
    private int _resolvedCount;
    private string _statusText = "Mesajlar yukleniyor...";
    private StudentDirectMessageCardViewModel? _selectedMessage;
    private StudentDirectMessageDetailViewModel? _selectedMessageDetail;
    private bool _isDetailOpen;
    private string _replyText = "";

    public ObservableCollection<StudentDirectMessageCardViewModel> Messages { get; } = new();

    public int UnreadCount
    {
        get => _unreadCount;
        set => SetProperty(ref _unreadCount, value);
    }

    public int ResolvedCount
    {
        get => _resolvedCount;
        set => SetProperty(ref _resolvedCount, value);
    }

    public string StatusText
    {
        get => _statusText;
        set => SetProperty(ref _statusText, value);
    }

    public StudentDirectMessageCardViewModel? SelectedMessage
    {
        get => _selectedMessage;
        set => SetProperty(ref _selectedMessage, value);
    }

    public StudentDirectMessageDetailViewModel? SelectedMessageDetail
    {
        get => _selectedMessageDetail;
        set => SetProperty(ref _selectedMessageDetail, value);
    }

    public bool IsDetailOpen
    {
        get => _isDetailOpen;
        set => SetProperty(ref _isDetailOpen, value);
    }

    /// <summary>
    /// These are computed flags, raised by LoadAsync after the refill. Changing a card's IsUnread
    /// elsewhere does not update them.
    /// </summary>
    public bool HasMessages => Messages.Count > 0;
    public bool HasUnreadMessages => Messages.Any(x => x.IsUnread);
    public bool HasResolvedMessages => Messages.Any(x => !x.IsUnread);

    public string ReplyText
    {
        get => _replyText;
        set => SetProperty(ref _replyText, value);
    }

    public ICommand LoadCommand { get; }
    public ICommand OpenMessageCommand { get; }
    public ICommand CloseDetailCommand { get; }
    public ICommand MarkReadCommand { get; }
    public ICommand ReplyCommand { get; }
    public ICommand DeleteResolvedCommand { get; }

    public StudentMessagesPageViewModel(StudentMessagesApiService apiService, UserSessionService sessionService)
    {
        _apiService = apiService;
        _sessionService = sessionService;
        LoadCommand = new Command(async () => await LoadAsync());
        OpenMessageCommand = new Command<StudentDirectMessageCardViewModel>(async m => await OpenMessageAsync(m));
        CloseDetailCommand = new Command(CloseDetail);
        MarkReadCommand = new Command(async () => await ActOnDetailAsync(id => _apiService.MarkReadAsync(id)));
        ReplyCommand = new Command(async () =>
        {
            // A blank reply is ignored. Others are trimmed, so "  ok " is sent as "ok".
            if (!string.IsNullOrWhiteSpace(ReplyText))
                await ActOnDetailAsync(id => _apiService.ReplyAsync(id, ReplyText.Trim()));
        });
        DeleteResolvedCommand = new Command(async () => await RunSafeAsync(async () =>
        {
            await _apiService.DeleteResolvedAsync();
            // The panel is closed before the list reloads.
            CloseDetail();
            await LoadAsync();
        }));
    }

    private async Task LoadAsync()
    {
        await RunSafeAsync(async () =>
        {
            var messages = await _apiService.GetMyMessagesAsync();
            Messages.Clear();
            foreach (var message in messages)
                Messages.Add(message);
            UnreadCount = messages.Count(x => x.IsUnread);
            // With 5 messages and 2 unread this gives 3 read, and the status reads "2 yeni, 3
            // okunmus mesaj".
            ResolvedCount = messages.Count - UnreadCount;
            StatusText = messages.Count == 0 ? "Henuz mesajiniz yok." : $"{UnreadCount} yeni, {ResolvedCount} okunmus mesaj";
            OnPropertyChanged(nameof(HasMessages));
            OnPropertyChanged(nameof(HasUnreadMessages));
            OnPropertyChanged(nameof(HasResolvedMessages));
        });
    }

    private async Task OpenMessageAsync(StudentDirectMessageCardViewModel? card)
    {
        if (card is null)
            return;
        await RunSafeAsync(async () =>
        {
            // The detail is fetched by the card's id. A null result keeps the panel closed, and
            // the reply box is emptied so no text carries over between messages.
            SelectedMessageDetail = await _apiService.GetDetailAsync(card.MessageId);
            ReplyText = "";
            IsDetailOpen = SelectedMessageDetail is not null;
        });
    }

    private void CloseDetail()
    {
        IsDetailOpen = false;
        // Clears SelectedMessage too, although opening a message does not set it.
        SelectedMessage = null;
        SelectedMessageDetail = null;
    }

    /// <summary>
    /// Marking read and replying both end with the detail and the list loaded again, so the new state
    /// comes from the server.
    /// </summary>
    private async Task ActOnDetailAsync(Func<int, Task<bool>> action)
    {
        // Without an open detail there is nothing to act on.
        if (SelectedMessageDetail is not { } detail)
            return;
        await RunSafeAsync(async () =>
        {
            // On false a banner shows, but the reply box is still cleared and both the detail and
            // the list are reloaded.
            if (!await action(detail.MessageId))
                ShowInlineBanner("Islem yapilamadi.", BannerSeverity.Error);
            ReplyText = "";
            SelectedMessageDetail = await _apiService.GetDetailAsync(detail.MessageId);
            await LoadAsync();
        });
    }
}

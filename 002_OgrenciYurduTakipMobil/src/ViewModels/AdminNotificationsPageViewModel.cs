/*
 * Keeps every notification from the last load in _allNotifications and shows a filtered subset in
 * Notifications, by read state and optionally by exact type. Both filter setters normalize their
 * input, return early when nothing changes, and call ApplyFilters. LoadAsync replaces the full
 * list, rebuilds TypeOptions only when the sorted distinct types differ, raises the counts and
 * filters again. A delete reloads after the call whether or not it succeeded, showing an error
 * banner on failure.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;

namespace OgrenciYurduTakipMobil.ViewModels;

public class AdminNotificationsPageViewModel : BaseViewModel
{
    private readonly AdminNotificationsApiService _service;
    /// <summary>
    /// The three counts are computed from this full list, not from the filtered Notifications.
    /// </summary>
    private readonly List<AdminNotificationItemDto> _allNotifications = new();

    private string _currentFilter = "all";
    private string _typeFilter;

    public ObservableCollection<AdminNotificationItemDto> Notifications { get; } = new();
    public ObservableCollection<string> TypeOptions { get; } = new();

    public int TotalCount => _allNotifications.Count;
    public int UnreadCount => _allNotifications.Count(x => !x.IsRead);
    public int ReadCount => _allNotifications.Count(x => x.IsRead);

    public string CurrentFilter
    {
        get => _currentFilter;
        set
        {
            // A null or blank value becomes "all", and " Unread " becomes "unread". An unknown
            // value is stored as given; ApplyFilters then shows every notification, but none of
            // the IsFilter flags is true.
            var normalized = string.IsNullOrWhiteSpace(value)
                ? "all"
                : value.Trim().ToLowerInvariant();

            if (_currentFilter == normalized)
                return;

            _currentFilter = normalized;

            OnPropertyChanged(nameof(CurrentFilter));
            OnPropertyChanged(nameof(IsFilterAll));
            OnPropertyChanged(nameof(IsFilterUnread));
            OnPropertyChanged(nameof(IsFilterRead));
            ApplyFilters();
        }
    }

    public string TypeFilter
    {
        get => _typeFilter;
        set
        {
            // The value is trimmed but compared with the type exactly, so the match is
            // case-sensitive.
            var normalized = string.IsNullOrWhiteSpace(value) ? null : value.Trim();

            if (_typeFilter == normalized)
                return;

            _typeFilter = normalized;
            
            OnPropertyChanged(nameof(TypeFilter));
            OnPropertyChanged(nameof(HasTypeFilter));
            ApplyFilters();
        }
    }
    public bool IsFilterAll => CurrentFilter == "all";
    public bool IsFilterUnread => CurrentFilter == "unread";
    public bool IsFilterRead => CurrentFilter == "read";
    public bool HasTypeFilter => !string.IsNullOrWhiteSpace(TypeFilter);

    public ICommand RefreshCommand { get; }
    public ICommand PullRefreshCommand { get; }
    public ICommand DeleteCommand { get; }
    public ICommand SetFilterCommand { get; }
    public ICommand ClearTypeFilterCommand { get; }

    public AdminNotificationsPageViewModel(AdminNotificationsApiService service)
    {
        _service = service;
        RefreshCommand = new Command(async () => await RunSafeAsync(LoadAsync));
        PullRefreshCommand = new Command(async () =>
        {
            await RunSafeAsync(LoadAsync);
            IsRefreshing = false;
        });
        DeleteCommand = new Command<AdminNotificationItemDto>(async n => await RunSafeAsync(async () =>
        {
            if (!await _service.DeleteAsync(n.Id))
                ShowInlineBanner("Bildirim silinemedi.", BannerSeverity.Error);
            await LoadAsync();
        }));
        SetFilterCommand = new Command<string>(f => CurrentFilter = f);
        ClearTypeFilterCommand = new Command(() => TypeFilter = null);
    }

    private async Task LoadAsync()
    {
        var page = await _service.GetAsync();
        _allNotifications.Clear();
        _allNotifications.AddRange(page.Notifications);
        // Refilling the list would clear the picked type, so it is refilled only when the types change.
        var types = _allNotifications.Where(n => n.HasNotificationType).Select(n => n.NotificationType!).Distinct().Order().ToList();
        if (!TypeOptions.SequenceEqual(types))
        {
            TypeOptions.Clear();
            foreach (var type in types)
                TypeOptions.Add(type);
        }
        OnPropertyChanged(nameof(TotalCount));
        OnPropertyChanged(nameof(UnreadCount));
        OnPropertyChanged(nameof(ReadCount));
        ApplyFilters();
    }

    /// <summary>Shows the notifications of the read state and the type picked.</summary>
    private void ApplyFilters()
    {
        Notifications.Clear();
        // "unread" keeps items where IsRead is false, "read" keeps items where IsRead is true, and
        // any other value keeps all. With a type filter set, only items of exactly that type
        // remain.
        foreach (var n in _allNotifications.Where(n => (CurrentFilter == "unread" ? !n.IsRead : CurrentFilter != "read" || n.IsRead)
                     && (!HasTypeFilter || n.NotificationType == TypeFilter)))
            Notifications.Add(n);
    }
}

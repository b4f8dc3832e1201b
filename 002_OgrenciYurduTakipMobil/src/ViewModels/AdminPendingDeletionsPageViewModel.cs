/*
 * Loads the accounts waiting for deletion from the account-deletion service and keeps them in
 * Items, sorted by the time each deletion takes effect. Tapping a row opens that student's detail
 * page. Each row is wrapped in an item view model that turns the raw fields into display text
 * once, when the row is built. Both refresh commands run the same load, and the pull variant also
 * clears IsRefreshing afterwards so the pull indicator stops.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;

namespace OgrenciYurduTakipMobil.ViewModels;

public class AdminPendingDeletionsPageViewModel : BaseViewModel
{
    private readonly AccountDeletionApiService _accountDeletionApiService;
    private readonly IServiceProvider _serviceProvider;

    public AdminPendingDeletionsPageViewModel(AccountDeletionApiService accountDeletionApiService, IServiceProvider serviceProvider)
    {
        _accountDeletionApiService = accountDeletionApiService;
        _serviceProvider = serviceProvider;
        Items = new();
        RefreshCommand = new Command(async () => await LoadAsync());
        PullRefreshCommand = new Command(async () => { await LoadAsync(); IsRefreshing = false; });
        OpenStudentCommand = new Command<AdminPendingDeletionItemViewModel>(async item => await AdminStudentDetailPageViewModel.OpenAsync(_serviceProvider, item.UserId));
    }

    public ObservableCollection<AdminPendingDeletionItemViewModel> Items { get; }

    public bool HasItems => Items.Count > 0;
    public bool HasNoItems => Items.Count == 0;

    public ICommand RefreshCommand { get; }
    public ICommand PullRefreshCommand { get; }
    public ICommand OpenStudentCommand { get; }

    /// <summary>
    /// Replaces the whole list on each call, with the earliest EffectiveAt first so the soonest
    /// deletion sits on top. HasItems and HasNoItems are computed from Items, so they are raised by
    /// hand after the refill.
    /// </summary>
    private async Task LoadAsync() => await RunSafeAsync(async () =>
    {
        var list = await _accountDeletionApiService.GetPendingDeletionsAsync();
        Items.Clear();
        foreach (var item in list.Items.OrderBy(i => i.EffectiveAt))
            Items.Add(new AdminPendingDeletionItemViewModel(item));
        OnPropertyChanged(nameof(HasItems));
        OnPropertyChanged(nameof(HasNoItems));
    });
}

public class AdminPendingDeletionItemViewModel
{
    private readonly int _userId;
    private readonly string _fullName;
    private readonly string _role;
    private readonly int _reason;
    private readonly DateTime _verifiedAt;
    private readonly DateTime _effectiveAt;

    /// <summary>The reasons are those of the student's deletion page.</summary>
    public AdminPendingDeletionItemViewModel(AdminPendingDeletionItemDto dto)
    {
        (_userId, _fullName, _role, _reason, _verifiedAt, _effectiveAt) = (dto.UserId, dto.FullName, dto.Role, dto.Reason, dto.VerifiedAt, dto.EffectiveAt);
        // Only the role "Student" is translated, and any other role text is shown as it comes.
        RoleText = dto.Role == "Student" ? "Öğrenci" : dto.Role;
        // Codes 1 to 3 each get their own label, and every other value, including 0, falls into
        // "Diğer".
        ReasonText = dto.Reason switch
        {
            1 => "Yurttan ayrılıyorum",
            2 => "Uygulamayı artık kullanmıyorum",
            3 => "Kişisel verilerimin silinmesini istiyorum",
            _ => "Diğer",
        };
        EffectiveAtText = dto.EffectiveAt.ToString("dd.MM.yyyy HH:mm");
        // Computed once from the local clock, so the text does not change until the list reloads.
        // For example, 2 days, 5 hours and 40 minutes left gives "2 gün 5 saat kaldı", with the
        // minutes dropped. Zero or negative time gives "Süresi doldu".
        var left = dto.EffectiveAt - DateTime.Now;
        RemainingText = left > TimeSpan.Zero ? $"{left.Days} gün {left.Hours} saat kaldı" : "Süresi doldu";
    }

    public int UserId => _userId;
    public string FullName => _fullName;
    public string Role => _role;
    public int Reason => _reason;
    public DateTime VerifiedAt => _verifiedAt;
    public DateTime EffectiveAt => _effectiveAt;

    public string RoleText { get; }
    public string ReasonText { get; }
    public string EffectiveAtText { get; }
    public string RemainingText { get; }
}

using System.Collections.ObjectModel;
using System.Windows.Input;
using OgrenciYurduTakipMobil.Services;

namespace OgrenciYurduTakipMobil.ViewModels;

public class AdminPendingDeletionsPageViewModel : BaseViewModel
{
    private readonly AccountDeletionApiService _accountDeletionApiService;
    private readonly IServiceProvider _serviceProvider;

    public ObservableCollection<AdminPendingDeletionItemViewModel> Items { get; }

    /// <summary>
    /// Computed from Items and not stored, so whatever changes Items has to raise notifications for
    /// both flags, or bindings keep the old values.
    /// </summary>
    public bool HasItems => Items.Count > 0;
    public bool HasNoItems => Items.Count == 0;

    public ICommand RefreshCommand { get; }
    public ICommand PullRefreshCommand { get; }
    public ICommand OpenStudentCommand { get; }
}

public class AdminPendingDeletionItemViewModel
{
    private readonly int _userId;
    private readonly string _fullName;
    private readonly string _role;
    private readonly int _reason;
    private readonly DateTime _verifiedAt;
    private readonly DateTime _effectiveAt;

    public int UserId => _userId;
    public string FullName => _fullName;
    public string Role => _role;
    public int Reason => _reason;
    public DateTime VerifiedAt => _verifiedAt;
    public DateTime EffectiveAt => _effectiveAt;

    /// <summary>
    /// These texts are get-only, so they are fixed once the item is built; a changed row needs a
    /// new item.
    /// </summary>
    public string RoleText { get; }
    public string ReasonText { get; }
    public string EffectiveAtText { get; }
    public string RemainingText { get; }
}

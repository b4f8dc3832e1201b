using OgrenciYurduTakipMobil.Controls;
using OgrenciYurduTakipMobil.Services;
using System.Windows.Input;

namespace OgrenciYurduTakipMobil.ViewModels;

/// <summary>
/// The admin's tab host: one tab per admin page, the selected one active, and logout.
/// </summary>
public class AdminTabHostViewModel : BaseViewModel
{
    private readonly IServiceProvider _serviceProvider;
    private StudentTabItem _selectedTab;

    public AdminTabHostViewModel(UserSessionService sessionService, IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        Title = "Yönetim";
        FullName = sessionService.FullName;
        _selectedTab = Tabs[0];
        _selectedTab.IsActive = true;
        LogoutCommand = new Command(async () => await LoginPageViewModel.LogoutAsync(_serviceProvider));
    }

    public string? FullName { get; }

    public IReadOnlyList<StudentTabItem> Tabs { get; } =
    [
        new("users", "Öğrenciler", "\uf0c0"),
        new("announcements", "Duyurular", "\uf0a1"),
        new("complaints", "Şikayetler", "\uf071"),
        new("meals", "Yemekler", "\uf2e7"),
        new("messages", "Mesajlar", "\uf0e0"),
        new("notifications", "Bildirimler", "\uf0f3"),
        new("weekendleave", "Hafta Sonu İzinleri", "\uf0f2"),
        new("deletions", "Silme Talepleri", "\uf235"),
    ];

    /// <summary>Marks the new tab active and the previous one not.</summary>
    public StudentTabItem SelectedTab
    {
        get => _selectedTab;
        set
        {
            if (value is null)
                return;
            _selectedTab.IsActive = false;
            value.IsActive = true;
            SetProperty(ref _selectedTab, value);
        }
    }

    public ICommand LogoutCommand { get; }
}

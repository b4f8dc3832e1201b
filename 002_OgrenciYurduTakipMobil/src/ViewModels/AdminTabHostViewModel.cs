/*
 * The admin's shell view model offers one tab per admin page from a fixed list, keeps one tab
 * marked active, and opens that tab's page whenever a tab is selected. Selecting a tab looks up
 * its key in TabPages, resolves that page type from the service provider and pushes it on the
 * current window's navigation. Every key in Tabs must also be in TabPages, or selecting that tab
 * throws. Logout is handed to LoginPageViewModel.LogoutAsync.
 */
using OgrenciYurduTakipMobil.Controls;
using Microsoft.Extensions.DependencyInjection;
using OgrenciYurduTakipMobil.Services;
using OgrenciYurduTakipMobil.Views.Admin;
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
        // The field is set directly rather than through SelectedTab, so construction marks "users"
        // active without pushing a page; Tabs is already filled because property initializers run
        // before the constructor body.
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

    /// <summary>The page each tab opens.</summary>
    private static readonly Dictionary<string, Type> TabPages = new()
    {
        ["users"] = typeof(AdminUsersPage),
        ["announcements"] = typeof(AdminAnnouncementsPage),
        ["complaints"] = typeof(AdminComplaintsPage),
        ["meals"] = typeof(AdminMealsPage),
        ["messages"] = typeof(AdminMessagesPage),
        ["notifications"] = typeof(AdminNotificationsPage),
        ["weekendleave"] = typeof(AdminWeekendLeavePage),
        ["deletions"] = typeof(AdminPendingDeletionsPage),
    };

    /// <summary>Marks the new tab active and the previous one not, and opens its page (again too).</summary>
    public StudentTabItem SelectedTab
    {
        get => _selectedTab;
        set
        {
            if (value is null)
                return;
            // Reselecting the current tab turns it off and on again; SetProperty then sees no
            // change and raises nothing, but the page below is still pushed.
            _selectedTab.IsActive = false;
            value.IsActive = true;
            SetProperty(ref _selectedTab, value);
            // The push is started without being awaited, so the setter returns before navigation
            // finishes; a page type missing from the services makes GetRequiredService throw here.
            _ = Push((Page)_serviceProvider.GetRequiredService(TabPages[value.Key]));
        }
    }

    /// <summary>Pushes the page on the admin's navigation, the tab host's NavigationPage.</summary>
    public static Task Push(Page page) => Application.Current!.Windows[0].Page!.Navigation.PushAsync(page);

    public ICommand LogoutCommand { get; }
}

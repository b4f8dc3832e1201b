/*
 * Drives the student home page. It loads the profile and the unread message and announcement
 * counts, exposes greeting and chip labels derived from the profile, and offers navigation
 * commands that each push a page resolved from the service provider. LoadCommand runs the load
 * with RunSafeAsync's busy option. The pull-refresh runs it without that option and then clears
 * IsRefreshing. LoadAsync writes backing fields directly and raises one notification with an empty
 * name, so every binding re-reads, including the computed labels.
 */
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;
using OgrenciYurduTakipMobil.Views.Student.StudentChildren;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Windows.Input;

namespace OgrenciYurduTakipMobil.ViewModels;

public class StudentHomePageViewModel : BaseViewModel
{
    private readonly StudentApiService _studentApiService;
    private readonly StudentMessagesApiService _studentMessagesApiService;
    private readonly StudentAnnouncementsApiService _announcementsApiService;
    private readonly UserSessionService _sessionService;
    private readonly IServiceProvider _serviceProvider;
    private StudentProfileDto? _studentProfile;
    private int _unreadMessageCount;
    private int _unreadAnnouncementCount;

    public StudentHomePageViewModel(StudentApiService studentApiService, StudentMessagesApiService studentMessagesApiService,
        StudentAnnouncementsApiService announcementsApiService, UserSessionService sessionService, IServiceProvider serviceProvider)
    {
        _studentApiService = studentApiService;
        _studentMessagesApiService = studentMessagesApiService;
        _announcementsApiService = announcementsApiService;
        _sessionService = sessionService;
        _serviceProvider = serviceProvider;

        // Only LoadCommand asks for the busy display. PullRefreshCommand resets IsRefreshing once
        // RunSafeAsync has returned.
        LoadCommand = new Command(async () => await RunSafeAsync(LoadAsync, showBusy: true));
        PullRefreshCommand = new Command(async () =>
        {
            await RunSafeAsync(LoadAsync);
            IsRefreshing = false;
        });
        OpenComplaintsCommand = Open<ComplaintsPage>();
        OpenMealsCommand = Open<StudentMealsPage>();
        OpenAnnouncementsCommand = Open<StudentAnnouncementsPage>();
        OpenMessagesCommand = Open<StudentMessagesPage>();
        OpenWeekendLeaveCommand = Open<StudentWeekendLeavePage>();
        OpenLaundryCommand = Open<StudentLaundryPage>();
        OpenProfileCommand = Open<StudentProfilePage>();
        OpenDeleteAccountCommand = Open<DeleteAccountPage>();
        // Logout is handed to a static method on LoginPageViewModel, which is given the service
        // provider.
        LogoutCommand = new Command(async () => await LoginPageViewModel.LogoutAsync(_serviceProvider));
    }

    public StudentProfileDto? StudentProfile
    {
        get => _studentProfile;
        set => SetProperty(ref _studentProfile, value);
    }

    public string WelcomeLine => "HOS GELDIN";

    public string WelcomeIntro => "Aramiza hos geldin :)";

    /// <summary>
    /// Falls back to "Ogrenci" when the profile is null or its name is blank.
    /// </summary>
    public string WelcomeName =>
        string.IsNullOrWhiteSpace(StudentProfile?.FullName) ? "Ogrenci" : StudentProfile.FullName;

    public bool HasName => !string.IsNullOrWhiteSpace(StudentProfile?.FullName);

    /// <summary>
    /// With category "Standart" and room "A-101" this gives "Standart • A-101". The profile is read
    /// only after HasRoom has confirmed it is not null.
    /// </summary>
    public string RoomChipText => HasRoom ? $"{StudentProfile!.RoomCategory} • {StudentProfile.RoomName}" : "";

    /// <summary>
    /// False when there is no room name or the name is "Atanmadi" in any letter case, so "ATANMADI"
    /// also hides the chip.
    /// </summary>
    public bool HasRoom =>
        !string.IsNullOrWhiteSpace(StudentProfile?.RoomName) &&
        !string.Equals(StudentProfile.RoomName, "Atanmadi", StringComparison.OrdinalIgnoreCase);

    public string DepartmentChipText => string.IsNullOrWhiteSpace(StudentProfile?.DepartmentName) ? "" : StudentProfile!.DepartmentName;

    public bool HasDepartment => !string.IsNullOrWhiteSpace(StudentProfile?.DepartmentName);

    public int UnreadMessageCount
    {
        get => _unreadMessageCount;
        set => SetProperty(ref _unreadMessageCount, value);
    }

    public bool HasUnreadMessages => UnreadMessageCount > 0;

    public int UnreadAnnouncementCount
    {
        get => _unreadAnnouncementCount;
        set => SetProperty(ref _unreadAnnouncementCount, value);
    }

    public bool HasUnreadAnnouncements => UnreadAnnouncementCount > 0;

    /// <summary>
    /// With 3 unread this reads "Mesajlarim • 3 okunmamis", and with 0 it reads just "Mesajlarim".
    /// </summary>
    public string MessagesButtonText => HasUnreadMessages ? $"Mesajlarim • {UnreadMessageCount} okunmamis" : "Mesajlarim";

    public ICommand LoadCommand { get; }
    public ICommand PullRefreshCommand { get; }
    public ICommand OpenComplaintsCommand { get; }
    public ICommand OpenMealsCommand { get; }
    public ICommand OpenAnnouncementsCommand { get; }
    public ICommand OpenMessagesCommand { get; }
    public ICommand OpenWeekendLeaveCommand { get; }
    public ICommand OpenLaundryCommand { get; }
    public ICommand OpenProfileCommand { get; }
    public ICommand OpenDeleteAccountCommand { get; }
    public ICommand LogoutCommand { get; }

    /// <summary>
    /// Reads the profile and both unread counts, then re-announces every member, the computed ones
    /// included.
    /// </summary>
    private async Task LoadAsync()
    {
        // The three calls run one after another and write fields without notices, so the view does
        // not change until the last line. If a later call throws, the earlier fields are already
        // replaced but nothing has been raised.
        _studentProfile = await _studentApiService.GetProfileAsync();
        _unreadMessageCount = await _studentMessagesApiService.GetUnreadCountAsync();
        _unreadAnnouncementCount = await _announcementsApiService.GetUnreadCountAsync();
        // An empty property name tells bindings that every property changed.
        OnPropertyChanged(string.Empty);
    }

    /// <summary>Pushes the page, resolved from the services, on the home page's navigation.</summary>
    private Command Open<TPage>() where TPage : Page =>
        new(async () => await Application.Current!.Windows[0].Page!.Navigation.PushAsync(_serviceProvider.GetRequiredService<TPage>()));
}

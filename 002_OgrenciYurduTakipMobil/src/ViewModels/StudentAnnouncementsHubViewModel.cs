using System.Collections.ObjectModel;
using OgrenciYurduTakipMobil.Services;
using Microsoft.Maui.Storage;
using System.Windows.Input;

namespace OgrenciYurduTakipMobil.ViewModels;

/// <summary>
/// Feed of announcements and surveys shown together, plus an optional welcome card and a detail
/// view for one announcement.
/// </summary>
public class StudentAnnouncementsHubViewModel : BaseViewModel
{
    private readonly StudentAnnouncementsApiService _apiService;
    private readonly UserSessionService _sessionService;

    private string _studentFullName = "Ogrenci";
    private int _unreadNotificationCount;
    private int _announcementCount;
    private int _surveyCount;
    private string _statusText = "Duyurular ve anketler yukleniyor...";
    /// <summary>
    /// Holds announcements only; survey items can never be selected into the detail view.
    /// </summary>
    private StudentAnnouncementFeedItemViewModel? _selectedAnnouncement;
    private bool _isDetailOpen;

    /// <summary>
    /// Typed to the shared base so announcements and surveys sit in one list; templates choose by
    /// IsAnnouncement or IsSurvey.
    /// </summary>
    public ObservableCollection<StudentFeedItemViewModel> FeedItems { get; } = new();
    public string StudentFullName
    {
        get => _studentFullName;
        set => SetProperty(ref _studentFullName, value);
    }

    public int UnreadNotificationCount
    {
        get => _unreadNotificationCount;
        set => SetProperty(ref _unreadNotificationCount, value);
    }

    public int AnnouncementCount
    {
        get => _announcementCount;
        set => SetProperty(ref _announcementCount, value);
    }

    public int SurveyCount
    {
        get => _surveyCount;
        set => SetProperty(ref _surveyCount, value);
    }

    public string StatusText
    {
        get => _statusText;
        set => SetProperty(ref _statusText, value);
    }

    public StudentAnnouncementFeedItemViewModel? SelectedAnnouncement
    {
        get => _selectedAnnouncement;
        set => SetProperty(ref _selectedAnnouncement, value);
    }

    public bool IsDetailOpen
    {
        get => _isDetailOpen;
        set => SetProperty(ref _isDetailOpen, value);
    }

    /// <summary>
    /// Read from FeedItems at call time; a binding sees a new value only when PropertyChanged is
    /// raised for this name.
    /// </summary>
    public bool HasFeedItems => FeedItems.Count > 0;

    /// <summary>
    /// The placeholder takes one value, e.g. 42 gives "welcome_dismissed_42", so each value keeps
    /// its own dismissed flag.
    /// </summary>
    private const string WelcomeDismissedKeyFormat = "welcome_dismissed_{0}";

    private bool _isWelcomeVisible;
    public bool IsWelcomeVisible
    {
        get => _isWelcomeVisible;
        // Private so only this view model decides when the welcome card shows.
        private set => SetProperty(ref _isWelcomeVisible, value);
    }

    public string WelcomeAuthorTag => "Sistem Duyurusu • Menu";

    /// <summary>
    /// Built on each read from StudentFullName, so it reads "Hos geldiniz, Ogrenci!" until a name
    /// is set.
    /// </summary>
    public string WelcomeTitle => $"Hos geldiniz, {StudentFullName}!";

    public string WelcomeBody =>
        "Ogrenci Yurdu mobil deneyimine hos geldiniz! Artik tum yurt surecleriniz icin " +
        "yeni ve daha modern bir uygulama deneyimi hazir. Duyurular, odeme ve odeme " +
        "bilgileri, yapacaginiz anketler ve paylasimlar ile calisma programinizin sizin " +
        "yonetiminizde manuel olarak yapacaginiz is akisinda ufak degisimleri sizler " +
        "artik tek bir yerden yonetebileceksiniz.";

    /// <summary>
    /// A bare file name with no scheme, so it is resolved as a local image.
    /// </summary>
    public string WelcomeImageUrl => "floatingcircle.png";

    public ICommand DismissWelcomeCommand { get; }

    public ICommand LoadCommand { get; }
    public ICommand OpenAnnouncementCommand { get; }
    public ICommand CloseAnnouncementCommand { get; }
    public ICommand SubmitSurveyVoteCommand { get; }
}

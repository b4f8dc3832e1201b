/*
 * Holds bindable header values for an announcements page: the student's name, the unread,
 * announcement and survey counts, and a status line. Each value raises a change notice through
 * SetProperty.
 */
using OgrenciYurduTakipMobil.Services;
using System.Windows.Input;

namespace OgrenciYurduTakipMobil.ViewModels;

public class StudentAnnouncementsPageViewModel : BaseViewModel
{
    private readonly StudentAnnouncementsApiService _apiService;
    private readonly UserSessionService _sessionService;

    /// <summary>
    /// The name starts as a placeholder and the status as a loading text until a caller sets them.
    /// </summary>
    private string _studentFullName = "Ogrenci";
    private int _unreadNotificationCount;
    private int _announcementCount;
    private int _surveyCount;
    private string _statusText = "Duyurular yukleniyor...";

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

    public ICommand LoadCommand { get; }
}

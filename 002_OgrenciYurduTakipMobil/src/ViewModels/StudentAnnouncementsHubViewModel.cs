/*
 * Builds the student's combined feed of announcements and surveys, keeps the counts and a status
 * line, and drives a detail panel for one announcement and a welcome card hidden per user.
 * LoadCommand runs LoadAsync, which reads the name from the session, decides whether the welcome
 * card shows, fetches the feed, merges and sorts it, updates the counts, and finally reports
 * announcements as seen. Opening an announcement clears its unread mark locally, with no server
 * call. A vote goes through VoteAsync, which reloads the whole feed when the server accepts it.
 */
using System.Collections.ObjectModel;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;
using Microsoft.Maui.Storage;
using System.Windows.Input;

namespace OgrenciYurduTakipMobil.ViewModels;

public class StudentAnnouncementsHubViewModel : BaseViewModel
{
    private readonly StudentAnnouncementsApiService _apiService;
    private readonly UserSessionService _sessionService;

    private string _studentFullName = "Ogrenci";
    private int _unreadNotificationCount;
    private int _announcementCount;
    private int _surveyCount;
    private string _statusText = "Duyurular ve anketler yukleniyor...";
    private StudentAnnouncementFeedItemViewModel? _selectedAnnouncement;
    private bool _isDetailOpen;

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
    /// This is computed from the collection, so bindings learn of it only when LoadAsync raises it
    /// after refilling FeedItems.
    /// </summary>
    public bool HasFeedItems => FeedItems.Count > 0;

    /// <summary>
    /// Combined with the session's user id, for example 42 gives "welcome_dismissed_42", so a
    /// dismissal is kept per user on the device.
    /// </summary>
    private const string WelcomeDismissedKeyFormat = "welcome_dismissed_{0}";

    private bool _isWelcomeVisible;
    public bool IsWelcomeVisible
    {
        get => _isWelcomeVisible;
        private set => SetProperty(ref _isWelcomeVisible, value);
    }

    public string WelcomeAuthorTag => "Sistem Duyurusu • Menu";

    /// <summary>
    /// This depends on StudentFullName, but that setter does not raise it, so LoadAsync raises it
    /// by hand.
    /// </summary>
    public string WelcomeTitle => $"Hos geldiniz, {StudentFullName}!";

    public string WelcomeBody =>
        "Ogrenci Yurdu mobil deneyimine hos geldiniz! Artik tum yurt surecleriniz icin " +
        "yeni ve daha modern bir uygulama deneyimi hazir. Duyurular, odeme ve odeme " +
        "bilgileri, yapacaginiz anketler ve paylasimlar ile calisma programinizin sizin " +
        "yonetiminizde manuel olarak yapacaginiz is akisinda ufak degisimleri sizler " +
        "artik tek bir yerden yonetebileceksiniz.";

    public string WelcomeImageUrl => "floatingcircle.png";

    public ICommand DismissWelcomeCommand { get; }

    public ICommand LoadCommand { get; }
    public ICommand OpenAnnouncementCommand { get; }
    public ICommand CloseAnnouncementCommand { get; }
    public ICommand SubmitSurveyVoteCommand { get; }

    public StudentAnnouncementsHubViewModel(StudentAnnouncementsApiService apiService, UserSessionService sessionService)
    {
        _apiService = apiService;
        _sessionService = sessionService;
        DismissWelcomeCommand = new Command(DismissWelcome);
        LoadCommand = new Command(async () => await LoadAsync());
        OpenAnnouncementCommand = new Command<StudentAnnouncementFeedItemViewModel>(OpenAnnouncement);
        // Closing clears the selection as well as hiding the panel, so the next open starts from
        // an empty detail.
        CloseAnnouncementCommand = new Command(() => { IsDetailOpen = false; SelectedAnnouncement = null; });
        SubmitSurveyVoteCommand = new Command<StudentSurveyOptionFeedItemViewModel>(async o => await VoteAsync(o));
    }

    private string WelcomeDismissedKey => string.Format(WelcomeDismissedKeyFormat, _sessionService.UserId);

    /// <summary>
    /// Newest first; the unread flags come as loaded, then every announcement is reported seen.
    /// </summary>
    private async Task LoadAsync()
    {
        // Keeps the current name (initially "Ogrenci") when the session has none.
        StudentFullName = _sessionService.FullName ?? StudentFullName;
        OnPropertyChanged(nameof(WelcomeTitle));
        // A key that was never stored reads as false, so the card shows until DismissWelcome
        // stores true.
        IsWelcomeVisible = !Preferences.Default.Get(WelcomeDismissedKey, false);
        await RunSafeAsync(async () =>
        {
            var feed = await _apiService.GetFeedAsync();
            // Announcements sort by their last edit, or by creation if never edited. Surveys sort
            // by creation. For example, an announcement created on the 1st and edited on the 5th
            // sorts above a survey created on the 3rd.
            var items = feed.Announcements.Select(a => (StudentFeedItemViewModel)new StudentAnnouncementFeedItemViewModel
            {
                Id = a.Id, Title = a.Title, Content = a.Content, ImagePath = a.ImagePath, CreatedDate = a.CreatedDate,
                UpdatedDate = a.UpdatedDate, SortDate = a.UpdatedDate ?? a.CreatedDate, IsUnread = a.IsUnread
            }).Concat(feed.Surveys.Select(ToSurvey)).OrderByDescending(x => x.SortDate).ToList();
            // The clear comes after the fetch, so if GetFeedAsync throws, the old items stay in
            // the list.
            FeedItems.Clear();
            foreach (var item in items)
                FeedItems.Add(item);
            OnPropertyChanged(nameof(HasFeedItems));
            AnnouncementCount = feed.Announcements.Count;
            SurveyCount = feed.Surveys.Count;
            // Counted from the flags as loaded, before the seen report below, so the badge shows
            // this load's unread total.
            UnreadNotificationCount = feed.Announcements.Count(a => a.IsUnread);
            StatusText = items.Count == 0 ? "Henuz duyuru veya anket yok." : $"{AnnouncementCount} duyuru, {SurveyCount} anket";
            // Sent after the list is built, so items keep their unread marks for this view. The
            // server is told that this user has now seen them.
            await _apiService.MarkSeenAsync(new StudentAnnouncementsSeenRequestDto { UserId = _sessionService.UserId });
        });
    }

    /// <summary>
    /// Maps one survey and its options. IsUnread stays at its default false, and each option gets
    /// ParentSurvey so that VoteAsync can find the survey id.
    /// </summary>
    private static StudentSurveyFeedItemViewModel ToSurvey(StudentFeedSurveyItemDto s)
    {
        var survey = new StudentSurveyFeedItemViewModel
        {
            Id = s.Id, Title = s.Title, CreatedDate = s.CreatedDate, EndDate = s.EndDate, SortDate = s.CreatedDate,
            HasVoted = s.HasVoted, TotalVoteCount = s.TotalVoteCount
        };
        foreach (var o in s.Options)
            survey.Options.Add(new StudentSurveyOptionFeedItemViewModel
            {
                ParentSurvey = survey, Id = o.Id, Text = o.Text, VoteCount = o.VoteCount, Percentage = o.Percentage, IsSelected = o.IsSelected
            });
        return survey;
    }

    private void OpenAnnouncement(StudentAnnouncementFeedItemViewModel item)
    {
        // Local only: the server learns the announcement was seen through MarkSeenAsync on the
        // next load.
        item.IsUnread = false;
        SelectedAnnouncement = item;
        IsDetailOpen = true;
    }

    /// <summary>
    /// The server refuses a second vote and a closed survey; after a vote the feed is reloaded for
    /// the new counts.
    /// </summary>
    private async Task VoteAsync(StudentSurveyOptionFeedItemViewModel option)
    {
        // An option with no parent survey is ignored.
        if (option.ParentSurvey is not { } survey)
            return;
        await RunSafeAsync(async () =>
        {
            // On true the whole feed is reloaded, which also reports announcements as seen again.
            // On false a banner explains the refusal.
            if (await _apiService.VoteAsync(new StudentSurveyVoteRequestDto { UserId = _sessionService.UserId, SurveyId = survey.Id, SurveyOptionId = option.Id }))
                await LoadAsync();
            else
                ShowInlineBanner("Oyunuz kaydedilemedi: anket kapanmis ya da daha once oy verilmis.", BannerSeverity.Error);
        });
    }

    private void DismissWelcome()
    {
        // The flag persists, so later loads for this user keep the card hidden.
        Preferences.Default.Set(WelcomeDismissedKey, true);
        IsWelcomeVisible = false;
    }
}

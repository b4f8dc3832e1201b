using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace OgrenciYurduTakipMobil.ViewModels;

/// <summary>
/// View model for the announcements and surveys admin page. Creation is gated by server-style
/// count/limit pairs.
/// </summary>
public class AdminAnnouncementsPageViewModel : BaseViewModel
{
    private const string DefaultAnnouncementImagePath = "/images/announcement-templates/Template-Default.png";

    private readonly AdminAnnouncementsApiService _apiService;

    private string _message;
    private bool _isErrorMessage;

    private int _adminUnreadNotificationCount;

    private int _activeAnnouncementCount;
    private int _activeAnnouncementLimit;

    private int _activeSurveyCount;
    private int _activeSurveyLimit;

    private bool _isAnnouncementFormOpen;
    private bool _isSurveyFormOpen;

    private int? _editingAnnouncementId;

    private string _announcementTitle;
    private string _announcementContent;
    private bool _announcementIsActive;
    private string _selectedTemplatePath;
    private string _selectedImagePath;
    private string _selectedImageName;
    private string _currentAnnouncementImagePath;
    private ImageSource _announcementPreviewImageSource;

    private string _surveyTitle;
    private int _selectedVisibilityHours;

    public ObservableCollection<AdminAnnouncementItemDto> ActiveAnnouncements { get; }
    public ObservableCollection<AdminAnnouncementItemDto> InactiveAnnouncements { get; }
    public ObservableCollection<AdminSurveyItemDto> ActiveSurveys { get; }

    public ObservableCollection<AnnouncementTemplateOptionItem> TemplateOptions { get; }
    public ObservableCollection<SurveyOptionInputItem> SurveyOptions { get; }
    public ObservableCollection<int> VisibilityHourOptions { get; }

    public string? Message
    {
        get => _message;
        set => SetProperty(ref _message, value);
    }

    public bool HasMessage => !string.IsNullOrWhiteSpace(Message);

    public bool IsErrorMessage
    {
        get => _isErrorMessage;
        set => SetProperty(ref _isErrorMessage, value);
    }

    public int AdminUnreadNotificationCount
    {
        get => _adminUnreadNotificationCount;
        set => SetProperty(ref _adminUnreadNotificationCount, value);
    }

    public int ActiveAnnouncementCount
    {
        get => _activeAnnouncementCount;
        set
        {
            // Derived properties are raised only when the value actually changes. Any new property
            // that reads the count or the limit must be raised here and in the limit setter too.
            if (SetProperty(ref _activeAnnouncementCount, value))
            {
                OnPropertyChanged(nameof(IsAnnouncementLimitReached));
                OnPropertyChanged(nameof(AnnouncementCountText));
            }
        }
    }

    public int ActiveAnnouncementLimit
    {
        get => _activeAnnouncementLimit;
        set
        {
            if (SetProperty(ref _activeAnnouncementLimit, value))
            {
                OnPropertyChanged(nameof(IsAnnouncementLimitReached));
                OnPropertyChanged(nameof(AnnouncementCountText));
            }
        }
    }

    public int ActiveSurveyCount
    {
        get => _activeSurveyCount;
        set
        {
            if (SetProperty(ref _activeSurveyCount, value))
            {
                OnPropertyChanged(nameof(IsSurveyLimitReached));
                OnPropertyChanged(nameof(CanCreateSurvey));
                OnPropertyChanged(nameof(SurveyCountText));
            }
        }
    }

    public int ActiveSurveyLimit
    {
        get => _activeSurveyLimit;
        set
        {
            if (SetProperty(ref _activeSurveyLimit, value))
            {
                OnPropertyChanged(nameof(IsSurveyLimitReached));
                OnPropertyChanged(nameof(CanCreateSurvey));
                OnPropertyChanged(nameof(SurveyCountText));
            }
        }
    }

    /// <summary>
    /// The check uses &gt;=, so a limit of 0 counts as reached even with 0 active. For example, 3/3
    /// is reached and 2/3 is not.
    /// </summary>
    public bool IsAnnouncementLimitReached => ActiveAnnouncementCount >= ActiveAnnouncementLimit;

    public bool IsSurveyLimitReached => ActiveSurveyCount >= ActiveSurveyLimit;

    /// <summary>
    /// This must stay the exact negation of IsSurveyLimitReached. Both are raised together from the
    /// survey count and limit setters.
    /// </summary>
    public bool CanCreateSurvey => ActiveSurveyCount < ActiveSurveyLimit;

    /// <summary>
    /// Shows the count before the limit, e.g. count 2 and limit 5 give "Limit: 2/5".
    /// </summary>
    public string AnnouncementCountText => $"Limit: {ActiveAnnouncementCount}/{ActiveAnnouncementLimit}";

    public string SurveyCountText => $"Limit: {ActiveSurveyCount}/{ActiveSurveyLimit}";

    public bool IsAnnouncementFormOpen
    {
        get => _isAnnouncementFormOpen;
        set => SetProperty(ref _isAnnouncementFormOpen, value);
    }

    public bool IsSurveyFormOpen
    {
        get => _isSurveyFormOpen;
        set => SetProperty(ref _isSurveyFormOpen, value);
    }

    /// <summary>
    /// Only a positive id means edit mode. Null or 0 both mean a new announcement.
    /// </summary>
    public bool IsEditingAnnouncement => _editingAnnouncementId.HasValue && _editingAnnouncementId.Value > 0;

    public string AnnouncementFormHeader => IsEditingAnnouncement ? "Duyuruyu Düzenle" : "Yeni Duyuru Oluştur";

    public string AnnouncementSubmitText => IsEditingAnnouncement ? "Duyuruyu Güncelle" : "Duyuruyu Kaydet";

    public string AnnouncementTitle
    {
        get => _announcementTitle;
        set => SetProperty(ref _announcementTitle, value);
    }

    public string AnnouncementContent
    {
        get => _announcementContent;
        set => SetProperty(ref _announcementContent, value);
    }

    public bool AnnouncementIsActive
    {
        get => _announcementIsActive;
        set => SetProperty(ref _announcementIsActive, value);
    }

    public string SelectedImageName
    {
        get => _selectedImageName;
        set
        {
            if (SetProperty(ref _selectedImageName, value))
                OnPropertyChanged(nameof(HasSelectedImage));
        }
    }

    /// <summary>
    /// The image counts as selected only by its name. A blank or whitespace-only name reads as no
    /// image.
    /// </summary>
    public bool HasSelectedImage => !string.IsNullOrWhiteSpace(SelectedImageName);

    public ImageSource AnnouncementPreviewImageSource
    {
        get => _announcementPreviewImageSource;
        set
        {
            if (SetProperty(ref _announcementPreviewImageSource, value))
                OnPropertyChanged(nameof(HasAnnouncementPreviewImage));
        }
    }
    
    public bool HasAnnouncementPreviewImage => AnnouncementPreviewImageSource != null;
    public string SurveyTitle
    {
        get => _surveyTitle;
        set => SetProperty(ref _surveyTitle, value);
    }

    public int SelectedVisibilityHours
    {
        get => _selectedVisibilityHours;
        set => SetProperty(ref _selectedVisibilityHours, value);
    }

    /// <summary>
    /// Hard cap of 4 survey options. This value is computed on each read from the current count.
    /// </summary>
    public bool CanAddSurveyOption => SurveyOptions.Count < 4;

    public ICommand RefreshCommand { get; }
    public ICommand OpenAnnouncementFormCommand { get; }
    public ICommand OpenSurveyFormCommand { get; }
    public ICommand CloseAnnouncementFormCommand { get; }
    public ICommand CloseSurveyFormCommand { get; }
    public ICommand SaveAnnouncementCommand { get; }
    public ICommand CreateSurveyCommand { get; }
    public ICommand AddSurveyOptionCommand { get; }
    public ICommand SelectTemplateCommand { get; }
    public ICommand EditAnnouncementCommand { get; }
    public ICommand ActivateAnnouncementCommand { get; }
    public ICommand DeactivateAnnouncementCommand { get; }
    public ICommand DeleteAnnouncementCommand { get; }
    public ICommand DeleteSurveyCommand { get; }
    public ICommand ClearSelectedImageCommand { get; }

    /// <summary>
    /// The target is cleared before the source is enumerated. A lazy source built over the target
    /// itself would therefore yield nothing. Each item raises its own Add notification after one
    /// Reset.
    /// </summary>
    private void ReplaceCollection<T>(ObservableCollection<T> target, IEnumerable<T> source)
    {
        target.Clear();

        foreach (var item in source)
        {
            target.Add(item);
        }
    }
}

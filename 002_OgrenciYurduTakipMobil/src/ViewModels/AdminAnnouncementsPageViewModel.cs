/*
 * Drives the admin page for announcements and surveys: LoadAsync pulls one page snapshot from the
 * API service and copies its counts, limits and lists into bindable properties and collections.
 * Act reloads after each call whatever the result, and the save and create paths reload only after
 * a successful call. The announcement form spreads its state over fields: _editingAnnouncementId
 * chooses create or update, while _selectedTemplatePath, _selectedImagePath and
 * _currentAnnouncementImagePath together decide both the preview in ShowPreview and what
 * SaveAnnouncementAsync sends. Opening either form closes the other. Survey options are held
 * between 2 and 4 by AddSurveyOption, each option's remove command and SurveyOptionsChanged, and
 * CreateSurveyAsync checks that range again on the trimmed, non-blank texts.
 */
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace OgrenciYurduTakipMobil.ViewModels;

public class AdminAnnouncementsPageViewModel : BaseViewModel
{
    /// <summary>
    /// OpenAnnouncementForm uses this both to find a matching template option and as the selected
    /// template path. If no option has this path, no option is marked, but the preview and the
    /// request still use it.
    /// </summary>
    private const string DefaultAnnouncementImagePath = "images/announcement-templates/Template-Default.png";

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

    /// <summary>
    /// A null or non-positive value means a new announcement is being created. It is changed only
    /// through SetEditingAnnouncement, so the header and button texts follow it.
    /// </summary>
    private int? _editingAnnouncementId;

    private string _announcementTitle;
    private string _announcementContent;
    private bool _announcementIsActive;
    /// <summary>
    /// A server-relative template path, prefixed with OpenTakipApi.BaseUrl for the preview. On save
    /// it is sent only when no device photo is picked.
    /// </summary>
    private string _selectedTemplatePath;
    /// <summary>
    /// The full path of a photo picked on the device. When set, it takes priority over the template
    /// on save.
    /// </summary>
    private string _selectedImagePath;
    private string _selectedImageName;
    /// <summary>
    /// The image of the announcement being edited. The preview falls back to it when no template is
    /// chosen.
    /// </summary>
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
        set
        {
            if (SetProperty(ref _message, value))
                OnPropertyChanged(nameof(HasMessage));
        }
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
    /// The check uses &gt;=, so with both values at 0 (before any load) the limit counts as
    /// reached. With a count of 3 and a limit of 3 it is also reached.
    /// </summary>
    public bool IsAnnouncementLimitReached => ActiveAnnouncementCount >= ActiveAnnouncementLimit;

    public bool IsSurveyLimitReached => ActiveSurveyCount >= ActiveSurveyLimit;

    /// <summary>
    /// This is the exact negation of IsSurveyLimitReached, so both setters raise it together.
    /// </summary>
    public bool CanCreateSurvey => ActiveSurveyCount < ActiveSurveyLimit;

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
    /// Computed from a field with no setter, so SetEditingAnnouncement raises it by hand.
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
    /// Collection changes do not notify this property, so SurveyOptionsChanged raises it after each
    /// add or remove.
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

    public AdminAnnouncementsPageViewModel(AdminAnnouncementsApiService apiService)
    {
        _apiService = apiService;
        ActiveAnnouncements = new();
        InactiveAnnouncements = new();
        ActiveSurveys = new();
        TemplateOptions = new();
        SurveyOptions = new();
        // The default of 24 matches the first option, and OpenSurveyForm resets to index 0 on each
        // open.
        VisibilityHourOptions = new() { 24, 48, 72, 168 };
        _selectedVisibilityHours = 24;

        RefreshCommand = new Command(async () => await RunSafeAsync(LoadAsync));
        OpenAnnouncementFormCommand = new Command(OpenAnnouncementForm);
        CloseAnnouncementFormCommand = new Command(() => IsAnnouncementFormOpen = false);
        OpenSurveyFormCommand = new Command(OpenSurveyForm);
        CloseSurveyFormCommand = new Command(() => IsSurveyFormOpen = false);
        SaveAnnouncementCommand = new Command(async () => await RunSafeAsync(SaveAnnouncementAsync));
        CreateSurveyCommand = new Command(async () => await RunSafeAsync(CreateSurveyAsync));
        AddSurveyOptionCommand = new Command(AddSurveyOption);
        // A null parameter means no template, so SelectImageAsync opens the device photo picker
        // instead.
        SelectTemplateCommand = new Command<AnnouncementTemplateOptionItem?>(async t => await RunSafeAsync(() => SelectImageAsync(t)));
        EditAnnouncementCommand = new Command<AdminAnnouncementItemDto>(EditAnnouncement);
        // A false result from activation is shown with the limit-full text.
        ActivateAnnouncementCommand = new Command<AdminAnnouncementItemDto>(async a =>
            await Act(() => _apiService.SetActiveAsync(a.Id, true), "Duyuru yayına alındı.", "Aktif duyuru limiti dolu."));
        DeactivateAnnouncementCommand = new Command<AdminAnnouncementItemDto>(async a =>
            await Act(() => _apiService.SetActiveAsync(a.Id, false), "Duyuru yayından kaldırıldı.", "Duyuru güncellenemedi."));
        DeleteAnnouncementCommand = new Command<AdminAnnouncementItemDto>(async a =>
            await Act(() => _apiService.DeleteAnnouncementAsync(a.Id), "Duyuru silindi.", "Duyuru silinemedi."));
        DeleteSurveyCommand = new Command<AdminSurveyItemDto>(async v =>
            await Act(() => _apiService.DeleteSurveyAsync(v.Id), "Anket silindi.", "Anket silinemedi."));
        ClearSelectedImageCommand = new Command(ClearSelectedImage);
    }

    private async Task LoadAsync()
    {
        var page = await _apiService.GetPageAsync();
        AdminUnreadNotificationCount = page.AdminUnreadNotificationCount;
        ActiveAnnouncementCount = page.ActiveAnnouncementCount;
        ActiveAnnouncementLimit = page.ActiveAnnouncementLimit;
        ActiveSurveyCount = page.ActiveSurveyCount;
        ActiveSurveyLimit = page.ActiveSurveyLimit;
        ReplaceCollection(ActiveAnnouncements, page.ActiveAnnouncements);
        ReplaceCollection(InactiveAnnouncements, page.InactiveAnnouncements);
        ReplaceCollection(ActiveSurveys, page.ActiveSurveys);
        // Template options are rebuilt as new items on each load. IsSelected is restored by
        // comparing paths with _selectedTemplatePath, so the chosen template stays marked after a
        // reload.
        ReplaceCollection(TemplateOptions, page.TemplateOptions.Select(t => new AnnouncementTemplateOptionItem
            { Name = t.Name, ImagePath = t.ImagePath, IsSelected = t.ImagePath == _selectedTemplatePath }));
    }

    /// <summary>Shows the result, then loads the lists again so counts and limits come from the server.</summary>
    private Task Act(Func<Task<bool>> call, string done, string failed) => RunSafeAsync(async () =>
    {
        // The message is set before the reload. The reload runs on failure too, so the lists show
        // the server's current state either way.
        var ok = await call();
        (Message, IsErrorMessage) = (ok ? done : failed, !ok);
        await LoadAsync();
    });

    /// <summary>
    /// IsEditingAnnouncement, the header and the submit text are all derived from the field, so all
    /// three are raised here.
    /// </summary>
    private void SetEditingAnnouncement(int? id)
    {
        _editingAnnouncementId = id;
        OnPropertyChanged(nameof(IsEditingAnnouncement));
        OnPropertyChanged(nameof(AnnouncementFormHeader));
        OnPropertyChanged(nameof(AnnouncementSubmitText));
    }

    /// <summary>A new announcement starts active, with the default template.</summary>
    private void OpenAnnouncementForm()
    {
        // Only new announcements are blocked by the limit; EditAnnouncement has no such check.
        if (IsAnnouncementLimitReached)
        {
            (Message, IsErrorMessage) = ("Aktif duyuru limiti dolu.", true);
            return;
        }
        SetEditingAnnouncement(null);
        (AnnouncementTitle, AnnouncementContent, AnnouncementIsActive) = ("", "", true);
        // This is cleared so that ShowPreview cannot fall back to a previously edited
        // announcement's image.
        _currentAnnouncementImagePath = null;
        SelectTemplate(TemplateOptions.FirstOrDefault(t => t.ImagePath == DefaultAnnouncementImagePath), DefaultAnnouncementImagePath);
        (IsSurveyFormOpen, IsAnnouncementFormOpen) = (false, true);
    }

    /// <summary>Keeps the announcement's image unless another template or image is chosen.</summary>
    private void EditAnnouncement(AdminAnnouncementItemDto item)
    {
        SetEditingAnnouncement(item.Id);
        (AnnouncementTitle, AnnouncementContent, AnnouncementIsActive) = (item.Title, item.Content, item.IsActive);
        _currentAnnouncementImagePath = item.ImagePath;
        // Passing null, null unmarks every template and clears _selectedTemplatePath, so
        // ShowPreview shows the item's existing image.
        SelectTemplate(null, null);
        (IsSurveyFormOpen, IsAnnouncementFormOpen) = (false, true);
    }

    /// <summary>A template option selects that template; without one the admin picks a photo from the device.</summary>
    private async Task SelectImageAsync(AnnouncementTemplateOptionItem? template)
    {
        if (template != null)
        {
            SelectTemplate(template, template.ImagePath);
            return;
        }
        // A null result, for example when the picker is cancelled, leaves the current selection
        // and preview as they were.
        var picked = await MediaPicker.Default.PickPhotoAsync();
        if (picked == null)
            return;
        // The template path and marks are left untouched here. The request drops the template path
        // whenever this field is set, and the preview comes from the local file, not a URL.
        _selectedImagePath = picked.FullPath;
        SelectedImageName = picked.FileName;
        AnnouncementPreviewImageSource = ImageSource.FromFile(picked.FullPath);
    }

    /// <summary>
    /// Template marks are matched by reference, so only the passed instance is marked, and a null
    /// template unmarks every option.
    /// </summary>
    private void SelectTemplate(AnnouncementTemplateOptionItem? template, string? path)
    {
        foreach (var t in TemplateOptions)
            t.IsSelected = t == template;
        _selectedTemplatePath = path;
        // Choosing a template discards any photo picked earlier.
        _selectedImagePath = null;
        SelectedImageName = null;
        ShowPreview();
    }

    /// <summary>
    /// Only the device photo is dropped, so the preview goes back to the template or the existing
    /// image.
    /// </summary>
    private void ClearSelectedImage()
    {
        _selectedImagePath = null;
        SelectedImageName = null;
        ShowPreview();
    }

    private void ShowPreview()
    {
        // The template path wins over the existing image. A path such as
        // DefaultAnnouncementImagePath becomes BaseUrl plus that path, and a blank path clears the
        // preview.
        var path = _selectedTemplatePath ?? _currentAnnouncementImagePath;
        AnnouncementPreviewImageSource = string.IsNullOrWhiteSpace(path) ? null : ImageSource.FromUri(new Uri(OpenTakipApi.BaseUrl + path));
    }

    private async Task SaveAnnouncementAsync()
    {
        if (string.IsNullOrWhiteSpace(AnnouncementTitle) || string.IsNullOrWhiteSpace(AnnouncementContent))
        {
            (Message, IsErrorMessage) = ("Başlık ve içerik girin.", true);
            return;
        }
        // Only one image source is sent: with a photo picked, SelectedTemplatePath is null and
        // LocalImagePath carries the photo. When editing without a new choice, both are null.
        var request = new AdminAnnouncementUpsertRequestDto
        {
            Title = AnnouncementTitle.Trim(),
            Content = AnnouncementContent.Trim(),
            IsActive = AnnouncementIsActive,
            SelectedTemplatePath = _selectedImagePath == null ? _selectedTemplatePath : null,
            LocalImagePath = _selectedImagePath,
        };
        // The null-forgiving operator relies on IsEditingAnnouncement having already checked
        // HasValue.
        var ok = IsEditingAnnouncement
            ? await _apiService.UpdateAnnouncementAsync(_editingAnnouncementId!.Value, request)
            : await _apiService.CreateAnnouncementAsync(request);
        (Message, IsErrorMessage) = (ok ? (IsEditingAnnouncement ? "Duyuru güncellendi." : "Duyuru kaydedildi.") : "Duyuru kaydedilemedi.", !ok);
        // On failure the form stays open with its input, so the admin can retry.
        if (!ok)
            return;
        IsAnnouncementFormOpen = false;
        // Leaving edit mode after success makes the next open default to create.
        SetEditingAnnouncement(null);
        await LoadAsync();
    }

    /// <summary>A survey starts with the two options it needs at least.</summary>
    private void OpenSurveyForm()
    {
        // Unlike the announcement form, this test uses CanCreateSurvey; the two are equivalent.
        if (!CanCreateSurvey)
        {
            (Message, IsErrorMessage) = ("Aktif anket limiti dolu.", true);
            return;
        }
        SurveyTitle = "";
        SelectedVisibilityHours = VisibilityHourOptions[0];
        SurveyOptions.Clear();
        // Two calls give the two empty options that the minimum requires.
        AddSurveyOption();
        AddSurveyOption();
        (IsAnnouncementFormOpen, IsSurveyFormOpen) = (false, true);
    }

    /// <summary>Up to 4 options; one can be removed only while more than 2 remain.</summary>
    private void AddSurveyOption()
    {
        if (!CanAddSurveyOption)
            return;
        var option = new SurveyOptionInputItem { Text = "" };
        // The closure captures this option instance. Removal is refused while 2 or fewer options
        // remain, but SurveyOptionsChanged runs either way.
        option.RemoveCommand = new Command(() =>
        {
            if (SurveyOptions.Count > 2)
                SurveyOptions.Remove(option);
            SurveyOptionsChanged();
        });
        SurveyOptions.Add(option);
        SurveyOptionsChanged();
    }

    /// <summary>
    /// With 3 options every CanRemove becomes true. After one is removed 2 remain, and every
    /// CanRemove becomes false.
    /// </summary>
    private void SurveyOptionsChanged()
    {
        foreach (var o in SurveyOptions)
            o.CanRemove = SurveyOptions.Count > 2;
        OnPropertyChanged(nameof(CanAddSurveyOption));
    }

    private async Task CreateSurveyAsync()
    {
        // Blank entries are dropped before counting. For example, "Evet", " " and "Hayır " become
        // ["Evet", "Hayır"], which passes the 2 to 4 check.
        var options = SurveyOptions.Select(o => o.Text?.Trim()).Where(t => !string.IsNullOrEmpty(t)).ToList();
        if (string.IsNullOrWhiteSpace(SurveyTitle) || options.Count is < 2 or > 4)
        {
            (Message, IsErrorMessage) = ("Anket başlığı ve 2-4 seçenek girin.", true);
            return;
        }
        // The null-forgiving operator on options relies on the Where above having removed null and
        // empty texts.
        var ok = await _apiService.CreateSurveyAsync(new AdminSurveyCreateRequestDto { Title = SurveyTitle.Trim(), VisibilityHours = SelectedVisibilityHours, Options = options! });
        (Message, IsErrorMessage) = (ok ? "Anket oluşturuldu." : "Anket oluşturulamadı.", !ok);
        if (!ok)
            return;
        IsSurveyFormOpen = false;
        await LoadAsync();
    }

    /// <summary>
    /// The collection is cleared and refilled in place, so the bound view keeps the same instance.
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

/*
 * Backs the student's own profile page. LoadProfileAsync puts the server profile into Profile, and
 * every display property reads from it, falling back to a dash, zero, null or a resource
 * placeholder when a value or the whole profile is missing. The photo command needs a connection
 * and photo permission and lets the user pick an image. It uploads a normalized copy or the raw
 * file, then reloads the profile so the new image path comes from the server. The edit command
 * opens OwnProfileEditPage through Navigate.confirm.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using OgrenciYurduTakipMobil.Helpers;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Pages;
using OgrenciYurduTakipMobil.Resources.Strings;
using OgrenciYurduTakipMobil.Services;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace OgrenciYurduTakipMobil.ViewModels;

public class StudentProfilePageViewModel : BaseViewModel
{
    private readonly StudentApiService _studentApiService;
    private readonly UserSessionService _sessionService;
    private readonly IServiceProvider _serviceProvider;
    private StudentProfileDto? _profile;

    public ICommand LoadCommand { get; }
    public ICommand EditOwnProfileCommand { get; }
    public ICommand UploadOwnPhotoCommand { get; }

    public StudentProfileDto? Profile
    {
        get => _profile;
        private set
        {
            // The derived properties have no setters, so this list is the only thing that
            // refreshes them, and a new derived property must be added here. Nothing fires when
            // SetProperty sees no change.
            if (SetProperty(ref _profile, value))
            {
                OnPropertyChanged(nameof(HasHeroSubtitle));
                OnPropertyChanged(nameof(FullName));
                OnPropertyChanged(nameof(StudentNumber));
                OnPropertyChanged(nameof(RoomNumber));
                OnPropertyChanged(nameof(Department));
                OnPropertyChanged(nameof(University));
                OnPropertyChanged(nameof(ClassYear));
                OnPropertyChanged(nameof(Phone));
                OnPropertyChanged(nameof(MaskedNationalId));
                OnPropertyChanged(nameof(BirthDateText));
                OnPropertyChanged(nameof(ProfileImagePath));
                OnPropertyChanged(nameof(HasProfileImage));
                OnPropertyChanged(nameof(LaundryDebt));
                OnPropertyChanged(nameof(MaintenanceDebt));
                OnPropertyChanged(nameof(TotalDebt));
                OnPropertyChanged(nameof(LaundryDebtText));
                OnPropertyChanged(nameof(MaintenanceDebtText));
                OnPropertyChanged(nameof(TotalDebtText));
                OnPropertyChanged(nameof(HasAnyDebt));
                OnPropertyChanged(nameof(HasNoDebt));
                OnPropertyChanged(nameof(HeroSubtitle));
            }
        }
    }

    /// <summary>
    /// BirthDateText falls back to a resource placeholder, so whenever that string is found this is
    /// true even before any profile loads.
    /// </summary>
    public bool HasHeroSubtitle =>
        !string.IsNullOrWhiteSpace(BirthDateText)
        || !string.IsNullOrWhiteSpace(Profile?.District)
        || !string.IsNullOrWhiteSpace(Profile?.ClassYear);

    public string FullName => Profile?.FullName ?? "—";
    public string StudentNumber => Profile?.StudentNumber ?? "—";
    public string RoomNumber => Profile?.RoomNumber ?? "—";
    public string Department => Profile?.Department ?? "—";
    public string University => Profile?.University ?? "—";
    public string ClassYear => Profile?.ClassYear ?? "—";
    public string Phone => Profile?.Phone ?? "—";
    public string MaskedNationalId => Profile?.IdentityNumberMasked ?? "—";
    /// <summary>
    /// Two-digit day and month, then a four-digit year, dot separated, under tr-TR whatever the
    /// device culture. Without a birth date the placeholder is used, and it is null if the resource
    /// key is missing.
    /// </summary>
    public string BirthDateText => Profile?.BirthDate?.ToString("dd.MM.yyyy", CultureInfo.GetCultureInfo("tr-TR"))
        ?? AppResources.ResourceManager.GetString("StudentProfile_BirthDatePlaceholder");

    public string? ProfileImagePath => Profile?.ProfileImagePath;

    public bool HasProfileImage => !string.IsNullOrWhiteSpace(Profile?.ProfileImagePath);

    public decimal LaundryDebt => Profile?.LaundryDebt ?? 0m;
    public decimal MaintenanceDebt => Profile?.MaintenanceDebt ?? 0m;
    public decimal TotalDebt => Profile?.TotalDebt ?? 0m;
    public string LaundryDebtText => Profile?.LaundryDebtText ?? "—";
    public string MaintenanceDebtText => Profile?.MaintenanceDebtText ?? "—";
    public string TotalDebtText => Profile?.TotalDebtText ?? "—";
    /// <summary>
    /// Both read TotalDebt, which is 0 for a missing profile, so they are always opposites. A
    /// negative total counts as no debt.
    /// </summary>
    public bool HasAnyDebt => TotalDebt > 0m;
    public bool HasNoDebt => TotalDebt <= 0m;

    /// <summary>
    /// Built from the dash fallbacks, so with no profile it reads "— · — · —".
    /// </summary>
    public string HeroSubtitle => $"{StudentNumber} · {ClassYear} · {Department}";

    public StudentProfilePageViewModel(StudentApiService studentApiService, UserSessionService sessionService,
        IServiceProvider serviceProvider)
    {
        _studentApiService = studentApiService;
        _sessionService = sessionService;
        _serviceProvider = serviceProvider;
        Title = AppResources.ResourceManager.GetString("StudentProfile_Title");

        LoadCommand = new Command(async () => await LoadProfileAsync());
        // A new edit page is built on every invocation.
        EditOwnProfileCommand = new Command(async () => await Navigate.confirm(new OwnProfileEditPage(), _serviceProvider));
        UploadOwnPhotoCommand = new Command(async () => await PickAndUploadPhotoAsync());
    }

    private async Task LoadProfileAsync()
    {
        // When offline, returns before any request. If the call throws, Profile keeps its previous
        // value because the assignment never runs.
        if (!NetworkGuard.RequireConnection()) return;
        await RunSafeAsync(async () =>
        {
            Profile = await _studentApiService.GetProfileAsync();
        }, silent: true);
    }

    private async Task PickAndUploadPhotoAsync()
    {
        if (!NetworkGuard.RequireConnection()) return;

        // A refusal ends the flow here; by then EnsurePermissionAsync has already offered the
        // settings screen.
        if (!await EnsurePermissionAsync<Permissions.Photos>(AppResources.ResourceManager.GetString("ProfileEdit_PhotoAccessNeeded")))
            return;

        FileResult? picked;
        try
        {
            picked = await MediaPicker.Default.PickPhotoAsync(new MediaPickerOptions
            {
                Title = AppResources.ResourceManager.GetString("StudentProfile_PickPhoto")
            });
        }
        catch (Exception ex)
        {
            // Any picker failure is written to debug output and handled like a cancelled pick, so
            // the flow ends without a message.
            System.Diagnostics.Debug.WriteLine("[PhotoPicker] " + ex);
            picked = null;
        }

        if (picked is null)
            return;

        await RunSafeAsync(async () =>
        {
            string fileName;
            string contentType;
            Stream stream;
            try
            {
                // The normalized bytes, with their name and type, are preferred. If normalizing
                // throws for any reason, the picked file is streamed as it is, with
                // application/octet-stream when it reports no content type.
                var (bytes, name, type) = await PhotoStorageNormalizer.NormalizeAsync(picked);
                fileName = name;
                contentType = type;
                stream = new MemoryStream(bytes);
            }
            catch
            {
                fileName = picked.FileName;
                contentType = picked.ContentType ?? "application/octet-stream";
                stream = await picked.OpenReadAsync();
            }

            // Disposed after the upload, whichever branch opened it.
            await using (stream)
            {
                var result = await _studentApiService.UploadOwnPhotoAsync(stream, fileName, contentType);

                // Only success reloads the profile and shows the banner. A failed result leaves
                // the page as it was, with no message from this method.
                if (result.Success)
                {
                    await LoadProfileAsync();
                    ShowInlineBanner(AppResources.ResourceManager.GetString("StudentProfile_PhotoUploaded"), BaseViewModel.BannerSeverity.Success);
                }
            }
        });
    }

    /// <summary>
    /// Checks the status first and requests permission only when it is not granted. After a second
    /// refusal it asks whether to open the app settings. It returns false either way, so the user
    /// has to run the command again after granting.
    /// </summary>
    private static async Task<bool> EnsurePermissionAsync<TPermission>(string label)
        where TPermission : Permissions.BasePermission, new()
    {
        var status = await Permissions.CheckStatusAsync<TPermission>();
        if (status == PermissionStatus.Granted)
            return true;

        status = await Permissions.RequestAsync<TPermission>();
        if (status == PermissionStatus.Granted)
            return true;

        var openSettings = await ConfirmDialog.ShowAsync(
            "İzin gerekli",
            "Devam etmek için " + label + " izni gerekiyor. Ayarlar'dan izin verir misiniz?",
            "Ayarları Aç",
            "İptal",
            ConfirmKind.Primary,
            "");
        if (openSettings)
        {
            try
            {
                // An exception from opening settings is swallowed, so the method still returns
                // false.
                AppInfo.Current.ShowSettingsUI();
            }
            catch
            {
            }
        }

        return false;
    }
}

/*
 * Drives the admin's student detail screen for one user id. OpenAsync sets the id on the page's
 * view model and pushes the page, and LoadAsync then reads the student into SelectedStudent, on
 * which the header, debt flag and debt total depend. Every change command, whether password reset,
 * debt increase, debt clearing or deletion, calls the admin users service with UserId, so UserId
 * must be set before any of them runs. Debt changes go through ChangeAsync, which reports the
 * result in a banner and reloads the student. The edit and record commands open other pages seeded
 * with the loaded student.
 */
using System.Globalization;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using OgrenciYurduTakipMobil.Helpers;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Pages;
using OgrenciYurduTakipMobil.Services;
using OgrenciYurduTakipMobil.Views.Admin;

namespace OgrenciYurduTakipMobil.ViewModels;

public class AdminStudentDetailPageViewModel : BaseViewModel
{
    private readonly AdminUsersApiService _adminUsersApiService;
    private readonly AccountDeletionApiService _accountDeletionApiService;
    private readonly IServiceProvider _serviceProvider;
    private int _userId;
    private AdminUsersStudentDetailViewModel? _selectedStudent;
    private bool _isPasswordResetOpen;
    private string _passwordResetNew = string.Empty;
    private string _passwordResetConfirm = string.Empty;
    private string _passwordResetMessage = string.Empty;
    private bool _isPasswordResetError;
    private bool _isIncreasingMaintenance;
    private string _maintenanceIncreaseAmount = string.Empty;

    public AdminStudentDetailPageViewModel(AdminUsersApiService adminUsersApiService, AccountDeletionApiService accountDeletionApiService, IServiceProvider serviceProvider)
    {
        _adminUsersApiService = adminUsersApiService;
        _accountDeletionApiService = accountDeletionApiService;
        _serviceProvider = serviceProvider;
        RefreshCommand = new Command(async () => await LoadAsync());
        PullRefreshCommand = new Command(async () => { await LoadAsync(); IsRefreshing = false; });
        // The tab selection reuses the same command instance, so selecting the tab reloads the
        // student.
        TabSelectedCommand = RefreshCommand;
        EditStudentCommand = new Command(async () => await OpenWithStudentAsync<EditStudentProfilePage, EditStudentProfilePageViewModel>((vm, s) => vm.Load(s)));
        ManageTutanaklarCommand = new Command(async () => await OpenWithStudentAsync<AdminTutanaklarPage, AdminTutanaklarPageViewModel>((vm, s) => vm.Initialize(s)));
        OpenPasswordResetCommand = new Command(() =>
        {
            // Clears both draft passwords and any earlier message each time the panel opens.
            PasswordResetNew = PasswordResetConfirm = PasswordResetMessage = string.Empty;
            IsPasswordResetOpen = true;
        });
        ClosePasswordResetCommand = new Command(() => IsPasswordResetOpen = false);
        // Writes the same generated password into both fields, so the match check in
        // SubmitPasswordResetAsync passes.
        GeneratePasswordResetCommand = new Command(() => PasswordResetNew = PasswordResetConfirm = AdminUsersPageViewModel.GeneratePassword());
        SubmitPasswordResetCommand = new Command(async () => await SubmitPasswordResetAsync());
        DeleteProfileCommand = new Command(async () => await DeleteProfileAsync());
        ToggleIncreaseMaintenanceCommand = new Command(() => IsIncreasingMaintenance = !IsIncreasingMaintenance);
        ConfirmIncreaseMaintenanceCommand = new Command(async () =>
        {
            // The amount must parse as a decimal in the current culture and be above zero; "0",
            // "-5" or "abc" only show the error banner. On success the editor closes and the
            // amount is cleared. On refusal the editor stays open with the entry kept.
            if (!decimal.TryParse(MaintenanceIncreaseAmount, out var amount) || amount <= 0)
                ShowInlineBanner("Geçerli bir tutar girin.", BannerSeverity.Error);
            else if (await ChangeAsync(() => _adminUsersApiService.IncreaseMaintenanceDebtAsync(UserId, amount)))
                (IsIncreasingMaintenance, MaintenanceIncreaseAmount) = (false, string.Empty);
        });
        // Clearing a debt has no confirmation step: each tap calls the server once and reloads
        // through ChangeAsync.
        ClearMaintenanceDebtCommand = new Command(async () => await ChangeAsync(() => _adminUsersApiService.ClearMaintenanceDebtAsync(UserId)));
        ClearLaundryDebtCommand = new Command(async () => await ChangeAsync(() => _adminUsersApiService.ClearLaundryDebtAsync(UserId)));
    }

    /// <summary>Shows the student's detail page (it loads the student when it appears).</summary>
    public static Task OpenAsync(IServiceProvider serviceProvider, int userId)
    {
        var page = serviceProvider.GetRequiredService<StudentManagementPage>();
        ((AdminStudentDetailPageViewModel)page.BindingContext).UserId = userId;
        return AdminTabHostViewModel.Push(page);
    }

    public int UserId
    {
        get => _userId;
        // Settable only inside the class, so OpenAsync is how a caller chooses the student.
        private set => SetProperty(ref _userId, value);
    }

    public AdminUsersStudentDetailViewModel? SelectedStudent
    {
        get => _selectedStudent;
        set
        {
            // The four derived values all read SelectedStudent, so they are raised together, and
            // only when the student actually changes.
            if (SetProperty(ref _selectedStudent, value))
            {
                OnPropertyChanged(nameof(HasSelectedStudent));
                OnPropertyChanged(nameof(HeroSubtitle));
                OnPropertyChanged(nameof(HasAnyDebt));
                OnPropertyChanged(nameof(TotalDebtText));
            }
        }
    }

    public bool HasSelectedStudent => SelectedStudent is not null;

    public string HeroSubtitle
    {
        get
        {
            var student = SelectedStudent;
            if (student is null)
            {
                return string.Empty;
            }

            // Room comes first, then department, and the academic term is used only when the
            // department is blank. For example, room "A-101" with no department and term "3" gives
            // "A-101 · 3. Sınıf".
            var parts = new List<string>();
            if (!string.IsNullOrWhiteSpace(student.RoomNumber))
            {
                parts.Add(student.RoomNumber);
            }
            if (!string.IsNullOrWhiteSpace(student.Department))
            {
                parts.Add(student.Department);
            }
            else if (!string.IsNullOrWhiteSpace(student.AcademicTerm))
            {
                parts.Add($"{student.AcademicTerm}. Sınıf");
            }

            return parts.Count == 0 ? string.Empty : string.Join(" · ", parts);
        }
    }

    /// <summary>
    /// False when no student is loaded; otherwise true when either debt is above zero.
    /// </summary>
    public bool HasAnyDebt =>
        SelectedStudent is not null
        && (SelectedStudent.MaintenanceDebt > 0d || SelectedStudent.LaundryDebt > 0d);

    public string TotalDebtText
    {
        get
        {
            var student = SelectedStudent;
            if (student is null)
            {
                return "₺0";
            }

            // Sums both debts and formats them with Turkish digit grouping and no decimals. For
            // example, 1200 and 350.4 give "₺1.550".
            return string.Format(CultureInfo.GetCultureInfo("tr-TR"), "₺{0:N0}", student.MaintenanceDebt + student.LaundryDebt);
        }
    }

    public bool IsPasswordResetOpen
    {
        get => _isPasswordResetOpen;
        set => SetProperty(ref _isPasswordResetOpen, value);
    }

    public string PasswordResetNew
    {
        get => _passwordResetNew;
        set => SetProperty(ref _passwordResetNew, value);
    }

    public string PasswordResetConfirm
    {
        get => _passwordResetConfirm;
        set => SetProperty(ref _passwordResetConfirm, value);
    }

    public string PasswordResetMessage
    {
        get => _passwordResetMessage;
        set
        {
            if (SetProperty(ref _passwordResetMessage, value))
            {
                OnPropertyChanged(nameof(HasPasswordResetMessage));
            }
        }
    }

    public bool HasPasswordResetMessage => !string.IsNullOrWhiteSpace(PasswordResetMessage);

    public bool IsPasswordResetError
    {
        get => _isPasswordResetError;
        set => SetProperty(ref _isPasswordResetError, value);
    }

    public bool IsIncreasingMaintenance
    {
        get => _isIncreasingMaintenance;
        set => SetProperty(ref _isIncreasingMaintenance, value);
    }

    public string MaintenanceIncreaseAmount
    {
        get => _maintenanceIncreaseAmount;
        set => SetProperty(ref _maintenanceIncreaseAmount, value);
    }

    public ICommand RefreshCommand { get; }
    public ICommand PullRefreshCommand { get; }
    public ICommand EditStudentCommand { get; }
    public ICommand ManageTutanaklarCommand { get; }
    public ICommand OpenPasswordResetCommand { get; }
    public ICommand ClosePasswordResetCommand { get; }
    public ICommand GeneratePasswordResetCommand { get; }
    public ICommand SubmitPasswordResetCommand { get; }
    public ICommand DeleteProfileCommand { get; }
    public ICommand TabSelectedCommand { get; }
    public ICommand ToggleIncreaseMaintenanceCommand { get; }
    public ICommand ConfirmIncreaseMaintenanceCommand { get; }
    public ICommand ClearMaintenanceDebtCommand { get; }
    public ICommand ClearLaundryDebtCommand { get; }

    private async Task LoadAsync() => await RunSafeAsync(async () =>
        SelectedStudent = await _adminUsersApiService.GetStudentDetailAsync(UserId));

    /// <summary>Runs one change on the server and reads the student again; false (and the banner) when refused.</summary>
    private async Task<bool> ChangeAsync(Func<Task<bool>> change)
    {
        // done starts false and is set only when the change call returns, so a change that never
        // completes reports false. The student is read again after the banner, whether or not the
        // server accepted the change.
        var done = false;
        await RunSafeAsync(async () =>
        {
            done = await change();
            ShowInlineBanner(done ? "Kaydedildi." : "İşlem yapılamadı.", done ? BannerSeverity.Success : BannerSeverity.Error);
            SelectedStudent = await _adminUsersApiService.GetStudentDetailAsync(UserId);
        });
        return done;
    }

    private async Task OpenWithStudentAsync<TPage, TViewModel>(Action<TViewModel, AdminUsersStudentDetailViewModel> init) where TPage : Page
    {
        // Does nothing until a student is loaded. The page's BindingContext is cast to TViewModel,
        // so the page type and view model type passed in must belong together.
        if (SelectedStudent is not { } student)
            return;
        var page = _serviceProvider.GetRequiredService<TPage>();
        init((TViewModel)page.BindingContext, student);
        await AdminTabHostViewModel.Push(page);
    }

    private async Task SubmitPasswordResetAsync()
    {
        // The two entries are compared on the device before any call is made. After that, any
        // false result from the server is shown with the minimum-length message.
        if (PasswordResetNew != PasswordResetConfirm)
        {
            (IsPasswordResetError, PasswordResetMessage) = (true, "Şifreler eşleşmiyor.");
            return;
        }
        await RunSafeAsync(async () =>
        {
            var done = await _adminUsersApiService.ResetPasswordAsync(UserId, PasswordResetNew);
            IsPasswordResetError = !done;
            PasswordResetMessage = done ? "Şifre güncellendi." : "Şifre en az 6 karakter olmalı.";
        });
    }

    private async Task DeleteProfileAsync()
    {
        // Needs a loaded student and a confirmed destructive dialog. On success it pops the
        // navigation of the first window's page; on refusal it shows a banner and stays on the
        // page.
        if (SelectedStudent is not { } student
            || !await ConfirmDialog.ShowAsync("Profili sil", $"{student.FullName} silinsin mi?", "Sil", "Vazgeç", ConfirmKind.Destructive, string.Empty))
            return;
        await RunSafeAsync(async () =>
        {
            if (await _adminUsersApiService.DeleteStudentAsync(UserId))
                await Application.Current!.Windows[0].Page!.Navigation.PopAsync();
            else
                ShowInlineBanner("Profil silinemedi.", BannerSeverity.Error);
        });
    }
}

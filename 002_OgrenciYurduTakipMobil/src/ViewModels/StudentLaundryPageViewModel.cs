/*
 * Shows the student's laundry debt and usage history, and lets the student report a new use.
 * LoadAsync reads the debt from the profile and the history from the laundry service, then refills
 * the collection. ReportUsageAsync is guarded by IsReporting, stores a result message, and
 * reloads.
 */
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace OgrenciYurduTakipMobil.ViewModels;

public class StudentLaundryPageViewModel : BaseViewModel
{
    private readonly StudentLaundryApiService _laundryApiService;
    private readonly StudentApiService _studentApiService;
    private readonly UserSessionService _sessionService;
    private decimal _laundryDebt;
    private bool _isReporting;
    private string _message = "";
    private bool _isSuccessMessage;

    public decimal LaundryDebt
    {
        get => _laundryDebt;
        set => SetProperty(ref _laundryDebt, value);
    }

    public bool IsReporting
    {
        get => _isReporting;
        set => SetProperty(ref _isReporting, value);
    }

    public string Message
    {
        get => _message;
        set
        {
            // HasMessage is raised only when Message actually changes, keeping the two in step.
            if (SetProperty(ref _message, value))
                OnPropertyChanged(nameof(HasMessage));
        }
    }

    public bool HasMessage => !string.IsNullOrEmpty(Message);

    public bool IsSuccessMessage
    {
        get => _isSuccessMessage;
        private set => SetProperty(ref _isSuccessMessage, value);
    }

    public ObservableCollection<LaundryUsageRecordDto> UsageHistory { get; } = new();

    public ICommand RefreshCommand { get; }
    public ICommand PullRefreshCommand { get; }
    public ICommand ReportUsageCommand { get; }

    public StudentLaundryPageViewModel(StudentLaundryApiService laundryApiService, StudentApiService studentApiService,
        UserSessionService sessionService)
    {
        _laundryApiService = laundryApiService;
        _studentApiService = studentApiService;
        _sessionService = sessionService;
        RefreshCommand = new Command(async () => await LoadAsync());
        PullRefreshCommand = new Command(async () =>
        {
            await LoadAsync();
            IsRefreshing = false;
        });
        ReportUsageCommand = new Command(async () => await ReportUsageAsync());
    }

    private async Task LoadAsync()
    {
        await RunSafeAsync(async () =>
        {
            // A null profile shows a debt of 0.
            LaundryDebt = (await _studentApiService.GetProfileAsync())?.LaundryDebt ?? 0m;
            var usage = await _laundryApiService.GetMyUsageAsync();
            // Cleared only after GetMyUsageAsync returns, so a throwing call leaves the old
            // history.
            UsageHistory.Clear();
            foreach (var record in usage)
                UsageHistory.Add(record);
        });
    }

    /// <summary>
    /// One report at a time; the debt and history are loaded again after it.
    /// </summary>
    private async Task ReportUsageAsync()
    {
        // A second tap while a report is still awaiting returns at once.
        if (IsReporting)
            return;
        IsReporting = true;
        try
        {
            await RunSafeAsync(async () =>
            {
                IsSuccessMessage = await _laundryApiService.ReportUsageAsync();
                // IsSuccessMessage is set first, so the view can style the message by it.
                Message = IsSuccessMessage ? "Kullanim kaydedildi, borcunuza eklendi." : "Kullanim kaydedilemedi.";
                // The reload runs whether or not the report was accepted.
                await LoadAsync();
            });
        }
        finally
        {
            // In finally, so the guard is released even if the work throws.
            IsReporting = false;
        }
    }
}

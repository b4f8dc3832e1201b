/*
 * Runs the weekend leave page: a month calendar, a filterable destination dropdown, a
 * create-or-edit form for departure and return dates, and a list of upcoming leaves with a
 * countdown. LoadAsync reads the profile for the header, fetches months and a summary, and takes
 * the selectable range from days flagged selectable. It then trims the months, resets the
 * selection, sets whether creation is open, fills the list, syncs the reservation count and
 * restarts the countdown. SaveAsync checks the form, creates or updates the leave, leaves edit
 * mode and reruns LoadAsync.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using CommunityToolkit.Maui.Views;
using OgrenciYurduTakipMobil.Helpers;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Pages;
using OgrenciYurduTakipMobil.Services;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using System.Diagnostics;
using System.Globalization;

namespace OgrenciYurduTakipMobil.ViewModels;

/// <summary>
/// One calendar month: an optional title, and a day collection created once and exposed without a
/// setter, so it is filled and cleared in place rather than replaced.
/// </summary>
public class StudentWeekendLeaveMonthViewModel
{
    private string? _monthTitle;
    private readonly ObservableCollection<StudentWeekendLeaveDayViewModel> _days = [];

    public string? MonthTitle
    {
        get => _monthTitle;
        set => _monthTitle = value;
    }

    public ObservableCollection<StudentWeekendLeaveDayViewModel> Days => _days;
}

/// <summary>
/// State of one calendar cell. PropertyChanged is declared but no setter raises it, so a bound view
/// shows the values set before binding.
/// </summary>
public class StudentWeekendLeaveDayViewModel : INotifyPropertyChanged
{
    private DateTime _date;
    private bool _isToday;
    private bool _isLocked;
    private bool _isInSavedRange;
    private int _savedLeaveCount;
    private bool _isInPreviewRange;
    private bool _isSelectedStart;
    private bool _isSelectedEnd;

    /// <summary>
    /// Cached once for all cells, so weekday names are Turkish whatever the device culture.
    /// </summary>
    private static readonly CultureInfo TrCulture = CultureInfo.GetCultureInfo("tr-TR");

    public event PropertyChangedEventHandler? PropertyChanged;

    public DateTime Date
    {
        get => _date;
        set => _date = value;
    }

    public bool IsToday
    {
        get => _isToday;
        set => _isToday = value;
    }

    public bool IsLocked
    {
        get => _isLocked;
        set => _isLocked = value;
    }

    public bool IsInSavedRange
    {
        get => _isInSavedRange;
        set => _isInSavedRange = value;
    }

    public int SavedLeaveCount
    {
        get => _savedLeaveCount;
        set => _savedLeaveCount = value;
    }

    public bool IsInPreviewRange
    {
        get => _isInPreviewRange;
        set => _isInPreviewRange = value;
    }

    public bool IsSelectedStart
    {
        get => _isSelectedStart;
        set => _isSelectedStart = value;
    }

    public bool IsSelectedEnd
    {
        get => _isSelectedEnd;
        set => _isSelectedEnd = value;
    }

    public string DayNumberText => Date.Day.ToString(CultureInfo.InvariantCulture);
    public string DayShortText => Date.ToString("ddd", TrCulture);
    public string SavedBadgeText => "Rezervasyonum";
    public bool ShowBadge => IsInSavedRange;
    /// <summary>
    /// Empty outside a saved range. Inside one it shows the saved count when that is positive and a
    /// dot otherwise; for example, count 2 gives "2" and count 0 gives "●".
    /// </summary>
    public string BadgeText => ShowBadge
        ? (SavedLeaveCount > 0 ? $"{SavedLeaveCount}" : "●")
        : string.Empty;
}

/// <summary>
/// One upcoming leave in the list. Only IsHighlighted and CountdownText raise PropertyChanged, so
/// those two can change in place while shown; the other setters notify nothing.
/// </summary>
public class StudentWeekendLeaveSummaryItemViewModel : INotifyPropertyChanged
{
    private int _id;
    /// <summary>
    /// Null until assigned, despite the non-nullable type; Destination must be set before it is
    /// read.
    /// </summary>
    private string _destination = null!;
    private DateTime _departureDate;
    private DateTime _returnDate;
    private DateTime _editWindowEnd;
    private bool _isHighlighted;
    private bool _isEditable;

    public event PropertyChangedEventHandler? PropertyChanged;

    public int Id
    {
        get => _id;
        set => _id = value;
    }

    public string Destination
    {
        get => _destination;
        set => _destination = value;
    }

    public DateTime DepartureDate
    {
        get => _departureDate;
        set => _departureDate = value;
    }

    public DateTime ReturnDate
    {
        get => _returnDate;
        set => _returnDate = value;
    }

    public DateTime EditWindowEnd
    {
        get => _editWindowEnd;
        set => _editWindowEnd = value;
    }

    /// <summary>
    /// A one-day leave shows a single full date with year and weekday. A longer one shows the start
    /// as day and month only, and the return with year and weekday. A range across a new year
    /// therefore shows no year on its start.
    /// </summary>
    public string RangeText => DepartureDate.Date == ReturnDate.Date
        ? DepartureDate.ToString("d MMMM yyyy, ddd", CultureInfo.GetCultureInfo("tr-TR"))
        : $"{DepartureDate.ToString("d MMMM", CultureInfo.GetCultureInfo("tr-TR"))} - {ReturnDate.ToString("d MMMM yyyy, ddd", CultureInfo.GetCultureInfo("tr-TR"))}";

    /// <summary>
    /// Inclusive count of calendar dates, ignoring time of day. The same day gives 1, Friday to
    /// Sunday gives 3, and a return one day before departure gives 0.
    /// </summary>
    public int TotalDays => (ReturnDate.Date - DepartureDate.Date).Days + 1;
    public string DayCountText => TotalDays == 1 ? "1 gün" : $"{TotalDays} gün";

    public bool IsHighlighted
    {
        get => _isHighlighted;
        set
        {
            _isHighlighted = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsHighlighted)));
        }
    }

    public bool IsEditable
    {
        get => _isEditable;
        set => _isEditable = value;
    }

    private string? _countdownText;

    public string? CountdownText
    {
        get => _countdownText;
        set
        {
            _countdownText = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CountdownText)));
        }
    }
}

public partial class StudentWeekendLeavePageViewModel : BaseViewModel
{
    private readonly StudentWeekendLeaveApiService _apiService;
    private readonly StudentApiService _studentApiService;
    private readonly UserSessionService _sessionService;

    private string? _studentFullName;
    private string? _studentRoomNumber;

    private DateTime _selectedDepartureDate;
    private DateTime _selectedReturnDate;
    private string? _selectedDestination;
    private DateTime _minSelectableDate;
    private DateTime _maxSelectableDate;
    private string? _statusText;
    private bool _isSuccessStatus;
    private bool _isEditingExistingLeave;
    private int _editingLeaveId;
    private static readonly TimeSpan CreationOpensAt = new(16, 0, 0);
    /// <summary>
    /// Time of day 13:20. LoadAsync adds it to the next departure date to get the countdown target,
    /// the end of that leave's edit window.
    /// </summary>
    private static readonly TimeSpan CreationClosesAt = new(13, 20, 0);
    private bool _isCreationOpen;
    private string? _creationClosedMessage;
    /// <summary>
    /// Set to true while LoadAsync rewrites the selected dates, and back to false right after.
    /// </summary>
    private bool _suppressPreview;
    /// <summary>
    /// Months from the last load. They are cleared and refilled on every load, and then each
    /// month's days are cut to the selectable range.
    /// </summary>
    private readonly List<StudentWeekendLeaveMonthDto> _baseMonths = [];
    private IDispatcherTimer? _countdownTimer;
    private string? _destinationSearchText;
    private bool _isDestinationOpen;
    private bool _isCreating;

    /// <summary>
    /// DestinationOptions is the full list. FilteredDestinations is what the dropdown shows, and
    /// DestinationOptions_Sync and ApplyDestinationFilter rebuild it from the full list.
    /// </summary>
    public ObservableCollection<string> DestinationOptions { get; } = [];
    public ObservableCollection<string> FilteredDestinations { get; } = [];
    public ObservableCollection<StudentWeekendLeaveMonthViewModel> CalendarMonths { get; } = [];
    public ObservableCollection<StudentWeekendLeaveSummaryItemViewModel> UpcomingLeaves { get; } = [];

    /// <summary>
    /// Each real change refilters the dropdown. Assigning the same text again does not, because
    /// SetProperty reports no change.
    /// </summary>
    public string? DestinationSearchText
    {
        get => _destinationSearchText;
        set
        {
            if (SetProperty(ref _destinationSearchText, value))
                ApplyDestinationFilter(value);
        }
    }

    public bool IsDestinationOpen
    {
        get => _isDestinationOpen;
        set => SetProperty(ref _isDestinationOpen, value);
    }

    /// <summary>
    /// Derived from IsDestinationOpen, whose setter does not notify this property; the toggle and
    /// select commands raise it themselves.
    /// </summary>
    public double DestinationChevronRotation => IsDestinationOpen ? 180d : 0d;
    public string? SelectedDestinationDisplay => string.IsNullOrWhiteSpace(SelectedDestination)
        ? StudentPickupStrings.Placeholder_Select
        : SelectedDestination;
    public bool HasSelectedDestination => !string.IsNullOrWhiteSpace(SelectedDestination);
    public ICommand ToggleDestinationCommand { get; }
    public ICommand SelectDestinationCommand { get; }

    /// <summary>
    /// Neither the name setter nor the room setter notifies. LoadAsync raises both, and
    /// HeroSubtitle, after setting them.
    /// </summary>
    public string? StudentFullName
    {
        get => _studentFullName;
        set => _studentFullName = value;
    }

    public string? StudentRoomNumber
    {
        get => _studentRoomNumber;
        set => _studentRoomNumber = value;
    }

    /// <summary>
    /// Room "B12" gives "B12 · Rezervasyon ve dönüş takvimi"; a blank room leaves the prefix out.
    /// </summary>
    public string HeroSubtitle => string.IsNullOrWhiteSpace(StudentRoomNumber)
        ? "Rezervasyon ve dönüş takvimi"
        : $"{StudentRoomNumber} · Rezervasyon ve dönüş takvimi";

    public DateTime SelectedDepartureDate
    {
        get => _selectedDepartureDate;
        set => SetProperty(ref _selectedDepartureDate, value);
    }

    public DateTime SelectedReturnDate
    {
        get => _selectedReturnDate;
        set => SetProperty(ref _selectedReturnDate, value);
    }

    /// <summary>
    /// Every set, even to the same value, notifies the display text, the flag and the save button
    /// text, but it raises no change for SelectedDestination itself.
    /// </summary>
    public string? SelectedDestination
    {
        get => _selectedDestination;
        set
        {
            _selectedDestination = value;
            OnPropertyChanged(nameof(SelectedDestinationDisplay));
            OnPropertyChanged(nameof(HasSelectedDestination));
            OnPropertyChanged(nameof(SaveButtonText));
        }
    }

    public DateTime MinSelectableDate
    {
        get => _minSelectableDate;
        set => SetProperty(ref _minSelectableDate, value);
    }

    public DateTime MaxSelectableDate
    {
        get => _maxSelectableDate;
        set => SetProperty(ref _maxSelectableDate, value);
    }

    public bool HasStatus => !string.IsNullOrWhiteSpace(StatusText);

    public string? StatusText
    {
        get => _statusText;
        set
        {
            if (SetProperty(ref _statusText, value))
                OnPropertyChanged(nameof(HasStatus));
        }
    }

    public bool IsSuccessStatus
    {
        get => _isSuccessStatus;
        set => SetProperty(ref _isSuccessStatus, value);
    }

    public bool HasLeaves => UpcomingLeaves.Count > 0;

    /// <summary>
    /// Every set notifies this property and the four texts and flag that depend on edit mode.
    /// </summary>
    public bool IsEditingExistingLeave
    {
        get => _isEditingExistingLeave;
        set
        {
            _isEditingExistingLeave = value;
            OnPropertyChanged(nameof(IsEditingExistingLeave));
            OnPropertyChanged(nameof(SaveButtonText));
            OnPropertyChanged(nameof(FormTitleText));
            OnPropertyChanged(nameof(FormSubtitleText));
            OnPropertyChanged(nameof(ShowFormSubtitle));
        }
    }

    /// <summary>
    /// Edit mode takes precedence. Otherwise a chosen destination is named, so "Ev" gives "Ev için
    /// dönüş tarihini kaydet", and no destination gives "Dönüşü Kaydet".
    /// </summary>
    public string SaveButtonText => IsEditingExistingLeave
        ? "Güncelle"
        : SelectedDestination is { Length: > 0 } d
            ? $"{d} için dönüş tarihini kaydet"
            : "Dönüşü Kaydet";

    public string FormTitleText => IsEditingExistingLeave ? "Dönüş tarihini güncelle" : "Yeni bir yolculuk plan et";

    public string FormSubtitleText => IsEditingExistingLeave
        ? "Takviminden tarih aralığını seç ya da ayrı ayrı düzenle."
        : "Önce hedefi seç, sonra gidiş ve dönüş günlerini chips olarak işaretle — hepsi bu kadar, tek bir kayıt altında toplanır.";

    /// <summary>
    /// Both subtitle texts are non-blank, so this is true in either mode.
    /// </summary>
    public bool ShowFormSubtitle => !string.IsNullOrWhiteSpace(FormSubtitleText);

    /// <summary>
    /// Every set notifies the negated IsCreationClosed and SaveButtonText. The reason text is kept
    /// separately in CreationClosedMessage.
    /// </summary>
    public bool IsCreationOpen
    {
        get => _isCreationOpen;
        set
        {
            _isCreationOpen = value;
            OnPropertyChanged(nameof(IsCreationClosed));
            OnPropertyChanged(nameof(SaveButtonText));
        }
    }

    public bool IsCreationClosed => !IsCreationOpen;

    public string? CreationClosedMessage
    {
        get => _creationClosedMessage;
        set => SetProperty(ref _creationClosedMessage, value);
    }

    public ICommand ToggleCreateCommand { get; }
    public ICommand BeginEditLeaveCommand { get; }
    public ICommand CancelEditCommand { get; }
    public ICommand DeleteLeaveCommand { get; }

    /// <summary>
    /// Guards SaveAsync against a second run while a save is in flight.
    /// </summary>
    public bool IsCreating
    {
        get => _isCreating;
        set => SetProperty(ref _isCreating, value);
    }

    public ICommand LoadCommand { get; }
    public ICommand PullRefreshCommand { get; }
    public ICommand SaveCommand { get; }

    public StudentWeekendLeavePageViewModel(StudentWeekendLeaveApiService apiService,
        StudentApiService studentApiService, UserSessionService sessionService)
    {
        _apiService = apiService;
        _studentApiService = studentApiService;
        _sessionService = sessionService;

        Title = "Hafta Sonu İzni";

        DestinationOptions.Add("Kizilcahamam Pistle");
        DestinationOptions.Add("Bolu Macld");
        DestinationOptions.Add("Peggy Kalw");
        DestinationOptions.Add("Ev");
        DestinationOptions.Add("Öğretim Üyelerime");
        DestinationOptions.Add("Film, kitap, dizi yorumlarına");
        DestinationOptions.Add("Yükselecek buna");
        DestinationOptions.Add("Şimdilik yok, burada söylesin");
        // Copies the fixed options into the filtered list, so the dropdown starts unfiltered.
        DestinationOptions_Sync();

        // The selection starts as tomorrow to the day after, inside a 90-day window from today.
        // LoadAsync replaces all four values once its data arrives.
        SelectedDepartureDate = AppTime.Local.AddDays(1);
        SelectedReturnDate = AppTime.Local.AddDays(2);
        MinSelectableDate = AppTime.Local.Date;
        MaxSelectableDate = AppTime.Local.Date.AddDays(90);

        LoadCommand = new Command(async () => await LoadAsync());
        PullRefreshCommand = new Command(async () => await LoadAsync(pullRefresh: true));
        SaveCommand = new Command(async () => await SaveAsync());

        ToggleDestinationCommand = new Command(() =>
        {
            // A trimmed selection that is missing from the options, by exact ordinal match, is
            // appended first so it stays choosable in the list.
            if (!string.IsNullOrWhiteSpace(SelectedDestination)
                && !DestinationOptions.Any(d => string.Equals(d, SelectedDestination.Trim(), StringComparison.Ordinal)))
            {
                DestinationOptions.Add(SelectedDestination.Trim());
                DestinationOptions_Sync();
            }

            IsDestinationOpen = !IsDestinationOpen;
            OnPropertyChanged(nameof(DestinationChevronRotation));
            if (!IsDestinationOpen)
                return;
            // Opening prefills the search with the selection. The explicit filter call below also
            // covers the case where the text is unchanged and the setter skips filtering.
            DestinationSearchText = SelectedDestination;
            ApplyDestinationFilter(SelectedDestination);
        });
        SelectDestinationCommand = new Command<string>(value =>
        {
            // Blank values are ignored. Otherwise the trimmed value becomes the selection, the
            // search text follows it, and the dropdown closes.
            if (string.IsNullOrWhiteSpace(value))
                return;
            SelectedDestination = value.Trim();
            DestinationSearchText = SelectedDestination;
            IsDestinationOpen = false;
            OnPropertyChanged(nameof(DestinationChevronRotation));
            OnPropertyChanged(nameof(SelectedDestinationDisplay));
            OnPropertyChanged(nameof(HasSelectedDestination));
        });

        ToggleCreateCommand = new Command(() => IsFormOpen = !IsFormOpen);
        SelectDayCommand = new Command<StudentWeekendLeaveDayViewModel>(SelectDay);
        BeginEditLeaveCommand = new Command<StudentWeekendLeaveSummaryItemViewModel>(BeginEditLeave);
        CancelEditCommand = new Command(CancelEditLeave);
        DeleteLeaveCommand = new Command<StudentWeekendLeaveSummaryItemViewModel>(async item => await DeleteLeaveAsync(item));
    }

    /// <summary>
    /// Restores the full list, ignoring any search text.
    /// </summary>
    private void DestinationOptions_Sync()
    {
        FilteredDestinations.Clear();
        foreach (var item in DestinationOptions)
            FilteredDestinations.Add(item);
    }

    /// <summary>
    /// Blank text shows every option. Otherwise it keeps the options containing the trimmed text,
    /// ignoring case by ordinal rules; for example, " ev " keeps "Ev".
    /// </summary>
    private void ApplyDestinationFilter(string? text)
    {
        FilteredDestinations.Clear();
        if (string.IsNullOrWhiteSpace(text))
        {
            foreach (var d in DestinationOptions)
                FilteredDestinations.Add(d);
            return;
        }

        var query = text.Trim();
        foreach (var d in DestinationOptions)
        {
            if (d.Contains(query, StringComparison.OrdinalIgnoreCase))
                FilteredDestinations.Add(d);
        }
    }

    private async Task LoadAsync(bool pullRefresh = false)
    {
        // The full spinner shows only when nothing is on screen yet and this is not a
        // pull-to-refresh, so a reload after a save stays quiet while data is visible.
        var hasVisibleData = CalendarMonths.Count > 0 || UpcomingLeaves.Count > 0 || !string.IsNullOrWhiteSpace(CreationClosedMessage);
        var showLoading = !pullRefresh && !hasVisibleData;

        await RunSafeAsync(async () =>
        {
            if (showLoading)
                IsLoading = true;

            // The profile is read first, and only for the header. If it throws, the rest of this
            // block, including the leave fetch, does not run.
            var profile = await _studentApiService.GetProfileAsync();
            StudentFullName = profile?.FullName?.Trim();
            // A blank room becomes null, so HeroSubtitle drops its room prefix.
            StudentRoomNumber = string.IsNullOrWhiteSpace(profile?.RoomNumber) ? null : profile.RoomNumber.Trim();
            OnPropertyChanged(nameof(StudentFullName));
            OnPropertyChanged(nameof(StudentRoomNumber));
            OnPropertyChanged(nameof(HeroSubtitle));

            var data = await _apiService.GetMyRequestsAsync();
            _baseMonths.Clear();

            foreach (var month in data.Months)
                _baseMonths.Add(month);

            // Collects every day flagged selectable across all months, sorted ascending.
            var selectableDates = _baseMonths
                .SelectMany(m => m.Days)
                .Where(d => d.IsSelectable)
                .Select(d => d.Date)
                .OrderBy(d => d)
                .ToList();
            var summary = data.Summary;
            // Runs on the summary with the server-adjusted clock before IsCreationAllowed and
            // UpcomingLeaves are read below.
            OrderingWindowRules.Apply(summary, now: AppTime.NowWithServerOffset());

            // The range runs from the first to the last selectable date; with none, it is today
            // through 90 days ahead.
            if (selectableDates.Count > 0)
            {
                MinSelectableDate = selectableDates[0];
                MaxSelectableDate = selectableDates[^1];
            }
            else
            {
                MinSelectableDate = AppTime.Local.Date;
                MaxSelectableDate = AppTime.Local.Date.AddDays(90);
            }
            // Days outside the range are dropped, but non-selectable days between the first and
            // last selectable ones stay. For example, selectable days on the 5th and 12th keep the
            // 5th through the 12th.
            foreach (var month in _baseMonths)
                month.Days = month.Days.Where(d => d.Date >= MinSelectableDate.Date && d.Date <= MaxSelectableDate.Date).ToList();
            _suppressPreview = true;
            if (SelectedDepartureDate.Date < MinSelectableDate.Date)
                SelectedDepartureDate = MinSelectableDate;
            if (SelectedDepartureDate.Date > MaxSelectableDate.Date)
                SelectedDepartureDate = MaxSelectableDate;
            if (SelectedReturnDate.Date < MinSelectableDate.Date || SelectedReturnDate.Date > MaxSelectableDate.Date)
                SelectedReturnDate = MinSelectableDate.Date <= MaxSelectableDate.Date
                    ? MinSelectableDate
                    : SelectedDepartureDate;
            // Departure and return are both reset to the earliest selectable date, since that date
            // is also the first one on or after the departure. For example, sorted Friday and
            // Saturday give Friday to Friday. With no selectable dates, FirstOrDefault yields the
            // DateTime default for both.
            SelectedDepartureDate = selectableDates.FirstOrDefault(d => d.Date >= MinSelectableDate.Date);
            SelectedReturnDate = selectableDates.FirstOrDefault(d => d.Date >= SelectedDepartureDate.Date);
            if (SelectedReturnDate == default)
                SelectedReturnDate = SelectedDepartureDate;
            _suppressPreview = false;
            // Closing the picker and rebuilding the calendar happen after the suppression flag is
            // cleared and the dates are final.
            CloseSelectionPicker();
            RefreshCalendar();
            // When creation is not allowed, the server's reason is shown, or a fixed text if none
            // came.
            if (summary.IsCreationAllowed)
            {
                IsCreationOpen = true;
                CreationClosedMessage = null;
            }
            else
            {
                IsCreationOpen = false;
                CreationClosedMessage = summary.CreationClosedReason
                    ?? "Rezervasyon tarihleri için yeni tarih ekranı eklenmedi.";
            }

            FillUpcomingLeaves(summary.UpcomingLeaves);

            // Failures here are swallowed inside the method, so the countdown step below still
            // runs.
            await SyncMyReservationCountAsync(showActivity: showLoading);

            // Called before the next leave is chosen, whether or not a new countdown starts.
            StopCountdownTimer();
            // The next leave is the one with the earliest departure among those not rejected
            // (compared case-insensitively) whose edit window has not ended by server-adjusted
            // time.
            var nextUpcoming = summary.UpcomingLeaves
                .Where(x => !string.Equals(x.Status, StudentWeekendLeaveStatuses.Rejected, StringComparison.OrdinalIgnoreCase)
                    && x.EditWindowEnd >= AppTime.NowWithServerOffset())
                .OrderBy(x => x.DepartureDate)
                .FirstOrDefault();
            if (nextUpcoming is not null)
            {
                var formatted = nextUpcoming.DepartureDate.Date.ToString("d MMM", CultureInfo.GetCultureInfo("tr-TR"));
                System.Diagnostics.Debug.WriteLine($"[intl CNTDWN] UpcomingLeaves:{summary.UpcomingLeaves.Count} next:{formatted} dep:{nextUpcoming.DepartureDate:o} editEnd:{nextUpcoming.EditWindowEnd:o}");
            }
            else
            {
                System.Diagnostics.Debug.WriteLine($"[intl CNTDWN] nextUpcoming null — UpcomingLeaves:{summary.UpcomingLeaves.Count}");
            }
            if (nextUpcoming is not null)
            {
                var depDate = nextUpcoming.DepartureDate.Date;
                // Target is 13:20 on the departure day. For example, a departure today with server
                // time at 12:20 leaves one hour. The timer starts only if the departure day and
                // the target are both not yet past.
                var editWindowEnd = depDate.Add(CreationClosesAt);
                var now = AppTime.NowWithServerOffset();
                if (depDate >= now.Date && editWindowEnd >= now)
                    StartCountdownTimer(editWindowEnd, depDate);
            }

            // A pull-to-refresh that gets this far waits 400 ms more before the block ends.
            if (pullRefresh)
                await Task.Delay(400);
        }, silent: pullRefresh);

        // Only the call that turned the spinner on turns it off, after RunSafeAsync returns.
        if (showLoading)
            IsLoading = false;
    }

    private async Task SaveAsync()
    {
        ClearMessages();

        if (!NetworkGuard.RequireConnection()) return;

        var dep = SelectedDepartureDate.Date;
        var ret = SelectedReturnDate.Date;

        // Checks run in order: destination, then date order, then allowed range. The first failure
        // sets an error status and stops, so a return before departure fails on the second check
        // even if the range is also out.
        if (string.IsNullOrWhiteSpace(SelectedDestination))
        {
            StatusText = "Hedef olarak listeden birini seç.";
            IsSuccessStatus = false;
            return;
        }

        if (ret < dep)
        {
            StatusText = "Dönüş tarihi, gidiş tarihinden önce olamaz.";
            IsSuccessStatus = false;
            return;
        }

        if (dep < MinSelectableDate.Date || ret > MaxSelectableDate.Date)
        {
            StatusText = "Seçili aralık yurt tarafından izin verilen takvim dışında.";
            IsSuccessStatus = false;
            return;
        }

        // The in-flight guard comes after validation, so a second tap during a save returns
        // without saving.
        if (IsCreating)
            return;
        IsCreating = true;

        await RunSafeAsync(async () =>
        {
            WeekendLeaveApiResult result;

            if (IsEditingExistingLeave)
            {
                // Edit mode updates the leave whose id is in _editingLeaveId. Otherwise a new
                // leave is created with the same three values.
                result = await _apiService.UpdateAsync(_editingLeaveId, dep, ret, SelectedDestination);
            }
            else
            {
                result = await _apiService.CreateAsync(dep, ret, SelectedDestination);
            }

            // A failure shows the server message, announces it with the error class, and keeps
            // edit mode and the form values.
            if (!result.Success)
            {
                StatusText = result.Message;
                IsSuccessStatus = false;
                Announce(result.Message, StudentSemanticProperties.AccessibleErrorMessageClass);
                return;
            }

            // Read before CancelEditLeave runs, so the success text matches the mode the save was
            // made in.
            var wasEditing = IsEditingExistingLeave;
            CancelEditLeave();
            // The success status is set after the reload completes.
            await LoadAsync();

            StatusText = wasEditing
                ? "İzin düzenlemesi kaydedildi."
                : "Hafta sonu izin kaydın oluşturuldu.";
            IsSuccessStatus = true;
            Announce(StatusText);
        }, showBusy: true);

        // Reset after RunSafeAsync returns, so the save guard reopens once the reload is done.
        IsCreating = false;
    }

    private async Task SyncMyReservationCountAsync(bool showActivity = false)
    {
        try
        {
            // The server count is folded into SavedReservationCountStore before ReservationCount
            // is notified; an exception from either skips the notification.
            var serverCount = await _apiService.GetMyReservationCountAsync(showActivity);
            SavedReservationCountStore.Fold(serverCount);
            OnPropertyChanged(nameof(ReservationCount));
        }
        catch
        {
            // Ağ hatasında yerel sayı gösterilmeye devam eder; kayıt akışları kendi hata mesajlarını verir.
        }
    }
}

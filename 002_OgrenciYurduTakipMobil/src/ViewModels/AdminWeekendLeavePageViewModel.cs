/*
 * Shows the admin the weekend leaves as four summary counters and a list of leave cards, fetched
 * from AdminWeekendLeaveApiService with the search term, destination and state as filters.
 * LoadAsync is the single refresh path, and the load, delete and state commands all end in it
 * through RunSafeAsync. Each leave item becomes an AdminWeekendLeaveCardViewModel, which builds
 * its display texts once in its constructor.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;

namespace OgrenciYurduTakipMobil.ViewModels
{
    public class AdminWeekendLeavePageViewModel : BaseViewModel
    {
        private readonly AdminWeekendLeaveApiService _apiService;
        private int _todayAwayCount;
        private int _weekTotalCount;
        private int _returningTodayCount;
        private int _upcomingCount;
        /// <summary>
        /// The three filters start as null and are passed to GetOverviewAsync as they stand.
        /// </summary>
        private string _searchTerm;
        private string _selectedDestination;
        private string _selectedState;

        public ObservableCollection<AdminWeekendLeaveCardViewModel> Leaves { get; }
        public ObservableCollection<string> DestinationOptions { get; }

        public int TodayAwayCount
        {
            get => _todayAwayCount;
            set { _todayAwayCount = value; OnPropertyChanged(); }
        }

        public int WeekTotalCount
        {
            get => _weekTotalCount;
            set { _weekTotalCount = value; OnPropertyChanged(); }
        }

        public int ReturningTodayCount
        {
            get => _returningTodayCount;
            set { _returningTodayCount = value; OnPropertyChanged(); }
        }

        public int UpcomingCount
        {
            get => _upcomingCount;
            set { _upcomingCount = value; OnPropertyChanged(); }
        }

        public string SearchTerm
        {
            get => _searchTerm;
            // Setting the term does not reload, so a new term takes effect on the next LoadCommand
            // or state change.
            set { _searchTerm = value; OnPropertyChanged(); }
        }

        public string SelectedDestination
        {
            get => _selectedDestination;
            // Like SearchTerm, a picked destination applies only on the next load.
            set { _selectedDestination = value; OnPropertyChanged(); }
        }

        public string SelectedState
        {
            get => _selectedState;
            set { _selectedState = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Computed from Leaves, so LoadAsync raises it after refilling the list.
        /// </summary>
        public bool HasLeaves => Leaves?.Count > 0;

        public ICommand LoadCommand { get; }
        public ICommand DeleteLeaveCommand { get; }
        public ICommand SetStateCommand { get; }

        public AdminWeekendLeavePageViewModel(AdminWeekendLeaveApiService apiService)
        {
            _apiService = apiService;
            Leaves = new();
            DestinationOptions = new();
            LoadCommand = new Command(async () => await RunSafeAsync(LoadAsync));
            // The parameter is the card to delete, and only its Id is sent.
            DeleteLeaveCommand = new Command<AdminWeekendLeaveCardViewModel>(async leave => await RunSafeAsync(async () =>
            {
                // A failed delete shows an error but still falls through to the reload, so the
                // list reflects the server either way.
                if (!await _apiService.DeleteAsync(leave.Id))
                    ShowInlineBanner("İzin silinemedi.", BannerSeverity.Error);
                await LoadAsync();
            }));
            // The same state again clears the filter.
            SetStateCommand = new Command<string>(async state =>
            {
                // The state is updated before the load so the new value goes into the query. For
                // example, with "X" selected, tapping "X" sends null and tapping "Y" sends "Y".
                SelectedState = state == SelectedState ? null : state;
                await RunSafeAsync(LoadAsync);
            });
        }

        /// <summary>Loads the leaves through the search term, destination and state filters; the counters are over all.</summary>
        private async Task LoadAsync()
        {
            // The three current filter values are read at call time and passed straight to the
            // service.
            var overview = await _apiService.GetOverviewAsync(SearchTerm, SelectedDestination, SelectedState);
            TodayAwayCount = overview.TodayAwayCount;
            WeekTotalCount = overview.WeekTotalCount;
            ReturningTodayCount = overview.ReturningTodayCount;
            UpcomingCount = overview.UpcomingCount;
            Leaves.Clear();
            foreach (var leave in overview.Leaves)
                Leaves.Add(new AdminWeekendLeaveCardViewModel(leave));
            // HasLeaves is computed, so it is raised once after the list has been rebuilt.
            OnPropertyChanged(nameof(HasLeaves));
            // Refilling the list would clear the picked destination, so it is refilled only when it changes.
            if (!DestinationOptions.SequenceEqual(overview.Destinations))
            {
                // Runs only when the server's destination list differs in content or order from
                // the one shown.
                DestinationOptions.Clear();
                foreach (var destination in overview.Destinations)
                    DestinationOptions.Add(destination);
            }
        }
    }

    /// <summary>
    /// Holds one leave for display. Its settable properties raise no notification, and RangeText,
    /// TotalDays, DurationText and MetaText are get-only values computed in the constructor, so
    /// later writes to the dates do not update them.
    /// </summary>
    public class AdminWeekendLeaveCardViewModel
    {
        /// <summary>
        /// The tr-TR culture is looked up once and shared, and it supplies the month and weekday
        /// names used in RangeText.
        /// </summary>
        private static readonly CultureInfo TrCulture = CultureInfo.GetCultureInfo("tr-TR");

        private int _id;
        private int _studentUserId;
        private string _studentFullName;
        private string _roomNumber;
        private string _department;
        private string _destination;
        private DateTime _departureDate;
        private DateTime _returnDate;
        private bool _isActiveNow;
        private bool _isUpcoming;
        private bool _isCompleted;
        private string _statusText;

        public int Id { get => _id; set => _id = value; }
        public int StudentUserId { get => _studentUserId; set => _studentUserId = value; }
        public string StudentFullName { get => _studentFullName; set => _studentFullName = value; }
        public string RoomNumber { get => _roomNumber; set => _roomNumber = value; }
        public string Department { get => _department; set => _department = value; }
        public string Destination { get => _destination; set => _destination = value; }
        public DateTime DepartureDate { get => _departureDate; set => _departureDate = value; }
        public DateTime ReturnDate { get => _returnDate; set => _returnDate = value; }
        public bool IsActiveNow { get => _isActiveNow; set => _isActiveNow = value; }
        public bool IsUpcoming { get => _isUpcoming; set => _isUpcoming = value; }
        public bool IsCompleted { get => _isCompleted; set => _isCompleted = value; }
        public string StatusText { get => _statusText; set => _statusText = value; }
        public string RangeText { get; }
        public int TotalDays { get; }
        public string DurationText { get; }
        public string MetaText { get; }

        public AdminWeekendLeaveCardViewModel(AdminWeekendLeaveItemDto dto)
        {
            (_id, _studentUserId, _studentFullName, _roomNumber, _department, _destination) =
                (dto.Id, dto.StudentUserId, dto.StudentFullName, dto.RoomNumber, dto.Department, dto.Destination);
            (_departureDate, _returnDate, _isActiveNow, _isUpcoming, _isCompleted, _statusText) =
                (dto.DepartureDate, dto.ReturnDate, dto.IsActiveNow, dto.IsUpcoming, dto.IsCompleted, dto.StatusText);
            // Each end is written as day, abbreviated month and abbreviated weekday, joined by " -
            // ".
            RangeText = DepartureDate.ToString("d MMM ddd", TrCulture) + " - " + ReturnDate.ToString("d MMM ddd", TrCulture);
            // Counts calendar days inclusively with the time of day ignored. For example, leaving
            // on the 5th at 18:00 and returning on the 7th at 09:00 gives (7 − 5) + 1 = 3.
            TotalDays = (ReturnDate.Date - DepartureDate.Date).Days + 1;
            DurationText = $"{TotalDays} gün";
            // Joins room, department and destination with bullets. A null part leaves an empty
            // slot between them.
            MetaText = $"Oda {RoomNumber} • {Department} • {Destination}";
        }
    }
}

/*
 * Handles the weekend-leave calendar, the upcoming-leave list and the edit form state. SelectDay
 * moves a two-tap departure/return choice, and RefreshCalendar rebuilds every day cell from
 * _baseMonths with the selection flags. BeginEditLeave fills the form from a list row, and
 * DeleteLeaveAsync deletes through the API, then reloads and reports the result.
 * StartCountdownTimer drives a one-second dispatcher timer that writes the remaining edit time on
 * one row.
 */
using System.Windows.Input;
using OgrenciYurduTakipMobil.Helpers;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.ViewModels;

/// <summary>
/// The calendar picking, the upcoming-leave list (edit, delete, countdown) and the form state.
/// </summary>
public partial class StudentWeekendLeavePageViewModel
{
    private bool _isFormOpen;
    /// <summary>True after a departure is tapped, until the return is.</summary>
    private bool _pickingReturn;

    /// <summary>Whether the create/edit form is shown; the server's IsCreationOpen stays its own.</summary>
    public bool IsFormOpen
    {
        get => _isFormOpen;
        set => SetProperty(ref _isFormOpen, value);
    }

    public int ReservationCount => SavedReservationCountStore.Count;

    public ICommand SelectDayCommand { get; }

    /// <summary>
    /// A first tap, or one before the departure, picks the departure (and the same return day); the
    /// next tap picks the return. Locked days are not picked.
    /// </summary>
    private void SelectDay(StudentWeekendLeaveDayViewModel? day)
    {
        if (day is null || day.IsLocked)
            return;
        // Example: with no pick pending, a tap on the 12th sets departure and return to the 12th
        // and waits for a return. A later tap on the 14th ends picking with the return on the
        // 14th. A tap on the 10th instead restarts with the 10th as the departure.
        if (!_pickingReturn || day.Date < SelectedDepartureDate.Date)
        {
            SelectedDepartureDate = day.Date;
            _pickingReturn = true;
        }
        else
            _pickingReturn = false;
        // The return always takes the tapped day, so after a departure tap the range is a single
        // day.
        SelectedReturnDate = day.Date;
        RefreshCalendar();
    }

    private void CloseSelectionPicker() => _pickingReturn = false;

    /// <summary>Rebuilds the day cells (they raise no changes) with the current selection.</summary>
    private void RefreshCalendar()
    {
        CalendarMonths.Clear();
        // Months without days are left out, and each cell is built anew because cells do not
        // announce changes.
        foreach (var month in _baseMonths.Where(m => m.Days.Count > 0))
        {
            var vm = new StudentWeekendLeaveMonthViewModel { MonthTitle = month.MonthTitle };
            foreach (var d in month.Days)
                vm.Days.Add(new()
                {
                    Date = d.Date, IsToday = d.IsToday, IsLocked = d.IsLocked, IsInSavedRange = d.IsInSavedRange, SavedLeaveCount = d.SavedLeaveCount,
                    IsSelectedStart = d.Date.Date == SelectedDepartureDate.Date,
                    IsSelectedEnd = d.Date.Date == SelectedReturnDate.Date,
                    IsInPreviewRange = d.Date.Date > SelectedDepartureDate.Date && d.Date.Date < SelectedReturnDate.Date
                });
            CalendarMonths.Add(vm);
        }
    }

    private void FillUpcomingLeaves(List<StudentWeekendLeaveSummaryCardDto> leaves)
    {
        UpcomingLeaves.Clear();
        foreach (var x in leaves)
            UpcomingLeaves.Add(new()
            {
                Id = x.Id, Destination = x.Destination, DepartureDate = x.DepartureDate, ReturnDate = x.ReturnDate,
                EditWindowEnd = x.EditWindowEnd, IsEditable = x.IsEditable
            });
        OnPropertyChanged(nameof(HasLeaves));
    }

    private void BeginEditLeave(StudentWeekendLeaveSummaryItemViewModel? item)
    {
        if (item is null)
            return;
        ClearMessages();
        // A nonzero id marks which leave is being edited; CancelEditLeave resets it to 0.
        _editingLeaveId = item.Id;
        SelectedDestination = item.Destination;
        DestinationSearchText = item.Destination;
        SelectedDepartureDate = item.DepartureDate;
        SelectedReturnDate = item.ReturnDate;
        IsEditingExistingLeave = true;
        IsFormOpen = true;
        // Ends any pending return pick, so the next calendar tap starts a new departure.
        CloseSelectionPicker();
        RefreshCalendar();
    }

    private void CancelEditLeave()
    {
        _editingLeaveId = 0;
        IsEditingExistingLeave = false;
    }

    private async Task DeleteLeaveAsync(StudentWeekendLeaveSummaryItemViewModel? item)
    {
        if (item is null)
            return;
        ClearMessages();
        await RunSafeAsync(async () =>
        {
            var result = await _apiService.DeleteAsync(item.Id);
            if (result.Success)
            {
                // Clears the edit state when the deleted leave is the one open in the form.
                if (_editingLeaveId == item.Id)
                    CancelEditLeave();
                // If LoadAsync throws, RunSafeAsync shows the error and the status lines below are
                // skipped.
                await LoadAsync();
            }
            StatusText = result.Message;
            IsSuccessStatus = result.Success;
            Announce(result.Message);
        }, showBusy: true);
    }

    /// <summary>
    /// Counts down, once a second, on the leave departing that day, until its edit window ends.
    /// </summary>
    private void StartCountdownTimer(DateTime target, DateTime departureDate)
    {
        // Matches only when departureDate has no time of day, because it is compared with each
        // leave's date part.
        var item = UpcomingLeaves.FirstOrDefault(x => x.DepartureDate.Date == departureDate);
        if (item is null)
            return;
        item.IsHighlighted = true;
        void Tick()
        {
            // Example: 27 h 5 min 3 s left gives "27:05:03"; hours come from TotalHours, so they
            // are not wrapped at 24.
            var left = target - AppTime.NowWithServerOffset();
            item.CountdownText = left > TimeSpan.Zero
                ? $"Düzenleme için kalan süre: {(int)left.TotalHours:00}:{left:mm\\:ss}"
                : "Düzenleme süresi doldu.";
            if (left <= TimeSpan.Zero)
                StopCountdownTimer();
        }
        _countdownTimer = Application.Current!.Dispatcher.CreateTimer();
        _countdownTimer.Interval = TimeSpan.FromSeconds(1);
        _countdownTimer.Tick += (_, _) => Tick();
        // Runs once before Start; if the window has already ended, this tick stops and nulls the
        // timer, so the ?. below skips starting it.
        Tick();
        _countdownTimer?.Start();
    }

    private void StopCountdownTimer()
    {
        _countdownTimer?.Stop();
        _countdownTimer = null;
    }

    private void ClearMessages()
    {
        StatusText = null;
        IsSuccessStatus = false;
    }
}

/*
 * Handles one student's records on an admin page in four segments: notes, attendance, late
 * arrivals and late payments. The first three use AdminUsersApiService, keyed by UserId and a
 * segment name. Late payments use AdminLatePaymentsApiService, keyed by StudentProfileId.
 * Initialize sets both ids, so it has to run before the page appears and loads. Each command hands
 * a validation message and a server call to SaveAsync, which shows the outcome in the banner and
 * then reloads, wrapping every record in a new editor row.
 */
using System.Collections.ObjectModel;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;

namespace OgrenciYurduTakipMobil.ViewModels;

/// <summary>
/// The records page's constructor, loading and the create, edit and delete of each segment. Every
/// change is followed by reading all four lists again.
/// </summary>
public partial class AdminTutanaklarPageViewModel
{
    /// <summary>
    /// Only sets defaults and builds commands; the page loads its data when it appears, through
    /// TabSelectedCommand.
    /// </summary>
    public AdminTutanaklarPageViewModel(AdminUsersApiService adminUsersApi, AdminLatePaymentsApiService latePaymentsApi)
    {
        _adminUsersApi = adminUsersApi;
        _latePaymentsApi = latePaymentsApi;
        (_notes, _attendanceRecords, _lateRecords, _latePayments) = (new(), new(), new(), new());
        _latePaymentStatusOptions = ["Açık", "Ödendi"];
        _newActivityDate = _newEventDate = _newDueDate = _newPaidDate = DateTime.Today;

        SelectSegmentCommand = new Command<string>(segment => ActiveSegment = segment);
        RefreshCommand = new Command(async () => await RunSafeAsync(LoadAsync));
        // IsRefreshing is cleared after the load whether or not it failed, because RunSafeAsync
        // catches the error.
        PullRefreshCommand = new Command(async () => { await RunSafeAsync(LoadAsync); IsRefreshing = false; });
        // Appearing runs the same reload as the refresh button, because AdminTutanaklarPage
        // executes this command.
        TabSelectedCommand = RefreshCommand;
        // Cancelling an edit reads the records again, which drops what was typed.
        CancelEditNoteCommand = CancelEditAttendanceCommand = CancelEditLateCommand = CancelEditLatePaymentCommand = RefreshCommand;

        ToggleNotesCreateCommand = new Command(() => IsNotesCreating = !IsNotesCreating);
        AddNoteCommand = new Command(async () =>
        {
            // Sends the trimmed title; on success the form closes and resets, while the note
            // category is kept for the next note.
            if (await SaveAsync(NoteError(NewNoteTitle), () => _adminUsersApi.AddRecordAsync(UserId, SegmentNotes,
                new AdminUsersStudentNoteItemViewModel { Title = NewNoteTitle.Trim(), Note = NewNoteNote, Category = NewNoteCategory, IsImportant = NewNoteIsImportant })))
                (IsNotesCreating, NewNoteTitle, NewNoteNote, NewNoteIsImportant) = (false, string.Empty, string.Empty, false);
        });
        // Only flags the row; the save command later sends the row's Item as it stands at that
        // moment.
        StartEditNoteCommand = new Command<StudentNoteEditorItemViewModel>(n => n.IsEditing = true);
        // After the update, the reload builds new row wrappers, which replace the row that was
        // being edited.
        SaveEditNoteCommand = new Command<StudentNoteEditorItemViewModel>(async n =>
            await SaveAsync(NoteError(n.Item.Title), () => _adminUsersApi.UpdateRecordAsync(n.Item.Id, n.Item)));
        // A null error skips validation, so the delete runs at once and then reloads.
        DeleteNoteCommand = new Command<StudentNoteEditorItemViewModel>(async n => await SaveAsync(null, () => _adminUsersApi.DeleteRecordAsync(n.Item.Id)));

        ToggleAttendanceCreateCommand = new Command(() => IsAttendanceCreating = !IsAttendanceCreating);
        AddAttendanceRecordCommand = new Command(async () =>
        {
            // On success the form resets but keeps its activity date.
            if (await SaveAsync(ActivityError(NewActivityName), () => _adminUsersApi.AddRecordAsync(UserId, SegmentAttendance,
                new AdminUsersAttendanceItemViewModel { ActivityName = NewActivityName.Trim(), WeekLabel = NewWeekLabel, ActivityDate = NewActivityDate, IsAbsent = NewIsAbsent, Note = NewAttendanceNote })))
                (IsAttendanceCreating, NewActivityName, NewWeekLabel, NewIsAbsent, NewAttendanceNote) = (false, string.Empty, string.Empty, false, string.Empty);
        });
        StartEditAttendanceCommand = new Command<BaseNotifyModel.AttendanceRecordEditorItemViewModel>(a => a.IsEditing = true);
        SaveEditAttendanceCommand = new Command<BaseNotifyModel.AttendanceRecordEditorItemViewModel>(async a =>
            await SaveAsync(ActivityError(a.Item.ActivityName), () => _adminUsersApi.UpdateRecordAsync(a.Item.Id, a.Item)));
        DeleteAttendanceRecordCommand = new Command<BaseNotifyModel.AttendanceRecordEditorItemViewModel>(async a => await SaveAsync(null, () => _adminUsersApi.DeleteRecordAsync(a.Item.Id)));

        ToggleLateCreateCommand = new Command(() => IsLateCreating = !IsLateCreating);
        AddLateRecordCommand = new Command(async () =>
        {
            // Text that fails to parse leaves minutes at 0, which MinutesError refuses; for
            // example, "15" passes while "15 dk" does not.
            int.TryParse(NewMinutesLate, out var minutes);
            if (await SaveAsync(MinutesError(minutes), () => _adminUsersApi.AddRecordAsync(UserId, SegmentLate,
                new AdminUsersLateRecordItemViewModel { EventDate = NewEventDate, MinutesLate = minutes, Note = NewLateNote })))
                (IsLateCreating, NewMinutesLate, NewLateNote) = (false, "0", string.Empty);
        });
        StartEditLateCommand = new Command<BaseNotifyModel.LateRecordEditorItemViewModel>(l => l.IsEditing = true);
        // Edited rows already hold MinutesLate as a number, so nothing is parsed here.
        SaveEditLateCommand = new Command<BaseNotifyModel.LateRecordEditorItemViewModel>(async l =>
            await SaveAsync(MinutesError(l.Item.MinutesLate), () => _adminUsersApi.UpdateRecordAsync(l.Item.Id, l.Item)));
        DeleteLateRecordCommand = new Command<BaseNotifyModel.LateRecordEditorItemViewModel>(async l => await SaveAsync(null, () => _adminUsersApi.DeleteRecordAsync(l.Item.Id)));

        ToggleLatePaymentCreateCommand = new Command(() => IsLatePaymentCreating = !IsLatePaymentCreating);
        AddLatePaymentCommand = new Command(async () =>
        {
            // decimal.TryParse uses the current culture, so whether "12,50" reads as 12.50 depends
            // on the device's decimal separator; a failed parse gives 0, which AmountError
            // refuses.
            decimal.TryParse(NewAmount, out var amount);
            // PaidDate is sent only when NewHasPaidDate is set; otherwise it is null.
            if (await SaveAsync(AmountError(amount), () => _latePaymentsApi.CreateAsync(new LatePaymentCreateDto
            {
                StudentProfileId = StudentProfileId, DueDate = NewDueDate, PaidDate = NewHasPaidDate ? NewPaidDate : null,
                Amount = amount, Status = NewLatePaymentStatus, Note = NewLatePaymentNote,
            })))
                (IsLatePaymentCreating, NewAmount, NewHasPaidDate, NewLatePaymentNote) = (false, "0", false, string.Empty);
        });
        StartEditLatePaymentCommand = new Command<AdminUsersLatePaymentEditorItemViewModel>(p => p.IsEditing = true);
        SaveEditLatePaymentCommand = new Command<AdminUsersLatePaymentEditorItemViewModel>(async p =>
        {
            // Parses the row's AmountInput text rather than its Amount, so the typed value is what
            // gets saved.
            decimal.TryParse(p.AmountInput, out var amount);
            // Every field of the row is sent, not only the changed ones.
            await SaveAsync(AmountError(amount), () => _latePaymentsApi.UpdateAsync(p.Id, new LatePaymentCreateDto
            {
                StudentProfileId = p.StudentProfileId, DueDate = p.DueDate, PaidDate = p.PaidDate, Amount = amount, Status = p.Status, Note = p.Note,
            }));
        });
        DeleteLatePaymentCommand = new Command<AdminUsersLatePaymentEditorItemViewModel>(async p => await SaveAsync(null, () => _latePaymentsApi.DeleteAsync(p.Id)));
    }

    /// <summary>Sets the student whose records the page shows (it loads them when it appears).</summary>
    public void Initialize(AdminUsersStudentDetailViewModel student)
    {
        (UserId, StudentProfileId, StudentFullName) = (student.UserId, student.StudentProfileId, student.FullName);
        (RoomNumber, Department, ProfileImagePath) = (student.RoomNumber ?? string.Empty, student.Department ?? string.Empty, student.ProfileImagePath);
        // Room and department fall back to empty strings, and HeroSubtitle is announced after they
        // are set.
        OnPropertyChanged(nameof(HeroSubtitle));
    }

    /// <summary>Trims and lower-cases the key; anything but a known segment opens the notes.</summary>
    private static string NormalizeSegment(string? segment) => segment?.Trim().ToLowerInvariant() switch
    {
        SegmentAttendance => SegmentAttendance,
        SegmentLate => SegmentLate,
        SegmentLatePayments => SegmentLatePayments,
        _ => SegmentNotes,
    };

    /// <summary>
    /// Each validator returns null when the input is accepted and the banner message otherwise;
    /// SaveAsync refuses any non-null result.
    /// </summary>
    private static string? NoteError(string? title) => string.IsNullOrWhiteSpace(title) ? "Not başlığı gerekli." : null;
    private static string? ActivityError(string? name) => string.IsNullOrWhiteSpace(name) ? "Etkinlik adı gerekli." : null;
    private static string? MinutesError(int minutes) => minutes > 0 ? null : "Geç kalma süresi dakika olarak girilmeli.";
    /// <summary>
    /// Amounts of 0 or below are refused, the same rule as for minutes.
    /// </summary>
    private static string? AmountError(decimal amount) => amount > 0 ? null : "Geçerli bir tutar girin.";

    /// <summary>Refuses with the validation error, else runs the change and reads the records again; true when saved.</summary>
    private async Task<bool> SaveAsync(string? error, Func<Task<bool>> change)
    {
        // Refused input neither calls the server nor reloads.
        if (error != null)
        {
            ShowInlineBanner(error, BannerSeverity.Error);
            return false;
        }
        // Set inside the work; it stays false if change throws, because RunSafeAsync catches the
        // exception and shows it.
        var saved = false;
        await RunSafeAsync(async () =>
        {
            saved = await change();
            ShowInlineBanner(saved ? "Kaydedildi." : "Kaydedilemedi.", saved ? BannerSeverity.Success : BannerSeverity.Error);
            // Reloads after a false result too, but an exception from change skips the reload.
            await LoadAsync();
        });
        // The add commands reset their form only on true; false keeps what was typed.
        return saved;
    }

    /// <summary>
    /// The four reads run one after another. If one throws, the lists before it are already
    /// refilled, the rest keep their old rows, and the error goes to the caller's RunSafeAsync.
    /// </summary>
    private async Task LoadAsync()
    {
        Fill(_notes, (await _adminUsersApi.GetRecordsAsync<AdminUsersStudentNoteItemViewModel>(UserId, SegmentNotes)).Select(x => new StudentNoteEditorItemViewModel(x)), nameof(HasNotes));
        Fill(_attendanceRecords, (await _adminUsersApi.GetRecordsAsync<AdminUsersAttendanceItemViewModel>(UserId, SegmentAttendance))
            .Select(x => new BaseNotifyModel.AttendanceRecordEditorItemViewModel(x)), nameof(HasAttendanceRecords));
        Fill(_lateRecords, (await _adminUsersApi.GetRecordsAsync<AdminUsersLateRecordItemViewModel>(UserId, SegmentLate))
            .Select(x => new BaseNotifyModel.LateRecordEditorItemViewModel(x)), nameof(HasLateRecords));
        // AmountInput starts as Amount.ToString() in the current culture, so the TryParse on save
        // reads it back unchanged.
        Fill(_latePayments, (await _latePaymentsApi.GetByStudentAsync(StudentProfileId)).Select(p => new AdminUsersLatePaymentEditorItemViewModel
        {
            Id = p.Id, StudentProfileId = p.StudentProfileId, DueDate = p.DueDate, PaidDate = p.PaidDate, Amount = p.Amount,
            AmountInput = p.Amount.ToString(), Status = p.Status, Note = p.Note,
        }), nameof(HasLatePayments));
    }

    /// <summary>
    /// Clears and refills the same collection instead of replacing it, so bindings keep their
    /// source; flag names the Has property to announce.
    /// </summary>
    private void Fill<T>(ObservableCollection<T> list, IEnumerable<T> items, string flag)
    {
        list.Clear();
        foreach (var item in items)
            list.Add(item);
        OnPropertyChanged(flag);
    }
}

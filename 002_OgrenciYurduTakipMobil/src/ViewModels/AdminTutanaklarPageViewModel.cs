/*
 * Holds the state of an admin screen for one student's records, split into four segments: notes,
 * attendance, late arrivals and late payments. ActiveSegment stores one of the segment constants,
 * and the four Is...Active flags are derived from it for binding. Each segment has its own
 * collection, a flag for its entry form, New... draft fields for that form, and commands to toggle
 * the form and to add, edit and delete entries. The student's identity fields have private
 * setters, so only code in this partial class fills them, and the header text and image link are
 * computed from them.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;
using BaseNotifyModel = OgrenciYurduTakipMobil.Models.BaseNotifyModel;

namespace OgrenciYurduTakipMobil.ViewModels;

public partial class AdminTutanaklarPageViewModel : BaseViewModel
{
    /// <summary>
    /// ActiveSegment holds one of these values, and each Is...Active flag compares against it.
    /// "notes" is the starting segment.
    /// </summary>
    public const string SegmentNotes = "notes";
    public const string SegmentAttendance = "attendance";
    public const string SegmentLate = "late";
    public const string SegmentLatePayments = "latepay";

    private readonly AdminUsersApiService _adminUsersApi;
    private readonly AdminLatePaymentsApiService _latePaymentsApi;

    private int _userId;
    private int _studentProfileId;
    private string _studentFullName = string.Empty;
    private string _roomNumber = string.Empty;
    private string _department = string.Empty;
    private string? _profileImagePath;
    private string _activeSegment = SegmentNotes;

    public int UserId
    {
        get => _userId;
        private set => SetProperty(ref _userId, value);
    }

    public int StudentProfileId
    {
        get => _studentProfileId;
        private set => SetProperty(ref _studentProfileId, value);
    }

    public string StudentFullName
    {
        get => _studentFullName;
        private set => SetProperty(ref _studentFullName, value);
    }

    public string RoomNumber
    {
        get => _roomNumber;
        private set => SetProperty(ref _roomNumber, value);
    }

    public string Department
    {
        get => _department;
        private set => SetProperty(ref _department, value);
    }

    public string? ProfileImagePath
    {
        get => _profileImagePath;
        private set
        {
            // HasProfileImage and ProfileImageUrl both read the path, so they are raised only when
            // the path really changes.
            if (SetProperty(ref _profileImagePath, value))
            {
                OnPropertyChanged(nameof(HasProfileImage));
                OnPropertyChanged(nameof(ProfileImageUrl));
            }
        }
    }

    public bool HasProfileImage => !string.IsNullOrWhiteSpace(ProfileImagePath);
    /// <summary>
    /// The stored path is passed to FileHelper.ResolveToApi on every read.
    /// </summary>
    public string? ProfileImageUrl => OgrenciYurduTakipMobil.Helpers.FileHelper.ResolveToApi(ProfileImagePath);

    public string HeroSubtitle
    {
        get
        {
            var parts = new List<string>();
            // Room comes first, then department, joined by a middle dot. For example, room "B-12"
            // with no department gives "B-12"; with neither, the generic description is shown.
            if (!string.IsNullOrWhiteSpace(RoomNumber)) parts.Add(RoomNumber);
            if (!string.IsNullOrWhiteSpace(Department)) parts.Add(Department);
            return parts.Count == 0 ? "Seçili öğrencinin tutanak kayıtları." : string.Join(" · ", parts);
        }
    }

    public string ActiveSegment
    {
        get => _activeSegment;
        set
        {
            // The incoming value goes through NormalizeSegment before it is stored, and the four
            // flags are raised only if the stored value changes. Switching from "notes" to "late"
            // turns IsNotesActive off and IsLateActive on.
            var normalized = NormalizeSegment(value);
            if (SetProperty(ref _activeSegment, normalized))
            {
                OnPropertyChanged(nameof(IsNotesActive));
                OnPropertyChanged(nameof(IsAttendanceActive));
                OnPropertyChanged(nameof(IsLateActive));
                OnPropertyChanged(nameof(IsLatePaymentsActive));
            }
        }
    }

    public bool IsNotesActive => ActiveSegment == SegmentNotes;
    public bool IsAttendanceActive => ActiveSegment == SegmentAttendance;
    public bool IsLateActive => ActiveSegment == SegmentLate;
    public bool IsLatePaymentsActive => ActiveSegment == SegmentLatePayments;

    // Backoffice-level commands.
    public ICommand SelectSegmentCommand { get; }
    public ICommand RefreshCommand { get; }
    public ICommand PullRefreshCommand { get; }
    public ICommand TabSelectedCommand { get; }

    // --- Notes ---
    private readonly ObservableCollection<StudentNoteEditorItemViewModel> _notes;
    private bool _isNotesCreating;
    private string _newNoteTitle = string.Empty;
    private string _newNoteNote = string.Empty;
    private string _newNoteCategory = "Genel";
    private bool _newNoteIsImportant;

    public ObservableCollection<StudentNoteEditorItemViewModel> Notes => _notes;
    /// <summary>
    /// Computed from the collection count, so like the other Has... flags it updates in the UI only
    /// when a change for it is raised.
    /// </summary>
    public bool HasNotes => _notes.Count > 0;
    public bool IsNotesCreating { get => _isNotesCreating; set => SetProperty(ref _isNotesCreating, value); }
    public string NewNoteTitle { get => _newNoteTitle; set => SetProperty(ref _newNoteTitle, value); }
    public string NewNoteNote { get => _newNoteNote; set => SetProperty(ref _newNoteNote, value); }
    /// <summary>
    /// Draft notes start in the "Genel" category and are not marked important.
    /// </summary>
    public string NewNoteCategory { get => _newNoteCategory; set => SetProperty(ref _newNoteCategory, value); }
    public bool NewNoteIsImportant { get => _newNoteIsImportant; set => SetProperty(ref _newNoteIsImportant, value); }
    public ICommand ToggleNotesCreateCommand { get; }
    public ICommand AddNoteCommand { get; }
    public ICommand StartEditNoteCommand { get; }
    public ICommand SaveEditNoteCommand { get; }
    public ICommand CancelEditNoteCommand { get; }
    public ICommand DeleteNoteCommand { get; }

    // --- Attendance ---
    private readonly ObservableCollection<BaseNotifyModel.AttendanceRecordEditorItemViewModel> _attendanceRecords;
    private bool _isAttendanceCreating;
    private string _newActivityName = string.Empty;
    private string _newWeekLabel = string.Empty;
    private DateTime _newActivityDate;
    private bool _newIsAbsent;
    private string _newAttendanceNote = string.Empty;

    /// <summary>
    /// The editor item types are nested in BaseNotifyModel from the Models namespace, reached
    /// through the alias at the top.
    /// </summary>
    public ObservableCollection<BaseNotifyModel.AttendanceRecordEditorItemViewModel> AttendanceRecords => _attendanceRecords;
    public bool HasAttendanceRecords => _attendanceRecords.Count > 0;
    public bool IsAttendanceCreating { get => _isAttendanceCreating; set => SetProperty(ref _isAttendanceCreating, value); }
    public string NewActivityName { get => _newActivityName; set => SetProperty(ref _newActivityName, value); }
    public string NewWeekLabel { get => _newWeekLabel; set => SetProperty(ref _newWeekLabel, value); }
    /// <summary>
    /// The draft date is a plain DateTime, so until the form sets it, it holds DateTime's default
    /// value.
    /// </summary>
    public DateTime NewActivityDate { get => _newActivityDate; set => SetProperty(ref _newActivityDate, value); }
    public bool NewIsAbsent { get => _newIsAbsent; set => SetProperty(ref _newIsAbsent, value); }
    public string NewAttendanceNote { get => _newAttendanceNote; set => SetProperty(ref _newAttendanceNote, value); }
    public ICommand ToggleAttendanceCreateCommand { get; }
    public ICommand AddAttendanceRecordCommand { get; }
    public ICommand StartEditAttendanceCommand { get; }
    public ICommand SaveEditAttendanceCommand { get; }
    public ICommand CancelEditAttendanceCommand { get; }
    public ICommand DeleteAttendanceRecordCommand { get; }

    // --- Late arrivals ---
    private readonly ObservableCollection<BaseNotifyModel.LateRecordEditorItemViewModel> _lateRecords;
    private bool _isLateCreating;
    private DateTime _newEventDate;
    /// <summary>
    /// Minutes are held as text from the form and start at "0".
    /// </summary>
    private string _newMinutesLate = "0";
    private string _newLateNote = string.Empty;

    public ObservableCollection<BaseNotifyModel.LateRecordEditorItemViewModel> LateRecords => _lateRecords;
    public bool HasLateRecords => _lateRecords.Count > 0;
    public bool IsLateCreating { get => _isLateCreating; set => SetProperty(ref _isLateCreating, value); }
    public DateTime NewEventDate { get => _newEventDate; set => SetProperty(ref _newEventDate, value); }
    public string NewMinutesLate { get => _newMinutesLate; set => SetProperty(ref _newMinutesLate, value); }
    public string NewLateNote { get => _newLateNote; set => SetProperty(ref _newLateNote, value); }
    public ICommand ToggleLateCreateCommand { get; }
    public ICommand AddLateRecordCommand { get; }
    public ICommand StartEditLateCommand { get; }
    public ICommand SaveEditLateCommand { get; }
    public ICommand CancelEditLateCommand { get; }
    public ICommand DeleteLateRecordCommand { get; }

    // --- Late payments ---
    private readonly ObservableCollection<AdminUsersLatePaymentEditorItemViewModel> _latePayments;
    /// <summary>
    /// Status choices for a new late payment; the draft status starts at "Açık".
    /// </summary>
    private readonly List<string> _latePaymentStatusOptions;
    private bool _isLatePaymentCreating;
    private DateTime _newDueDate;
    private bool _newHasPaidDate;
    /// <summary>
    /// NewPaidDate is a non-nullable DateTime, so NewHasPaidDate is what marks whether a paid date
    /// applies to the draft.
    /// </summary>
    private DateTime _newPaidDate;
    /// <summary>
    /// The amount is held as text from the form and starts at "0".
    /// </summary>
    private string _newAmount = "0";
    private string _newLatePaymentStatus = "Açık";
    private string _newLatePaymentNote = string.Empty;

    public ObservableCollection<AdminUsersLatePaymentEditorItemViewModel> LatePayments => _latePayments;
    public bool HasLatePayments => _latePayments.Count > 0;
    public List<string> LatePaymentStatusOptions => _latePaymentStatusOptions;
    public bool IsLatePaymentCreating { get => _isLatePaymentCreating; set => SetProperty(ref _isLatePaymentCreating, value); }
    public DateTime NewDueDate { get => _newDueDate; set => SetProperty(ref _newDueDate, value); }
    public bool NewHasPaidDate { get => _newHasPaidDate; set => SetProperty(ref _newHasPaidDate, value); }
    public DateTime NewPaidDate { get => _newPaidDate; set => SetProperty(ref _newPaidDate, value); }
    public string NewAmount { get => _newAmount; set => SetProperty(ref _newAmount, value); }
    public string NewLatePaymentStatus { get => _newLatePaymentStatus; set => SetProperty(ref _newLatePaymentStatus, value); }
    public string NewLatePaymentNote { get => _newLatePaymentNote; set => SetProperty(ref _newLatePaymentNote, value); }
    public ICommand ToggleLatePaymentCreateCommand { get; }
    public ICommand AddLatePaymentCommand { get; }
    public ICommand StartEditLatePaymentCommand { get; }
    public ICommand SaveEditLatePaymentCommand { get; }
    public ICommand CancelEditLatePaymentCommand { get; }
    public ICommand DeleteLatePaymentCommand { get; }
}

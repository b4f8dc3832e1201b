/*
 * Data carriers for the admin screens: notification lists, the room grid, new-student creation,
 * the student list, and one student's late-arrival, attendance, payment and note records. Most
 * types are plain property bags that are filled from responses or sent as requests. Read-only text
 * properties turn values into display strings: dates as day.month.year, amounts with two decimals
 * and a currency suffix, and blank notes as a dash. The types that inherit BaseNotifyModel route
 * selection or edit state through SetProperty. The payment editor also raises OnPropertyChanged
 * for its derived HasPaidDate and IsDisplayMode whenever their source values change.
 */
using OgrenciYurduTakipMobil.Helpers;
using OgrenciYurduTakipMobil.Config;

namespace OgrenciYurduTakipMobil.Models
{
    public class AdminNotificationsPageApiDto
    {
        public List<AdminNotificationItemDto> Notifications { get; set; } = new();
        public int UnreadCount { get; set; }
    }
    public class AdminNotificationItemDto
    {
        public int Id { get; set; }
        public string Title { get; set; } = string.Empty;
        public string Message { get; set; } = string.Empty;
        public string? NotificationType { get; set; }
        public bool IsRead { get; set; }
        public DateTime CreatedDate { get; set; }

        // UI Yardımcıları
        public string CreatedDateText => CreatedDate.ToString("dd.MM.yyyy HH:mm");
        public bool HasNotificationType => !string.IsNullOrWhiteSpace(NotificationType);
        /// <summary>
        /// Known codes, both English and Turkish ones, map to fixed Turkish labels. A null code
        /// matches no constant and falls to the discard arm, which gives "Bildirim" for null or
        /// whitespace. Any other unknown code is shown unchanged, so "Custom" yields "Custom".
        /// </summary>
        public string TypeLabel => NotificationType switch
        {
            "RoomRequest" => "Oda Talebi",
            "Activity" => "Etkinlik",
            "Attendance" => "Yoklama",
            "LatePayment" => "Geç Ödeme",
            "OdaTalebiOnaylandi" => "Oda Talebi Onaylandı",
            "OdaTalebiReddedildi" => "Oda Talebi Reddedildi",
            _ => string.IsNullOrWhiteSpace(NotificationType) ? "Bildirim" : NotificationType
        };
        /// <summary>
        /// Any code not listed, including null or empty, gets the bell icon, so every item has an
        /// icon even when TypeLabel echoes an unknown code.
        /// </summary>
        public string TypeIcon => NotificationType switch
        {
            "RoomRequest" => "🏠",
            "Activity" => "📅",
            "Attendance" => "📋",
            "LatePayment" => "💰",
            "OdaTalebiOnaylandi" => "✅",
            "OdaTalebiReddedildi" => "❌",
            _ => "🔔"
        };
    }
    /// <summary>
    /// The counts are carried alongside Rooms. Nothing here derives them from the list, so they can
    /// disagree with Rooms.Count if the sender fills them differently.
    /// </summary>
    public class AdminRoomsPageDto
    {
        public List<AdminRoomsCellDto> Rooms { get; set; } = new();
        public int TotalRoomCount { get; set; }
        public int AvailableRoomCount { get; set; }
        public int ProblemRoomCount { get; set; }
        public int UnresolvedComplaintCount { get; set; }
    }

    /// <summary>
    /// Floor and Slot place the cell in the grid. Occupancy is not checked against Capacity here.
    /// HasUnresolvedComplaint is a separate flag and is not computed from Complaints.
    /// </summary>
    public class AdminRoomsCellDto
    {
        public string RoomNumber { get; set; } = string.Empty;
        public int Floor { get; set; }
        public int Slot { get; set; }
        public int Capacity { get; set; }
        public int Occupancy { get; set; }
        public bool HasUnresolvedComplaint { get; set; }
        public List<AdminRoomsStudentDto> Students { get; set; } = new();
        public List<AdminRoomsComplaintSummaryDto> Complaints { get; set; } = new();
    }

    public class AdminRoomsStudentDto
    {
        public int UserId { get; set; }
        public int StudentProfileId { get; set; }
        public string FullName { get; set; } = string.Empty;
        public string RoomNumber { get; set; } = string.Empty;
        public string ClassYear { get; set; } = string.Empty;
        public string Department { get; set; } = string.Empty;
        public string? ProfileImagePath { get; set; }
        public bool HasProfileImage => !string.IsNullOrWhiteSpace(ProfileImagePath);
        /// <summary>
        /// Resolve is called again on every read, using the stored path and the full name.
        /// HasProfileImage checks only the raw path, independently of what Resolve returns.
        /// </summary>
        public string? ProfileImageUrl => ProfileImageFallback.Resolve(ProfileImagePath, FullName);
    }

    public class AdminRoomsComplaintSummaryDto
    {
        public int Id { get; set; }
        public string Category { get; set; } = string.Empty;
        public string SubCategory { get; set; } = string.Empty;
    }
    public class AdminUsersNewStudentFormDto
    {
        public string GeneratedUsername { get; set; } = string.Empty;
        public List<AdminRoomOccupancyDto> RoomOccupancies { get; set; } = new();
    }

    /// <summary>
    /// IsFull is stored as sent, not derived from Occupancy and Capacity. OccupancyText renders
    /// Occupancy 3 and Capacity 4 as "3 / 4". Only IsSelected goes through SetProperty; the other
    /// members are plain auto-properties.
    /// </summary>
    public class AdminRoomOccupancyDto : BaseNotifyModel
    {
        public string RoomNumber { get; set; } = string.Empty;
        public int Floor { get; set; }
        public int Capacity { get; set; }
        public int Occupancy { get; set; }
        public bool IsFull { get; set; }
        private bool _isSelected;

        public string OccupancyText => $"{Occupancy} / {Capacity}";

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }

    /// <summary>
    /// SelectedUserId and SelectedStudent are carried independently, and nothing here keeps them
    /// pointing at the same student.
    /// </summary>
    public class AdminUsersPageDto
    {
        public List<AdminUsersStudentListItemViewModel> Students { get; set; } = new();
        public AdminUsersStudentDetailViewModel? SelectedStudent { get; set; }
        public int? SelectedUserId { get; set; }
        public int AdminUnreadNotificationCount { get; set; }
    }

    /// <summary>
    /// IsSelected is the only member routed through SetProperty. The profile members behave the
    /// same way as in AdminRoomsStudentDto.
    /// </summary>
    public class AdminUsersStudentListItemViewModel : BaseNotifyModel
    {
        public int UserId { get; set; }
        public int StudentProfileId { get; set; }
        public string FullName { get; set; } = string.Empty;
        public string RoomNumber { get; set; } = string.Empty;
        public string ClassYear { get; set; } = string.Empty;
        public string Department { get; set; } = string.Empty;
        public string? ProfileImagePath { get; set; }
        public bool HasProfileImage => !string.IsNullOrWhiteSpace(ProfileImagePath);
        public string? ProfileImageUrl => ProfileImageFallback.Resolve(ProfileImagePath, FullName);

        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }

    /// <summary>
    /// Both Password and ConfirmPassword travel in the request, and no comparison happens in this
    /// type. GeneratedUsername is nullable, unlike in AdminUsersNewStudentFormDto.
    /// </summary>
    public class CreateStudentRequestDto
    {
        public string? GeneratedUsername { get; set; }
        public string FullName { get; set; } = string.Empty;
        public string RoomNumber { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public string ConfirmPassword { get; set; } = string.Empty;
        public string? Phone { get; set; }
        public string? ClassYear { get; set; }
        public string? University { get; set; }
        public string? Department { get; set; }
        public DateTime? BirthDate { get; set; }
        public string? NationalId { get; set; }
        public string? CollectionStatus { get; set; }
        public string? ProfileImagePath { get; set; }
    }

    /// <summary>
    /// UserId and Username are nullable, and this type does not tie their presence to Success.
    /// </summary>
    public class CreateStudentResultDto
    {
        public bool Success { get; set; }
        public string? Message { get; set; }
        public int? UserId { get; set; }
        public string? Username { get; set; }
    }
    public class AdminUsersLateRecordItemViewModel
    {
        public int Id { get; set; }
        public DateTime EventDate { get; set; }
        public int MinutesLate { get; set; }
        public string? Note { get; set; }

        public string EventDateText => EventDate.ToString("dd.MM.yyyy");
        /// <summary>
        /// A value of 15 renders as "15 dk".
        /// </summary>
        public string MinutesLateText => $"{MinutesLate} dk";
        public string NoteText => string.IsNullOrWhiteSpace(Note) ? "-" : Note;
    }

    public class AdminUsersAttendanceItemViewModel
    {
        public int Id { get; set; }
        public string ActivityName { get; set; } = string.Empty;
        public string? WeekLabel { get; set; }
        public DateTime ActivityDate { get; set; }
        public bool IsAbsent { get; set; }
        public string? Note { get; set; }

        public string ActivityDateText => ActivityDate.ToString("dd.MM.yyyy");
        public string AttendanceStateText => IsAbsent ? "Katılmadı" : "Katıldı";
        public string NoteText => string.IsNullOrWhiteSpace(Note) ? "-" : Note;
    }

    public class AdminUsersLatePaymentItemViewModel
    {
        public int Id { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime? PaidDate { get; set; }
        public decimal Amount { get; set; }
        public string Status { get; set; } = string.Empty;
        public string? Note { get; set; }

        public string DueDateText => DueDate.ToString("dd.MM.yyyy");
        /// <summary>
        /// N2 follows the current culture, so 1250.5 shows as "1.250,50 ₺" under Turkish formatting
        /// and as "1,250.50 ₺" under invariant formatting.
        /// </summary>
        public string AmountText => $"{Amount:N2} ₺";
        public string PaidDateText => PaidDate?.ToString("dd.MM.yyyy") ?? "-";
        public string NoteText => string.IsNullOrWhiteSpace(Note) ? "-" : Note;
    }
    /// <summary>
    /// Editable payment row. The fields back properties that notify through SetProperty, and the
    /// text members mirror those of the read-only payment item.
    /// </summary>
    public class AdminUsersLatePaymentEditorItemViewModel : BaseNotifyModel
    {
        private int _id;
        private int _studentProfileId;
        private DateTime _dueDate;
        private DateTime? _paidDate;
        private decimal _amount;
        /// <summary>
        /// New rows start with this status until one is assigned.
        /// </summary>
        private string _status = "Bekliyor";
        private string? _note;
        private bool _isEditing;

        public int Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public int StudentProfileId
        {
            get => _studentProfileId;
            set => SetProperty(ref _studentProfileId, value);
        }

        public DateTime DueDate
        {
            get => _dueDate;
            set => SetProperty(ref _dueDate, value);
        }

        public DateTime? PaidDate
        {
            get => _paidDate;
            set
            {
                SetProperty(ref _paidDate, value);
                // HasPaidDate is computed from PaidDate, so its change has to be raised by hand
                // after every PaidDate assignment.
                OnPropertyChanged(nameof(HasPaidDate));
            }
        }

        public bool HasPaidDate
        {
            get => PaidDate.HasValue;
            set
            {
                // Setting false clears the date. Setting true with no date copies EditPaidDate in.
                // Setting true when a date already exists leaves that date as it is. Every branch
                // assigns through the PaidDate setter, which raises both notifications; for
                // example, toggling on with EditPaidDate set to 10 March stores 10 March.
                if (!value)
                    PaidDate = null;
                else if (!PaidDate.HasValue)
                    PaidDate = EditPaidDate;
            }
        }

        /// <summary>
        /// Defaults to the moment the object is constructed. It is a plain auto-property and raises
        /// no notification when changed.
        /// </summary>
        public DateTime EditPaidDate { get; set; } = DateTime.Now;

        public decimal Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }

        /// <summary>
        /// A separate text field that starts at "0". This type never parses it into Amount or
        /// writes Amount back into it.
        /// </summary>
        public string AmountInput { get; set; } = "0";

        public string Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        public string? Note
        {
            get => _note;
            set => SetProperty(ref _note, value);
        }

        public bool IsEditing
        {
            get => _isEditing;
            set
            {
                SetProperty(ref _isEditing, value);
                // IsDisplayMode is the inverse of IsEditing, so it is notified together with it.
                OnPropertyChanged(nameof(IsDisplayMode));
            }
        }

        public bool IsDisplayMode => !IsEditing;

        public string DueDateText => DueDate.ToString("dd.MM.yyyy");
        /// <summary>
        /// Uses the same N2 culture rules as AmountText above, so 500 renders as "500,00 TL" under
        /// Turkish formatting.
        /// </summary>
        public string AmountText => $"{Amount:N2} TL";
        public string PaidDateText => PaidDate.HasValue ? PaidDate.Value.ToString("dd.MM.yyyy") : "-";
        public string NoteText => string.IsNullOrWhiteSpace(Note) ? "-" : Note;
    }

    public class AdminUsersStudentNoteItemViewModel
    {
        public int Id { get; set; }
        /// <summary>
        /// The null! initializers satisfy the non-null declarations, but the values stay null until
        /// they are assigned. NoteText guards Note against this; Title and Category have no such
        /// guard.
        /// </summary>
        public string Title { get; set; } = null!;
        public string Note { get; set; } = null!;
        public string Category { get; set; } = null!;
        public bool IsImportant { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }

        /// <summary>
        /// Includes the time of day, unlike the date-only formats above. UpdatedAt has no formatted
        /// counterpart.
        /// </summary>
        public string CreatedAtText => CreatedAt.ToString("dd.MM.yyyy HH:mm");
        public string NoteText => string.IsNullOrWhiteSpace(Note) ? "-" : Note;
    }
}

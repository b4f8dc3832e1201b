using System.Windows.Input;
using OgrenciYurduTakipMobil.Services;

namespace OgrenciYurduTakipMobil.ViewModels
{
    /// <summary>
    /// The student edits their own profile here. Name and room are shown but cannot be edited.
    /// </summary>
    public class EditOwnStudentProfilePageViewModel : BaseViewModel
    {
        private readonly StudentApiService _studentApiService;
        private readonly UserSessionService _sessionService;
        private string _readOnlyFullName;
        private string _readOnlyRoomNumber;

        public ICommand LoadCommand { get; }
        public ICommand SaveCommand { get; }

        public string ReadOnlyFullName
        {
            get => _readOnlyFullName;
            // The setter is private, so a two-way binding cannot write these back. Only this class
            // fills them.
            private set => SetProperty(ref _readOnlyFullName, value);
        }

        public string ReadOnlyRoomNumber
        {
            get => _readOnlyRoomNumber;
            private set => SetProperty(ref _readOnlyRoomNumber, value);
        }

        private string _studentNumber;
        private string _department;
        private string _university;
        private string _classYear;
        private string _phone;
        private string _nationalId;
        /// <summary>
        /// This is not nullable, so it holds DateTime.MinValue (0001-01-01) until a value is
        /// assigned.
        /// </summary>
        private DateTime _birthDate;

        public string StudentNumber { get => _studentNumber; set => SetProperty(ref _studentNumber, value); }
        public string Department { get => _department; set => SetProperty(ref _department, value); }
        public string University { get => _university; set => SetProperty(ref _university, value); }
        public string ClassYear { get => _classYear; set => SetProperty(ref _classYear, value); }
        public string Phone { get => _phone; set => SetProperty(ref _phone, value); }
        public string NationalId { get => _nationalId; set => SetProperty(ref _nationalId, value); }
        public DateTime BirthDate { get => _birthDate; set => SetProperty(ref _birthDate, value); }
    }
}

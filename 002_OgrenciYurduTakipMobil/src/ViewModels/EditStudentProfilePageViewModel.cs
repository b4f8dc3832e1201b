/*
 * Provides the admin's editor for one student's full profile, including debts, note, image path
 * and collection status. The detail page passes its student to Load, which copies every field.
 * SaveAsync posts all the fields through AdminUsersApiService and pops back when the server
 * accepts them. The view learns of changes only through the OnPropertyChanged(string.Empty) calls
 * after Load and after a save.
 */
using OgrenciYurduTakipMobil.Helpers;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;
using System.Windows.Input;

namespace OgrenciYurduTakipMobil.ViewModels
{
    public class EditStudentProfilePageViewModel : BaseViewModel
    {
        private readonly AdminUsersApiService _adminUsersApiService;

        private int _userId;
        private int _studentProfileId;
        private string _fullName;
        private string _studentNumber;
        private string _roomNumber;
        private string _department;
        private string _university;
        private string _classYear;
        private string _phone;
        private string _nationalId;
        private DateTime? _birthDate;
        private string _collectionStatus;
        /// <summary>
        /// Debts are held as decimal. Load casts the detail page's values to decimal.
        /// </summary>
        private decimal _laundryDebt;
        private decimal _maintenanceDebt;
        private string _studentNote;
        private string _profileImagePath;
        private string _message;

        /// <summary>
        /// These setters raise no change notification even though the class derives from
        /// BaseViewModel, so Load and Save re-announce every member after writing them.
        /// </summary>
        public int UserId { get => _userId; set => _userId = value; }
        public int StudentProfileId { get => _studentProfileId; set => _studentProfileId = value; }
        public string FullName { get => _fullName; set => _fullName = value; }
        public string StudentNumber { get => _studentNumber; set => _studentNumber = value; }
        public string RoomNumber { get => _roomNumber; set => _roomNumber = value; }
        public string Department { get => _department; set => _department = value; }
        public string University { get => _university; set => _university = value; }
        public string ClassYear { get => _classYear; set => _classYear = value; }
        public string Phone { get => _phone; set => _phone = value; }
        public string NationalId { get => _nationalId; set => _nationalId = value; }
        public DateTime? BirthDate { get => _birthDate; set => _birthDate = value; }
        public string CollectionStatus { get => _collectionStatus; set => _collectionStatus = value; }
        public decimal LaundryDebt { get => _laundryDebt; set => _laundryDebt = value; }
        public decimal MaintenanceDebt { get => _maintenanceDebt; set => _maintenanceDebt = value; }
        public string StudentNote { get => _studentNote; set => _studentNote = value; }
        public string ProfileImagePath { get => _profileImagePath; set => _profileImagePath = value; }
        public string Message { get => _message; set => _message = value; }

        private readonly ICommand _saveCommand;
        public ICommand SaveCommand => _saveCommand;

        public EditStudentProfilePageViewModel(AdminUsersApiService adminUsersApiService)
        {
            _adminUsersApiService = adminUsersApiService;
            // Save is the only command. Loading is a direct call from the detail page.
            _saveCommand = new Command(async () => await SaveAsync());
        }

        /// <summary>Fills the form from the student the detail page shows.</summary>
        public void Load(AdminUsersStudentDetailViewModel s)
        {
            (UserId, StudentProfileId, FullName, StudentNumber, RoomNumber, Department, University, ClassYear) =
                (s.UserId, s.StudentProfileId, s.FullName, s.StudentNumber, s.RoomNumber, s.Department, s.University, s.ClassYear);
            (Phone, NationalId, BirthDate, CollectionStatus, LaundryDebt, MaintenanceDebt, StudentNote, ProfileImagePath) =
                (s.Phone, s.NationalId, s.BirthDate, s.CollectionStatus, (decimal)s.LaundryDebt, (decimal)s.MaintenanceDebt, s.StudentNote, s.ProfileImagePath);
            // An empty property name signals that all properties changed, so every binding
            // re-reads at once.
            OnPropertyChanged(string.Empty);
        }

        /// <summary>Saved, it goes back to the detail page, which reads the student again.</summary>
        private async Task SaveAsync() => await RunSafeAsync(async () =>
        {
            // UserId is sent both as the call's first argument and inside the body, together with
            // every field of the form.
            var saved = await _adminUsersApiService.UpdateStudentProfileAsync(UserId, new StudentProfileDto
            {
                UserId = UserId, StudentProfileId = StudentProfileId, FullName = FullName, StudentNumber = StudentNumber, RoomNumber = RoomNumber,
                Department = Department, University = University, ClassYear = ClassYear, Phone = Phone, NationalId = NationalId, BirthDate = BirthDate,
                CollectionStatus = CollectionStatus, LaundryDebt = LaundryDebt, MaintenanceDebt = MaintenanceDebt, StudentNote = StudentNote, ProfileImagePath = ProfileImagePath,
            });
            // Only a successful save leaves the page. On failure the form stays with the values as
            // typed.
            if (saved)
                await Application.Current!.Windows[0].Page!.Navigation.PopAsync();
            // The message depends only on the save's true or false result.
            Message = saved ? "Kaydedildi." : "Kaydedilemedi.";
            OnPropertyChanged(string.Empty);
        });
    }
}

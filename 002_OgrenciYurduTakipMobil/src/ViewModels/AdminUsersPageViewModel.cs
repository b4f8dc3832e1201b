using System.Collections.ObjectModel;
using System.Windows.Input;
using OgrenciYurduTakipMobil.Helpers;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;
using OgrenciYurduTakipMobil.Views.Admin;
using OgrenciYurduTakipMobil.Views.Bina;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace OgrenciYurduTakipMobil.ViewModels
{
    public partial class AdminUsersPageViewModel : BaseViewModel
    {
        /// <summary>
        /// The class is partial, and it holds the fields for the students list, the search and the
        /// new-student form.
        /// </summary>
        private readonly AdminUsersApiService _adminUsersApiService;
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// This starts as null until first assigned. From then on the setter stores an empty string
        /// in place of null.
        /// </summary>
        private string _searchText;
        private int _adminUnreadNotificationCount;
        private bool _isCreateStudentFormOpen;
        private string? _newStudentFullName;
        private string? _newStudentRoomNumber;
        private string? _newStudentPassword;
        private string? _newStudentConfirmPassword;
        private string? _newStudentPhone;
        private string? _newStudentClassYear;
        private string? _newStudentUniversity;
        private string? _newStudentDepartment;
        /// <summary>
        /// This is evaluated once, when the view model is created. If the form is opened on a later
        /// day, it still shows the creation day.
        /// </summary>
        private DateTime _newStudentBirthDate = DateTime.Today;
        private string? _newStudentNationalId;
        /// <summary>
        /// New students start with the collection status "Normal" unless the form changes it.
        /// </summary>
        private string? _newStudentCollectionStatus = "Normal";
        private string? _newStudentProfileImagePath;
        private string? _generatedUsername;

        /// <summary>
        /// Students holds every loaded student. FilteredStudents holds only the subset that matches
        /// SearchText, and that subset is what the page lists.
        /// </summary>
        private readonly ObservableCollection<AdminUsersStudentListItemViewModel> _students;
        private readonly ObservableCollection<AdminUsersStudentListItemViewModel> _filteredStudents;
        private readonly ObservableCollection<AdminRoomFloorGroupViewModel> _roomFloors;
        private readonly ICommand _refreshCommand;
        private readonly ICommand _pullRefreshCommand;
        private readonly ICommand _openNewStudentCommand;
        private readonly ICommand _closeNewStudentCommand;
        private readonly ICommand _saveNewStudentCommand;
        private readonly ICommand _selectStudentCommand;
        private readonly ICommand _selectRoomCommand;
        private readonly ICommand _generateNewStudentPasswordCommand;
        private readonly ICommand _openRoomsCommand;

        public ObservableCollection<AdminUsersStudentListItemViewModel> Students => _students;
        public ObservableCollection<AdminUsersStudentListItemViewModel> FilteredStudents => _filteredStudents;
        public int AdminUnreadNotificationCount
        {
            get => _adminUnreadNotificationCount;
            set => SetProperty(ref _adminUnreadNotificationCount, value);
        }
        public string SearchText
        {
            get => _searchText;
            set
            {
                // Null is stored as an empty string, so the filter never receives null from this
                // setter.
                var newValue = value ?? string.Empty;
                // The filter reruns only when SetProperty reports a change. Assigning the same
                // text again does no work.
                if (SetProperty(ref _searchText, newValue))
                {
                    ApplySearchFilter();
                }
            }
        }

        /// <summary>
        /// These are computed from FilteredStudents.Count and raise no change event here. A change
        /// to the filtered list has to be announced for them separately.
        /// </summary>
        public bool HasResults => FilteredStudents.Count > 0;
        public bool HasNoResults => !HasResults;
        public bool IsCreateStudentFormOpen
        {
            get => _isCreateStudentFormOpen;
            set => SetProperty(ref _isCreateStudentFormOpen, value);
        }

        public string? NewStudentFullName
        {
            get => _newStudentFullName;
            set => SetProperty(ref _newStudentFullName, value);
        }

        public string? NewStudentRoomNumber
        {
            get => _newStudentRoomNumber;
            set => SetProperty(ref _newStudentRoomNumber, value);
        }

        public string? NewStudentPassword
        {
            get => _newStudentPassword;
            set => SetProperty(ref _newStudentPassword, value);
        }

        public string? NewStudentConfirmPassword
        {
            get => _newStudentConfirmPassword;
            set => SetProperty(ref _newStudentConfirmPassword, value);
        }
        public string? NewStudentPhone
        {
            get => _newStudentPhone;
            set => SetProperty(ref _newStudentPhone, value);
        }

        public string? NewStudentClassYear
        {
            get => _newStudentClassYear;
            set => SetProperty(ref _newStudentClassYear, value);
        }

        public string? NewStudentUniversity
        {
            get => _newStudentUniversity;
            set => SetProperty(ref _newStudentUniversity, value);
        }

        public string? NewStudentDepartment
        {
            get => _newStudentDepartment;
            set => SetProperty(ref _newStudentDepartment, value);
        }

        public DateTime NewStudentBirthDate
        {
            get => _newStudentBirthDate;
            set => SetProperty(ref _newStudentBirthDate, value);
        }

        public string? NewStudentNationalId
        {
            get => _newStudentNationalId;
            set => SetProperty(ref _newStudentNationalId, value);
        }

        public string? NewStudentCollectionStatus
        {
            get => _newStudentCollectionStatus;
            set => SetProperty(ref _newStudentCollectionStatus, value);
        }

        public string? NewStudentProfileImagePath
        {
            get => _newStudentProfileImagePath;
            set => SetProperty(ref _newStudentProfileImagePath, value);
        }

        public string? GeneratedUsername
        {
            get => _generatedUsername;
            set
            {
                // GeneratedUsernameDisplay is derived from this value, so it is re-announced only
                // when the username actually changes.
                if (SetProperty(ref _generatedUsername, value))
                {
                    OnPropertyChanged(nameof(GeneratedUsernameDisplay));
                }
            }
        }

        /// <summary>
        /// Null, empty or whitespace shows "—". The null-forgiving operator relies on the
        /// whitespace check just before it.
        /// </summary>
        public string GeneratedUsernameDisplay => string.IsNullOrWhiteSpace(GeneratedUsername) ? "—" : GeneratedUsername!;
        public ObservableCollection<AdminRoomFloorGroupViewModel> RoomFloors => _roomFloors;

        public ICommand RefreshCommand => _refreshCommand;
        public ICommand PullRefreshCommand => _pullRefreshCommand;
        public ICommand OpenNewStudentCommand => _openNewStudentCommand;
        public ICommand CloseNewStudentCommand => _closeNewStudentCommand;
        public ICommand SaveNewStudentCommand => _saveNewStudentCommand;
        public ICommand SelectStudentCommand => _selectStudentCommand;
        public ICommand SelectRoomCommand => _selectRoomCommand;
        public ICommand GenerateNewStudentPasswordCommand => _generateNewStudentPasswordCommand;
        public ICommand OpenRoomsCommand => _openRoomsCommand;
    }

    /// <summary>
    /// Groups the rooms of one floor. Floor and FloorLabel have plain setters with no change
    /// notification, so they take effect only if set before the group is bound.
    /// </summary>
    public class AdminRoomFloorGroupViewModel
    {
        private int _floor;
        private string _floorLabel = string.Empty;
        private readonly ObservableCollection<AdminRoomOccupancyDto> _rooms;

        public int Floor
        {
            get => _floor;
            set => _floor = value;
        }

        public string FloorLabel
        {
            get => _floorLabel;
            set => _floorLabel = value;
        }

        /// <summary>
        /// The list reference never changes. Rooms are added or removed in place, and
        /// ObservableCollection reports those changes.
        /// </summary>
        public ObservableCollection<AdminRoomOccupancyDto> Rooms => _rooms;
    }
}

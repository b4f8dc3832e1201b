/*
 * Runs the admin's student list page: it loads the students and the unread-notification count from
 * AdminUsersApiService, keeps a filtered copy that follows the search box, and hosts an inline
 * form for creating a student. Students holds the last server load, and FilteredStudents is
 * rebuilt from it after every load and every search change. Opening the form fetches a proposed
 * username and the room occupancies, which are grouped into per-floor AdminRoomFloorGroupViewModel
 * items. Picking a room marks it and fills the room number. Saving posts the whole form and, on
 * success, closes it and reloads the list.
 */
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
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
        private readonly AdminUsersApiService _adminUsersApiService;
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// Starts as null until the view first writes it. The setter turns null into an empty
        /// string, and ApplySearchFilter also tolerates null.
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
        /// Starts at today. OpenNewStudentAsync resets only the text fields, so a reopened form
        /// keeps the last birth date, collection status and image path.
        /// </summary>
        private DateTime _newStudentBirthDate = DateTime.Today;
        private string? _newStudentNationalId;
        /// <summary>
        /// Sent as CollectionStatus unless the form changes it.
        /// </summary>
        private string? _newStudentCollectionStatus = "Normal";
        private string? _newStudentProfileImagePath;
        private string? _generatedUsername;

        /// <summary>
        /// Holds the full result of the last load, and is the source that ApplySearchFilter
        /// filters.
        /// </summary>
        private readonly ObservableCollection<AdminUsersStudentListItemViewModel> _students;
        /// <summary>
        /// Holds the subset of _students that matches the search. It is cleared and refilled rather
        /// than replaced, so bindings keep the same instance.
        /// </summary>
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

        public AdminUsersPageViewModel(AdminUsersApiService adminUsersApiService, IServiceProvider serviceProvider)
        {
            _adminUsersApiService = adminUsersApiService;
            _serviceProvider = serviceProvider;
            _students = new();
            _filteredStudents = new();
            _roomFloors = new();
            _refreshCommand = new Command(async () => await LoadAsync());
            // IsRefreshing is reset only after the load has been awaited, so the pull-to-refresh
            // spinner stops when the data is in. RefreshCommand leaves the flag alone.
            _pullRefreshCommand = new Command(async () => { await LoadAsync(); IsRefreshing = false; });
            _openNewStudentCommand = new Command(async () => await OpenNewStudentAsync());
            _closeNewStudentCommand = new Command(() => IsCreateStudentFormOpen = false);
            _saveNewStudentCommand = new Command(async () => await SaveNewStudentAsync());
            // The command parameter is the tapped list item, and only its UserId is passed to the
            // detail page opener.
            _selectStudentCommand = new Command<AdminUsersStudentListItemViewModel>(async s => await AdminStudentDetailPageViewModel.OpenAsync(_serviceProvider, s.UserId));
            _selectRoomCommand = new Command<AdminRoomOccupancyDto>(SelectRoom);
            // One generated value is assigned to both fields, so password and confirmation always
            // match. Each of the 8 characters is drawn separately from a 55-character alphabet by
            // the cryptographic generator, so repeats are possible.
            _generateNewStudentPasswordCommand = new Command(() => NewStudentPassword = NewStudentConfirmPassword = GeneratePassword());
            _openRoomsCommand = new Command(async () => await AdminTabHostViewModel.Push(_serviceProvider.GetRequiredService<AdminRoomsPage>()));
        }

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
                // A cleared entry may send null, which is stored as "" so that later Trim calls
                // never see null.
                var newValue = value ?? string.Empty;
                // The filter runs only when SetProperty returns true, so writing the same text
                // again does not rebuild the list.
                if (SetProperty(ref _searchText, newValue))
                {
                    ApplySearchFilter();
                }
            }
        }

        /// <summary>
        /// Computed with no backing field, so ApplySearchFilter raises the change for this property
        /// and for HasNoResults.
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
                if (SetProperty(ref _generatedUsername, value))
                {
                    // The display text is derived from GeneratedUsername, so it is re-announced
                    // whenever the username actually changes.
                    OnPropertyChanged(nameof(GeneratedUsernameDisplay));
                }
            }
        }

        /// <summary>
        /// A null, empty or whitespace username shows a dash instead of a blank.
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

        /// <summary>
        /// An 8-character password of letters and digits, without look-alikes (0/O, 1/l/I).
        /// </summary>
        internal static string GeneratePassword() =>
            new(RandomNumberGenerator.GetItems<char>("abcdefghjkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789", 8));

        private async Task LoadAsync() => await RunSafeAsync(async () =>
        {
            // The page is fetched before the list is cleared, so a failed request leaves the old
            // list on screen.
            var page = await _adminUsersApiService.GetPageAsync();
            _students.Clear();
            foreach (var student in page.Students)
                _students.Add(student);
            AdminUnreadNotificationCount = page.AdminUnreadNotificationCount;
            // Re-applies the current search to the fresh data. Without this, FilteredStudents
            // would still show the previous load.
            ApplySearchFilter();
        });

        /// <summary>
        /// Lists the students whose name, room or department holds the search text (any case); blank
        /// text lists them all.
        /// </summary>
        private void ApplySearchFilter()
        {
            // Surrounding spaces are dropped, so "  B2 " searches for "B2" and a whitespace-only
            // box lists everyone.
            var term = SearchText?.Trim() ?? string.Empty;
            _filteredStudents.Clear();
            // Name, room and department are each tested with a case-insensitive Contains under the
            // device's current culture, and null fields count as no match. For example, the term
            // "b2" matches room "B2-14".
            foreach (var student in _students.Where(s => term.Length == 0
                || new[] { s.FullName, s.RoomNumber, s.Department }.Any(x => x?.Contains(term, StringComparison.CurrentCultureIgnoreCase) == true)))
                _filteredStudents.Add(student);
            // Both flags are computed from FilteredStudents.Count, so they are raised after every
            // rebuild.
            OnPropertyChanged(nameof(HasResults));
            OnPropertyChanged(nameof(HasNoResults));
        }

        /// <summary>Opens an empty form with the user name the server offers and the rooms by floor.</summary>
        private async Task OpenNewStudentAsync() => await RunSafeAsync(async () =>
        {
            var form = await _adminUsersApiService.GetNewStudentFormAsync();
            // The chained assignment writes null to every field in the chain, so a reopened form
            // starts empty.
            NewStudentFullName = NewStudentRoomNumber = NewStudentPassword = NewStudentConfirmPassword = null;
            NewStudentPhone = NewStudentClassYear = NewStudentUniversity = NewStudentDepartment = NewStudentNationalId = null;
            // The username comes from the server and can't be typed. The banner after saving
            // reports the one that the server returns.
            GeneratedUsername = form.GeneratedUsername;
            _roomFloors.Clear();
            // Rooms are grouped by floor and the groups are sorted ascending, while rooms inside a
            // floor keep the server's order. For example, rooms on floors 2, 1, 2 give groups "1.
            // Kat" and "2. Kat".
            foreach (var floor in form.RoomOccupancies.GroupBy(r => r.Floor).OrderBy(g => g.Key))
            {
                var group = new AdminRoomFloorGroupViewModel { Floor = floor.Key, FloorLabel = $"{floor.Key}. Kat" };
                foreach (var room in floor)
                    group.Rooms.Add(room);
                _roomFloors.Add(group);
            }
            // The form is opened last, after its username and rooms have been set.
            IsCreateStudentFormOpen = true;
        });

        private void SelectRoom(AdminRoomOccupancyDto room)
        {
            // Walks every room on every floor and leaves IsSelected true only where the room
            // equals the picked one, so at most one room is marked across floors.
            foreach (var r in _roomFloors.SelectMany(f => f.Rooms))
                r.IsSelected = r == room;
            // Only the room number goes into the request. The selection flag is just for display.
            NewStudentRoomNumber = room.RoomNumber;
        }

        /// <summary>The server checks the form; its message is shown either way.</summary>
        private async Task SaveNewStudentAsync() => await RunSafeAsync(async () =>
        {
            // Required text fields travel as empty strings when left blank, and optional ones stay
            // null. The server does all validation.
            var result = await _adminUsersApiService.CreateStudentAsync(new CreateStudentRequestDto
            {
                GeneratedUsername = GeneratedUsername,
                FullName = NewStudentFullName ?? string.Empty,
                RoomNumber = NewStudentRoomNumber ?? string.Empty,
                Password = NewStudentPassword ?? string.Empty,
                ConfirmPassword = NewStudentConfirmPassword ?? string.Empty,
                Phone = NewStudentPhone,
                ClassYear = NewStudentClassYear,
                University = NewStudentUniversity,
                Department = NewStudentDepartment,
                BirthDate = NewStudentBirthDate,
                NationalId = NewStudentNationalId,
                CollectionStatus = NewStudentCollectionStatus,
                ProfileImagePath = NewStudentProfileImagePath,
            });
            if (!result.Success)
            {
                // On failure the form stays open with its values, so the admin can correct them
                // and save again.
                ShowInlineBanner(result.Message, BannerSeverity.Error);
                return;
            }
            // The banner joins the server message, the username the server returned and the
            // password as typed, so the admin can hand the credentials over.
            ShowInlineBanner($"{result.Message} Kullanıcı adı: {result.Username}, şifre: {NewStudentPassword}", BannerSeverity.Success);
            IsCreateStudentFormOpen = false;
            // Reloads so that the new student appears in the list and the search is re-applied.
            await LoadAsync();
        });
    }

    /// <summary>
    /// Holds one floor's rooms for the room picker. Floor and FloorLabel raise no change
    /// notification; in this file they are set only in the object initializer, before the group is
    /// added, while Rooms is observable.
    /// </summary>
    public class AdminRoomFloorGroupViewModel
    {
        private int _floor;
        private string _floorLabel = string.Empty;
        private readonly ObservableCollection<AdminRoomOccupancyDto> _rooms = new();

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

        public ObservableCollection<AdminRoomOccupancyDto> Rooms => _rooms;
    }
}

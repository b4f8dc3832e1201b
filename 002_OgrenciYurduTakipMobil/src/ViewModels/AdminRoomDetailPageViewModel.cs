/*
 * Holds one room's detail screen. Initialize copies a room record from the rooms list into
 * bindable properties and fills the student and complaint collections, and the labels are derived
 * from those values. Each property setter raises its own change, and the change of any label built
 * on it, only when the value differs. The commands toggle the complaint list, or push either the
 * complaints page for one complaint or the student detail page onto the admin tab host.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Views.Admin;

namespace OgrenciYurduTakipMobil.ViewModels;

public class AdminRoomDetailPageViewModel : BaseViewModel
{
    private readonly IServiceProvider _serviceProvider;

    private string _roomNumber = string.Empty;
    private int _floor;
    private int _capacity;
    private int _occupancy;
    private bool _hasProblem;
    private bool _isComplaintListVisible;

    public AdminRoomDetailPageViewModel(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        Students = new();
        Complaints = new();
        // Flipping goes through the setter, which also refreshes the button text.
        ToggleComplaintListCommand = new Command(() => IsComplaintListVisible = !IsComplaintListVisible);
        // The target id is set on the page's view model before the push, so the complaints page
        // already knows which complaint to show. The cast requires the page's BindingContext to be
        // an AdminComplaintsPageViewModel.
        OpenComplaintCommand = new Command<AdminRoomsComplaintSummaryDto>(async complaint =>
        {
            var page = _serviceProvider.GetRequiredService<AdminComplaintsPage>();
            ((AdminComplaintsPageViewModel)page.BindingContext).TargetComplaintId = complaint.Id;
            await AdminTabHostViewModel.Push(page);
        });
        OpenStudentCommand = new Command<AdminRoomsStudentDto>(async student => await AdminStudentDetailPageViewModel.OpenAsync(_serviceProvider, student.UserId));
    }

    /// <summary>Shows the room as the rooms page read it.</summary>
    public void Initialize(AdminRoomsCellDto room)
    {
        (RoomNumber, Floor, Capacity, Occupancy, HasProblem) = (room.RoomNumber, room.Floor, room.Capacity, room.Occupancy, room.HasUnresolvedComplaint);
        // Both collections are cleared first, so calling Initialize again for another room does
        // not mix the lists.
        Students.Clear();
        Complaints.Clear();
        room.Students.ForEach(Students.Add);
        room.Complaints.ForEach(Complaints.Add);
        // These three are computed from the collections rather than from a setter-backed field, so
        // nothing else raises them and they are raised here.
        OnPropertyChanged(nameof(ComplaintCount));
        OnPropertyChanged(nameof(HasStudents));
        OnPropertyChanged(nameof(StudentCountLabel));
    }

    public ObservableCollection<AdminRoomsStudentDto> Students { get; }
    public ObservableCollection<AdminRoomsComplaintSummaryDto> Complaints { get; }

    public string RoomNumber
    {
        get => _roomNumber;
        set
        {
            if (_roomNumber != value)
            {
                _roomNumber = value;
                OnPropertyChanged();
                // Title is built from the room number, so it is raised with it. An empty or blank
                // number gives "Oda Detayı", and "204" gives "Oda 204".
                OnPropertyChanged(nameof(Title));
            }
        }
    }

    public int Floor
    {
        get => _floor;
        set
        {
            if (_floor != value)
            {
                _floor = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(FloorLabel));
            }
        }
    }

    public int Capacity
    {
        get => _capacity;
        set
        {
            if (_capacity != value)
            {
                _capacity = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(CapacityLabel));
            }
        }
    }

    public int Occupancy
    {
        get => _occupancy;
        set
        {
            if (_occupancy != value)
            {
                _occupancy = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(OccupancyLabel));
            }
        }
    }

    public bool HasProblem
    {
        get => _hasProblem;
        set
        {
            if (_hasProblem != value)
            {
                _hasProblem = value;
                OnPropertyChanged();
            }
        }
    }

    public bool IsComplaintListVisible
    {
        get => _isComplaintListVisible;
        set
        {
            if (_isComplaintListVisible != value)
            {
                _isComplaintListVisible = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ToggleComplaintButtonText));
            }
        }
    }

    public int ComplaintCount => Complaints.Count;
    public bool HasStudents => Students.Count > 0;

    // Derived display labels
    public string Title => string.IsNullOrWhiteSpace(_roomNumber) ? "Oda Detayı" : $"Oda {_roomNumber}";
    /// <summary>
    /// For example, floor 3 gives "3. Kat".
    /// </summary>
    public string FloorLabel => $"{_floor}. Kat";
    public string CapacityLabel => _capacity == 1 ? "1 kişilik" : $"{_capacity} kişilik";
    public string OccupancyLabel => _occupancy == 1 ? "1 öğrenci" : $"{_occupancy} öğrenci";
    /// <summary>
    /// Two students give "Öğrenciler (2)"; with none, the count is left out.
    /// </summary>
    public string StudentCountLabel => HasStudents ? $"Öğrenciler ({Students.Count})" : "Öğrenciler";
    public string ToggleComplaintButtonText => IsComplaintListVisible ? "Şikayet Detaylarını Kapat" : "Şikayet Detaylarını Gör";

    public ICommand ToggleComplaintListCommand { get; }
    public ICommand OpenComplaintCommand { get; }
    public ICommand OpenStudentCommand { get; }
}

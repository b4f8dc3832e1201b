/*
 * Loads the rooms overview from the rooms API: four summary counters and one cell per room,
 * ordered by floor and then by slot. Each cell wraps its room record and precomputes one occupancy
 * slot per bed for drawing. Tapping a cell passes that record to the room detail view model
 * through Initialize and pushes the detail page. The detail therefore shows the data from the last
 * load, not a fresh fetch.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;
using OgrenciYurduTakipMobil.Views.Bina;

namespace OgrenciYurduTakipMobil.ViewModels;

public class AdminRoomsPageViewModel : BaseViewModel
{
    private readonly AdminRoomsApiService _api;
    private readonly IServiceProvider _serviceProvider;

    private int _totalRoomCount;
    private int _availableRoomCount;
    private int _problemRoomCount;
    private int _unresolvedComplaintCount;

    public AdminRoomsPageViewModel(AdminRoomsApiService api, IServiceProvider serviceProvider)
    {
        _api = api;
        _serviceProvider = serviceProvider;
        Rooms = new();
        RefreshCommand = new Command(async () => await LoadAsync());
        PullRefreshCommand = new Command(async () => { await LoadAsync(); IsRefreshing = false; });
        OpenRoomCommand = new Command<AdminRoomCellViewModel>(async cell =>
        {
            var page = _serviceProvider.GetRequiredService<AdminRoomDetailPage>();
            ((AdminRoomDetailPageViewModel)page.BindingContext).Initialize(cell.Source);
            await AdminTabHostViewModel.Push(page);
        });
    }

    public ObservableCollection<AdminRoomCellViewModel> Rooms { get; }

    public int TotalRoomCount
    {
        get => _totalRoomCount;
        // Every counter setter also raises HasProblems, so the warning state is re-read whichever
        // counter changes.
        set { if (_totalRoomCount != value) { _totalRoomCount = value; OnPropertyChanged(); OnPropertyChanged(nameof(HasProblems)); } }
    }

    public int AvailableRoomCount
    {
        get => _availableRoomCount;
        set { if (_availableRoomCount != value) { _availableRoomCount = value; OnPropertyChanged(); OnPropertyChanged(nameof(HasProblems)); } }
    }

    public int ProblemRoomCount
    {
        get => _problemRoomCount;
        set { if (_problemRoomCount != value) { _problemRoomCount = value; OnPropertyChanged(); OnPropertyChanged(nameof(HasProblems)); } }
    }

    public int UnresolvedComplaintCount
    {
        get => _unresolvedComplaintCount;
        set { if (_unresolvedComplaintCount != value) { _unresolvedComplaintCount = value; OnPropertyChanged(); OnPropertyChanged(nameof(HasProblems)); } }
    }

    /// <summary>
    /// True when at least one room has a problem or any complaint is unresolved. For example, 0
    /// problem rooms with 2 unresolved complaints still gives true.
    /// </summary>
    public bool HasProblems => ProblemRoomCount > 0 || UnresolvedComplaintCount > 0;

    public ICommand RefreshCommand { get; }
    public ICommand PullRefreshCommand { get; }
    public ICommand OpenRoomCommand { get; }

    /// <summary>
    /// The counters are assigned through their setters so that change notifications fire. Rooms is
    /// cleared only after the fetch returns, so a fetch that throws leaves the old list in place.
    /// </summary>
    private async Task LoadAsync() => await RunSafeAsync(async () =>
    {
        var page = await _api.GetRoomsAsync();
        (TotalRoomCount, AvailableRoomCount, ProblemRoomCount, UnresolvedComplaintCount) =
            (page.TotalRoomCount, page.AvailableRoomCount, page.ProblemRoomCount, page.UnresolvedComplaintCount);
        Rooms.Clear();
        foreach (var room in page.Rooms.OrderBy(r => r.Floor).ThenBy(r => r.Slot))
            Rooms.Add(new AdminRoomCellViewModel(room));
    });
}

public class AdminRoomCellViewModel
{
    private readonly AdminRoomsCellDto _source;
    private readonly List<RoomOccupancySlot> _occupancySlots;

    /// <summary>One slot per bed: the first Occupancy are filled; all are marked in a problem room.</summary>
    public AdminRoomCellViewModel(AdminRoomsCellDto source)
    {
        _source = source;
        // For example, capacity 4 with occupancy 3 gives filled, filled, filled, empty, and an
        // unresolved complaint makes all four carry IsProblem. Capacity 0 yields no slots.
        // Occupancy above capacity still gives one slot per bed, all filled.
        _occupancySlots = Enumerable.Range(0, source.Capacity)
            .Select(i => new RoomOccupancySlot { IsFilled = i < source.Occupancy, IsProblem = source.HasUnresolvedComplaint }).ToList();
    }

    public AdminRoomsCellDto Source => _source;
    /// <summary>
    /// A null room number is shown as empty text.
    /// </summary>
    public string RoomNumber => _source.RoomNumber ?? string.Empty;
    public int Floor => _source.Floor;
    public int Capacity => _source.Capacity;
    public int Occupancy => _source.Occupancy;
    public bool HasProblem => _source.HasUnresolvedComplaint;
    public int ComplaintCount => _source.Complaints.Count;

    public string FloorLabel => $"{_source.Floor}. Kat";
    public string CapacityLabel => _source.Capacity == 1 ? "1 kişilik" : $"{_source.Capacity} kişilik";
    public string OccupancyLabel => _source.Occupancy == 1 ? "1 öğrenci" : $"{_source.Occupancy} öğrenci";

    public List<RoomOccupancySlot> OccupancySlots => _occupancySlots;
}

/// <summary>
/// One bed in a room cell: whether it is taken, and whether its room has an unresolved complaint.
/// </summary>
public class RoomOccupancySlot
{
    public bool IsFilled { get; set; }
    public bool IsProblem { get; set; }
}

/*
 * Loads every complaint, sorts each into the active or resolved list by IsResolved, and writes a
 * count summary into Message. If TargetComplaintId was set before the load, HighlightTarget marks
 * that complaint and raises ComplaintHighlightRequested for the page.
 */
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace OgrenciYurduTakipMobil.ViewModels;

public class AdminComplaintsPageViewModel : BaseViewModel
{
    private readonly ComplaintApiService _complaintApiService;

    private string _message;

    public ObservableCollection<ComplaintItemDto> ActiveComplaints { get; }
    public ObservableCollection<ComplaintItemDto> ResolvedComplaints { get; }

    /// <summary>
    /// Set from outside before a refresh. It is cleared only once a matching complaint is found, so
    /// a load that does not contain it leaves it for the next load.
    /// </summary>
    public int? TargetComplaintId { get; set; }
    public int? HighlightedComplaintId { get; private set; }

    public event EventHandler<ComplaintItemDto> ComplaintHighlightRequested;

    public string Message
    {
        get => _message;
        set
        {
            if (SetProperty(ref _message, value))
                OnPropertyChanged(nameof(HasMessage));
        }
    }

    public bool HasMessage => !string.IsNullOrWhiteSpace(Message);

    public ICommand RefreshCommand { get; }

    public AdminComplaintsPageViewModel(ComplaintApiService complaintApiService)
    {
        _complaintApiService = complaintApiService;
        ActiveComplaints = new();
        ResolvedComplaints = new();
        RefreshCommand = new Command(async () => await RunSafeAsync(LoadAsync));
    }

    private async Task LoadAsync()
    {
        var complaints = await _complaintApiService.GetAllComplaintsAsync();
        ActiveComplaints.Clear();
        ResolvedComplaints.Clear();
        foreach (var complaint in complaints)
            (complaint.IsResolved ? ResolvedComplaints : ActiveComplaints).Add(complaint);
        // With 3 active and 1 resolved complaint this reads "3 aktif, 1 çözülmüş şikayet".
        Message = complaints.Count == 0 ? "Henüz şikayet yok." : $"{ActiveComplaints.Count} aktif, {ResolvedComplaints.Count} çözülmüş şikayet";
        HighlightTarget(complaints);
    }

    /// <summary>The complaint opened from elsewhere (a room's detail) is marked and shown to the page once.</summary>
    private void HighlightTarget(List<ComplaintItemDto> complaints)
    {
        // When TargetComplaintId is null, no int Id equals it, so the method returns without
        // highlighting anything.
        if (complaints.FirstOrDefault(c => c.Id == TargetComplaintId) is not { } target)
            return;
        HighlightedComplaintId = target.Id;
        TargetComplaintId = null;
        OnPropertyChanged(nameof(HighlightedComplaintId));
        ComplaintHighlightRequested?.Invoke(this, target);
    }
}

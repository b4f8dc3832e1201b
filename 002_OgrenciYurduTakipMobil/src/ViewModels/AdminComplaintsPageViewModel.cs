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
    /// Can be set from outside. HighlightedComplaintId can only be changed inside this class.
    /// </summary>
    public int? TargetComplaintId { get; set; }
    public int? HighlightedComplaintId { get; private set; }

    /// <summary>
    /// Subscribers receive the complaint item itself, not just its id.
    /// </summary>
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
}

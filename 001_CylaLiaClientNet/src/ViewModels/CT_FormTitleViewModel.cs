/*
 * Supplies the title texts for a form header and a command that opens a modal WMS form details
 * page. The navigation passed to the constructor is stored and reused both to build the details
 * view model and to push the page. EnableWMSDetails is copied from SecretMode once in the
 * constructor, so later changes there are not seen until the property is set again. The command
 * bails out while the global task lock is held.
 */
namespace CylaLia.Client.Net.ViewModels;

using System.ComponentModel;
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.Input;

using CylaLia.Client.Net.Models.Barcoder.FormData;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.ViewModels.Barcoder;
using CylaLia.Client.Net.Views.Barcoder;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

using Application = Microsoft.Maui.Controls.Application;

public class CT_FormTitleViewModel : INotifyPropertyChanged
{
    INavigation Navigation;
    public CT_FormTitleViewModel(INavigation navigation)
    {
        Navigation = navigation;
        OpenWMSFormDetailsCommand = new AsyncRelayCommand(this.OpenWMSFormDetails);
        EnableWMSDetails = SecretMode.Instance.AllowSecretMode;
    }

    public IAsyncRelayCommand OpenWMSFormDetailsCommand { get; }
    #region Events

    public event PropertyChangedEventHandler PropertyChanged;
    #endregion Events

    #region Properties

    /// <summary>
    /// Title, Title1, Title2 and TitleInfo each notify only under their own name; setting one does
    /// not refresh bindings to the others.
    /// </summary>
    private string _title;
    public string Title
    {
        get => _title;
        set
        {
            _title = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title)));
        }
    }

    private string _title1;
    public string Title1
    {
        get => _title1;
        set
        {
            _title1 = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title1)));
        }
    }

    private string _title2;
    public string Title2
    {
        get => _title2;
        set
        {
            _title2 = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title2)));
        }
    }

    private string _titleInfo;
    public string TitleInfo
    {
        get => _titleInfo;
        set
        {
            _titleInfo = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TitleInfo)));
        }
    }

    private bool _enableWMSDetails;

    public bool EnableWMSDetails
    {
        get => _enableWMSDetails;
        set
        {
            _enableWMSDetails = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EnableWMSDetails)));
        }
    }
    #endregion Properties

    #region Methods
    private async Task OpenWMSFormDetails()
    {
        // While another operation holds the global lock the call simply returns, so a tap during
        // that operation is dropped rather than queued.
        if (GlobalTaskLock.TaskInRun)
            return;

        var viewModel = new WmsFormDetailsViewModel(this.Navigation);
        var page = new WmsFormDetailsPage(viewModel);

        // Routing the push through MainThread keeps the navigation call on the UI thread whichever
        // thread runs this method.
        await MainThread.InvokeOnMainThreadAsync(() => this.Navigation.PushModalAsync(page));
    }
    #endregion Methods
}

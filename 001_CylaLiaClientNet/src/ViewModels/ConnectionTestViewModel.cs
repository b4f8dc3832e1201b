/*
 * Drives a connection test page with three modes, server, ping and download, switched by commands.
 * One ConnectionTestDataRow is created once and reused: each switch clears DataRows, sets that
 * row's template and adds it back, so the list holds just that row. The three button styles mark
 * the active mode by giving its button ButtonNormal and the other two ButtonInverted, both looked
 * up in the application resources. Cancel stops the row's ping test before popping the page.
 */
namespace CylaLia.Client.Net.ViewModels;

using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

using CylaLia.Client.Net.ViewModels.Details;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

using Splat;

public class ConnectionTestViewModel : INotifyPropertyChanged {
    private ObservableCollection<ConnectionTestDataRow> _dataRows;

    private Style _downloadButtonStyle;
    private Style _pingButtonStyle;
    private Style _serverButtonStyle;
    /// <summary>
    /// Because this same row object stays in place across mode switches, Cancel reaches its ping
    /// test whichever template is showing.
    /// </summary>
    private ConnectionTestDataRow dataRow;

    public ConnectionTestViewModel() {
        this.Navigation = Locator.Current.GetService<INavigation>();
        this.DataRows = new ObservableCollection<ConnectionTestDataRow>();

        this.dataRow = new ConnectionTestDataRow(ConnectionTestTemplateEnum.Server);

        // The row is already built with the Server template; SetTemplate still has to run to put
        // it into DataRows, and SetServerButtonActive to fill the three style properties, which
        // start null.
        ConnectionTestTemplateEnum template = ConnectionTestTemplateEnum.Server;
        this.SetTemplate(template);
        this.SetServerButtonActive();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public ICommand CancelCommand {
        get => new Command(this.Cancel);
    }

    public ObservableCollection<ConnectionTestDataRow> DataRows {
        get => _dataRows;
        set {
            _dataRows = value;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.DataRows)));
        }
    }

    public Style DownloadButtonStyle {
        get => _downloadButtonStyle;
        set {
            _downloadButtonStyle = value;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.DownloadButtonStyle)));
        }
    }

    public Style PingButtonStyle {
        get => _pingButtonStyle;
        set {
            _pingButtonStyle = value;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.PingButtonStyle)));
        }
    }

    public ICommand SelectDownloadCommand {
        get => new Command(this.SelectDownload);
    }

    public ICommand SelectPingCommand {
        get => new Command(this.SelectPing);
    }

    public ICommand SelectServerCommand {
        get => new Command(this.SelectServer);
    }

    public Style ServerButtonStyle {
        get => _serverButtonStyle;
        set {
            _serverButtonStyle = value;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.ServerButtonStyle)));
        }
    }

    private INavigation Navigation { get; set; }

    private async void Cancel() {
        // The ping test is stopped before the pop, and the pop itself runs on the UI thread.
        this.dataRow.StopTestPing();
        await MainThread.InvokeOnMainThreadAsync<Page>(() => this.Navigation.PopAsync());
    }

    private void SetDownloadButtonActive() {
        // Both keys must exist in the application resources; a missing key makes the indexer
        // throw, and for SetServerButtonActive that happens inside the constructor.
        var style = Application.Current.Resources;
        this.ServerButtonStyle = (Style)style["ButtonInverted"];
        this.PingButtonStyle = (Style)style["ButtonInverted"];
        this.DownloadButtonStyle = (Style)style["ButtonNormal"];
    }

    private void SetPingButtonActive() {
        var style = Application.Current.Resources;
        this.ServerButtonStyle = (Style)style["ButtonInverted"];
        this.PingButtonStyle = (Style)style["ButtonNormal"];
        this.DownloadButtonStyle = (Style)style["ButtonInverted"];
    }

    private void SetServerButtonActive() {
        var style = Application.Current.Resources;
        this.ServerButtonStyle = (Style)style["ButtonNormal"];
        this.PingButtonStyle = (Style)style["ButtonInverted"];
        this.DownloadButtonStyle = (Style)style["ButtonInverted"];
    }

    private void SetTemplate(ConnectionTestTemplateEnum template) {
        // Clearing before adding keeps a single entry, since adding the same row again without
        // clearing would list it twice. For example, choosing Ping after Server leaves one row
        // whose CurrentTemplate is Ping.
        this.DataRows.Clear();

        this.dataRow.CurrentTemplate = template;
        this.DataRows.Add(this.dataRow);
    }

    private void SelectDownload(object obj) {
        this.SetTemplate(ConnectionTestTemplateEnum.Download);
        this.SetDownloadButtonActive();
    }

    private void SelectPing(object obj) {
        this.SetTemplate(ConnectionTestTemplateEnum.Ping);
        this.SetPingButtonActive();
    }

    private void SelectServer(object obj) {
        this.SetTemplate(ConnectionTestTemplateEnum.Server);
        this.SetServerButtonActive();
    }
}

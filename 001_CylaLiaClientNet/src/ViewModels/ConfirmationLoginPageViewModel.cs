namespace CylaLia.Client.Net.ViewModels;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;

using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.Translations;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.Views;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

using NLog;

using Splat;

/// <summary>
/// Class ConfirmationLoginPageViewModel.
/// Implements the <see cref="INotifyPropertyChanged" />.
/// </summary>
/// <seealso cref="INotifyPropertyChanged" />
public class ConfirmationLoginPageViewModel : INotifyPropertyChanged {
    #region Fields

    /// <summary>
    /// The logger.
    /// </summary>
    private static Logger log = LogManager.GetLogger("ConfirmationLoginPageViewModel");

    /// <summary>
    /// The all actions.
    /// </summary>
    private List<ActionDescription> _allActions;

    /// <summary>
    /// The login.
    /// </summary>
    private string _login;

    /// <summary>
    /// The password.
    /// </summary>
    private string _password;

    /// <summary>
    /// The server.
    /// </summary>
    private string _server;

    /// <summary>
    /// The company.
    /// </summary>
    private string _company;

    /// <summary>
    /// The message.
    /// </summary>
    private string _message;

    /// <summary>
    /// The terminal.
    /// </summary>
    private string _terminal;

    /// <summary>
    /// The show panel.
    /// </summary>
    private bool _showPanel;

    /// <summary>
    /// Is busy.
    /// </summary>
    private bool _isBusy;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfirmationLoginPageViewModel" /> class.
    /// </summary>
    /// <param name="confirmationUser">The confirmation user.</param>
    /// <param name="allActions">All actions.</param>
    public ConfirmationLoginPageViewModel(string confirmationUser, List<ActionDescription> allActions) {
        // The panel starts visible and not busy; LogIn toggles both values and always restores
        // this same state in its finally block.
        this.ShowPanel = true;
        this.IsBusy = false;

        this.Navigation = Locator.Current.GetService<INavigation>();
        this.MessageDialog = Locator.Current.GetService<IMessage>();

        // The local IPv4 address is stored on the shared ServerConnectionHeaders instance, so
        // every later request that uses those headers carries it, not only this screen's.
        var addr = new CylaLia.Client.Net.Tools.ConnectionAdressIP();

        ServerConnectionHeaders.Instance.AddressIPv4 = addr.AddressIPv4;

        // The terminal name is read once here and sent unchanged as terminalName by DoIdentify.
        this.Terminal = Settings.HardwareKey.GetTerminalName();
        // Login is preset from the caller, but DoIdentify sends whatever Login holds when Confirm
        // runs.
        this.Login = confirmationUser;

        _allActions = allActions;
    }

    #endregion Constructors

    #region Events

    /// <summary>
    /// Occurs when a property value changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion Events

    #region Properties

    /// <summary>
    /// Gets or sets the message dialog.
    /// </summary>
    /// <value>The message dialog.</value>
    private IMessage MessageDialog { get; set; }

    /// <summary>
    /// Gets or sets the navigation.
    /// </summary>
    /// <value>The navigation.</value>
    private INavigation Navigation { get; set; }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Confirms the cancel.
    /// </summary>
    private async void ConfirmCancel() {
        // Cancelling only pops the page; the pending actions in _allActions are not handled.
        await MainThread.InvokeOnMainThreadAsync<Page>(() => this.Navigation.PopAsync());
    }

    /// <summary>
    /// Confirms the specified object.
    /// </summary>
    /// <param name="obj">The object.</param>
    private async void Confirm(object obj) {
        await this.LogIn();
    }

    /// <summary>
    /// Login function.
    /// </summary>
    private async Task LogIn() {
        // GlobalTaskLock is shared with other screens; a confirm while another task runs returns
        // without any message.
        if (GlobalTaskLock.TaskInRun)
            return;

        await MainThread.InvokeOnMainThreadAsync(() => {
            this.ShowPanel = false;
            this.IsBusy = true;
        });

        try {
            // The flag is set inside try so the finally block clears it even when login or action
            // handling throws.
            GlobalTaskLock.TaskInRun = true;

            var loginSuccessfull = false;

            // The server call runs off the UI thread; only the boolean result is carried back.
            await Task.Run(async () => { loginSuccessfull = await this.AcceptLogin(); });

            if (loginSuccessfull) {
                // The confirmation page is popped before the pending actions run, so they are
                // handled with this page already off the stack.
                await MainThread.InvokeOnMainThreadAsync<Page>(() => this.Navigation.PopAsync());

                var workflowsService = Locator.Current.GetService<WorkflowsService>();

                await Task.Run(async () => {
                    // This view model is passed to HandleActions as the caller; the actions run
                    // only after a successful identify.
                    await workflowsService.Presenter.HandleActions(this, this.MessageDialog, _allActions);
                });
            }
        } catch (Exception ex) {
            // Failures from login or from action handling are only logged; the user just sees the
            // panel again.
            log.Error(ex, ex.Message);
        } finally {
            // This runs after a successful pop too, so the flags are reset on a page that may no
            // longer be shown.
            GlobalTaskLock.TaskInRun = false;
            await MainThread.InvokeOnMainThreadAsync(() => {
                this.ShowPanel = true;
                this.IsBusy = false;
            });
        }
    }

    /// <summary>
    /// Accepts the login.
    /// </summary>
    /// <returns>Returns true if login is successfull.</returns>
    private async Task<bool> AcceptLogin() {
        if (await this.DoConfirmation())
            return true;

        return false;
    }

    /// <summary>
    /// Confirmation.
    /// </summary>
    /// <returns>Returns if login is successfull.</returns>
    private async Task<bool> DoConfirmation() {
        var conn = Locator.Current.GetService<ServerConnection>();
        var wmsSettings = Locator.Current.GetService<WMSSettings>();

        // The server address is checked before the password, so an empty URL is reported first.
        if (string.IsNullOrEmpty(conn.ServerAddress)) {
            await this.MessageDialog.ShowMessageWindow(
                "Error",
                Translator.CurrentTranslator.Translate("URL cannot be empty"),
                "OK");
            return false;
        }

        // Only the password is checked here, although the message names both fields.
        if (string.IsNullOrEmpty(this.Password)) {
            await this.MessageDialog.ShowMessageWindow(
                string.Empty,
                Translator.CurrentTranslator.Translate("Login or password empty"),
                "OK");
            return false;
        }

        var (success, identity) = await this.DoIdentify(conn, wmsSettings);

        // DoIdentify reports failure only when ErrorMessage is non-empty; that text is used as a
        // translation key.
        if (!success) {
            if (!string.IsNullOrEmpty(identity.ErrorMessage)) {
                var translatedError = Translator.CurrentTranslator.Translate(identity.ErrorMessage);
                await this.MessageDialog.ShowMessageWindow(
                    "Error",
                    translatedError,
                    "OK");
            }

            return false;
        }

        return true;
    }

    /// <summary>
    /// Identifies the specified connection.
    /// </summary>
    /// <param name="conn">The connection.</param>
    /// <param name="wmsSettings">The WMS settings.</param>
    /// <returns>The result of login service.</returns>
    private async Task<(bool success, IdentityModel identity)> DoIdentify(ServerConnection conn, WMSSettings wmsSettings) {
        var deviceUniqueIDService = new DeviceUniqueIDService();

        var deviceId = deviceUniqueIDService.GetDeviceID();
        var terminalName = this.Terminal;
        var userName = this.Login;
        var password = this.Password;

        // Success is decided solely by an empty ErrorMessage in the result.
        var identityResult = await conn.Identify(true, deviceId, terminalName, userName, password, string.Empty);

        if (!string.IsNullOrEmpty(identityResult.ErrorMessage))
            return (false, identityResult);

        log.Info("Login successfull");

        return (true, identityResult);
    }

    /// <summary>
    /// Loads the server information.
    /// </summary>
    public void LoadServerInfo() {
        // This is not called by the constructor; Server and Company stay null until a caller
        // invokes it.
        this.Server = CompanyManager.Manager.ServerName;
        this.Company = CompanyManager.Manager.CompanyName;
    }

    #endregion Methods

    #region Properties ReactionToList

    /// <summary>
    /// Gets or sets the login.
    /// </summary>
    /// <value>The login.</value>
    public string Login {
        get => _login;
        set {
            _login = value;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Login)));
        }
    }

    /// <summary>
    /// Gets or sets the password.
    /// </summary>
    /// <value>The password.</value>
    public string Password {
        get => _password;
        set {
            _password = value;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Password)));
        }
    }

    /// <summary>
    /// Gets or sets the server.
    /// </summary>
    /// <value>The server.</value>
    public string Server {
        get => _server;
        set {
            _server = value;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Server)));
        }
    }

    /// <summary>
    /// Gets or sets the company.
    /// </summary>
    /// <value>The company.</value>
    public string Company {
        get => _company;
        set {
            _company = value;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Company)));
        }
    }

    /// <summary>
    /// Gets or sets the message.
    /// </summary>
    /// <value>The message.</value>
    public string Message {
        get => _message;
        set {
            _message = value;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Message)));
        }
    }

    /// <summary>
    /// Gets or sets the terminal.
    /// </summary>
    /// <value>The terminal.</value>
    public string Terminal {
        get => _terminal;
        set {
            _terminal = value;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Terminal)));
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [show panel].
    /// </summary>
    /// <value><c>true</c> if [show panel]; otherwise, <c>false</c>.</value>
    public bool ShowPanel {
        get => _showPanel;
        set {
            _showPanel = value;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.ShowPanel)));
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is busy.
    /// </summary>
    /// <value><c>true</c> if this instance is busy; otherwise, <c>false</c>.</value>
    public bool IsBusy {
        get => _isBusy;
        set {
            _isBusy = value;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.IsBusy)));
        }
    }

    /// <summary>
    /// Gets the confirmation command.
    /// </summary>
    /// <value>The confirmation command.</value>
    public ICommand ConfirmCommand {
        // Each read returns a new Command instance.
        get => new Command(this.Confirm);
    }

    /// <summary>
    /// Gets the confirmation cancel command.
    /// </summary>
    /// <value>The confirmation cancel command.</value>
    public ICommand ConfirmCancelCommand {
        get => new Command(this.ConfirmCancel);
    }

    #endregion Properties ReactionToList
}

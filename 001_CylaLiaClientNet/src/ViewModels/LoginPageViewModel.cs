/*
 * Drives the login screen: it holds the bound credential and server fields, exposes the screen's
 * commands and runs authentication. LogIn uses the shared GlobalTaskLock flag to refuse a second
 * concurrent run, hides the panel on the main thread, then runs AcceptLogin or AcceptRelogin on a
 * background task. Both paths go through DoAuthentication, which checks input before calling
 * DoIdentify. On success DoIdentify replaces the ConnectionUser and WMSSettings registered in the
 * Splat locator and fills the shared ServerConnectionHeaders singleton. In relogin mode the
 * constructor snapshots server, database and user so AcceptRelogin can decide between reloading
 * the main form and just popping this page.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using System.ComponentModel;
using System.Windows.Input;
using System.Threading.Tasks;

using NLog;

using CylaLia.Client.Net.Translations;
using CylaLia.Client.Net.Logs;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Models.Barcoder.FormData;
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.WeightScale;
using CylaLia.Client.Net.Presenters;

namespace CylaLia.Client.Net.ViewModels
{
    public class LoginPageViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// One static logger shared by every instance; DoIdentify writes the success line to it and
        /// LogIn writes caught exceptions to it.
        /// </summary>
        private static NLog.Logger log = LogManager.GetLogger("LoginPageViewModel");

        private INavigation Navigation { get; set; }
        private CylaLia.Client.Net.Dialogs.IMessage MessageDialog { get; set; }

        /// <summary>
        /// Set once in the constructor and never changed; it decides whether a successful login
        /// pushes MainPage (false) or runs the compare-and-reload or pop logic (true).
        /// </summary>
        private bool IsReloginPage { get; set; }

        /// <summary>
        /// These three snapshot fields are filled only when IsReloginPage is true and stay null
        /// otherwise; AcceptRelogin treats a null old user as "no reload needed".
        /// </summary>
        private string oldServerName { get; set; }
        private string oldDatabaseName { get; set; }
        private CylaLia.Client.Net.Models.ConnectionUser oldConnectionUser { get; set; }

        /// <summary>
        /// Resolves navigation and the message dialog from Splat and writes this device's IPv4
        /// address into the shared ServerConnectionHeaders singleton. Terminal is filled from the
        /// hardware key so DoIdentify can send it.
        /// </summary>
        public LoginPageViewModel(bool isReloginPage = false)
        {
            ShowPanel = true;
            IsBusy = false;
            Navigation = Splat.Locator.Current.GetService<INavigation>();
            MessageDialog = Splat.Locator.Current.GetService<CylaLia.Client.Net.Dialogs.IMessage>();
            CylaLia.Client.Net.Tools.ConnectionAdressIP connAddr = new ConnectionAdressIP();
            Models.ServerConnectionHeaders.Instance.AddressIPv4 = connAddr.AddressIPv4;

            Terminal = Settings.HardwareKey.GetTerminalName();
            IsReloginPage = isReloginPage;
            CameraButtonVisible = false;

            // The snapshot is taken at construction, so any server, database or user change made
            // while this page is open counts as a difference in AcceptRelogin.
            if (IsReloginPage)
            {
                oldServerName = Tools.CompanyManager.Manager.ServerName;
                oldDatabaseName = Tools.CompanyManager.Manager.DatabaseName;
                oldConnectionUser = Splat.Locator.Current.GetService<Models.ConnectionUser>();
            }
        }

        #region Props

        private string _login;
        public string Login
        {
            get => _login;
            set { _login = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Login")); }
        }

        private string _password;
        public string Password
        {
            get => _password;
            set { _password = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Password")); }
        }

        private string _server;
        public string Server
        {
            get => _server;

            set { _server = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Server")); }
        }

        private string _company;
        public string Company
        {
            get => _company;
            set { _company = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Company")); }
        }

        private string _message;
        public string Message
        {
            get => _message;
            set { _message = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Message")); }
        }

        private string _terminal;
        public string Terminal
        {
            get => _terminal;
            set { _terminal = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Terminal")); }
        }

        private bool _showPanel;
        public bool ShowPanel
        {
            get => _showPanel;
            set { _showPanel = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ShowPanel")); }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set { _isBusy = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsBusy")); }
        }

        private bool _cameraButtonVisible;
        public bool CameraButtonVisible
        {
            get => _cameraButtonVisible;
            set { _cameraButtonVisible = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CameraButtonVisible")); }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each read of these getters builds a new Command around the private handler; none of them
        /// carries its own state.
        /// </summary>
        public ICommand AcceptCommand { get { return new Command(Accept); } }

        public ICommand CancelCommand { get { return new Command(Cancel); } }

        public ICommand ChangeDbCommand { get { return new Command(ChangeDb); } }

        public ICommand OptionsCommand { get { return new Command(Options); } }

        public ICommand ResetFormCommand { get { return new Command(ResetForm); } }

        public ICommand SwipeCommand { get { return new Command(SwipeMethod); } }

        /// <summary>
        /// CameraCommand is bound to the same handler as SwipeCommand.
        /// </summary>
        public ICommand CameraCommand { get { return new Command(SwipeMethod); } }

        private async void SwipeMethod(object obj)
        {
        }

        /// <summary>
        /// An empty scannerValue means a typed login; a non-empty one is a scanned code that
        /// replaces login and password in DoIdentify. If another task already holds
        /// GlobalTaskLock.TaskInRun, the method returns without doing anything.
        /// </summary>
        public async Task LogIn(string scannerValue)
        {
            if (CylaLia.Client.Net.Tools.GlobalTaskLock.TaskInRun)
            {
                return;
            }

            try
            {
                // The flag is raised before any UI change, and the finally block clears it again
                // even when authentication throws.
                GlobalTaskLock.TaskInRun = true;
                // ShowPanel and IsBusy are bound to the view, so they are changed on the main
                // thread.
                await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() =>
                {
                    ShowPanel = false;
                    IsBusy = true;
                });
                bool loginSuccessfull = false;
                // These defaults mean that an exception inside the background task leaves both
                // results as failures, so no navigation happens.
                ReLoginResult reloginResult = new ReLoginResult() { IsSuccess = false };

                // Authentication, including its server calls, runs off the UI thread; only one of
                // the two results is filled, depending on IsReloginPage.
                await Task.Run(async () =>
                {
                    if (!IsReloginPage)
                    {
                        loginSuccessfull = await AcceptLogin(scannerValue);
                    }
                    else
                    {
                        reloginResult = await AcceptRelogin(scannerValue);
                    }

                });

                // A first login that succeeds pushes MainPage onto the same navigation stack that
                // this page uses.
                if (!IsReloginPage & loginSuccessfull)
                {
                    await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() => Navigation.PushAsync(new CylaLia.Client.Net.Views.MainPage(Navigation)));
                }
                // A successful relogin with a changed user, server or database raises the
                // main-form reload through ReloadMainForm.Manager. Otherwise it just returns to
                // the previous page.
                if (IsReloginPage && reloginResult.IsSuccess)
                {
                    if (reloginResult.ReloadMainForm)
                    {
                        ReloadMainForm.Manager.DoEventLoginFormLoad();
                    }
                    else
                    {
                        await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() => Navigation.PopAsync());
                    }
                }
            }
            catch (Exception exc)
            {
                // The exception is logged and swallowed; the finally block still restores the
                // panel, so the user can try again.
                log.Error(exc, exc.Message);
            }
            finally
            {
                GlobalTaskLock.TaskInRun = false;

                await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() =>
                {
                    ShowPanel = true;
                    IsBusy = false;
                });
            }
        }

        public void LoadUserData()
        {
        }


        /// <summary>
        /// Passes an empty scanner value, so DoAuthentication requires a typed login and password.
        /// </summary>
        private async void Accept()
        {
            await LogIn("");
        }

        private async Task<bool> AcceptLogin(string scannerValue = "")
        {
            bool success = false;
            bool isScannerAction = false;

            if (!string.IsNullOrEmpty(scannerValue))
            {
                isScannerAction = true;
            }

            // The secret-key state is read before the awaited authentication, so it reflects the
            // moment the user pressed accept. If authentication fails, AllowSecretMode is left
            // untouched, and this method never sets it back to false.
            bool isSecretKeyHolded = CylaLia.Client.Net.Models.Barcoder.FormData.SecretMode.Instance.IsSecretKeyHolding;
            if (await DoAuthentication(isScannerAction, scannerValue))
            {

                if (isSecretKeyHolded)
                {
                    CylaLia.Client.Net.Models.Barcoder.FormData.SecretMode.Instance.AllowSecretMode = true;
                }

                success = true;
            }
            return success;
        }

        /// <summary>
        /// Compares the snapshot with the state after a successful login. Example: the old user "A"
        /// on server S and database D logs in again as user "B" on S and D, which gives
        /// ReloadMainForm true; the same user on the same S and D gives false and the page pops. If
        /// either user object is null, no reload is requested.
        /// </summary>
        private async Task<ReLoginResult> AcceptRelogin(string scannerValue = "")
        {
            ReLoginResult result = new ReLoginResult();
            
            bool isScannerAction = false;

            if (!string.IsNullOrEmpty(scannerValue))
            {
                isScannerAction = true;
            }

            if (await DoAuthentication(isScannerAction, scannerValue))
            {
                string newServerName = Tools.CompanyManager.Manager.ServerName;
                string newDatabaseName = Tools.CompanyManager.Manager.DatabaseName;
                CylaLia.Client.Net.Models.ConnectionUser newUser = Splat.Locator.Current.GetService<Models.ConnectionUser>();

                result.IsSuccess = true;
                if (oldConnectionUser != null && newUser != null)
                {
                    if (oldConnectionUser.UserNameWMS != newUser.UserNameWMS || oldServerName != newServerName || oldDatabaseName != newDatabaseName)
                    {
                        result.ReloadMainForm = true;
                    }
                    else
                    {
                        result.ReloadMainForm = false;
                    }
                }
                else
                {
                    result.ReloadMainForm = false;
                }
               
            }
            else
            {
                result.IsSuccess = false;
            }

            return result;
        }

        /// <summary>
        /// Exits the whole application through the registered IApplicationExit service rather than
        /// navigating back.
        /// </summary>
        private void Cancel()
        {
            var exitService = Splat.Locator.Current.GetService<IApplicationExit>();
            exitService.QuitApplication();
        }

        /// <summary>
        /// Opens database selection. In multi-tenant mode the login and password must be filled
        /// first, because SelectCompanyPage receives them. Without a server address the method
        /// returns quietly; if CheckConnectionServer fails, that method has already shown its own
        /// dialog.
        /// </summary>
        private async void ChangeDb()
        {
            var serverConn = Splat.Locator.Current.GetService<CylaLia.Client.Net.Models.ServerConnection>();

            bool isMultiTenant = serverConn.GetIsMultiTenant();
            bool hasCredentials = ValidationMultiTenantEmptyCredentials();

            if (isMultiTenant && !hasCredentials)
            {
                string message = CylaLia.Client.Net.Translations.Translator.CurrentTranslator.Translate("You are using SAP Multi Tenant, please enter your login and password before selecting the database");
                await MessageDialog.ShowMessageWindow("", message, "OK");
                return;
            }

            if (serverConn == null || string.IsNullOrEmpty(serverConn.ServerAddress.ToString()))
            {
                return;

            }
            // A missing server version stops here after its message dialog.
            if (!await CheckConnectionServer())
            { return; }


            // The current Login and Password are passed to the new page as they stand at this
            // moment.
            await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() => Navigation.PushAsync(new CylaLia.Client.Net.Views.SelectCompanyPage(Login, Password)));
        }

        private async void Options()
        {
            await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() => Navigation.PushAsync(new CylaLia.Client.Net.Views.Settings.OptionsPageNew()));
        }

        /// <summary>
        /// Clears only the credentials; Server, Company and Terminal keep their values.
        /// </summary>
        private void ResetForm()
        {
            Login = string.Empty;
            Password = string.Empty;
        }

        /// <summary>
        /// The server counts as reachable only when GetServerInfo returns a non-empty
        /// ServerVersion. Otherwise the server's ErrorMsg is shown, or a translated generic message
        /// when that is empty, and the method returns false.
        /// </summary>
        private async Task<bool> CheckConnectionServer()
        {
            var connection = Splat.Locator.Current.GetService<CylaLia.Client.Net.Models.ServerConnection>();
            Net.UI.ServerInfo serverInfo = connection.GetServerInfo();

            if (string.IsNullOrEmpty(serverInfo.ServerVersion))
            {
                if (string.IsNullOrEmpty(serverInfo.ErrorMsg))
                {
                    await MessageDialog.ShowMessageWindow("", Translator.CurrentTranslator.Translate("Connection server error"), "OK");
                    return false;
                }
                else
                {
                    await MessageDialog.ShowMessageWindow("", serverInfo.ErrorMsg, "OK");
                    return false;
                }


            }
            else
            {
                return true;
            }

        }
        /// <summary>
        /// Returns true only when both Login and Password are non-empty. It is used both for typed
        /// logins and for the multi-tenant check in ChangeDb.
        /// </summary>
        private bool ValidationMultiTenantEmptyCredentials()
        {
            if (string.IsNullOrEmpty(Login) || string.IsNullOrEmpty(Password))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the server and company names from CompanyManager into the bound fields; nothing
        /// in this class calls it, so the page decides when to refresh them.
        /// </summary>
        public void LoadServerInfo()
        {
            Server = Tools.CompanyManager.Manager.ServerName;
            Company = Tools.CompanyManager.Manager.CompanyName;
        }

        /// <summary>
        /// Checks run in a fixed order: a server address is required first, then typed credentials
        /// (skipped for scanner logins), then DoIdentify. A failure dialog appears only when the
        /// model carries an ErrorMessage, so a reply with an empty token and no message fails
        /// without any dialog.
        /// </summary>
        private async Task<bool> DoAuthentication(bool scannerAction, string scannerValue)
        {
            var conn = Splat.Locator.Current.GetService<CylaLia.Client.Net.Models.ServerConnection>();
            var wmsSettings = Splat.Locator.Current.GetService<CylaLia.Client.Net.Settings.WMSSettings>();

            if (string.IsNullOrEmpty(conn.ServerAddress))
            {
                await MessageDialog.ShowMessageWindow("Error", CylaLia.Client.Net.Translations.Translator.CurrentTranslator.Translate("URL cannot be empty"), "OK");
                return false;
            }

            if (!scannerAction)
            {
                if (!ValidationMultiTenantEmptyCredentials())
                {
                    await MessageDialog.ShowMessageWindow("", CylaLia.Client.Net.Translations.Translator.CurrentTranslator.Translate("Login or password empty"), "OK");
                    return false;
                }
            }

            (bool SuccessLogin, IdentityModel Model) = await DoIdentify(conn, wmsSettings, scannerValue);

            if (!SuccessLogin)
            {
                if (!String.IsNullOrEmpty(Model.ErrorMessage))
                {
                    var translated = Translator.CurrentTranslator.Translate(Model.ErrorMessage);
                    await MessageDialog.ShowMessageWindow("Error", translated, "OK");
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Identifies the device and user against the server. On success it installs the new
        /// session state in the locator and in the shared headers.
        /// </summary>
        private async Task<(bool, IdentityModel)> DoIdentify(CylaLia.Client.Net.Models.ServerConnection conn, WMSSettings wmsSettings, string scannerValue)
        {
            var deviceIDService = new CylaLia.Client.Net.Settings.DeviceUniqueIDService();
            string uniqueHardwareID = "";
            string terminal = "";

            uniqueHardwareID = deviceIDService.GetDeviceID();
            terminal = Terminal;

            // For a scanner login the bound Login and Password are cleared, so only scannerValue
            // identifies the user; the cleared fields also show in the view.
            if (!String.IsNullOrEmpty(scannerValue))
            {
                Login = String.Empty;
                Password = String.Empty;
            }

            var Model = await conn.Identify(false, uniqueHardwareID, terminal, Login, Password, scannerValue);

            
            // Either an error message or a missing token counts as failure. In both cases nothing
            // is registered, so the previously registered ConnectionUser and headers remain.
            if (!String.IsNullOrEmpty(Model.ErrorMessage))
            {
                return (false, Model);
            }

            if (String.IsNullOrEmpty(Model.Token))
            {
                return (false, Model);
            }

            // The old registration is removed before the new one is added, so later GetService
            // calls return the new user; AcceptRelogin reads it right after this to compare with
            // its snapshot.
            Splat.Locator.CurrentMutable.UnregisterCurrent<CylaLia.Client.Net.Models.ConnectionUser>();
            Splat.Locator.CurrentMutable.RegisterConstant(new CylaLia.Client.Net.Models.ConnectionUser(Model.UserNameWMS, Model.UserNameSAP));

            Models.ServerConnectionHeaders.Instance.Token = Model.Token;
            Models.ServerConnectionHeaders.Instance.UserNameWMS = Model.UserNameWMS;
            Models.ServerConnectionHeaders.Instance.UserNameSAP = Model.UserNameSAP;

            // The scanner prefix, suffix and group separator come from local settings, not from
            // the server reply.
            Models.ServerConnectionHeaders.Instance.ScannerPrefix = SettingsManager.GetScannerPrefix();
            Models.ServerConnectionHeaders.Instance.ScannerSufix = SettingsManager.GetScannerSuffix();
            Models.ServerConnectionHeaders.Instance.ScannerGroupSeparator = SettingsManager.GetScannerGroupSeparator();

            // The passed-in settings are replaced by the server's WMS settings. These are applied
            // on the client, and the translator is reset before the settings object is registered
            // in place of the old one.
            wmsSettings = conn.GetWMSSettings();
            wmsSettings.LoadSettingOnClient();

            Translator.ResetTranslator();

            Splat.Locator.CurrentMutable.UnregisterCurrent<Settings.WMSSettings>();
            Splat.Locator.CurrentMutable.RegisterConstant(wmsSettings);

            // When a weight scale is enabled, its Connected property is read on a background task
            // whose result is discarded; login does not wait for it.
            if (WeightScaleSettings.Manager.WeightScaleEnabled)
            {
                _ = Task.Run(() => {
                    _ = WeightScaleManager.Manager.WeightScaleService.Connected;
                });
            }

            // Telemetry is set up only when the "EnableTelemetry" app setting is true.
            if (CylaLia.Client.Net.Settings.SettingsManager.GetConfigAppSettingsBoolValue("EnableTelemetry"))
            {
                Logs.TelemetryManager.SetupTelemetry();
            }
            log.Info("Login successfull");

            return (true, Model);
        }
    }
}

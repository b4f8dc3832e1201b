/*
 * Backs an about page that shows translated labels beside server, company, database, version, user
 * and terminal details. The constructor resolves navigation from Splat's Locator, translates every
 * label and loads all details once; nothing here reloads them afterwards except the client
 * version. A tap switches the client version into edit mode, and saving writes an override setting
 * and reloads the displayed version. Cancel pops the page from the navigation stack.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.Translations;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Splat;

namespace CylaLia.Client.Net.ViewModels
{
    public class WMSInfoPageViewModel : INotifyPropertyChanged
    {
        private string companyName;
        private string companyDB;
        private string serverName;
        private string serverVersion;
        private string clientVersion;
        private string clientVersionPlusBuild;
        private string userNameWMS;
        private string userNameSAP;
        private string terminalId;
        private string lbTitleText;
        private string lbCompanyName;
        private string lbCompanyDB;
        private string lbServerName;
        private string lbServerVersion;
        private string lbClientVersion;
        private string lbUserNameWMS;
        private string lbUserNameSAP;
        private string lbTerminalId;
        private bool labelVersionVisible;
        private bool editVersionVisible;
        /// <summary>
        /// Resolved from the Locator in the constructor; Cancel pops the current page through it.
        /// </summary>
        private INavigation Navigation { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every property setter in this class stores the value and raises PropertyChanged with its
        /// own name on each assignment, even when the value is unchanged. The Lb properties carry
        /// label text, and the others carry the values shown beside those labels.
        /// </summary>
        public string CompanyName
        {
            get { return companyName; }
            set
            {
                companyName = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("CompanyName"));
                }
            }
        }

        public string CompanyDB
        {
            get { return companyDB; }
            set
            {
                companyDB = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("CompanyDB"));
                }
            }
        }

        public string ServerName
        {
            get { return serverName; }
            set
            {
                serverName = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("ServerName"));
                }
            }
        }

        public string ServerVersion
        {
            get { return serverVersion; }
            set
            {
                serverVersion = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("ServerVersion"));
                }
            }
        }

        public string ClientVersion
        {
            get { return clientVersion; }
            set
            {
                clientVersion = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("ClientVersion"));
                }
            }
        }

        public string ClientVersionPlusBuild
        {
            get { return clientVersionPlusBuild; }
            set
            {
                clientVersionPlusBuild = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("ClientVersionPlusBuild"));
                }
            }
        }

        public string UserNameWMS
        {
            get { return userNameWMS; }
            set
            {
                userNameWMS = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("UserNameWMS"));
                }
            }
        }

        public string UserNameSAP
        {
            get { return userNameSAP; }
            set
            {
                userNameSAP = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("UserNameSAP"));
                }
            }
        }

        public string LbTitleText
        {
            get { return lbTitleText; }
            set
            {
                lbTitleText = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("LbTitleText"));
                }
            }
        }

        public string LbCompanyName
        {
            get { return lbCompanyName; }
            set
            {
                lbCompanyName = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("LbCompanyName"));
                }
            }
        }

        public string LbCompanyDB
        {
            get { return lbCompanyDB; }
            set
            {
                lbCompanyDB = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("LbCompanyDB"));
                }
            }
        }

        public string LbServerName
        {
            get { return lbServerName; }
            set
            {
                lbServerName = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("LbServerName"));
                }
            }
        }

        public string LbServerVersion
        {
            get { return lbServerVersion; }
            set
            {
                lbServerVersion = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("LbServerVersion"));
                }
            }
        }

        public string LbClientVersion
        {
            get { return lbClientVersion; }
            set
            {
                lbClientVersion = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("LbClientVersion"));
                }
            }
        }

        public string LbUserNameWMS
        {
            get { return lbUserNameWMS; }
            set
            {
                lbUserNameWMS = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("LbUserNameWMS"));
                }
            }
        }

        public string LbUserNameSAP
        {
            get { return lbUserNameSAP; }
            set
            {
                lbUserNameSAP = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("LbUserNameSAP"));
                }
            }
        }


        /// <summary>
        /// LabelVersionVisible and EditVersionVisible are set as an opposite pair everywhere in
        /// this class, by the constructor, VersionTapped and SaveVersion, so one of the version
        /// label and its edit field is shown at a time.
        /// </summary>
        public bool LabelVersionVisible
        {
            get { return labelVersionVisible; }
            set
            {
                labelVersionVisible = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("LabelVersionVisible"));
                }
            }
        }

        public bool EditVersionVisible
        {
            get { return editVersionVisible; }
            set
            {
                editVersionVisible = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("EditVersionVisible"));
                }
            }
        }

        public string LbTerminalId
        {
            get { return lbTerminalId; }
            set
            {
                lbTerminalId = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("LbTerminalId"));
                }
            }
        }

        public string TerminalId
        {
            get { return terminalId; }
            set
            {
                terminalId = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("TerminalId"));
                }
            }
        }

        /// <summary>
        /// Everything below runs synchronously, including the GetServerInfo call. The properties
        /// are assigned before any handler can subscribe to this new instance, so no listener sees
        /// these first changes; bindings read the values when they attach.
        /// </summary>
        public WMSInfoPageViewModel()
        {
            Navigation = Locator.Current.GetService<INavigation>();
            LabelVersionVisible = true;
            EditVersionVisible = false;
            LoadTranslationStrings();
            LoadServerInfo();
        }

        /// <summary>
        /// Each English caption is the key passed to the current translator, and the result feeds
        /// the matching Lb property.
        /// </summary>
        private void LoadTranslationStrings()
        {
            LbTitleText = Translator.CurrentTranslator.Translate("About CT WMS Client");
            LbServerName = Translator.CurrentTranslator.Translate("Server Name");
            LbCompanyName = Translator.CurrentTranslator.Translate("Company Name");
            LbCompanyDB = Translator.CurrentTranslator.Translate("Database Name");
            LbServerVersion = Translator.CurrentTranslator.Translate("Server Version");
            LbClientVersion = Translator.CurrentTranslator.Translate("Client Version");
            LbUserNameWMS = Translator.CurrentTranslator.Translate("WMS User Name");
            LbUserNameSAP = Translator.CurrentTranslator.Translate("SAP User Name");
            LbTerminalId = Translator.CurrentTranslator.Translate("Terminal ID");
        }

        public ICommand CancelCommand
        {
            get { return new Command(Cancel); }
        }

        /// <summary>
        /// async void because a Command invokes it; the pop is marshalled to the main thread
        /// because it changes the UI.
        /// </summary>
        private async void Cancel()
        {
            await MainThread.InvokeOnMainThreadAsync(() => Navigation.PopAsync());
        }

        public ICommand SaveVersionCommand
        {
            get { return new Command(SaveVersion); }
        }

        public ICommand VersionTappedCommand
        {
            get { return new Command(VersionTapped); }
        }

        /// <summary>
        /// Switches from the read-only version label to the edit field; nothing is stored until
        /// SaveVersion runs.
        /// </summary>
        private void VersionTapped()
        {
            LabelVersionVisible = false;
            EditVersionVisible = true;
        }

        /// <summary>
        /// Stores the current ClientVersion under the OverrideClientVersion setting, then reloads
        /// ClientVersion from WMSSettings.GetClientVersion. Afterwards the field shows what that
        /// method returns, which need not be the text that was saved.
        /// </summary>
        private void SaveVersion()
        {
            LabelVersionVisible = true;
            EditVersionVisible = false;
            SettingsManager.SetConfigAppSettingsValue("OverrideClientVersion", ClientVersion);
            LoadClientVersionInfo();
        }

        /// <summary>
        /// Called from LoadServerInfo and SaveVersion; it is the only place in this class that
        /// assigns ClientVersion.
        /// </summary>
        private void LoadClientVersionInfo()
        {
            ClientVersion = WMSSettings.GetClientVersion();
        }

        private void LoadServerInfo()
        {
            LoadClientVersionInfo();
            var validationMessage = string.Empty;
            // The address checked is the configured serverAddress setting. When it fails
            // validation, only the client version has been loaded and every other detail stays
            // null.
            if (!SettingsManager.IsServerAddressValid(SettingsManager.GetConfigAppSettingsValue("serverAddress"), out validationMessage))
                return;

            // ServerVersion comes from the server request, while the server, company and database
            // names come from CompanyManager.Manager.
            var serverInfo = Locator.Current.GetService<ServerConnection>().GetServerInfo();
            var connectionUser = Locator.Current.GetService<ConnectionUser>();
            ServerName = CompanyManager.Manager.ServerName;
            CompanyName = CompanyManager.Manager.CompanyName;
            CompanyDB = CompanyManager.Manager.DatabaseName;
            ServerVersion = serverInfo.ServerVersion;
            // Without a registered ConnectionUser, the two user-name fields stay null.
            if (connectionUser != null)
            {
                UserNameSAP = connectionUser.UserNameSAP;
                UserNameWMS = connectionUser.UserNameWMS;
            }
            // A new DeviceUniqueIDService is created on each load, and its GetDeviceID result is
            // shown as the terminal id.
            var id = new DeviceUniqueIDService();
            TerminalId = id.GetDeviceID();
        }
    }
}

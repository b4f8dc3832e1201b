/*
 * Holds the selected company, database and server, read from app settings when an instance is
 * created and written back whenever SetCompany runs. Manager creates one shared instance on first
 * access and returns it afterwards. SetCompany tells its caller through doLogOut whether the
 * selection changed.
 */
using CylaLia.Client.Net.Settings;

namespace CylaLia.Client.Net.Tools
{
    public class CompanyManager
    {
        public CompanyManager()
        {
            LoadCompanyDetails();
        }

        private static CompanyManager _manager { get; set; }

        public static CompanyManager Manager
        {
            get
            {
                if (_manager is null)
                {
                    _manager = new CompanyManager();
                }
                return _manager;
            }
        }

        public string CompanyName { get; set; }
        public string DatabaseName { get; set; }
        public string ServerName { get; set; }

        private void LoadCompanyDetails()
        {
            this.CompanyName = SettingsManager.GetConfigAppSettingsValue("CompanyName");
            this.DatabaseName = SettingsManager.GetConfigAppSettingsValue("DatabaseName");
            this.ServerName = SettingsManager.GetConfigAppSettingsValue("ServerName");
        }

        public void SetCompany(string companyName, string dataBaseName, string serverName, out bool doLogOut)
        {
            doLogOut = false;
            // string.Equals here is ordinal and case-sensitive, so "Demo" against "demo" sets
            // doLogOut to true. A stored value that is null makes this line throw
            // NullReferenceException.
            if (!this.CompanyName.Equals(companyName) || !this.DatabaseName.Equals(dataBaseName) || !this.ServerName.Equals(serverName))
            {
                doLogOut = true;
            }
            // The new values are stored and saved even when nothing changed.
            this.CompanyName = companyName;
            this.DatabaseName = dataBaseName;
            this.ServerName = serverName;

            SettingsManager.SetConfigAppSettingsValue("CompanyName", companyName);
            SettingsManager.SetConfigAppSettingsValue("DatabaseName", dataBaseName);
            SettingsManager.SetConfigAppSettingsValue("ServerName", serverName);
        }
    }
}

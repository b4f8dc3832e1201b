/*
 * Holds four strings for a server name, a version, a company name and a database name. Each
 * property reads and writes its own backing field with no checks, so any value, including null, is
 * kept as given.
 */
namespace CylaLia.Client.Net.Models
{
    public class CompanyDbInfo
    {
        private string serverName;
        private string version;
        private string companyName;
        private string databaseName;

        public string ServerName
        {
            get { return serverName; }
            set { serverName = value; }
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        public string CompanyName
        {
            get { return companyName; }
            set { companyName = value; }
        }

        public string DatabaseName
        {
            get { return databaseName; }
            set { databaseName = value; }
        }
    }
}

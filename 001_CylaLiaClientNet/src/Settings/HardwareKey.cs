/*
 * Builds workstation identifiers: a lowercase terminal name from host, domain and the static
 * CurrentLoggedUser, and a GUID persisted in preferences under HardwareID.
 */
using System;
using System.Net;

namespace CylaLia.Client.Net.Settings
{
    internal class HardwareKey
    {
        public static string CurrentLoggedUser = string.Empty;
        public static string GetTerminalName()
        {
            return GetFQDN().ToLower();
        }
        private static string GetFQDN()
        {
            string domainName = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName;
            string hostName = Dns.GetHostName();
            string userName = CurrentLoggedUser;
            string workstationIpProperty = "";

            // The domain is appended only when the host name does not already contain it, e.g.
            // host "pc1" and domain "corp.local" give "pc1.corp.local"; an empty domain is
            // contained in every string, so the host stays alone.
            if (!hostName.Contains(domainName))
            {
                workstationIpProperty = hostName + "." + domainName;
            }
            else
            {
                workstationIpProperty = hostName;
            }
            if (!string.IsNullOrEmpty(userName))
                workstationIpProperty = workstationIpProperty + "\\" + userName;
            return workstationIpProperty + "\\wms";
        }
        private static string GetFQDNAndroid()
        {
            string Manufacturer = Microsoft.Maui.Devices.DeviceInfo.Current.Manufacturer;
            string hostName = Microsoft.Maui.Devices.DeviceInfo.Current.Name;
            string workstationIpProperty = "";

            workstationIpProperty = Manufacturer + "." + hostName;
            workstationIpProperty = workstationIpProperty.Replace(" ", "");
            return workstationIpProperty + "\\wms";
        }
        public static string GetNewUniqueId()
        {
            var Guid = SettingsManager.GetConfigAppSettingsValue("HardwareID");

            // The GUID is generated once and saved, so later calls return the same value until the
            // preference is removed.
            if (string.IsNullOrEmpty(Guid))
            {
                Guid = System.Guid.NewGuid().ToString();
                SettingsManager.SetConfigAppSettingsValue("HardwareID", Guid);
            }

            return Guid;
        }
    }
}

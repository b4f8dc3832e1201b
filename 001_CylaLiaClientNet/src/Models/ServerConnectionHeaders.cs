/*
 * Keeps one process-wide set of connection values: token, WMS and SAP user names, IPv4 address,
 * client type, scanner codes and terminal id. Instance creates the object on first access and
 * returns that same object afterwards.
 */
using CylaLia.Client.Net.Models.Enums;

namespace CylaLia.Client.Net.Models
{
    public class ServerConnectionHeaders
    {
        private static ServerConnectionHeaders _headers;

        public static ServerConnectionHeaders Instance
        {
            get
            {
                if (_headers == null)
                {
                    _headers = new ServerConnectionHeaders();
                }
                return _headers;
            }
        }
        /// <summary>
        /// Private, so Instance is the only way to obtain an object. ClientType starts as
        /// MAUI_Windows and stays so unless a caller changes it.
        /// </summary>
        private ServerConnectionHeaders()
        {
            ClientType = ClientType.MAUI_Windows;
        }


        public string Token { get; set; }
        public string UserNameWMS { get; set; }
        public string UserNameSAP { get; set; }

        public string AddressIPv4 { get; set; }

        public ClientType ClientType { get; set; }
        public int ScannerPrefix { get; set; }
        public int ScannerSufix { get; set; }
        public int ScannerGroupSeparator { get; set; }
        public int Terminal_ID { get; set; }
    }
}

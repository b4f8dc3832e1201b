/*
 * Looks up the machine's host name through DNS once, at construction. It keeps the first IPv4
 * address as text, or a fixed message when there is none.
 */
using System.Net;
using System.Net.Sockets;

namespace CylaLia.Client.Net.Tools
{
    public class ConnectionAdressIP
    {
        public ConnectionAdressIP()
        {
            this.AddressIPv4 = GetLocalAddressIPv4();
        }

        public string AddressIPv4 { get; private set; }

        private string GetLocalAddressIPv4()
        {
            foreach (var ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                // IPv6 entries are skipped.
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            return "Did Not Find IPv4 Adress";
        }
    }
}

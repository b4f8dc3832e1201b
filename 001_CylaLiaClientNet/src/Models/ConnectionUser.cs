/*
 * Pairs a WMS user name with an SAP user name, both fixed at construction because the setters are
 * private.
 */
namespace CylaLia.Client.Net.Models
{
    public class ConnectionUser
    {
        public ConnectionUser(string userNameWMS,string userNameSAP)
        {
            UserNameWMS = userNameWMS;
            UserNameSAP = userNameSAP;
        }

        public string UserNameWMS { get; private set; }
        public string UserNameSAP { get; private set; }

        /// <summary>
        /// Returns text that starts and ends with a line break, with one labelled line for each
        /// user name.
        /// </summary>
        public override string ToString()
        {
            return Environment.NewLine +
                   "WMS User Name: " + UserNameWMS + Environment.NewLine +
                   "SAP User Name: " + UserNameSAP + Environment.NewLine;
        }
    }
}

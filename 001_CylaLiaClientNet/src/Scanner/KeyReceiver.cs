using CylaLia.Client.Net.Models.Barcoder.FormData;

namespace CylaLia.Client.Net.Scanner
{
    /// <summary>
    /// Hardware keys from the host, passed on to SecretMode.
    /// </summary>
    public class KeyReceiver
    {
        public void OnKeyDown(string key)
        {
            SecretMode.Instance.RegisterKeyDown(ShortName(key));
        }

        public void OnKeyUp(string key)
        {
            SecretMode.Instance.RegisterKeyUp(ShortName(key));
        }

        /// <summary>
        /// SecretMode knows keys by short names: "LeftCtrl" and "LeftControl" both give "LCtrl".
        /// </summary>
        private static string ShortName(string key)
        {
            return key.Replace("Left", "L").Replace("Right", "R").Replace("Control", "Ctrl");
        }
    }
}

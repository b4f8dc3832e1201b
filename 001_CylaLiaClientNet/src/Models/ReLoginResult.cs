/*
 * Reports whether a re-login succeeded and whether the main form must reload.
 */
using CylaLia.Client.Net.Settings;

namespace CylaLia.Client.Net.Models
{
    public class ReLoginResult
    {
        public bool IsSuccess { get; set; }
        public bool ReloadMainForm { get; set; }
    }
}

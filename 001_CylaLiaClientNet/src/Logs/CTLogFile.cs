/*
 * Plain holder pairing a log file's display name with its path.
 */
namespace CylaLia.Client.Net.Logs
{
    internal class CTLogFile
    {
        public string DisplayName { get; set; }
        public string FilePath { get; set; }
    }
}

namespace CylaLia.Client.Net.Printers
{
    /// <summary>
    /// A printer as shown in the printer picker; PrinterName is the displayed text.
    /// </summary>
    public class PrinterObject
    {
        public string PrinterId { get; set; }
        public string PrinterName { get; set; }
    }
}

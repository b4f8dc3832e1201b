/*
 * Groups an optional business item, a placeholder and scanner data. Any of them may be null.
 */
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.Scanner;

namespace CylaLia.Client.Net.Placeholders
{
    public class ScannerPlaceholder
    {
        public BusinessItem? BusinessItem { get; set; }
        public BusinessItemPlaceholder? PlaceHolder { get; set; }
        public ScannerData? ScannerData { get; set; }
    }
}

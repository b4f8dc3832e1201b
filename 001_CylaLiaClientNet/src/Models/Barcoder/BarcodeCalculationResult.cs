/*
 * Holds the outcome of a barcode calculation: error messages, empty rather than null by default,
 * and result variables, which start as null.
 */
using System.Collections.Generic;

namespace CylaLia.Client.Net.Models.Barcoder
{
    public class BarcodeCalculationResult
    {
        public List<string> Errors { get; set; } = new List<string>();
        public List<BarcodeVariable> Results { get; set; }
    }
}

/*
 * Holds a UoMCode together with its BaseQty and AltQty values as doubles.
 */
namespace CylaLia.Client.Net.Models
{
    public class UoMData
    {
        public string UoMCode { get; set; }
        public double BaseQty { get; set; }
        public double AltQty { get; set; }
    }
}

namespace CylaLia.Client.Net.WeightScale
{
    /// <summary>
    /// One reading of a scale; UoM is the unit of both weights, e.g. "kg".
    /// </summary>
    public class WeightMeasurement
    {
        public decimal NetWeight { get; set; }
        public decimal GrossWeight { get; set; }
        public string UoM { get; set; }
    }
}

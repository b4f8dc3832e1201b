namespace CylaLia.Client.Net.WeightScale
{
    /// <summary>
    /// A scale as shown in the scale pickers; WeightName is the displayed text.
    /// </summary>
    public class WeightObject
    {
        public string WeightId { get; set; }
        public string WeightName { get; set; }
    }
}

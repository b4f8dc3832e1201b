namespace CylaLia.Client.Net.WeightScale
{
    /// <summary>
    /// A scale offered by the weight scale service.
    /// </summary>
    public class WeightDefinition
    {
        public string ID { get; set; }
        public string Name { get; set; }
    }
}

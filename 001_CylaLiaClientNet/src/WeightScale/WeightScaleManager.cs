namespace CylaLia.Client.Net.WeightScale
{
    /// <summary>
    /// Holds the shared weight scale service.
    /// </summary>
    public class WeightScaleManager
    {
        private static WeightScaleManager _manager;

        public static WeightScaleManager Manager
        {
            get
            {
                if (_manager == null)
                {
                    _manager = new WeightScaleManager();
                }
                return _manager;
            }
        }

        public WeightScaleManager()
        {
            RefreshManager();
        }

        public IWeightScaleService WeightScaleService { get; private set; }

        /// <summary>
        /// Stops the current service and starts a fresh one. Handlers attached to the old service
        /// stay with it and get no more readings.
        /// </summary>
        public void RefreshManager()
        {
            WeightScaleService?.Disconnect();
            WeightScaleService = new WeightScaleHttpService();
        }
    }
}

using CylaLia.Client.Net.Settings;

namespace CylaLia.Client.Net.WeightScale
{
    /// <summary>
    /// The weight scale choices kept in the preferences: the "scale" switch of the general
    /// settings page and the id of the chosen scale.
    /// </summary>
    public class WeightScaleSettings
    {
        private static WeightScaleSettings _manager;

        public static WeightScaleSettings Manager
        {
            get
            {
                if (_manager == null)
                {
                    _manager = new WeightScaleSettings();
                }
                return _manager;
            }
        }

        public WeightScaleSettings()
        {
            RefreshManager();
        }

        /// <summary>
        /// Read on every access, because the general settings page saves "scale" itself.
        /// </summary>
        public bool WeightScaleEnabled => SettingsManager.GetConfigAppSettingsBoolValue("scale");

        public string WeightScaleId { get; private set; }

        public void RefreshManager()
        {
            WeightScaleId = SettingsManager.GetConfigAppSettingsValue("WeightScaleId");
        }

        /// <summary>
        /// Stores the chosen scale; its name is kept beside the id.
        /// </summary>
        public void SetWeightScaleID(string id, string name)
        {
            SettingsManager.SetConfigAppSettingsValue("WeightScaleId", id);
            SettingsManager.SetConfigAppSettingsValue("WeightScaleName", name);
            WeightScaleId = id;
        }
    }
}

using System.Collections.Generic;

namespace CylaLia.Client.Net.ViewModels
{
    /// <summary>
    /// The values half of BODataBridge: named values kept in memory.
    /// </summary>
    public partial class BODataBridge
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// An unknown name gives null.
        /// </summary>
        public object GetValue(string fieldName)
        {
            return values.TryGetValue(fieldName, out var value) ? value : null;
        }

        /// <summary>
        /// Stores the value, reports it through OnDataModelValueChanged and returns it.
        /// </summary>
        public object SetValue(string ValueName, object value)
        {
            values[ValueName] = value;
            OnDataModelValueChanged?.Invoke(this, ValueName, value);
            return value;
        }
    }
}

/*
 * Exposes the data-type text, binding-path text and value-changed callback that IDataBrige
 * requires, as settable properties.
 */
using System;

namespace CylaLia.Client.Net.ViewModels
{
    public partial class BODataBridge : IDataBrige
    {
        public string Value1TypeOfData { get; set; }

        public string Value1BinfingPath { get; set; }

        public Action<IDataBrige, string, object> OnDataModelValueChanged { get; set; }
    }
}

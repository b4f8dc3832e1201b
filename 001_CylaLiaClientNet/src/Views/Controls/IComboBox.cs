/*
 * Defines NumericUpDownAlignment, Right or Down, and a combo box contract whose items come from
 * ItemSource or an IDataConnector, with LoadData, ClearData, an enabled flag and reads of bindable
 * properties.
 */
using CylaLia.Client.Net.Datasources;
using Microsoft.Maui.Controls;
using System.Collections;

namespace CylaLia.Client.Net.Views.Controls
{
    public enum NumericUpDownAlignment
    {
        Right,
        Down
    }

    public interface IComboBox
    {
        IEnumerable ItemSource { get; set; }

        IDataConnector DataConnector { get; set; }

        void LoadData();

        void ClearData();

        bool IsEnabled { get; set; }

        object GetValue(BindableProperty property);
    }
}

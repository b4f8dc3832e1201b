/*
 * Numeric up-down control contract: a Top value, its view model, a bindable property setter taking
 * a uid, and text box focus, unfocus and focus check.
 */
using CylaLia.Client.Net.ViewModels;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Views.Controls
{
    public interface ICT_NumericUpDown
    {
        int Top { get; set; }
        CT_NumericUpDownViewModel ViewModel { get; set; }

        void CTSetValue(BindableProperty cTNameProperty, string uid);

        void FocusTextBox();

        void UnfocusTextBox();

        bool IsTextBoxFocused();
    }
}

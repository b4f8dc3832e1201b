/*
 * Form title control contract: holds its view model and sets a bindable property from a string
 * uid.
 */
using CylaLia.Client.Net.ViewModels;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Views.Controls
{
    public interface ICTFormTitle
    {
        CT_FormTitleViewModel ViewModel { get; set; }

        void CTSetValue(BindableProperty cTNameProperty, string uid);
    }
}

/*
 * Extends the page class with a nested wrapper type whose one public settable property holds a
 * BarcoderVariablesModel.
 */
using CylaLia.Client.Net.Models.Barcoder;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace CylaLia.Client.Net.Views.Barcoder;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class BarcoderVariablesDefinitionPage : ContentPage
{
    public class JsonModel
    {
        /// <summary>
        /// Public setter lets callers swap the whole model object.
        /// </summary>
        public BarcoderVariablesModel Data { get; set; }
    }
}

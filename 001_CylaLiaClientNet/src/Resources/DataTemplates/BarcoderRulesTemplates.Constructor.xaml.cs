/*
 * Code-behind for a MAUI resource dictionary of data templates, whose only code is a constructor
 * that loads the paired XAML so the templates exist once the dictionary is created.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CylaLia.Client.Net.Configuration.BarcodeIo;
using CylaLia.Client.Net.Errors;
using CylaLia.Client.Net.Errors.Barcoder;
using CylaLia.Client.Net.Logic.Configuration;
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.Services;
using CylaLia.Client.Net.Services.Barcoder;
using CylaLia.Client.Net.Services.Notifications;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;

namespace CylaLia.Client.Net.Resources.DataTemplates
{
    public partial class BarcoderRulesTemplates : ResourceDictionary
    {
        /// <summary>
        /// Without InitializeComponent the dictionary would hold none of the templates defined in
        /// its XAML.
        /// </summary>
        public BarcoderRulesTemplates() => InitializeComponent();
    }
}

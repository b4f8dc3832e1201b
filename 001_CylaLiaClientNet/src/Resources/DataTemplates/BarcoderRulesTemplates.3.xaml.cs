using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.Models.Barcoder.Enums;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Resources.DataTemplates;
public partial class BarcoderRulesTemplates : ResourceDictionary {
	public BarcoderRulesTemplates() {
		// Loads the XAML; without it the keyed rule template never exists.
		InitializeComponent();
	}
}

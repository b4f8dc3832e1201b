namespace CylaLia.Client.Net.Resources.DataTemplates;
public partial class BarcoderRulesTemplates {
}

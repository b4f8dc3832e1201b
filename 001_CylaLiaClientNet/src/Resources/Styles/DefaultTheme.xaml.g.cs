#pragma warning disable CS9057 // The analyzer assembly references a version of the framework that could not be found
namespace CylaLia.Client.Net.Resources.Styles {
    [Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
    public partial class DefaultTheme : global::Microsoft.Maui.Controls.ResourceDictionary {
        public DefaultTheme() {
            InitializeComponent();
        }
    }
}

/*
 * Exposes the panel's XAML-defined vertical stack so callers can add child views to it.
 */
namespace CylaLia.Client.Net.Views.Controls
{
    public partial class CT_Panel : ContentView
    {
        public CT_Panel()
        {
            InitializeComponent();
        }
        public VerticalStackLayout GetStackLayout
        {
            // Returns the same field instance each call, so children added through it stay in this
            // panel.
            get { return MainStack; }
        }
    }
}

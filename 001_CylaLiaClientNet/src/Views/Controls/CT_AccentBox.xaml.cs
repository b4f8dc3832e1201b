/*
 * A ContentView whose XAML supplies a vertical stack, exposed so callers can add child views
 * directly.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CylaLia.Client.Net.Views.Controls
{
    public partial class CT_AccentBox : ContentView
    {
        public CT_AccentBox()
        {
            InitializeComponent();
        }

        public VerticalStackLayout GetStackLayout
        {
            get
            {
                // MainStack is created by InitializeComponent, so this returns null if read before
                // the constructor completes.
                return MainStack;
            }
        }
    }
}

/*
 * A MAUI resource dictionary whose constructor fills itself with the entries from its paired XAML.
 */
namespace CylaLia.Client.Net.Resources.DataTemplates
{
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Controls.Xaml;
    using Microsoft.Maui.Graphics;

    public partial class CollectionViewTemplates : global::Microsoft.Maui.Controls.ResourceDictionary
    {
        public CollectionViewTemplates()
        {
            // Without this call the dictionary stays empty, so lookups of its resources would
            // fail.
            InitializeComponent();
        }
    }
}

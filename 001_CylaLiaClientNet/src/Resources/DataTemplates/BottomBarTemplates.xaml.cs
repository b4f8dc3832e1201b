/*
 * Resource dictionary whose XAML-declared entries are loaded at construction.
 */
using CylaLia.Client.Net.Views.Controls;

namespace CylaLia.Client.Net.Resources.DataTemplates;

public partial class BottomBarTemplates : ResourceDictionary
{
	public BottomBarTemplates()
	{
		// Without this call the paired XAML markup is never loaded.
		InitializeComponent();
	}
}

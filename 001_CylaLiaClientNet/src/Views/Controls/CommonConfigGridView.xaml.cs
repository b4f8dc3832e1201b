/*
 * Content view whose layout is loaded from its XAML markup by InitializeComponent.
 */
using CommunityToolkit.Maui.Markup;

using static CommunityToolkit.Maui.Markup.GridRowsColumns;

namespace CylaLia.Client.Net.Views.Controls;

public partial class CommonConfigGridView : ContentView
{
	public CommonConfigGridView()
	{
		InitializeComponent();
	}
}

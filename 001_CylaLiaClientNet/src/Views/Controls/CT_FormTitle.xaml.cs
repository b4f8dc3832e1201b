/*
 * A content view that binds its XAML to the view model passed into its constructor and lets
 * callers set any of its bindable properties to a string.
 */
using CylaLia.Client.Net.ViewModels;

namespace CylaLia.Client.Net.Views.Controls;
public partial class CT_FormTitle : ContentView, ICTFormTitle
{

	public CT_FormTitle(CT_FormTitleViewModel viewModel)
	{
		InitializeComponent();
		ViewModel = viewModel;
		// Setting ViewModel later does not change BindingContext, so only the view model given
		// here is bound.
		BindingContext = ViewModel;
	}
	public CT_FormTitleViewModel ViewModel { get; set; }
    public void CTSetValue(BindableProperty cTNameProperty, string uid)
    {
        SetValue(cTNameProperty, uid);
    }
}

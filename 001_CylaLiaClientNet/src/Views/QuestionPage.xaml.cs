using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.UI.Workflows;
using CylaLia.Client.Net.ViewModels;

namespace CylaLia.Client.Net.Views;

public partial class QuestionPage : ContentPage
{
    public QuestionPageViewModel ViewModel { get; set; }

    public QuestionPage(Confirmation conf, ActionDescription act, List<ActionDescription> allActions)
    {
        InitializeComponent();
        this.ViewModel = new QuestionPageViewModel(conf, act, allActions);
        // Bindings declared in the page's XAML resolve against this view model once it is set as
        // the binding context.
        this.BindingContext = this.ViewModel;
    }

    /// <summary>
    /// Returning true marks the back press as handled, so the back button does not navigate away
    /// from this page.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        return true;
    }
}

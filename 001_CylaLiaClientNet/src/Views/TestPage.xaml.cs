/*
 * Code-behind for a XAML content page whose button click puts fixed placeholder text into a label.
 */
namespace CylaLia.Client.Net.Views;

public partial class TestPage : ContentPage
{
    public TestPage()
    {
        // Loads the XAML, so the named MyLabel element exists before the click handler reads it.
        InitializeComponent();
    }

    void Button_Clicked(object sender, EventArgs e)
    {
        MyLabel.Text = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. In facilisi";
    }
}

/*
 * Shows Value in the lbValue label and raises OnClick, with itself as sender, when its tap gesture
 * fires.
 */
namespace CylaLia.Client.Net.Views.Controls;

public partial class CT_Expander : ContentView
{
    public delegate void ClickedHandler(object sender, EventArgs e);
    public event ClickedHandler? OnClick;

    public CT_Expander()
	{
		InitializeComponent();
	}
    public string Value
    {
        get => lbValue.Text;
        set => lbValue.Text = value;
    }
    private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        OnClick?.Invoke(this, e);
    }
}

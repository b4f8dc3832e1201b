/*
 * A popup that lists the given items and closes as soon as one is picked, returning that item as
 * the popup result; the button closes it with null instead.
 */
using CommunityToolkit.Maui.Views;

using CylaLia.Client.Net.ViewModels;

using MauiPopup;
using MauiPopup.Views;

using System.Collections;

namespace CylaLia.Client.Net.Views.Controls;

public partial class PickerControlView : BasePopupPage
{
    public PickerControlView(IEnumerable itemSource, DataTemplate itemTemplate, string displayMember, double pickerControlHeight = 200)
    {
        InitializeComponent();
        BindingContext=new DropdownButtonViewModel();
        clPickerView.ItemsSource=itemSource;
        if(itemTemplate is not null)
        {
            clPickerView.ItemTemplate=itemTemplate;
        }
        else
        {
            // With no template given, each item becomes a label bound to the displayMember path,
            // so "Name" shows each item's Name property.
            clPickerView.ItemTemplate=new DataTemplate(() =>
            {
                var grid = new Grid();
                var label = new Label { Margin=new Thickness(5) };
                label.SetBinding(Label.TextProperty, displayMember);
                grid.Children.Add(label);
                return grid;
            });
        }
        grv.HeightRequest = pickerControlHeight;
    }

    private void clPickerView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // FirstOrDefault yields null when the selection is cleared, so the popup then closes as if
        // cancelled.
        PopupAction.ClosePopup(e.CurrentSelection.FirstOrDefault());
    }

    private void Button_Clicked(object? sender, EventArgs e)
    {
        PopupAction.ClosePopup(null);
    }
}

/*
 * A numeric up/down view that creates its own CT_NumericUpDownViewModel as binding context and
 * forwards the bindable Minimum into it. The minus and plus buttons focus the text box, then run
 * the view model's decrease or increase command. Focus events swap the frame border between the
 * "MainAccent" and "ControlBorder" resources and record this control's CTName in
 * FocusedControlManager.
 */
using CommunityToolkit.Maui.Behaviors;
using CylaLia.Client.Net.Behaviours;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.ViewModels;
using CylaLia.Client.Net.WeightScale;

namespace CylaLia.Client.Net.Views.Controls;

public partial class CT_NumericUpDownNoFormat : ContentView, ICT_NumericUpDown
{
    // Define the bindable property itself
    public static BindableProperty MinimumProperty = BindableProperty.Create(
        propertyName: nameof(Minimum),
        returnType: typeof(decimal),
        declaringType: typeof(CT_NumericUpDown),
        defaultValue: decimal.Zero,
        defaultBindingMode: BindingMode.TwoWay,
        propertyChanged: MinimumPropertyChanged
    );

    private int _top;

    #region Properties

    public int Top
    {
        get => _top;
        set => _top = value;
    }

    #endregion Properties

    public CylaLia.Client.Net.ViewModels.CT_NumericUpDownViewModel ViewModel { get; set; }

    #region Constructors

    /// <summary>
    /// The top argument is only stored and exposed through Top.
    /// </summary>
    public CT_NumericUpDownNoFormat(int top)
    {
        InitializeComponent();
        _top = top;
        ViewModel = new CT_NumericUpDownViewModel();
        // The view model must exist before any Minimum change arrives, because
        // MinimumPropertyChanged writes straight into it.
        BindingContext = ViewModel;
        MainTextBox.Focused += OnFocused;
        MainTextBox.Unfocused += OnUnFocused;
    }

    #endregion Constructors

    #region Methods

    public void FocusTextBox() => MainTextBox.Focus();

    public void UnfocusTextBox() => MainTextBox.Unfocus();

    public bool IsTextBoxFocused() => MainTextBox.IsFocused;

    #endregion Methods

    private void OnFocused(object sender, FocusEventArgs e)
    {
        ControlFrame.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "MainAccent");

        // CTName must hold a value before the text box gains focus, since the value is read and
        // passed through ToString here.
        FocusedControlManager.Manager.LastFocusedControlName = GetValue(CTControl.CTNameProperty).ToString();
    }

    private void OnUnFocused(object sender, FocusEventArgs e)
    {
        ControlFrame.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "ControlBorder");
    }

    private void Button_Clicked_Minus(object sender, EventArgs e)
    {
        // Focusing first applies the accent border and records this control as last focused before
        // the value changes.
        MainTextBox.Focus();
        ViewModel.DecreaseValueCommand.Execute(0);
    }

    private void Button_Clicked_Plus(object sender, EventArgs e)
    {
        MainTextBox.Focus();
        ViewModel.IncreaseValueCommand.Execute(0);
    }

    public decimal Minimum
    {
        get => (decimal)GetValue(MinimumProperty);
        set => SetValue(MinimumProperty, value);
    }

    private static void MinimumPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        CT_NumericUpDownNoFormat control = (CT_NumericUpDownNoFormat)bindable;
        // A null value leaves the view model's Minimum unchanged.
        if (newValue == null) return;
        control.ViewModel.Minimum = (decimal)newValue;
    }

    /// <summary>
    /// OnFocused reads CTControl.CTNameProperty, so calling this with that property sets the name
    /// used for focus tracking.
    /// </summary>
    public void CTSetValue(BindableProperty cTNameProperty, string uid)
    {
        SetValue(cTNameProperty, uid);
    }
}

/*
 * A numeric up/down control whose value logic lives in a view model that the constructor creates,
 * hands to the text box and uses as binding context. Focus swaps the frame border between
 * MainAccent and ControlBorder and stores this control's CTName in a shared focused-control
 * manager. The plus and minus buttons focus the text box before running the view model's step
 * commands.
 */
using CylaLia.Client.Net.Behaviours;
using CylaLia.Client.Net.ViewModels;
using CommunityToolkit.Maui.Behaviors;
using System.Timers;

namespace CylaLia.Client.Net.Views.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CT_NumericUpDown : ContentView, ICT_NumericUpDown
	{
		private int _top;

		public int Top
		{
			get { return _top; }
			set { _top = value; }
		}

		public CT_NumericUpDownViewModel ViewModel { get; set; }

		public CT_NumericUpDown(int top)
		{
			InitializeComponent();
			_top = top;
			ViewModel = new CT_NumericUpDownViewModel();
			MainTextBox._vm = ViewModel;
			BindingContext = ViewModel;
			MainTextBox.Focused += OnFocused;
			MainTextBox.Unfocused += OnUnFocused;
		}

		public void FocusTextBox()
		{
			MainTextBox.Focus();
		}

		public void UnfocusTextBox()
		{
			MainTextBox.Unfocus();
		}

		public bool IsTextBoxFocused()
		{
			return MainTextBox.IsFocused;
		}

		private void OnFocused(object sender, FocusEventArgs e)
		{
			ControlFrame.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "MainAccent");
			// The name comes from CTNameProperty, which CTSetValue sets, so the manager ends up
			// holding whichever control gained focus last.
			WeightScale.FocusedControlManager.Manager.LastFocusedControlName = GetValue(CTControl.CTNameProperty).ToString();
		}

		private void OnUnFocused(object sender, FocusEventArgs e)
		{
			ControlFrame.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "ControlBorder");
		}

		private void Button_Clicked_Minus(object sender, EventArgs e)
		{
			// If the text box is not already focused, this fires OnFocused, so the border
			// highlights and the control is recorded before the step runs.
			MainTextBox.Focus();
			ViewModel.DecreaseValueCommand.Execute(0);
		}

		private void Button_Clicked_Plus(object sender, EventArgs e)
		{
			MainTextBox.Focus();
			ViewModel.IncreaseValueCommand.Execute(0);
		}

		public static BindableProperty MinimumProperty =
			BindableProperty.Create("Minimum",
				typeof(decimal),
				typeof(CT_NumericUpDown),
				0m,
				BindingMode.TwoWay,
				propertyChanged: MinimumPropertyChanged
				);

		public decimal Minimum
		{
			get { return (decimal)GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}
		/// <summary>
		/// Copies each new Minimum into the view model so its commands use it; a null value leaves
		/// the view model unchanged.
		/// </summary>
		private static void MinimumPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var control = (CT_NumericUpDown)bindable;
			if (newValue is null)
			{
				return;
			}
			control.ViewModel.Minimum = (decimal)newValue;
		}

		public void CTSetValue(BindableProperty cTNameProperty, string uid)
		{
			SetValue(cTNameProperty, uid);
		}
	}
}

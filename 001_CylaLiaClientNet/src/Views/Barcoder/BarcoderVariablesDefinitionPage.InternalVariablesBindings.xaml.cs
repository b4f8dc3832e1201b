/*
 * Reads and writes the internal-variables collection and the new-variable command on the page's
 * BindingContext, but only when that context is a BarcoderVariablesDefinitionViewModel. Getters
 * pair each value with a success flag, and the binding roots expose the view model itself.
 */
using CylaLia.Client.Net.Models.Barcoder;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderVariablesDefinitionPage
{
	#region Bindings

	/// <summary>
	/// Gives (collection, true) for the view model, otherwise default, which is (null, false), so a
	/// missing context differs from a null collection.
	/// </summary>
	private (System.Collections.ObjectModel.ObservableCollection<BarcodeVariable>, bool) tehInternalVariablesCollection => 
        (this.BindingContext is CylaLia.Client.Net.ViewModels.Barcoder.BarcoderVariablesDefinitionViewModel a) ? (a.InternalVariablesCollection, true)
                                                                                                                : default;

	/// <summary>
	/// Any other context, including null, drops the value without error.
	/// </summary>
	private void tehSetInternalVariablesCollection(System.Collections.ObjectModel.ObservableCollection<BarcodeVariable> value) {
        if (this.BindingContext is CylaLia.Client.Net.ViewModels.Barcoder.BarcoderVariablesDefinitionViewModel a) {
            a.InternalVariablesCollection = value;
        }
	}

    /// <summary>
    /// Returns the view model itself, or null for any other context.
    /// </summary>
    private object tehInternalVariablesCollectionBindingRoot => BindingContext is var a && a is CylaLia.Client.Net.ViewModels.Barcoder.BarcoderVariablesDefinitionViewModel ? a : null;

	/// <summary>
	/// Same pattern as the collection: (command, true), or (null, false).
	/// </summary>
	private (CommunityToolkit.Mvvm.Input.IRelayCommand, bool) tehNewInternalVariableCommand => (this.BindingContext is CylaLia.Client.Net.ViewModels.Barcoder.BarcoderVariablesDefinitionViewModel a) ? (a.NewInternalVariableCommand, true)
                                                                                                                : default;

	private object tehNewInternalVariableCommandBindingRoot => BindingContext is var a && a is CylaLia.Client.Net.ViewModels.Barcoder.BarcoderVariablesDefinitionViewModel ? a : null;
	#endregion Bindings
}

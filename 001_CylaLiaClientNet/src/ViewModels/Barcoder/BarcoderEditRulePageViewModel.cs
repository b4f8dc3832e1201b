/*
 * Backs the page that edits one barcode processing rule of a decoder. The constructor fills pick
 * lists from the decoder's variables and builds working collections from the rule's current inputs
 * and outputs. The commands then add, remove or copy variable names in those working collections.
 * Nothing is written back to the rule until Save runs. Save validates, then replaces the rule's
 * InputVariables and OutputVariables from either the single selection or the table rows, depending
 * on the rule's allowed counts. SaveAndQuit and TestQueryMethod both go through Save, so a
 * validation error blocks leaving the page and running a test query alike.
 */
using CommunityToolkit.Mvvm.Input;
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.Models.Barcoder.Enums;
using CylaLia.Client.Net.Services;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Splat;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
namespace CylaLia.Client.Net.ViewModels.Barcoder;

public class BarcoderEditRulePageViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Every message window is shown on this navigation, and Back and SaveAndQuit pop the page from
    /// it.
    /// </summary>
    public Microsoft.Maui.Controls.INavigation Navigation;
    private Models.Barcoder.BarcodeDecoderHeader _decoder;
    private Models.Barcoder.IBarcodeProcessingRule _rule;
    /// <summary>
    /// Variable used when the rule allows a single input. It starts as a clone of the rule's first
    /// input, and ValidateSave and Save read it.
    /// </summary>
    private Models.Barcoder.BarcodeVariable _singleInputVariable;
    private Models.Barcoder.BarcodeVariable _singleOutputVariable;
    /// <summary>
    /// Rows edited when the rule allows many inputs. Save copies each row's Variable into
    /// Rule.InputVariables in row order.
    /// </summary>
    private ObservableCollection<Models.Barcoder.BarcodeVariableTableRow> _multipleInputVariables;
    private ObservableCollection<Models.Barcoder.BarcodeVariableTableRow> _multipleOutputVariables;
    /// <summary>
    /// Pick list for new input rows. LoadData builds it once from the decoder variables typed Input
    /// or InternalVariable.
    /// </summary>
    private ObservableCollection<Models.Barcoder.BarcodeVariable> _availableInputVariables;
    private ObservableCollection<Models.Barcoder.BarcodeVariable> _availableOutputVariables;
    /// <summary>
    /// The variable chosen in the pick list. NewInputVariableMethod adds it as a row, and a null
    /// value makes that command show a message instead.
    /// </summary>
    private Models.Barcoder.BarcodeVariable _selectedNewInputVariable;
    private Models.Barcoder.BarcodeVariable _selectedNewOutputVariable;
    /// <summary>
    /// Resolved from the Splat locator in the constructor and used for every info and error window
    /// on this page.
    /// </summary>
    private IMessage MessageDialog { get; set; }

    public Models.Barcoder.BarcodeDecoderHeader Decoder
    {
        get => _decoder;
        set
        {
            _decoder = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Decoder)));
        }
    }

    public Models.Barcoder.IBarcodeProcessingRule Rule
    {
        get => _rule;
        set
        {
            _rule = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Rule)));
        }
    }

    public Models.Barcoder.BarcodeVariable SingleInputVariable
    {
        get => _singleInputVariable;
        set
        {
            _singleInputVariable = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SingleInputVariable)));
        }
    }

    public Models.Barcoder.BarcodeVariable SingleOutputVariable
    {
        get => _singleOutputVariable;
        set
        {
            _singleOutputVariable = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SingleOutputVariable)));
        }
    }

    public ObservableCollection<Models.Barcoder.BarcodeVariableTableRow> MultipleInputVariables
    {
        get => _multipleInputVariables;
        set
        {
            _multipleInputVariables = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MultipleInputVariables)));
        }
    }

    public ObservableCollection<Models.Barcoder.BarcodeVariableTableRow> MultipleOutputVariables
    {
        get => _multipleOutputVariables;
        set
        {
            _multipleOutputVariables = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MultipleOutputVariables)));
        }
    }

    public ObservableCollection<Models.Barcoder.BarcodeVariable> AvailableInputVariables
    {
        get => _availableInputVariables;
        set
        {
            _availableInputVariables = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AvailableInputVariables)));
        }
    }

    public ObservableCollection<Models.Barcoder.BarcodeVariable> AvailableOutputVariables
    {
        get => _availableOutputVariables;
        set
        {
            _availableOutputVariables = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AvailableOutputVariables)));
        }
    }

    public Models.Barcoder.BarcodeVariable SelectedNewInputVariable
    {
        get => _selectedNewInputVariable;
        set
        {
            _selectedNewInputVariable = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedNewInputVariable)));
        }
    }

    public Models.Barcoder.BarcodeVariable SelectedNewOutputVariable
    {
        get => _selectedNewOutputVariable;
        set
        {
            _selectedNewOutputVariable = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedNewOutputVariable)));
        }
    }

    public IAsyncRelayCommand BackCommand { get; }
    public IRelayCommand NewInputVariableCommand { get; }
    public IRelayCommand NewOutputVariableCommand { get; }
    public IRelayCommand DeleteInputVariableCommand { get; }
    public IRelayCommand DeleteOutputVariableCommand { get; }
    public IAsyncRelayCommand CopyVariableCommand { get; }
    public IAsyncRelayCommand CopyInputVariableCommand { get; }
    public IAsyncRelayCommand SaveCommand { get; }
    public IAsyncRelayCommand TestQueryCommand { get; }

    public BarcoderEditRulePageViewModel(Microsoft.Maui.Controls.INavigation navigation, Models.Barcoder.BarcodeDecoderHeader decoder, Models.Barcoder.IBarcodeProcessingRule rule)
    {
        this.Navigation = navigation;
        _decoder = decoder;
        // Rule goes through its setter and raises PropertyChanged, while the decoder is stored
        // straight into the field. LoadData reads both, so it has to run after they are assigned.
        Rule = rule;
        MessageDialog = Locator.Current.GetService<IMessage>();

        BackCommand = new AsyncRelayCommand(BackMethod);
        // The add and copy commands are async because they await a message window or the
        // clipboard. The delete commands are synchronous and receive the row to remove as their
        // parameter.
        NewOutputVariableCommand = new AsyncRelayCommand(NewOutputVariableMethod);
        NewInputVariableCommand = new AsyncRelayCommand(NewInputVariableMethod);
        DeleteInputVariableCommand = new RelayCommand<Models.Barcoder.BarcodeVariableTableRow>(DeleteInputVariableMethod);
        DeleteOutputVariableCommand = new RelayCommand<Models.Barcoder.BarcodeVariableTableRow>(DeleteOutputVariableMethod);
        CopyVariableCommand = new AsyncRelayCommand<Models.Barcoder.BarcodeVariableTableRow>(CopyVariableMethod);
        CopyInputVariableCommand = new AsyncRelayCommand<Models.Barcoder.BarcodeVariableTableRow>(CopyInputVariableMethod);
        SaveCommand = new AsyncRelayCommand(SaveAndQuit);
        TestQueryCommand = new AsyncRelayCommand(TestQueryMethod);
        LoadData();
    }

    /// <summary>
    /// Builds the pick lists and the working copies that the commands edit. Rule itself is only
    /// changed here for SQL rules.
    /// </summary>
    private void LoadData()
    {
        AvailableInputVariables = new ObservableCollection<BarcodeVariable>();
        AvailableOutputVariables = new ObservableCollection<BarcodeVariable>();
        if (Decoder.BarcodeVariables != null)
        {
            // An InternalVariable passes both filters, so it is offered as an input and as an
            // output. For example, decoder variables A:Input, B:Output and C:InternalVariable give
            // inputs A, C and outputs B, C.
            foreach (var item in Decoder.BarcodeVariables.Where(x => x.Type == BarcodeVariableTypeEnum.Input || x.Type == BarcodeVariableTypeEnum.InternalVariable))
            {
                // Each pick-list entry is the result of Clone() on the decoder's variable, not the
                // decoder's own list item.
                AvailableInputVariables.Add(item.Clone());
            }
            foreach (var item in Decoder.BarcodeVariables.Where(x => x.Type == BarcodeVariableTypeEnum.Output || x.Type == BarcodeVariableTypeEnum.InternalVariable))
            {
                AvailableOutputVariables.Add(item.Clone());
            }
        }

        // These collections are created even when the rule has no variables, so the Add, Remove
        // and Any calls made on them later never meet null.
        MultipleInputVariables = new ObservableCollection<Models.Barcoder.BarcodeVariableTableRow>();
        MultipleOutputVariables = new ObservableCollection<Models.Barcoder.BarcodeVariableTableRow>();
        if (Rule.InputVariables != null && Rule.InputVariables.Any())
        {
            // The single selection starts at the first assigned input. If the rule has none, it
            // stays null and ValidateSave rejects a Single rule until one is set.
            SingleInputVariable = Rule.InputVariables.First().Clone();
            foreach (var item in Rule.InputVariables)
            {
                var tableRow = new Models.Barcoder.BarcodeVariableTableRow();
                tableRow.Variable = item.Clone();
                MultipleInputVariables.Add(tableRow);
            }
        }
        if (Rule.OutputVariables != null && Rule.OutputVariables.Any())
        {
            SingleOutputVariable = Rule.OutputVariables.First().Clone();
            foreach (var item in Rule.OutputVariables)
            {
                var tableRow = new Models.Barcoder.BarcodeVariableTableRow();
                tableRow.Variable = item.Clone();
                MultipleOutputVariables.Add(tableRow);
            }
        }

        // For SQL rules, the cast rule's QueryResult is blanked so that no earlier test output
        // shows when editing starts.
        if (Rule.RuleType == BarcodeRuleTypeEnum.SQL)
        {
            (Rule as Models.Barcoder.BarcodeSQLRule).QueryResult = string.Empty;
        }
    }

    /// <summary>
    /// Adds the picked variable as a new input row. It refuses when nothing is picked or when a row
    /// with the same Id already exists. The picked object itself goes into the row.
    /// </summary>
    private async Task NewInputVariableMethod()
    {
        if (SelectedNewInputVariable == null)
        {
            await MessageDialog.ShowMessageWindow("Info", "Select variable", "OK", Navigation);
            return;
        }

        // Duplicates are matched by Id only. For example, picking a variable with Id 7 while a row
        // with Id 7 exists shows the info message and adds nothing.
        if (MultipleInputVariables.Where(x => x.Variable.Id == SelectedNewInputVariable.Id).FirstOrDefault() != null)
        {
            await MessageDialog.ShowMessageWindow("Info", "Variable allready assigned to Inputs", "OK", Navigation);
            return;
        }

        var tableRow = new Models.Barcoder.BarcodeVariableTableRow();
        tableRow.Variable = SelectedNewInputVariable;
        MultipleInputVariables.Add(tableRow);
    }

    /// <summary>
    /// Same flow as NewInputVariableMethod, working on the output rows and
    /// SelectedNewOutputVariable.
    /// </summary>
    private async Task NewOutputVariableMethod()
    {
        if (SelectedNewOutputVariable == null)
        {
            await MessageDialog.ShowMessageWindow("Info", "Select variable", "OK", Navigation);
            return;
        }

        if (MultipleOutputVariables.Where(x => x.Variable.Id == SelectedNewOutputVariable.Id).FirstOrDefault() != null)
        {
            await MessageDialog.ShowMessageWindow("Info", "Variable allready assigned to outputs", "OK", Navigation);
            return;
        }

        var tableRow = new Models.Barcoder.BarcodeVariableTableRow();
        tableRow.Variable = SelectedNewOutputVariable;
        MultipleOutputVariables.Add(tableRow);
    }

    /// <summary>
    /// A null parameter is ignored. A row not in the table leaves it unchanged, because
    /// ObservableCollection.Remove then just returns false.
    /// </summary>
    private void DeleteInputVariableMethod(Models.Barcoder.BarcodeVariableTableRow obj)
    {
        if (obj != null)
        {
            MultipleInputVariables.Remove(obj);
        }
    }

    private void DeleteOutputVariableMethod(Models.Barcoder.BarcodeVariableTableRow obj)
    {
        if (obj != null)
        {
            MultipleOutputVariables.Remove(obj);
        }
    }

    /// <summary>
    /// Puts the row's variable name on the clipboard in double quotes, so a variable named Qty is
    /// copied as "Qty" with the quote marks.
    /// </summary>
    private async Task CopyVariableMethod(Models.Barcoder.BarcodeVariableTableRow row)
    {
        await Microsoft.Maui.ApplicationModel.DataTransfer.Clipboard.Default.SetTextAsync("\"" + row.Variable.Name + "\"");
    }

    private async Task CopyInputVariableMethod(Models.Barcoder.BarcodeVariableTableRow row)
    {
        await Microsoft.Maui.ApplicationModel.DataTransfer.Clipboard.Default.SetTextAsync("'@" + row.Variable.Name + "'");
    }

    /// <summary>
    /// Commits the working selections into Rule and returns true. On a validation failure it
    /// returns false after ValidateSave has already shown the error, and the rule's variable lists
    /// stay as they were.
    /// </summary>
    private async Task<bool> Save()
    {
        if (!await ValidateSave())
        {
            return false;
        }

        // Null lists are replaced with empty collections first, so the Clear and Add calls below
        // always have a target.
        if (Rule.InputVariables == null)
        {
            Rule.InputVariables = new ObservableCollection<Models.Barcoder.BarcodeVariable>();
        }
        if (Rule.OutputVariables == null)
        {
            Rule.OutputVariables = new ObservableCollection<Models.Barcoder.BarcodeVariable>();
        }

        // Clearing and refilling replaces the previous assignment entirely. For example, a Many
        // rule with rows A and B ends with InputVariables A, B, whatever it held before.
        Rule.InputVariables.Clear();
        Rule.OutputVariables.Clear();

        // Only the source that matches the allowed count is used. Anything left in the other one,
        // such as table rows on a Single rule, is ignored.
        if (Rule.AllowedInputVariables == AllowedBarcodeVariablesCountEnum.Single)
        {
            Rule.InputVariables.Add(SingleInputVariable);
        }
        else
        {
            foreach (var row in MultipleInputVariables)
            {
                Rule.InputVariables.Add(row.Variable);
            }
        }

        if (Rule.AllowedOutputVariables == AllowedBarcodeVariablesCountEnum.Single)
        {
            Rule.OutputVariables.Add(SingleOutputVariable);
        }
        else
        {
            foreach (var row in MultipleOutputVariables)
            {
                Rule.OutputVariables.Add(row.Variable);
            }
        }

        return true;
    }

    /// <summary>
    /// The page is popped only after Save returns true. The pop runs on the main thread because
    /// navigation changes the UI.
    /// </summary>
    private async Task SaveAndQuit()
    {
        if (!await Save())
        {
            return;
        }

        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            return Navigation.PopAsync();
        });
    }

    /// <summary>
    /// Checks run in a fixed order and stop at the first failure, so at most one error window
    /// appears: name first, then inputs, then outputs.
    /// </summary>
    private async Task<bool> ValidateSave()
    {
        bool result = true;

        if (string.IsNullOrEmpty(Rule.Name))
        {
            string error = "Rule name cannot be empty";
            await MessageDialog.ShowMessageWindow("Error", error, "OK", Navigation);
            return false;
        }

        // A Single rule needs SingleInputVariable set, while a Many rule needs at least one table
        // row. Each check applies only to its own count value.
        if (Rule.AllowedInputVariables == AllowedBarcodeVariablesCountEnum.Single && SingleInputVariable == null)
        {
            string error = "Input variable not selected";
            await MessageDialog.ShowMessageWindow("Error", error, "OK", Navigation);
            return false;
        }

        if (Rule.AllowedInputVariables == AllowedBarcodeVariablesCountEnum.Many && !MultipleInputVariables.Any())
        {
            string error = "Input variables not selected";
            await MessageDialog.ShowMessageWindow("Error", error, "OK", Navigation);
            return false;
        }

        if (Rule.AllowedOutputVariables == AllowedBarcodeVariablesCountEnum.Single && SingleOutputVariable == null)
        {
            string error = "Output variable not selected";
            await MessageDialog.ShowMessageWindow("Error", error, "OK", Navigation);
            return false;
        }

        if (Rule.AllowedOutputVariables == AllowedBarcodeVariablesCountEnum.Many && !MultipleOutputVariables.Any())
        {
            string error = "Output variables not selected";
            await MessageDialog.ShowMessageWindow("Error", error, "OK", Navigation);
            return false;
        }

        return result;
    }

    /// <summary>
    /// Saves the edits, then runs the rule's test query with the rule cast to BarcodeSQLRule.
    /// </summary>
    private async Task TestQueryMethod()
    {
        string message = string.Empty;

        // Going through Save means a rule that fails validation never reaches RunTestQuery, and
        // the query sees the variables just assigned to the rule.
        if (!await Save())
        {
            return;
        }

        (Rule as Models.Barcoder.BarcodeSQLRule).RunTestQuery(out message);
        // A non-empty message is treated as failure and shown. On success, PropertyChanged for
        // Rule is raised so views bound through Rule read its values again.
        if (!string.IsNullOrEmpty(message))
        {
            await MessageDialog.ShowMessageWindow("Error", message, "OK", Navigation);
            return;
        }
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Rule)));
    }

    /// <summary>
    /// Leaves the page without calling Save, so Rule's InputVariables and OutputVariables keep what
    /// they held before editing.
    /// </summary>
    private async Task BackMethod()
    {
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            return Navigation.PopAsync();
        });
    }

    public event PropertyChangedEventHandler PropertyChanged;
}

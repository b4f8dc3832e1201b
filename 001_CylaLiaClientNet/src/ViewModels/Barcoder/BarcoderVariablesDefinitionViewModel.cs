/*
 * Lets the user edit a barcode decoder's variables in three lists, one per type (input, internal,
 * output), and write them back to the decoder. The constructor clones the decoder's variables into
 * these lists, and the add and delete commands change only the lists. SaveCommand checks the
 * names, rebuilds Decoder.BarcodeVariables from the lists and closes the page. BackCommand closes
 * the page without writing anything, so edits made there are dropped. Variables added on this page
 * carry negative temporary ids until save gives them real ones.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.Models.Barcoder.Enums;
using CylaLia.Client.Net.Models.Barcoder.GS1;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Splat;

namespace CylaLia.Client.Net.ViewModels.Barcoder
{
    public class BarcoderVariablesDefinitionViewModel : INotifyPropertyChanged
    {
        #region ctor

        /// <summary>
        /// Init is called on the decoder before LoadCollections reads Decoder.BarcodeVariables. The
        /// constructor sets the backing field directly, so no PropertyChanged is raised for Decoder
        /// while it runs.
        /// </summary>
        public BarcoderVariablesDefinitionViewModel(INavigation navigation, BarcodeDecoderHeader decoder)
        {
            _decoder = decoder;
            Decoder.Init();
            Navigation = navigation;
            MessageDialog = Locator.Current.GetService<IMessage>();
            BackCommand = new AsyncRelayCommand(BackMethod);
            NewInputVariableCommand = new RelayCommand(NewInputVariableMethod);
            NewInternalVariableCommand = new RelayCommand(NewInternalVariableMethod);
            NewOutputVariableCommand = new RelayCommand(NewOutputVariableMethod);
            SaveCommand = new AsyncRelayCommand(SaveMethod);
            DeleteVariableCommand = new RelayCommand<BarcodeVariable>(DeleteVariableMethod);
            // GS1Values is filled once from GS1Manager, and no method here changes it afterwards.
            GS1Values = GS1Manager.GetPrefixCollection();
            LoadCollections();
        }
        #endregion
        #region Properties 
        private IMessage MessageDialog { get; set; }
        public INavigation Navigation;
        private BarcodeDecoderHeader _decoder;

        public BarcodeDecoderHeader Decoder
        {
            get => _decoder;
            set
            {
                _decoder = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Decoder)));
            }
        }

        private ObservableCollection<GS1Value> _gs1Values;

        public ObservableCollection<GS1Value> GS1Values
        {
            get => _gs1Values;
            set
            {
                _gs1Values = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Gs1Values"));
            }
        }

        private ObservableCollection<BarcodeVariable> _inputVariablesCollection;

        public ObservableCollection<BarcodeVariable> InputVariablesCollection
        {
            get => _inputVariablesCollection;
            set
            {
                _inputVariablesCollection = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(InputVariablesCollection)));
            }
        }

        private ObservableCollection<BarcodeVariable> _internalVariablesCollection;

        public ObservableCollection<BarcodeVariable> InternalVariablesCollection
        {
            get => _internalVariablesCollection;
            set
            {
                _internalVariablesCollection = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(InternalVariablesCollection)));
            }
        }

        private ObservableCollection<BarcodeVariable> _outputVariablesCollection;

        public ObservableCollection<BarcodeVariable> OutputVariablesCollection
        {
            get => _outputVariablesCollection;
            set
            {
                _outputVariablesCollection = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OutputVariablesCollection)));
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Splits copies of the decoder's variables into one list per type. These lists are the
        /// working copy, and Decoder.BarcodeVariables changes only when SaveMethod runs.
        /// </summary>
        private void LoadCollections()
        {
            // Each list holds clones, so edits bound to them leave the decoder's own variables
            // untouched until save. A variable whose Type matches none of the three values is not
            // copied into any list.
            var inputCollection = Decoder.BarcodeVariables.Where(b => b.Type == BarcodeVariableTypeEnum.Input).Select(b => b.Clone());
            InputVariablesCollection = new ObservableCollection<BarcodeVariable>(inputCollection);
            var internalCollection =
                Decoder.BarcodeVariables.Where(b => b.Type == BarcodeVariableTypeEnum.InternalVariable).Select(b => b.Clone());
            InternalVariablesCollection = new ObservableCollection<BarcodeVariable>(internalCollection);
            var outputCollection = Decoder.BarcodeVariables.Where(b => b.Type == BarcodeVariableTypeEnum.Output).Select(b => b.Clone());
            OutputVariablesCollection = new ObservableCollection<BarcodeVariable>(outputCollection);
        }
        #region Commands

        public IAsyncRelayCommand BackCommand { get; }

        private async Task BackMethod() =>
            await MainThread.InvokeOnMainThreadAsync(() => Navigation.PopAsync());

        public IRelayCommand NewInputVariableCommand { get; }

        /// <summary>
        /// Counter for temporary ids, shared by all three add commands. The first new variable gets
        /// -1, the next -2, and so on, and SaveMethod treats any negative id as not yet saved.
        /// </summary>
        private int tmpId = -1;

        private void NewInputVariableMethod()
        {
            // The post-decrement hands out the current value, then lowers the counter for the next
            // call.
            InputVariablesCollection.Add(new BarcodeVariable()
                { Type = BarcodeVariableTypeEnum.Input, Id = tmpId-- });
        }

        public IRelayCommand NewInternalVariableCommand { get; }

        private void NewInternalVariableMethod()
        {
            InternalVariablesCollection.Add(new BarcodeVariable()
                { Type = BarcodeVariableTypeEnum.InternalVariable, Id = tmpId-- });
        }

        public IRelayCommand NewOutputVariableCommand { get; }

        private void NewOutputVariableMethod()
        {
            OutputVariablesCollection.Add(new BarcodeVariable()
                { Type = BarcodeVariableTypeEnum.Output, Id = tmpId-- });
        }

        public IRelayCommand DeleteVariableCommand { get; }

        public IAsyncRelayCommand SaveCommand { get; }

        private async Task SaveMethod()
        {
            // When a check fails, the user has already seen an error message and the decoder is
            // left as it was.
            if (!await ValidateVariables()) return;
            // The decoder's list is emptied and refilled with the working copies, so deleted
            // variables are gone and edited clones take the place of the originals.
            Decoder.BarcodeVariables.Clear();
            // Variables that already have an id keep it and go in first, in list order: input,
            // internal, output.
            foreach (var barcodeVariable in InputVariablesCollection
                .Union(InternalVariablesCollection)
                .Union(OutputVariablesCollection)
                .Where(x => x.Id >= 0))
            {
                Decoder.BarcodeVariables.Add(barcodeVariable);
            }

            // New variables are numbered only after every kept variable is back in the decoder's
            // list. For example, two new ones with ids -1 and -2 get one GetNextId call each, in
            // list order.
            foreach (var barcodeVariable in InputVariablesCollection
                .Union(InternalVariablesCollection)
                .Union(OutputVariablesCollection)
                .Where(x => x.Id < 0))
            {
                // This overwrites the temporary id on the same object that sits in the page's
                // list, so that list now shows the real id too.
                barcodeVariable.Id = Decoder.GetNextId();
                Decoder.BarcodeVariables.Add(barcodeVariable);
            }

            await Navigation.PopAsync();
        }

        /// <summary>
        /// Stops at the first problem and shows only that message. Returns true only when every
        /// name is non-empty and unique across all three lists.
        /// </summary>
        private async Task<bool> ValidateVariables()
        {
            var allVariables = InputVariablesCollection.Union(InternalVariablesCollection).Union(OutputVariablesCollection);
            var result = true;
            foreach (var variable in allVariables)
            {
                var variableName = variable.Name;
                if (string.IsNullOrEmpty(variableName))
                {
                    result = false;
                    var message = "Variable name cannot be empty";
                    await MessageDialog.ShowMessageWindow("Error", message, "OK", Navigation);
                    return result;
                }
                // Names are compared ignoring case under the invariant culture. So "Weight" in the
                // input list and "weight" in the output list both match, and the message names the
                // one met first. The count must exceed one because the current variable always
                // matches itself.
                if (allVariables.Where(x => !string.IsNullOrEmpty(x.Name) && x.Name.Equals(variableName, StringComparison.InvariantCultureIgnoreCase)).Count() > 1)
                {
                    result = false;
                    var message = $"Variable with name: {variableName} doubled";
                    await MessageDialog.ShowMessageWindow("Error", message, "OK", Navigation);
                    return result;
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// The variable's Type picks which list to remove it from, and a Type outside the three
        /// cases removes nothing. The decoder itself changes only when SaveMethod rebuilds its
        /// list.
        /// </summary>
        private void DeleteVariableMethod(BarcodeVariable variable)
        {
            switch (variable.Type)
            {
                case BarcodeVariableTypeEnum.Input:
                    InputVariablesCollection.Remove(variable);
                    break;
                case BarcodeVariableTypeEnum.InternalVariable:
                    InternalVariablesCollection.Remove(variable);
                    break;
                case BarcodeVariableTypeEnum.Output:
                    OutputVariablesCollection.Remove(variable);
                    break;
            }
        }

        #endregion
        /// <summary>
        /// Raised by the property setters, for example when LoadCollections assigns the three
        /// lists, so bound views pick up the new collections.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}

/*
 * Backs a page that edits one barcode decoder, meaning its name and its ordered list of processing
 * rules. Commands set up in the constructor add, delete, move and edit entries of Decoder.Rules,
 * save the decoder through BarcoderService, and push the test, variables and rule-edit pages built
 * from Decoder. The drag-and-drop handlers share the _itemBeingDragged field, which is set when a
 * drag starts and read when the item is dropped, to reorder rules. LoadDataMethod sets the default
 * new-rule type, and BackMethod sends a refresh message before it pops the page.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.Models.Barcoder.Enums;
using CylaLia.Client.Net.Services;
using CylaLia.Client.Net.Views.Barcoder;
using Microsoft.Maui.ApplicationModel;
using Splat;
using System.Collections.ObjectModel;
using System.ComponentModel;
namespace CylaLia.Client.Net.ViewModels.Barcoder
{
    public partial class BarcoderDefinitionViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        public INavigation Navigation;

        private BarcodeDecoderHeader _decoder;
        /// <summary>
        /// Resolved from the Splat service locator in the constructor, and used to show validation
        /// errors and save results.
        /// </summary>
        private IMessage MessageDialog { get; set; }
        public IAsyncRelayCommand BackCommand { get; }
        public IAsyncRelayCommand SaveCommand { get; }
        public IRelayCommand AddRuleCommand { get; }
        public IAsyncRelayCommand LoadDataCommand { get; }
        public IAsyncRelayCommand DeleteRuleCommand { get; }
        public IAsyncRelayCommand TestCommand { get; }
        public IAsyncRelayCommand VariablesDefinitionCommand { get; }
        public IAsyncRelayCommand EditRuleCommand { get; }
        public IAsyncRelayCommand MoveUpCommand { get; }
        public IAsyncRelayCommand MoveDownCommand { get; }

        /// <summary>
        /// Assigning a new decoder raises PropertyChanged. Methods that only change the decoder's
        /// contents raise the Decoder notification by hand so that bindings re-read it.
        /// </summary>
        public BarcodeDecoderHeader Decoder
        {
            get => _decoder; set
            {
                _decoder = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Decoder)));
            }
        }
        private IBarcodeProcessingRule _selectedRule;
        public IBarcodeProcessingRule SelectedRule
        {
            get => _selectedRule; set
            {
                _selectedRule = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedRule)));
            }
        }

        private BarcodeRuleTypeEnum _selectedNewRuleType;
        public BarcodeRuleTypeEnum SelectedNewRuleType
        {
            get => _selectedNewRuleType;
            set
            {
                _selectedNewRuleType = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedNewRuleType)));
            }
        }

        /// <summary>
        /// This class never fills it; it is only exposed for binding.
        /// </summary>
        private ObservableCollection<string> _ruleTypes;
        public ObservableCollection<string> RuleTypes
        {
            get => _ruleTypes;
            set
            {
                _ruleTypes = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RuleTypes)));
            }
        }
        public BarcoderDefinitionViewModel(INavigation navigation, BarcodeDecoderHeader decoder)
        {
            Navigation = navigation;
            // Sets the backing field directly, so no change notification is raised during
            // construction.
            _decoder = decoder;
            MessageDialog = Locator.Current.GetService<IMessage>()!;

            BackCommand = new AsyncRelayCommand(BackMethod);
            SaveCommand = new AsyncRelayCommand(SaveMethod);
            AddRuleCommand = new RelayCommand(AddRuleMethod);
            DeleteRuleCommand = new AsyncRelayCommand<IBarcodeProcessingRule?>(DeleteRuleMethod);
            TestCommand = new AsyncRelayCommand(TestMethod);
            VariablesDefinitionCommand = new AsyncRelayCommand(VariablesDefinitionMethod);
            EditRuleCommand = new AsyncRelayCommand<IBarcodeProcessingRule?>(EditRuleMethod);
            LoadDataCommand = new AsyncRelayCommand<object?>(LoadDataMethod);
            MoveUpCommand = new AsyncRelayCommand<IBarcodeProcessingRule?>(MoveUpMethod);
            MoveDownCommand = new AsyncRelayCommand<IBarcodeProcessingRule?>(MoveDownMethod);
        }
        /// <summary>
        /// Creates an empty, enabled rule whose type matches SelectedNewRuleType and appends it to
        /// the end of the rule list. The list is created first if the decoder has none.
        /// </summary>
        private void AddRuleMethod()
        {
            if (Decoder.Rules == null)
            {
                Decoder.Rules = new ObservableCollection<IBarcodeProcessingRule>();
            }
            BaseBarcodeProcessingRule rule = null;

            switch (SelectedNewRuleType)
            {
                case BarcodeRuleTypeEnum.Replace:
                    rule = new BarcodeReplaceRule(string.Empty, string.Empty);
                    break;
                case BarcodeRuleTypeEnum.Regexp:
                    rule = new BarcodeRegexRule(string.Empty);
                    break;
                case BarcodeRuleTypeEnum.SQL:
                    rule = new BarcodeSQLRule(string.Empty, string.Empty);
                    break;
            }

            rule.Enabled = true;
            Decoder.Rules.Add((IBarcodeProcessingRule)rule);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Decoder)));
        }

        /// <summary>
        /// Blocks saving when the name is null or empty. Otherwise it hands the decoder to
        /// BarcoderService.Save and shows the string that call returns as the dialog text.
        /// </summary>
        private async Task SaveMethod()
        {
            if (string.IsNullOrEmpty(Decoder.Name))
            {
                await MessageDialog.ShowMessageWindow("Error", "Name cannot be empty.", "OK", Navigation);
                return;
            }
            BarcoderService barcoderService = new BarcoderService();
            var result = barcoderService.Save(Decoder);

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Decoder)));
            await MessageDialog.ShowMessageWindow("", result, "OK", Navigation);
        }

        private Task DeleteRuleMethod(IBarcodeProcessingRule? rule)
        {
            // A null parameter does nothing. Removing from the ObservableCollection notifies the
            // bound list by itself.
            if (rule == null) return Task.CompletedTask;
            Decoder.Rules.Remove(rule);
            return Task.CompletedTask;
        }
        private async Task BackMethod()
        {
            // The "decoders" refresh message is sent before the page is popped, so listeners can
            // reload while this page is still closing.
            WeakReferenceMessenger.Default.Send(new RefreshRequiredMessage("decoders"));
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                return Navigation.PopAsync();
            });
        }
        /// <summary>
        /// Builds the test page from the current Decoder, including unsaved edits, and pushes it on
        /// the main thread.
        /// </summary>
        private async Task TestMethod()
        {
            var vm = new BarcoderTestViewModel(Navigation, Decoder);
            var page = new BarcoderTestPage(vm);

            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                return Navigation.PushAsync(page);
            });
        }
        private async Task VariablesDefinitionMethod()
        {
            var vm = new BarcoderVariablesDefinitionViewModel(Navigation, Decoder);
            var page = new BarcoderVariablesDefinitionPage(vm);
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                return Navigation.PushAsync(page);
            });
        }
        /// <summary>
        /// A null rule opens nothing. Otherwise the edit page receives both the decoder and the
        /// chosen rule.
        /// </summary>
        private async Task EditRuleMethod(IBarcodeProcessingRule? rule)
        {
            if (rule == null) return;

            var vm = new BarcoderEditRulePageViewModel(Navigation, Decoder, rule);
            var page = new BarcoderEditRulePage(vm);
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                return Navigation.PushAsync(page);
            });
        }

        /// <summary>
        /// Set by ItemDragged and read by ItemDraggedOver and ItemDropped. It is not cleared after
        /// a drop.
        /// </summary>
        private IBarcodeProcessingRule _itemBeingDragged;

        [RelayCommand]
        public void ItemDragged(IBarcodeProcessingRule rule)
        {
            rule.IsBeingDragged = true;
            _itemBeingDragged = rule;
        }

        [RelayCommand]
        public void ItemDragLeave(IBarcodeProcessingRule rule)
        {
            rule.IsBeingDraggedOver = false;
        }

        /// <summary>
        /// Hovering over the dragged item itself removes its dragged state and does not highlight
        /// it. Any other hovered rule is marked as dragged-over.
        /// </summary>
        [RelayCommand]
        public void ItemDraggedOver(IBarcodeProcessingRule rule)
        {
            if (rule == _itemBeingDragged)
            {
                rule.IsBeingDragged = false;
            }
            rule.IsBeingDraggedOver = rule != _itemBeingDragged;
        }

        [RelayCommand]
        public void ItemDropped(IBarcodeProcessingRule rule)
        {
            try
            {
                // Check to make sure the dragged and dropped items are not the same
                if (_itemBeingDragged is null || rule is null || _itemBeingDragged == rule)
                {
                    return;
                }

                // The dragged rule takes the target's old index after it is removed. For example,
                // with [A,B,C,D], dropping A on C gives index 2, then [B,C,D], then [B,C,A,D], so
                // the rule lands after the target. Dropping D on B gives index 1, then [A,B,C],
                // then [A,D,B,C], so the rule lands before it.
                var insertIndex = Decoder.Rules.IndexOf(rule);
                if (insertIndex >= 0 && insertIndex < Decoder.Rules.Count)
                {
                    Decoder.Rules.Remove(_itemBeingDragged);
                    Decoder.Rules.Insert(insertIndex, _itemBeingDragged);
                    _itemBeingDragged.IsBeingDragged = false;
                    rule.IsBeingDraggedOver = false;
                }

            }
            catch (Exception)
            {

            }

        }

        public Task MoveUpMethod(IBarcodeProcessingRule? rule)
        {
            var itemToMove = rule;
            // For a null or unknown rule, IndexOf gives -1, so newIndex becomes -2 and the method
            // returns. For example, with [A,B,C], moving B gives index 0 and the list becomes
            // [B,A,C]. Moving A gives -1, so nothing changes.
            int newIndex = Decoder.Rules.IndexOf(itemToMove);
            newIndex--;

            if (itemToMove is null || newIndex < 0)
            {
                return Task.CompletedTask;
            }
            if (newIndex >= 0 && newIndex < Decoder.Rules.Count)
            {
                Decoder.Rules.Remove(itemToMove);
                Decoder.Rules.Insert(newIndex, itemToMove);
            }
            return Task.CompletedTask;
        }

        public Task MoveDownMethod(IBarcodeProcessingRule? rule)
        {
            var itemToMove = rule;
            // For example, with [A,B,C], moving A gives index 1: removing A leaves [B,C], and
            // inserting at 1 gives [B,A,C]. Moving C gives 3, which is not below Count, so nothing
            // changes. A null rule gives 0 but returns because itemToMove is null.
            int newIndex = Decoder.Rules.IndexOf(itemToMove);
            newIndex++;

            if (itemToMove is null || newIndex >= Decoder.Rules.Count)
            {
                return Task.CompletedTask;
            }
            if (newIndex >= 0 && newIndex < Decoder.Rules.Count)
            {
                Decoder.Rules.Remove(itemToMove);
                Decoder.Rules.Insert(newIndex, itemToMove);
            }
            return Task.CompletedTask;

        }
        /// <summary>
        /// Focuses the passed view, if it is one, and resets the new-rule picker to SQL each time
        /// data loads.
        /// </summary>
        public Task LoadDataMethod(object parameter)
        {
            if (parameter is View v)
            {
                v.Focus();
            }
            SelectedNewRuleType = BarcodeRuleTypeEnum.SQL;
            return Task.CompletedTask;
        }
    }
}

/*
 * Backs the barcode decoder management page. It loads decoder headers and decoder assignments from
 * BarcoderService into observable collections, and its commands either open definition, test and
 * assignment edit pages on the shared Navigation stack or delete items through the service. Both
 * load paths set IsBusy and hide the grid before fetching, then reverse that afterwards. Reloads
 * are gated by two flags that RefreshRequiredMessage broadcasts switch on, so any sender can
 * request a refresh that happens on the next LoadDataCommand. The owning page must assign
 * Navigation before any command that opens a page or shows a message runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Text.Json;
using System.Threading.Tasks;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.Services;
using CylaLia.Client.Net.Views.Barcoder;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Splat;

namespace CylaLia.Client.Net.ViewModels.Barcoder
{
    public class BarcoderViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set by an "assignments" refresh message; while true, LoadDecodersData also reloads the
        /// assignment list.
        /// </summary>
        private bool _refreshRequiredAssignments = false;
        private IMessage MessageDialog { get; set; }
        public Window ParentWindow;

        /// <summary>
        /// Starts true so the first LoadDecodersData call fetches decoders. It is cleared after
        /// each fetch and set again by a "decoders" refresh message.
        /// </summary>
        private bool _refreshRequiredDecoders = true;

        public ObservableCollection<BarcodeDecoderHeader> _decoders;
        public BarcodeDecoderHeader _selectedDecoder;
        /// <summary>
        /// Shared by every page-opening command and by the message dialogs. The constructor does
        /// not set it, so the page must assign it first.
        /// </summary>
        public INavigation Navigation;
        public IAsyncRelayCommand EditCommand { get; }
        public IAsyncRelayCommand DeleteCommand { get; }

        public IAsyncRelayCommand LoadDataCommand { get; }
        public IAsyncRelayCommand CreateCommand { get; }

        public IAsyncRelayCommand TestCommand { get; }

        public IRelayCommand CloseCommand { get; }

        public IAsyncRelayCommand LoadAssignmentDataCommand { get; }
        public IAsyncRelayCommand CreateAssignmentCommand { get; }
        public IAsyncRelayCommand EditAssignmentCommand { get; }
        public IAsyncRelayCommand DeleteAssignmentCommand { get; }

        private bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }

        private bool _gridVisible;

        public bool GridVisible
        {
            get { return _gridVisible; }
            set
            {
                _gridVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GridVisible"));
            }
        }
        public ObservableCollection<BarcodeDecoderHeader> Decoders
        {
            get { return _decoders; }
            set
            {
                _decoders = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Decoders"));
            }
        }

        public BarcodeDecoderHeader SelectedDecoder
        {
            get { return _selectedDecoder; }
            set
            {
                _selectedDecoder = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedDecoder"));

            }
        }

        #region Assignments

        private ObservableCollection<BarcodeDecoderAssignment> _decoderAssignments;

        public ObservableCollection<BarcodeDecoderAssignment> DecoderAssignments
        {
            get { return _decoderAssignments; }
            set
            {
                _decoderAssignments = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DecoderAssignments"));
            }
        }

        private WMSTransactionForCombo _transactionFilter;
        private ObservableCollection<WMSTransactionForCombo> _transactions;
        private string _wmsFormIdFilter;

        public WMSTransactionForCombo TransactionFilter
        {
            get { return _transactionFilter; }
            set
            {
                _transactionFilter = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TransactionFilter"));
            }
        }

        public ObservableCollection<WMSTransactionForCombo> Transactions
        {
            get { return _transactions; }
            set
            {
                _transactions = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Transactions"));
            }
        }

        public string WMSFormIdFilter
        {
            get { return _wmsFormIdFilter; }
            set
            {
                _wmsFormIdFilter = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("WMSFormIdFilter"));
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public BarcoderViewModel()
        {
            GridVisible = false;
            // The view model starts busy with the grid hidden, until the first load completes.
            IsBusy = true;
            // Resolved once from the Splat locator and used for every error popup in this class.
            MessageDialog = Locator.Current.GetService<IMessage>();

            LoadDataCommand = new AsyncRelayCommand(LoadDecodersData);
            CreateCommand = new AsyncRelayCommand(CreateMethod);
            EditCommand = new AsyncRelayCommand<BarcodeDecoderHeader>(EditMethod);
            DeleteCommand = new AsyncRelayCommand<BarcodeDecoderHeader>(DeleteMethod);
            TestCommand = new AsyncRelayCommand<BarcodeDecoderHeader>(TestMethod);
            CloseCommand = new RelayCommand<ContentPage>(CloseMethod);
            LoadAssignmentDataCommand = new AsyncRelayCommand(LoadDecodersAssignmentsData);
            EditAssignmentCommand = new AsyncRelayCommand<BarcodeDecoderAssignment>(EditAssignmentMethod);
            DeleteAssignmentCommand = new AsyncRelayCommand<BarcodeDecoderAssignment>(DeleteAssignmentMethod);
            CreateAssignmentCommand = new AsyncRelayCommand(CreateAssignmentMethod);

            // The entry with TransactionId -1 becomes the default filter.
            // LoadDecodersAssignmentsData turns that id into an empty filter string, which means
            // no transaction filter is sent.
            Transactions = WMSTransactionManager.GetTransactionsCollection();
            TransactionFilter = Transactions.Where(x => x.TransactionId == -1).FirstOrDefault();

            // The handler only raises flags, and nothing reloads until LoadDataCommand executes.
            // Values are compared ignoring case, and any other value is ignored.
            // WeakReferenceMessenger holds the recipient weakly, so this registration alone does
            // not keep the view model alive.
            WeakReferenceMessenger.Default.Register<RefreshRequiredMessage>(this, (r, m) =>
            {
                var val = m.Value;
                if (val.Equals("decoders", StringComparison.InvariantCultureIgnoreCase))
                {
                    _refreshRequiredDecoders = true;
                    return;
                }


                if (val.Equals("assignments", StringComparison.InvariantCultureIgnoreCase))
                {
                    _refreshRequiredAssignments = true;
                    return;
                }
            });
        }

        /// <summary>
        /// Builds a new enabled header and runs its Init before opening the same definition page
        /// that editing uses.
        /// </summary>
        private async Task CreateMethod()
        {
            var model = new BarcodeDecoderHeader();
            model.Enabled = true;
            model.Init();
            BarcoderDefinitionViewModel viewModel = new BarcoderDefinitionViewModel(this.Navigation, model);
            var page = new BarcoderDefinitionsPage(viewModel);
            await MainThread.InvokeOnMainThreadAsync(() => Navigation.PushAsync(page));
        }

        /// <summary>
        /// Fetches decoders only while _refreshRequiredDecoders is set. It then checks the
        /// assignment flag separately, so a call with neither flag set changes nothing and leaves
        /// IsBusy as it was.
        /// </summary>
        public async Task LoadDecodersData()
        {
            if (_refreshRequiredDecoders)
            {
                IsBusy = true;
                GridVisible = false;
                // The old items are cleared first so the view empties during the fetch; the
                // collection is then replaced rather than refilled.
                Decoders?.Clear();
                // The 100 ms await yields after the busy state is set, so bindings can update
                // before the synchronous service call below blocks.
                await Task.Delay(100);
                BarcoderService service = new BarcoderService();

                var decoders = service.GetAll();

                // A new collection instance is assigned through the property, so the Decoders
                // change notification rebinds the grid.
                Decoders = new ObservableCollection<BarcodeDecoderHeader>(decoders);
                _refreshRequiredDecoders = false;
                IsBusy = false;
                GridVisible = true;
            }

            if (_refreshRequiredAssignments)
            {
                await LoadDecodersAssignmentsData();
            }

        }
        /// <summary>
        /// Reloads on every call, whatever the refresh flags are. For example, a TransactionFilter
        /// id of 12 sends "12" and an id of -1 sends an empty string; WMSFormIdFilter is passed as
        /// it stands. If the service returns null, the cleared old collection stays bound and
        /// empty.
        /// </summary>
        public async Task LoadDecodersAssignmentsData()
        {
            IsBusy = true;
            GridVisible = false;
            DecoderAssignments?.Clear();

            await Task.Delay(100);

            BarcoderService service = new BarcoderService();

            var transactionFilter = TransactionFilter.TransactionId == -1 ? string.Empty : TransactionFilter.TransactionId.ToString();

            var response = service.GetDecoderAssignments(transactionFilter, WMSFormIdFilter);
            if (response != null)
            {
                DecoderAssignments = new ObservableCollection<BarcodeDecoderAssignment>(response);
            }

            IsBusy = false;
            GridVisible = true;
        }

        /// <summary>
        /// Refetches the decoder by code instead of editing the list item, so the definition page
        /// works on the copy the service returns. When nothing is found, the service's out message
        /// is shown and no page opens.
        /// </summary>
        private async Task EditMethod(BarcodeDecoderHeader decoder)
        {
            if (decoder == null)
            {
                return;
            }

            BarcoderService service = new BarcoderService();
            var message = string.Empty;
            var foundDecoder = service.GetDecoder(decoder.Code, out message);

            if (foundDecoder == null)
            {
                await MessageDialog.ShowMessageWindow("", message, "OK", Navigation);
                return;
            }


            BarcoderDefinitionViewModel viewModel = new BarcoderDefinitionViewModel(this.Navigation, foundDecoder);

            var page = new BarcoderDefinitionsPage(viewModel);
            await MainThread.InvokeOnMainThreadAsync(() => Navigation.PushAsync(page));

        }

        private async Task EditAssignmentMethod(BarcodeDecoderAssignment assignment)
        {
            if (assignment == null)
            {
                return;
            }

            // Links the assignment to the loaded header with the same code, ignoring case; the
            // result is null when no header matches. This step is skipped when no decoders are
            // loaded, and DecoderHeader then keeps its current value.
            if (Decoders != null && Decoders.Any())
            {
                assignment.DecoderHeader = Decoders.Where(x => x.Code.Equals(assignment.BarcodeDecoderCode, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            }



            // The loaded decoder list is passed as the available choices, with both flags false;
            // the form-details view passes null and true, true instead.
            BarcoderAssignmentEditPageViewModel viewModel = new BarcoderAssignmentEditPageViewModel(this.Navigation, assignment, Decoders, false, false);
            var page = new BarcoderAssignmentEditPage(viewModel);
            await MainThread.InvokeOnMainThreadAsync(() => Navigation.PushAsync(page));

        }

        private async Task DeleteMethod(BarcodeDecoderHeader decoder)
        {
            if (decoder == null)
            {
                return;
            }

            BarcoderService service = new BarcoderService();

            var response = service.Delete(decoder);

            // An empty or null reply means success, and the item is removed locally without a
            // reload. Any other text is treated as the error to show.
            if (string.IsNullOrEmpty(response))
            {
                Decoders.Remove(decoder);
            }
            else
            {
                await MessageDialog.ShowMessageWindow("", response, "OK", Navigation);
            }


        }

        private async Task CreateAssignmentMethod()
        {
            var model = new BarcodeDecoderAssignment();


            // The new assignment gets the same editor and decoder choices as an edit.
            BarcoderAssignmentEditPageViewModel viewModel = new BarcoderAssignmentEditPageViewModel(this.Navigation, model, Decoders, false, false);
            var page = new BarcoderAssignmentEditPage(viewModel);
            await MainThread.InvokeOnMainThreadAsync(() => Navigation.PushAsync(page));
        }

        private async Task DeleteAssignmentMethod(BarcodeDecoderAssignment assignment)
        {
            if (assignment == null)
            {
                return;
            }

            BarcoderService service = new BarcoderService();

            // This follows the same convention as DeleteMethod: empty reply removes the row
            // locally, any text is shown.
            var response = service.DeleteAssignment(assignment);
            if (string.IsNullOrEmpty(response))
            {
                DecoderAssignments.Remove(assignment);
            }
            else
            {
                await MessageDialog.ShowMessageWindow("", response, "OK", Navigation);
            }

        }

        /// <summary>
        /// Opens the test page for the decoder the command was invoked with.
        /// </summary>
        private async Task TestMethod(BarcodeDecoderHeader decoder)
        {
            BarcoderTestViewModel viewModel = new BarcoderTestViewModel(this.Navigation, decoder);
            var page = new BarcoderTestPage(viewModel);
            await MainThread.InvokeOnMainThreadAsync(() => Navigation.PushAsync(page));
        }

        /// <summary>
        /// Closes the whole window that hosts the given page, not just the page.
        /// </summary>
        private void CloseMethod(ContentPage currentPage)
        {
            var window = currentPage.GetParentWindow();
            Application.Current.CloseWindow(window);
        }
    }
}

/*
 * Backs a diagnostic view of the current WMS form. LoadData fetches the current form details, asks
 * BarcoderService for the decoder and assignment in effect for that form, and fills the bindable
 * properties. The fetched CurrentFormData is kept in a field and reused by RunTestMethod, which
 * decodes the typed Barcode against it, so InitCommand must run before a test can pass its checks.
 * The other commands insert the scanner group separator at the cursor, copy the form id, pop this
 * modal page, or open the assignment editor prefilled from the form.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.Models.Barcoder.FormData;
using CylaLia.Client.Net.Services;
using CylaLia.Client.Net.Views.Barcoder;
using CylaLia.Client.Net.Views.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Splat;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace CylaLia.Client.Net.ViewModels.Barcoder
{
    public class WmsFormDetailsViewModel : INotifyPropertyChanged
    {
        private INavigation Navigation;
        private IMessage MessageDialog;

        private string _WMSTransaction;
        private int _WMSTransactionId;
        private string _WMSFormId;
        private ObservableCollection<SimpleDataObject> _BOProperties;
        private ObservableCollection<SimpleDataObject> _supportedScanningSegments;

        private BarcodeDecoderHeader _decoder;
        private BarcodeDecoderAssignment _assignment;

        private ObservableCollection<string> _testErrors;
        private string _barcode;


        /// <summary>
        /// Caret index in the barcode editor, written from the view. InsertGSSeparator inserts at
        /// this index and does not advance it.
        /// </summary>
        private int _currentCursorPosition;

        /// <summary>
        /// The property raises change notifications, but nothing in this class assigns it.
        /// </summary>
        private string _debugFirstScannerActionURL;

        public string WMSTransaction
        {
            get { return _WMSTransaction; }
            set
            {
                _WMSTransaction = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("WMSTransaction"));
            }
        }

        public int WMSTransactionId
        {
            get { return _WMSTransactionId; }
            set
            {
                _WMSTransactionId = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("WMSTransactionId"));
            }
        }

        public string WMSFormId
        {
            get { return _WMSFormId; }
            set
            {
                _WMSFormId = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("WMSFormId"));
            }
        }

        public ObservableCollection<SimpleDataObject> BOProperties
        {
            get { return _BOProperties; }
            set
            {
                _BOProperties = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BOProperties"));
            }
        }

        public ObservableCollection<SimpleDataObject> SupportedScanningSegments
        {
            get { return _supportedScanningSegments; }
            set
            {
                _supportedScanningSegments = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SupportedScanningSegments"));
            }
        }

        public BarcodeDecoderHeader Decoder
        {
            get { return _decoder; }
            set
            {
                _decoder = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Decoder"));
            }
        }

        public BarcodeDecoderAssignment Assignment
        {
            get { return _assignment; }
            set
            {
                _assignment = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Assignment"));
            }
        }


        private ObservableCollection<BarcodeVariable> _allOutputs { get; set; }
        public ObservableCollection<BarcodeVariable> AllOutputs
        {
            get { return _allOutputs; }
            set
            {
                _allOutputs = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AllOutputs"));
            }
        }

        public ObservableCollection<string> TestErrors
        {
            get { return _testErrors; }
            set
            {
                _testErrors = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TestErrors"));
            }
        }


        public string Barcode
        {
            get { return _barcode; }
            set
            {
                _barcode = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Barcode"));
            }
        }

        public int CurrentCursorPosition
        {
            get { return _currentCursorPosition; }
            set
            {
                _currentCursorPosition = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentCursorPosition"));
            }
        }

        public string DebugFirstScannerActionURL
        {
            get { return _debugFirstScannerActionURL; }
            set
            {
                _debugFirstScannerActionURL = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DebugFirstScannerActionURL"));
            }
        }

        /// <summary>
        /// Barcode starts as an empty string rather than null. That lets InsertGSSeparator call
        /// Insert on it, and the first test reports an empty barcode.
        /// </summary>
        public WmsFormDetailsViewModel(INavigation navigation)
        {
            Navigation = navigation;
            BackCommand = new AsyncRelayCommand(BackMethod);
            InitCommand = new AsyncRelayCommand(LoadData);
            CopyWMSFormIdCommand = new AsyncRelayCommand(CopyWMSFormId);

            MessageDialog = Locator.Current.GetService<IMessage>();
            RunTestCommand = new AsyncRelayCommand(RunTestMethod);
            InsertGSSeparatorCommand = new RelayCommand<object>(InsertGSSeparator);

            OpenAssignmentCommand = new AsyncRelayCommand<string>(OpenAssignmentMethod);


            Barcode = string.Empty;


        }


        /// <summary>
        /// Pops a modal page, matching how this page and the assignment editor are pushed modally.
        /// </summary>
        private async Task BackMethod()
        {
            await MainThread.InvokeOnMainThreadAsync<Page>(() => Navigation.PopModalAsync());
        }

        private CurrentFormData _formData;
        /// <summary>
        /// Assigns fields only and never clears them. On a second load, Decoder, Assignment,
        /// BOProperties and the segments keep their old values wherever the new data lacks them.
        /// </summary>
        public async Task LoadData()
        {

            _formData = await new WMSFormDetailsService().GetCurrentWMSFormDetails(false);

            // The transaction is kept both as text and as its int value. OpenAssignmentMethod uses
            // the int to find the matching combo entry.
            this.WMSTransaction = _formData.WMSTransaction.ToString();
            this.WMSTransactionId = (int)_formData.WMSTransaction;
            this.WMSFormId = _formData.WMSFormId;

            if (_formData.BOProperties != null)
            {
                this.BOProperties = new ObservableCollection<SimpleDataObject>(_formData.BOProperties);
            }


            var barcoderService = new BarcoderService();
            var currentDecoderPlaceholder = barcoderService.GetCurrentDecoder(_formData);

            // Decoder is set only when a placeholder comes back. Assignment is looked up only when
            // the placeholder carries a non-empty assignment code.
            if (currentDecoderPlaceholder != null)
            {
                Decoder = currentDecoderPlaceholder.Decoder;
                if (!string.IsNullOrEmpty(currentDecoderPlaceholder.AssignmentCode))
                {
                    Assignment = barcoderService.GetAssignmentByCode(currentDecoderPlaceholder.AssignmentCode);
                }

            }

            // Segments are requested only when the form supplies a URL for them.
            if (!string.IsNullOrEmpty(_formData.ScannerSupportedSegmentsUrl))
            {
                this.SupportedScanningSegments = barcoderService.GetSupportedScanningSegments(_formData.ScannerSupportedSegmentsUrl);
            }

        }

        private async Task CopyWMSFormId()
        {
            await Microsoft.Maui.ApplicationModel.DataTransfer.Clipboard.Default.SetTextAsync(WMSFormId);
        }
        /// <summary>
        /// The checks run in order: barcode text, loaded form data, then an assigned decoder code,
        /// and the first failure shows a modal error. A non-empty out message aborts even if a
        /// result was returned. A null result ends silently and leaves the previous outputs and
        /// errors on screen.
        /// </summary>
        private async Task RunTestMethod()
        {

            var decoderCode = Decoder?.Code ?? string.Empty;

            if (string.IsNullOrEmpty(Barcode))
            {
                await MessageDialog.ShowMessageWindowModal("Error", "Barcode cannot be empty", "OK", Navigation);
                return;
            }

            if (_formData == null)
            {
                await MessageDialog.ShowMessageWindowModal("Error", "FormData not loaded", "OK", Navigation);
                return;
            }

            if (string.IsNullOrEmpty(decoderCode))
            {
                await MessageDialog.ShowMessageWindowModal("Error", "No barcode decoder assigned", "OK", Navigation);
                return;
            }


            BarcoderService service = new BarcoderService();
            string message = string.Empty;
            var calculationResult = service.RunTestWithBusinessItem(_formData, decoderCode, Barcode, out message);

            if (!string.IsNullOrEmpty(message))
            {
                await MessageDialog.ShowMessageWindowModal("Error", message, "OK", Navigation);
                return;
            }
            if (calculationResult == null)
            {
                return;
            }

            // New collections replace both lists, so results from an earlier run do not mix in.
            this.AllOutputs = new ObservableCollection<BarcodeVariable>(calculationResult.Results);
            this.TestErrors = new ObservableCollection<string>(calculationResult.Errors);

        }

        /// <summary>
        /// Creates a blank assignment when none was loaded, then edits the same instance, so
        /// changes stay visible here. "transaction" fills the transaction and blanks WMSFormId,
        /// while "FormId" fills both, both matched ignoring case. Any other option opens the editor
        /// unchanged, and a null option throws on Equals.
        /// </summary>
        private async Task OpenAssignmentMethod(string option)
        {
            if (Assignment == null)
            {
                Assignment = new BarcodeDecoderAssignment();
            }
            if (option.Equals("transaction", StringComparison.InvariantCultureIgnoreCase))
            {


                Assignment.WMSTransaction = WMSTransaction;
                // The combo entry is null when no transaction in the collection has the current
                // id.
                Assignment.WMSTransactionCombo = WMSTransactionManager.GetTransactionsCollection().Where(x => x.TransactionId == WMSTransactionId).FirstOrDefault();


                Assignment.WMSFormId = string.Empty;

            }
            else if (option.Equals("FormId", StringComparison.InvariantCultureIgnoreCase))
            {
                Assignment.WMSTransaction = WMSTransaction;
                Assignment.WMSTransactionCombo = WMSTransactionManager.GetTransactionsCollection().Where(x => x.TransactionId == WMSTransactionId).FirstOrDefault();

                Assignment.WMSFormId = WMSFormId;
            }



            // No decoder list is passed here, and both flags are true, unlike the management page.
            var viewModel = new BarcoderAssignmentEditPageViewModel(Navigation, Assignment, null, true, true);
            var page = new BarcoderAssignmentEditPage(viewModel);
            await MainThread.InvokeOnMainThreadAsync(() => Navigation.PushModalAsync(page));
        }

        /// <summary>
        /// For example, Barcode "ABC" with CurrentCursorPosition 1 becomes "A", the separator, then
        /// "BC". Focus then returns to the passed control if it is a CT_Editor.
        /// </summary>
        private void InsertGSSeparator(object controlToFocus)
        {
            // The separator code comes from the server connection headers and is cast to a char
            // before insertion.
            var gsSeparator = (char)ServerConnectionHeaders.Instance.ScannerGroupSeparator;
            var resBarcode = Barcode;
            resBarcode = resBarcode.Insert(CurrentCursorPosition, gsSeparator.ToString());
            Barcode = resBarcode;



            if (controlToFocus is CT_Editor ctEditor)
            {
                ctEditor.Focus();

            }
        }

        public IRelayCommand InsertGSSeparatorCommand { get; }
        public IAsyncRelayCommand RunTestCommand { get; }
        public IAsyncRelayCommand InitCommand { get; }
        public IAsyncRelayCommand BackCommand { get; }
        public IAsyncRelayCommand OpenAssignmentCommand { get; }
        public IAsyncRelayCommand CopyWMSFormIdCommand { get; }

        public event PropertyChangedEventHandler PropertyChanged;

    }
}

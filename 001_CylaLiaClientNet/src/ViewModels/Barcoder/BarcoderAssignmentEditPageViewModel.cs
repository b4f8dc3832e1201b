/*
 * Backs the page that edits one barcode decoder assignment. The constructor fills in the
 * assignment, creating a new one if given null, and sets up the decoder list and the transaction
 * list. When no decoder list is passed in, it loads one and resolves the assignment's decoder from
 * its code. Save runs validation, then BarcoderService.SaveAssignment, and shows the returned text
 * if it starts with "Error"; otherwise it broadcasts a refresh of "assignments" and closes the
 * page. The constructor's isModal flag decides whether dialogs and page closing use the modal or
 * the non-modal navigation calls.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.Services;
using Microsoft.Maui.ApplicationModel;

namespace CylaLia.Client.Net.ViewModels.Barcoder
{
    public class BarcoderAssignmentEditPageViewModel:INotifyPropertyChanged
    {
        /// <summary>
        /// Resolved from the Splat locator in the constructor and used for every error popup on
        /// this page.
        /// </summary>
        private IMessage MessageDialog { get; set; }

        public INavigation Navigation;
        private BarcodeDecoderAssignment _assignment;
        private ObservableCollection<WMSTransactionForCombo> _transactions;
        /// <summary>
        /// Backing field for Decoders; because it is public, assigning it directly raises no
        /// PropertyChanged.
        /// </summary>
        public ObservableCollection<BarcodeDecoderHeader> _decoders;
        private bool _readOnlyTransactionAndForm;
        /// <summary>
        /// Set only in the constructor; each dialog and pop below branches on it.
        /// </summary>
        private bool _isModal;

        public BarcodeDecoderAssignment Assignment
        {
            get => _assignment;
            set
            {
                _assignment = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Assignment)));
            }
        }
        public ObservableCollection<WMSTransactionForCombo> Transactions
        {
            get => _transactions;
            set
            {
                _transactions = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Transactions)));
            }
        }

        public ObservableCollection<BarcodeDecoderHeader> Decoders
        {
            get => _decoders;
            set
            {
                _decoders = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Decoders)));
            }
        }

        /// <summary>
        /// The constructor writes the backing field directly, so the initial value raises no
        /// notification.
        /// </summary>
        public bool ReadOnlyTransactionAndForm
        {
            get => _readOnlyTransactionAndForm;
            set
            {
                _readOnlyTransactionAndForm = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ReadOnlyTransactionAndForm)));
            }
        }



        public IAsyncRelayCommand BackCommand { get; }
        public IAsyncRelayCommand SaveCommand { get; }

        /// <summary>
        /// Both decoders and assignment may be null: a null assignment becomes a new empty one, and
        /// a null decoder list is loaded from the service.
        /// </summary>
        public BarcoderAssignmentEditPageViewModel(INavigation navigation, BarcodeDecoderAssignment assignment, ObservableCollection<BarcodeDecoderHeader> decoders,bool isModal=false,bool readOnlyTransactionAndForm=false)
        {
            this.Navigation = navigation;
            _isModal = isModal;
            _readOnlyTransactionAndForm = readOnlyTransactionAndForm;
            this.MessageDialog = Splat.Locator.Current.GetService<IMessage>();
            
            if (assignment == null)
            {
                assignment = new BarcodeDecoderAssignment();
            }
            Assignment = assignment;
            this.BackCommand = new AsyncRelayCommand(this.BackMethod);
            this.SaveCommand = new AsyncRelayCommand(this.SaveMethod);

           // A caller-supplied decoder list leaves Assignment.DecoderHeader as it was; only the
           // loaded path resolves it from BarcodeDecoderCode.
           if(decoders!=null)
            {
                Decoders = decoders;
            }
            else
            {
                LoadDecoders();
                if (Decoders != null && Decoders.Any())
                {
                    // Matches by code ignoring case, so "ean" finds a header with Code "EAN"; with
                    // no match the header becomes null and ValidateSave later blocks saving with
                    // "Decoder cannot be empty".
                    assignment.DecoderHeader = Decoders.Where(x => x.Code.Equals(assignment.BarcodeDecoderCode, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                }
            }
            

            Transactions = WMSTransactionManager.GetTransactionsCollection();

           
        }

        /// <summary>
        /// Calls the service synchronously on the constructor's thread and wraps the returned list
        /// in a new collection, replacing Decoders with a notification.
        /// </summary>
        private void LoadDecoders()
        {
            var service = new BarcoderService();
            var decodersList = service.GetAll();
            Decoders = new ObservableCollection<BarcodeDecoderHeader>(decodersList);
        }

        /// <summary>
        /// Runs validation first, and returns early on failure, which leaves the page open after
        /// the validation dialog.
        /// </summary>
        private async Task SaveMethod()
        {
            if (!await this.ValidateSave())
            {
                return;
            }
            BarcoderService service = new Services.BarcoderService();

            // The service reports its outcome as a string, and only an "Error" prefix counts as a
            // failure.
            var result = service.SaveAssignment(Assignment);
            // A failed save keeps the page open with the server's message.
            if (result.StartsWith("Error"))
            {
                if (!this._isModal)
                    await this.MessageDialog.ShowMessageWindow("Error", result, "OK", Navigation);
                else
                    await this.MessageDialog.ShowMessageWindowModal("Error", result, "OK", Navigation);
                return;
            }
            // Sent before navigating away so that listeners for "assignments" can reload while
            // this page closes.
            WeakReferenceMessenger.Default.Send<RefreshRequiredMessage>(new RefreshRequiredMessage("assignments"));

            if (!this._isModal)
            {
                await MainThread.InvokeOnMainThreadAsync(() => Navigation.PopAsync());
            }
            else
            {
                await MainThread.InvokeOnMainThreadAsync(() => Navigation.PopModalAsync());
            }
        }


        /// <summary>
        /// Checks run in order and stop at the first failure, which shows its own dialog; reaching
        /// the end always returns true.
        /// </summary>
        private async Task<bool> ValidateSave()
        {
            bool result = true;
            if (Assignment.DecoderHeader == null)
            {
                string errorMessage = "Decoder cannot be empty";
                
                if (!this._isModal)
                {
                    await this.MessageDialog.ShowMessageWindow($"Error", errorMessage, "OK", Navigation);
                }
                else
                {
                    await this.MessageDialog.ShowMessageWindowModal($"Error", errorMessage, "OK", Navigation);
                }
                return false;
            }

            // A form id needs a transaction: a missing combo or a TransactionId of -1 both count
            // as none, so WMSFormId "F1" with a null combo fails here.
            if ((!string.IsNullOrEmpty(Assignment.WMSFormId) && (Assignment.WMSTransactionCombo?.TransactionId ?? -1) == -1))
            {
                string errorMessage = $"When specified form id select transaction";
                if (!this._isModal)
                {
                    await this.MessageDialog.ShowMessageWindow($"Error", errorMessage, "OK", Navigation);
                }
                else
                {
                    await this.MessageDialog.ShowMessageWindowModal($"Error", errorMessage, "OK", Navigation);
                }
                return false;
            }

            return result;
        }

        /// <summary>
        /// Closes the page without calling the service.
        /// </summary>
        private async Task BackMethod()
        {
            if (!this._isModal)
            {
                await MainThread.InvokeOnMainThreadAsync(() => Navigation.PopAsync());
            }
            else
            {
                await MainThread.InvokeOnMainThreadAsync(() => Navigation.PopModalAsync());
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;


    }
}

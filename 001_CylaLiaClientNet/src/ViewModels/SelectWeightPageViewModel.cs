/*
 * Lets the user choose which weight scale to read from. LoadScaleList fills WeightList from the
 * scale service's devices, but only when the server connection has a token. Choosing an item stops
 * reading, stores the scale's ID and name, and restarts reading, so the service picks up the new
 * scale. Cancel and selection both close the page on the main thread.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.WeightScale;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Splat;

namespace CylaLia.Client.Net.ViewModels
{
    public class SelectWeightPageViewModel : INotifyPropertyChanged
    {
        private IMessage MessageDialog { get; set; }
        private INavigation Navigation { get; set; }

        private ObservableCollection<WeightObject> _weightList;

        public ObservableCollection<WeightObject> WeightList
        {
            get => _weightList;
            set
            {
                _weightList = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WeightList)));
            }
        }

        private WeightObject _selectedWeight;

        public WeightObject SelectedWeight
        {
            get => _selectedWeight;
            set
            {
                _selectedWeight = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedWeight)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public SelectWeightPageViewModel()
        {
            this.Navigation = Locator.Current.GetService<INavigation>();
            this.MessageDialog =
                Locator.Current.GetService<IMessage>();
        }

        public ICommand CancelCommand => new Command(Cancel);

        private async void Cancel()
        {
            await MainThread.InvokeOnMainThreadAsync(() => Navigation.PopAsync());
        }

        public ICommand SelectedItemCommand
        {
            get => new Command(SelectedItem);
        }

        /// <summary>
        /// Private and not read or written anywhere in this class.
        /// </summary>
        private int EventFiredCount { get; set; }

        private async void SelectedItem()
        {
            // With no selection the stored scale stays unchanged and the page just closes.
            if (SelectedWeight != null)
            {
                // Reading is stopped before the scale ID changes and started after, so the service
                // restarts with the new ID.
                WeightScaleManager.Manager.WeightScaleService.StopRead();
                WeightScaleSettings.Manager.SetWeightScaleID(SelectedWeight.WeightId, SelectedWeight.WeightName);
                WeightScaleManager.Manager.WeightScaleService.StartRead();
            }
            
            await MainThread.InvokeOnMainThreadAsync(() => Navigation.PopAsync());
        }

        /// <summary>
        /// Without a server token it returns at once and leaves WeightList as it was, which is null
        /// if nothing was loaded before.
        /// </summary>
        public async Task LoadScaleList()
        {
            if (string.IsNullOrEmpty(Locator.Current.GetService<ServerConnection>().GetToken()))
            {
                return;
            }

            // Any exception from reading devices is shown in a message dialog titled Error instead
            // of being thrown to the caller.
            try
            {
                this.WeightList = PreparingDataForCmbWeightScale();
            }
            catch (Exception Ex)
            {
                await this.MessageDialog.ShowMessageWindow("Error", Ex.Message, "OK");
            }
        }

        /// <summary>
        /// Maps each device's ID and Name to a WeightObject, in the order GetDevices returns them;
        /// no devices gives an empty collection.
        /// </summary>
        private ObservableCollection<WeightObject> PreparingDataForCmbWeightScale()
        {
            ObservableCollection<WeightObject> resultWeightObject = new ObservableCollection<WeightObject>();
            var devices = WeightScaleManager.Manager.WeightScaleService.GetDevices();

            foreach (WeightDefinition device in devices)
            {
                resultWeightObject.Add(new WeightObject() { WeightId = device.ID, WeightName = device.Name });
            }

            return resultWeightObject;
        }
    }
}

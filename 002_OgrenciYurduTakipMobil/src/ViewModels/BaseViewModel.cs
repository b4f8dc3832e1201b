/*
 * Holds the loading and refresh flags shared by the page view models, plus the property-changed
 * and scroll-to-top events. Each flag setter goes through SetProperty.
 */
using System.ComponentModel;

namespace OgrenciYurduTakipMobil.ViewModels
{
    public partial class BaseViewModel : INotifyPropertyChanged
    {
        private bool _isBusy;
        private bool _isInitialLoading;
        private bool _isRefreshing;
        private bool _hasLoadedOnce;

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public bool IsInitialLoading
        {
            get => _isInitialLoading;
            set => SetProperty(ref _isInitialLoading, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        /// <summary>
        /// This flag is protected, so only derived view models can read or set it.
        /// </summary>
        protected bool HasLoadedOnce
        {
            get => _hasLoadedOnce;
            set => SetProperty(ref _hasLoadedOnce, value);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Declared here so every derived view model exposes the same event for the page to
        /// subscribe to.
        /// </summary>
        public event EventHandler ScrollToTopRequested;
    }
}

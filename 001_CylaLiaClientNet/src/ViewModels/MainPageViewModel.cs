/*
 * Holds the bindable state of the main page: the bottom bar's height, visibility and rows, the
 * progress and tooltip bar flags, and the navigation object. The constructor starts with an empty
 * row collection and the progress bar hidden. The other flags start false and the height starts at
 * the default GridLength. Every setter raises PropertyChanged without an equality check, so
 * assigning the same value still notifies the view.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using CylaLia.Client.Net.ViewModels.Details;

namespace CylaLia.Client.Net.ViewModels
{
    public class MainPageViewModel : INotifyPropertyChanged
    {
        #region Props
        /// <summary>
        /// Supplied by the constructor; it stays publicly settable so the page can replace it.
        /// </summary>
        public Microsoft.Maui.Controls.INavigation Navigation { get; set; }

        private GridLength _bottomBarHeight;

        public GridLength BottomBarHeight
        {
            get => _bottomBarHeight;
            set { _bottomBarHeight = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BottomBarHeight")); }
        }

        private bool _bottomBarVisible;
        public bool BottomBarVisible
        {
            get => _bottomBarVisible;
            set { _bottomBarVisible = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BottomBarVisible")); }
        }

        private bool _progressBarVisible;
        public bool ProgressBarVisible
        {
            get => _progressBarVisible;
            set { _progressBarVisible = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ProgressBarVisible")); }
        }

        private bool _toolTipBarVisible;
        public bool ToolTipBarVisible
        {
            get => _toolTipBarVisible;
            set { _toolTipBarVisible = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ToolTipBarVisible")); }
        }

        private ObservableCollection<BottomBarDataRow> _bottomBarData;
        public ObservableCollection<BottomBarDataRow> BottomBarData
        {
            get => _bottomBarData;
            set { _bottomBarData = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BottomBarData")); }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public MainPageViewModel(Microsoft.Maui.Controls.INavigation navigation)
        {
            Navigation = navigation;
            // Starting with an empty collection lets callers add rows without a null check, and
            // the view shows rows as they arrive.
            this.BottomBarData = new ObservableCollection<BottomBarDataRow>();
            this.ProgressBarVisible = false;
        }

    }
}

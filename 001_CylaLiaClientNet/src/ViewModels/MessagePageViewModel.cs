/*
 * View model for a simple message page with a title, message text, button label and one button
 * command that closes the page. The close uses PopModalAsync or PopAsync depending on IsModal,
 * which must match how the page was shown. Navigation comes from the constructor, or from Splat on
 * the first button press if none was given.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.ComponentModel;
using System.Windows.Input;

namespace CylaLia.Client.Net.ViewModels
{
    public class MessagePageViewModel : INotifyPropertyChanged
    {
        #region Props
        private string _title;
        public string Title
        {
            get => _title;
            set { _title = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Title")); }
        }

        private string _message;
        public string Message
        {
            get => _message;
            set { _message = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Message")); }
        }

        private string _btnLabel;
        public string BtnLabel
        {
            get => _btnLabel;
            set { _btnLabel = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BtnLabel")); }
        }

        /// <summary>
        /// A plain property with no change notification; it is read only when the button is
        /// pressed.
        /// </summary>
        public bool IsModal { get; set; }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand ButtonCommand { get { return new Command(MainCommand); } }

        private INavigation _navigation;
        /// <summary>
        /// With this constructor _navigation starts null and is looked up lazily in MainCommand.
        /// </summary>
        public MessagePageViewModel()
        {
        }

        public MessagePageViewModel(INavigation navigation)
        {
            _navigation = navigation;
        }

        private async void MainCommand()
        {
            if (_navigation == null)
            {
                // The looked-up navigation is kept in the field, so later presses reuse it.
                _navigation = Splat.Locator.Current.GetService<INavigation>();
            }

            if (!IsModal)
            {
                await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() => _navigation.PopAsync());
            }
            else
            {
                await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() => _navigation.PopModalAsync());
            }
        }
    }
}

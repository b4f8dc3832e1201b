using CylaLia.Client.Net.Exceptions;
using CylaLia.Client.Net.UI;
using CylaLia.Client.Net.Views;
using Splat;

namespace CylaLia.Client.Net
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            // A connection error asks for the login again (ReLoginPage); a re-login as another
            // user reloads the main page through ReloadMainForm, which MainPagePresenter handles.
            ExceptionManager.Manager.LoginFormLoadAgainEvent += ShowReLoginPage;
        }

        /// <summary>
        /// The sign-in page opens inside a NavigationPage; every later page is pushed on its
        /// navigation.
        /// </summary>
        protected override Window CreateWindow(IActivationState activationState)
        {
            return new Window(new NavigationPage(new LoginPage()));
        }

        /// <summary>
        /// Only over an open session (the main page is on the stack), and once.
        /// </summary>
        private void ShowReLoginPage()
        {
            var navigation = Locator.Current.GetService<INavigation>();
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (navigation.NavigationStack.Any(p => p is MainPage) && NavigationHelper.GetCurrentPage() is not ReLoginPage)
                {
                    navigation.PushAsync(new ReLoginPage());
                }
            });
        }
    }
}

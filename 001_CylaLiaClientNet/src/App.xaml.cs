using CylaLia.Client.Net.Views;

namespace CylaLia.Client.Net
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sign-in page opens inside a NavigationPage; every later page is pushed on its
        /// navigation.
        /// </summary>
        protected override Window CreateWindow(IActivationState activationState)
        {
            return new Window(new NavigationPage(new LoginPage()));
        }
    }
}

/*
 * Windows entry point of the MAUI app. The constructor registers Windows implementations of user
 * information and application exit with Splat's locator. OnLaunched then holds a named mutex so
 * only one instance runs. The registration has to come first because OnLaunched resolves
 * IApplicationExit from the locator.
 */
using Microsoft.Maui;
using Microsoft.UI.Dispatching;
using System.Threading;
using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.Platforms.Windows;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.WinUI;
using Microsoft.Maui.Hosting;
using XamarinApp = Microsoft.Maui.Controls.Application;
using UwpApplication = Microsoft.UI.Xaml.Application;
using Splat;

namespace CylaLia.Client.Net.WinUI
{
    /// <summary>
    /// Provides application-specific behavior to supplement the default Application class.
    /// </summary>
    public partial class App : MauiWinUIApplication
    {
        /// <summary>
        /// Static, so the mutex stays referenced for as long as the app runs.
        /// </summary>
        private static Mutex? _mutex = null;

        public App()
        {
            this.InitializeComponent();
            this.RegisterAppExit();
            RegisterUserInfo();
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();

        protected override void OnLaunched(Microsoft.UI.Xaml.LaunchActivatedEventArgs args)
        {
            // The first process creates and owns this named mutex. createNew comes back false when
            // another process already holds it.
            _mutex = new Mutex(true, "E4C29D00-6A68-444B-A9DF-298FA7A392C8", out bool createNew);

            if (!createNew)
            {
                // A second instance asks the exit service to quit. The base launch calls below
                // still run afterwards.
                Locator.Current.GetService<IApplicationExit>().QuitApplication();
            }
            base.OnLaunched(args);
            Microsoft.Maui.ApplicationModel.Platform.OnLaunched(args);
        }

        private static void RegisterUserInfo()
        {
            var userInfo = new WinUIUserInformation();
            // The object is built eagerly here, so every resolve returns this same instance.
            Locator.CurrentMutable.RegisterLazySingleton(() => userInfo, typeof(IUserInformation));
        }

        private void RegisterAppExit()
        {
            var appExit = new ApplicationExitWindows();
            Locator.CurrentMutable.RegisterLazySingleton(() => appExit, typeof(IApplicationExit));
        }
    }
}

using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Exceptions;
using CylaLia.Client.Net.Logs;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Presenters;
using CylaLia.Client.Net.Scanner;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.ViewModels.Barcoder;
using CylaLia.Client.Net.Views.Barcoder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Splat;

namespace CylaLia.Client.Net
{
    public static class MauiProgram
    {
        /// <summary>
        /// The built application's services; AppSettingsManager and ActionsService resolve from
        /// them.
        /// </summary>
        public static IServiceProvider Services { get; private set; }

        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder.UseMauiApp<App>();
            // The Barcoder window's page, resolved by the "Barcoder" local action.
            builder.Services.AddTransient<BarcoderViewModel>();
            builder.Services.AddTransient<BarcoderPage>();

            // The "AppSettings" section that AppSettingsManager requires.
            builder.Configuration.AddInMemoryCollection(new Dictionary<string, string>
            {
                ["AppSettings:EnableTrace"] = "False",
                ["AppSettings:BuildNumber"] = "0",
            });

            CTLogManager.Manager.SetupNLogConfig();
            ExceptionManager.Manager.SetupUnhandledExceptions();
            SettingsManager.SetDefaultOptions();

            RegisterPlatformServices();
            // The terminal name is computed once, when ServerConnection is first touched, so the
            // logged user must be known before the connection is registered.
            HardwareKey.CurrentLoggedUser = Locator.Current.GetService<IUserInformation>().GetUserName().GetAwaiter().GetResult();
            // One instance for the whole application: each construction replaces the shared client.
            Locator.CurrentMutable.RegisterConstant(new ServerConnection(), typeof(ServerConnection));
            Locator.CurrentMutable.RegisterConstant(new PageMessage(), typeof(IMessage));
            Locator.CurrentMutable.RegisterConstant(new ActionsService(), typeof(ActionsService));
            Locator.CurrentMutable.RegisterConstant(new MainPagePresenter(), typeof(MainPagePresenter));
            Locator.CurrentMutable.RegisterConstant(new BarcodeScanner(), typeof(BarcodeScanner));

            var app = builder.Build();
            Services = app.Services;
            return app;
        }

        /// <summary>
        /// The plain .NET counterparts of what the Windows and Android heads register.
        /// </summary>
        private static void RegisterPlatformServices()
        {
            var userInfo = new UserInformation();
            Locator.CurrentMutable.RegisterLazySingleton(() => userInfo, typeof(IUserInformation));
            var appExit = new ApplicationExit();
            Locator.CurrentMutable.RegisterLazySingleton(() => appExit, typeof(IApplicationExit));
        }
    }
}

/*
 * Holds the AppSettings configuration section, read once by a lazily created singleton that
 * resolves IConfiguration from MauiProgram.Services.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace CylaLia.Client.Net.Settings
{
    public class AppSettings
    {
        public bool EnableTrace { get; set; }

        public string BuildNumber { get; set; }
    }

    public class AppSettingsManager
    {
        private static AppSettingsManager manager;

        public static AppSettingsManager Instance
        {
            get
            {
                if (manager == null)
                {
                    manager = new AppSettingsManager();
                }
                return manager;
            }
        }

        private AppSettingsManager()
        {
            var Configuration = MauiProgram.Services.GetService<IConfiguration>();
            // GetRequiredSection throws when the configuration has no AppSettings section, so the
            // first Instance access fails in that case.
            this.AppSettings = Configuration.GetRequiredSection("AppSettings").Get<AppSettings>();
        }
        public AppSettings AppSettings { get; set; }
    }
}

/*
 * Ends the application on Android by killing the current process outright.
 */
using CylaLia.Client.Net.Actions;

namespace CylaLia.Client.Net.Platforms.Android;

public class ApplicationExitAndroid : IApplicationExit {
    public void QuitApplication() {
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }
}

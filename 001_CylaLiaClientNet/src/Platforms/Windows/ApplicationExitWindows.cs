/*
 * Implements the application-exit action for Windows by asking the current MAUI application to
 * quit.
 */
using CylaLia.Client.Net.Actions;

namespace CylaLia.Client.Net.Platforms.Windows
{
    public class ApplicationExitWindows : IApplicationExit
    {
        public void QuitApplication()
        {
            Microsoft.Maui.Controls.Application.Current.Quit();
        }
    }
}

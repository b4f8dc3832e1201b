using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Actions
{
    /// <summary>
    /// IApplicationExit for hosts without a platform project.
    /// </summary>
    public class ApplicationExit : IApplicationExit
    {
        public void QuitApplication()
        {
            Application.Current?.Quit();
        }
    }
}

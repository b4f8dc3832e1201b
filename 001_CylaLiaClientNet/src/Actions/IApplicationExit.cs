/*
 * Declares one operation, with no arguments, for quitting the running application.
 */
namespace CylaLia.Client.Net.Actions
{
    public interface IApplicationExit
    {
        void QuitApplication();
    }
}

/*
 * Connection test template kinds: Server, Ping or Download; Server is zero.
 */
namespace CylaLia.Client.Net.ViewModels.Details
{
    public enum ConnectionTestTemplateEnum
    {
        Server,
        Ping,
        Download
    }
}

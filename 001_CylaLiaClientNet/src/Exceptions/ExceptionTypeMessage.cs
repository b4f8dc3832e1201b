/*
 * String constants compared against exception messages; ExceptionManager checks ErrorConnection.
 */
namespace CylaLia.Client.Net.Exceptions
{
    public class ExceptionTypeMessage
    {
    public const string ErrorConnection = "ErrorConnection";
    public const string SAPConnectionError = "SAPConnectionError";
    public const string NoSuccessStatusCode = "NoSuccessStatusCode";
    }
}

/*
 * Error categories; None is zero, so a default-initialized value is None.
 */
namespace CylaLia.Client.Net.Models.Enums
{
    public enum ErrorCode
    {
        None, ServerError, clientError, Break
    }
}

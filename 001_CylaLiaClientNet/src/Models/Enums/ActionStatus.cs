/*
 * Gives action outcomes explicit values: Unknown 0, Success 1, Error 2.
 */
namespace CylaLia.Client.Net.Models.Enums
{
    public enum ActionStatus
    {
        Success = 1, Error = 2, Unknown = 0
    }
}

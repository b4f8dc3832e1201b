/*
 * Lists property value types; Unknown is zero, so it is the default.
 */
namespace CylaLia.Client.Net.CTBusinessObject
{
    public enum PropertyDataType
    {
        Unknown,
        BOInt, BODouble, BOString, BODate, BOBool
    }
}

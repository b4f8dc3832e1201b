/*
 * Start screen layout choices: Grid, the default, or List.
 */
namespace CylaLia.Client.Net.Models.Enums
{
    public enum StartGridLayout
    {
        Grid,
        List
    }
}

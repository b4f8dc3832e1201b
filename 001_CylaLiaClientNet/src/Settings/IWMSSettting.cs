/*
 * Exposes one read-write flag for choosing a printer at each new user login.
 */
using System.Runtime.CompilerServices;

namespace CylaLia.Client.Net.Settings
{
    public interface IWMSSettting
    {
        Boolean ChoosePrinterEachTimeNewUserLogin { get; set; }
    }
}

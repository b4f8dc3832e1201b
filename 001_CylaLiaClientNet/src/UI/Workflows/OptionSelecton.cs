using System.Collections.Generic;

namespace CylaLia.Client.Net.UI.Workflows;

/// <summary>
/// A server choice (reply header WMSContentType: Options). The picked option's Key is sent back
/// as the uri parameter KeyName; the key "-1" cancels.
/// </summary>
public class OptionSelecton
{
    public string Title { get; set; }
    public string KeyName { get; set; }
    public KeyValuePair<string, string>[] Options { get; set; }
}

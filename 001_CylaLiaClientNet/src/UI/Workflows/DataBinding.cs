using CylaLia.Client.Net.CTBusinessItem;

namespace CylaLia.Client.Net.UI.Workflows;

/// <summary>
/// The business item (document) a workflow shows and edits.
/// </summary>
public class DataBinding
{
    public BusinessItem Object { get; set; }
}

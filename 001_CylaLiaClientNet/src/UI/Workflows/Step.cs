using CylaLia.Client.Net.UI.AppDescription;
using System;
using System.Linq;

namespace CylaLia.Client.Net.UI.Workflows;

/// <summary>
/// One screen of a workflow: its name (matched by scanner actions) and the items drawn on it.
/// </summary>
public class Step : ICloneable
{
    public string Name { get; set; }
    public Item[] Items { get; set; }

    public object Clone()
    {
        var clone = (Step)MemberwiseClone();
        clone.Items = Items?.Select(i => (Item)i.Clone()).ToArray();
        return clone;
    }
}

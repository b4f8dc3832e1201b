/*
 * Holds an id and a list of containers. Clone copies the item and then gives the copy its own list
 * of cloned containers.
 */
using CylaLia.Client.Net.CTBusinessObject;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.Client.Net.CTBusinessItem;

public class SubBusinessItem : ICloneable
{
    public SubBusinessItem()
    {
        this.Properties = new SubBusinessItemContainers();
        this.Id = "";
    }
    public string Id { get; set; }
    public SubBusinessItemContainers? Properties { get; set; }

    public object Clone()
    {
        var clone = this.MemberwiseClone() as SubBusinessItem;
        if (this.Properties != null)
        {
            var clonedContainers = this.Properties.Select(p => p.Clone() as SubBusinessItemContainer);
            // Without a new list, the copy would share the original's list, so adding to or
            // removing from one would change the other.
            clone.Properties = new SubBusinessItemContainers();
            // Select is deferred, so each container is cloned only when AddRange enumerates it.
            clone.Properties.AddRange(clonedContainers);
        }
        return clone;
    }
}

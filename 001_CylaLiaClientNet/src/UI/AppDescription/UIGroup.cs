/*
 * Groups items under a GroupId attribute with a background colour, with the items nested as Item
 * elements under Items. Clone copies each item through Item.Clone, which also copies its specific
 * settings, so the clone's items are independent of the source.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace CylaLia.Client.Net.UI.AppDescription;

public class UIGroup : ICloneable
{
    [XmlAttribute("backgroundColor")]
    public string BackgroundColor { get; set; }
        
    [XmlAttribute("GroupId")]
    public string GroupId { get; set; }

    [XmlArray("Items")]
    [XmlArrayItem("Item")]
    public Item[] Items { get; set; }
        
    public object Clone()
    {
        var clonedUIGroup = (UIGroup)this.MemberwiseClone();

        if (Items != null)
            clonedUIGroup.Items = Items.Select(p => p.Clone()).Cast<Item>().ToArray();

        return clonedUIGroup;
    }
}

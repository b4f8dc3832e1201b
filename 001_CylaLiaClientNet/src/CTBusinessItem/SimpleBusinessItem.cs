/*
 * Adds to BusinessItemBase a picker display string that neither JSON nor XML serialization writes
 * or reads.
 */
using CylaLia.Client.Net.CTBusinessItem.Base;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace CylaLia.Client.Net.CTBusinessItem;

public class SimpleBusinessItem : BusinessItemBase
{
    public SimpleBusinessItem() : base() { }

    [JsonIgnore]
    [XmlIgnore]
    public string? DisplayValueForPicker { get; set; }
}

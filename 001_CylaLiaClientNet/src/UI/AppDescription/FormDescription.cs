/*
 * Describes one form: its uid, title, size, whether it is the startup form, its container, and the
 * items and groups it holds. The unnamed XmlArray attributes take the property names, so the XML
 * nests Item elements under Items and GroupItem elements under Groups.
 */
using System.Xml.Serialization;
using CylaLia.Client.Net.UI.AppDescription;

namespace CylaLia.Client.Net.UI.AppDescription;

[XmlRoot("Form")]
public class FormDescription
{
    public FormDescription()
    {
        Uid = "";
        Title = "";
        Container = "";
    }

    [XmlAttribute("uid")]
    public string Uid { get; set; }

    [XmlAttribute("title")]
    public string Title { get; set; }

    [XmlAttribute("width")]
    public int Width { get; set; }

    [XmlAttribute("height")]
    public int Height { get; set; }

    [XmlAttribute("startup")]
    public bool Startup { get; set; }

    [XmlAttribute("container")]
    public string Container { get; set; }

    [XmlArray]
    [XmlArrayItem("Item")]
    public Item[] Items { get; set; }

    [XmlArray]
    [XmlArrayItem("GroupItem")]
    public GroupItem[] Groups { get; set; }
}

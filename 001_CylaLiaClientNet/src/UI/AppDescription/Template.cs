/*
 * Describes one display template: a type string, a height, a background colour and the display
 * columns it lays out. The unnamed XmlArray nests those columns as DisplayColumn elements under a
 * DisplayColumns element.
 */
using System.Xml.Serialization;
using CylaLia.Client.Net.UI.AppDescription;

namespace CylaLia.Client.Net.UI.AppDescription;

public class Template
{
    private DisplayColumn[] _displayColumns;

    public Template()
    {
        TemplateType = "";
        BackgroundColor = "";
    }

    [XmlAttribute("type")]
    public string TemplateType { get; set; }

    [XmlAttribute("height")]
    public int Height { get; set; }

    [XmlArray]
    [XmlArrayItem("DisplayColumn")]
    public DisplayColumn[] DisplayColumns
    {
        get { return _displayColumns; }
        set { _displayColumns = value; }
    }

    [XmlAttribute("backgroundColor")]
    public string BackgroundColor { get; set; }
}

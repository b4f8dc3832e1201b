/*
 * Holds the title of one image listed under Initialization, which is empty when the attribute is
 * absent.
 */
using System.Xml.Serialization;

namespace CylaLia.Client.Net.UI.AppDescription;

[XmlRoot("Image")]
public class ImageDescription
{
    public ImageDescription()
    {
        Title = "";
    }

    [XmlAttribute("title")]
    public string Title { get; set; }
}

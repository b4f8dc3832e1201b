/*
 * Describes a group read from XML by uid and title, with a default image and an inactive image;
 * all four strings start empty, so missing attributes read as empty text.
 */
using System.Xml.Serialization;

namespace CylaLia.Client.Net.UI.AppDescription;

public class GroupItem
{
    private string _uid;
    private string _title;

    public GroupItem()
    {
        Uid = "";
        Title = "";
        DefaultImage = "";
        InactiveImage = "";
    }

    [XmlAttribute("uid")]
    public string Uid
    {
        get { return _uid; }
        set { _uid = value; }
    }

    [XmlAttribute("title")]
    public string Title
    {
        get { return _title; }
        set { _title = value; }
    }

    [XmlAttribute("defaultImage")]
    public string DefaultImage { get; set; }

    [XmlAttribute("inactiveImage")]
    public string InactiveImage { get; set; }
}

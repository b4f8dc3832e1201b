/*
 * Describes how a control binds to data: the data source id, which members to show and return, the
 * bound field, optional display columns and templates, multi-select, and a URL with its content.
 * Every string member starts empty, so absent attributes read as empty text.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace CylaLia.Client.Net.UI.AppDescription;

[XmlRoot("databind")]
public class DatabindDescription : ICloneable
{
    private string _datasourceId;
    private string _displayMember;
    private string _valueMember;
    private DisplayColumn[] _displayColumns;

    public DatabindDescription()
    {
        DatasourceId = "";
        DisplayMember = "";
        ValueMember = "";
        BindField = "";
        Type = "";
        Return = "";
        Url = "";
        UrlContent = "";
    }

    [XmlAttribute("datasourceId")]
    public string DatasourceId
    {
        get { return _datasourceId; }
        set { _datasourceId = value; }
    }

    [XmlAttribute("displayMember")]
    public string DisplayMember
    {
        get { return _displayMember; }
        set { _displayMember = value; }
    }

    [XmlAttribute("valueMember")]
    public string ValueMember
    {
        get { return _valueMember; }
        set { _valueMember = value; }
    }

    [XmlAttribute("bindField")]
    public string BindField { get; set; }

    /// <summary>
    /// With no name given, XmlArray uses the property name, so the columns sit under a
    /// DisplayColumns element and the templates under a Templates element.
    /// </summary>
    [XmlArray]
    [XmlArrayItem("DisplayColumn")]
    public DisplayColumn[] DisplayColumns
    {
        get { return _displayColumns; }
        set { _displayColumns = value; }
    }

    [XmlArray]
    [XmlArrayItem("Template")]
    public Template[] Templates { get; set; }

    [XmlAttribute("multiselect")]
    public bool MultiSelect { get; set; }

    [XmlAttribute("type")]
    public string Type { get; set; }

    [XmlAttribute("return")]
    public string Return { get; set; }

    [XmlAttribute("url")]
    public string Url { get; set; }

    [XmlAttribute("urlContent")]
    public string UrlContent { get; set; }

    public object Clone()
    {
        // Display columns are cloned one by one, and each DisplayColumn.Clone copies its own
        // actions and nested databind, so the whole column tree is copied. The Templates array is
        // not replaced, so the clone refers to the same Template objects.
        var clonedDatabindDescription = (DatabindDescription)this.MemberwiseClone();
        if (DisplayColumns != null)
        {
            clonedDatabindDescription.DisplayColumns =
                DisplayColumns.Select(p => p.Clone() as DisplayColumn).ToArray();
        }

        return clonedDatabindDescription;
    }
}

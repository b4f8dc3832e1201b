/*
 * Lists the columns of a data source as read from XML, each column carrying a name, an alias and a
 * numeric type.
 */
using System.Xml.Serialization;

namespace CylaLia.Client.Net.UI.AppDescription;

public class DataSource
{
    private DatasourceColumn[] _columns;

    [XmlArray("Columns")]
    [XmlArrayItem("Column")]
    public DatasourceColumn[] Columns
    {
        get { return _columns; }
        set { _columns = value; }
    }
}

/// <summary>
/// XmlRoot applies only when a column is the document root; inside DataSource the element name
/// comes from XmlArrayItem, which is also Column.
/// </summary>
[XmlRoot("Column")]
public class DatasourceColumn
{
    private string _name;
    private string _alias;
    private int _type;

    public DatasourceColumn()
    {
        Name = "";
        Alias = "";
    }

    [XmlAttribute("name")]
    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

    [XmlAttribute("alias")]
    public string Alias
    {
        get { return _alias; }
        set { _alias = value; }
    }

    [XmlAttribute("type")]
    public int Type
    {
        get { return _type; }
        set { _type = value; }
    }
}

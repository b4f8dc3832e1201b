/*
 * Describes one column or field shown by a databind or template. It holds a header, alias, width,
 * font, alignment, row placement and span, visibility, an optional image and command id, its own
 * actions and an optional nested databind. Clone copies the actions and the nested databind, and
 * the nested databind's Clone copies its display columns in turn, so cloning walks the whole
 * nested tree. Strings set in the constructor start empty, while Place, CommandId and ImageSource
 * stay null when their attributes are absent.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace CylaLia.Client.Net.UI.AppDescription;

public class DisplayColumn : ICloneable
{
    private string _alias;
    private int _columnType;
    private string _header;
    private int _width;
    private string _fontColor;
    private double _fontSize;
    /// <summary>
    /// Starts at 1, so a column whose XML has no readonly attribute reads as 1.
    /// </summary>
    private int _readonly = 1;
    private ActionDescription[] _actions;
    private DatabindDescription _colDatabind;

    public DisplayColumn()
    {
        Alias = "";
        Header = "";
        FontColor = "";
        Bounds = "";
    }

    [XmlAttribute("alias")]
    public string Alias
    {
        get { return _alias; }
        set { _alias = value; }
    }

    [XmlAttribute("columnType")]
    public int ColumnType
    {
        get { return _columnType; }
        set { _columnType = value; }
    }

    [XmlAttribute("header")]
    public string Header
    {
        get { return _header; }
        set { _header = value; }
    }

    [XmlAttribute("width")]
    public int Width
    {
        get { return _width; }
        set { _width = value; }
    }

    [XmlAttribute("fontColor")]
    public string FontColor
    {
        get { return _fontColor; }
        set { _fontColor = value; }
    }

    [XmlAttribute("fontSize")]
    public double FontSize
    {
        get { return _fontSize; }
        set { _fontSize = value; }
    }

    [XmlAttribute("readonly")]
    public int ReadOnly
    {
        get { return _readonly; }
        set { _readonly = value; }
    }

    [XmlArray("actions")]
    [XmlArrayItem("action")]
    public ActionDescription[] Actions
    {
        get { return _actions; }
        set { _actions = value; }
    }

    [XmlElement("databind")]
    public DatabindDescription ColDatabind
    {
        get { return _colDatabind; }
        set { _colDatabind = value; }
    }

    [XmlAttribute("bounds")]
    public string Bounds { get; set; }

    /// <summary>
    /// Has no constructor default, so a missing visible attribute leaves Visible false.
    /// </summary>
    [XmlAttribute("visible")]
    public bool Visible { get; set; }

    [XmlAttribute("alignment")]
    public int ContentAlignment { get; set; }

    [XmlAttribute("place")]
    public string Place { get; set; }

    [XmlAttribute("rownr")]
    public int RowNr { get; set; }

    [XmlAttribute("rowspan")]
    public int RowSpan { get; set; }

    [XmlAttribute("commandid")]
    public string CommandId { get; set; }

    [XmlAttribute("hideonoldclient")]
    public bool HideOnOldClient { get; set; }

    [XmlAttribute("hideonmaui")]
    public bool HideOnMaui { get; set; }

    [XmlAttribute("imagesource")]
    public string ImageSource { get; set; }

    public object Clone()
    {
        // MemberwiseClone shares every reference; the steps below swap in copies of Actions and
        // ColDatabind, the only reference members that are not strings.
        var clonedDisplayColumn = (DisplayColumn)this.MemberwiseClone();

        if (this.Actions != null)
        {
            clonedDisplayColumn.Actions =
                this.Actions.Select(a => a.Clone()).Cast<ActionDescription>().ToArray();
        }

        if (this.ColDatabind != null)
        {
            clonedDisplayColumn.ColDatabind = this.ColDatabind.Clone() as DatabindDescription;
        }

        return clonedDisplayColumn;
    }
}

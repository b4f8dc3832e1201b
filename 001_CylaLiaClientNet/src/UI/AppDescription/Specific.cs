/*
 * Holds the type-dependent settings of an Item: title, actions, a databind, context menu entries,
 * text alignment, images and a default value. It also holds date settings, display texts, size,
 * row height, numeric button images, multiline and key binding. Clone gives the copy its own
 * actions, databind and context menu items, each cloned through its own Clone method, while
 * Numeric stays shared. ConvertCastomDateStringToDateTime turns the stored CustomDateString into a
 * DateTime.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace CylaLia.Client.Net.UI.AppDescription;

[XmlRoot("specific")]
public class Specific : ICloneable
{
    private string _title = "";
    private ActionDescription[] _actions;
    private DatabindDescription _databind;
    private ContextMenuItem[] _contextMenuItems;
    private int _textAligment;

    public Specific()
    {
        Title = "";
        DefaultImage = "";
        PressedImage = "";
        DefaultValue = "";
        CustomDateString = "";
        NoneText = "";
        TodayText = "";
        AdditionalSize = "";
        KeyBinding = "";
    }

    [XmlAttribute("title")]
    public string Title
    {
        get { return _title; }
        set { _title = value; }
    }

    [XmlArray("itemActions")]
    [XmlArrayItem("action")]
    public ActionDescription[] Actions
    {
        get { return _actions; }
        set { _actions = value; }
    }

    [XmlElement("databind")]
    public DatabindDescription Databind
    {
        get { return _databind; }
        set { _databind = value; }
    }

    [XmlArray("ContextMenu")]
    [XmlArrayItem("item")]
    public ContextMenuItem[] ContextMenuItems
    {
        get { return _contextMenuItems; }
        set { _contextMenuItems = value; }
    }

    [XmlAttribute("textAlignment")]
    public int ContentAlignment
    {
        get { return _textAligment; }
        set { _textAligment = value; }
    }

    /// <summary>
    /// Read from the attribute spelled defualtImage, so the XML must use exactly that name to set
    /// it.
    /// </summary>
    [XmlAttribute("defualtImage")]
    public string DefaultImage { get; set; }

    [XmlAttribute("pressedImage")]
    public string PressedImage { get; set; }

    [XmlAttribute("defaultValue")]
    public string DefaultValue { get; set; }

    [XmlAttribute("customDateString")]
    public string CustomDateString { get; set; }

    /// <summary>
    /// Parses with the fixed pattern yyyyMMddHHmm under the invariant culture: twelve digits giving
    /// year, month, day, 24-hour hour and minute. Text that does not match exactly, including the
    /// empty constructor default, makes ParseExact throw FormatException.
    /// </summary>
    public DateTime ConvertCastomDateStringToDateTime()
    {
        return DateTime.ParseExact(CustomDateString, "yyyyMMddHHmm",
            System.Globalization.CultureInfo.InvariantCulture);
    }

    [XmlAttribute("noneText")]
    public string NoneText { get; set; }

    [XmlAttribute("todayText")]
    public string TodayText { get; set; }

    [XmlAttribute("MauiText")]
    public string MauiText { get; set; }

    [XmlAttribute("externalEvent")]
    public int ExternalEventHandler { get; set; }

    [XmlAttribute("size")]
    public string AdditionalSize { get; set; }

    [XmlAttribute("rowHeight")]
    public int RowHeight { get; set; }

    /// <summary>
    /// Has no XML attribute, so it comes from a Numeric child element and is null when that element
    /// is absent.
    /// </summary>
    public Numeric Numeric { get; set; }

    [XmlAttribute("multiline")]
    public bool Multiline { get; set; }

    [XmlAttribute("keyBinding")]
    public string KeyBinding { get; set; }

    public object Clone()
    {
        var clonedSpecific = (Specific)MemberwiseClone();

        if (this.Actions != null)
        {
            clonedSpecific.Actions = this.Actions.Select(d => d.Clone()).Cast<ActionDescription>().ToArray();
        }

        if (this.Databind != null)
        {
            clonedSpecific.Databind = this.Databind.Clone() as DatabindDescription;
        }

        if (this.ContextMenuItems != null)
        {
            clonedSpecific.ContextMenuItems =
                this.ContextMenuItems.Select(m => m.Clone()).Cast<ContextMenuItem>().ToArray();
        }

        return clonedSpecific;
    }
}

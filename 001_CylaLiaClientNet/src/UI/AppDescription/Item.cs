/*
 * Describes one control placed on a form: uid, numeric type, position and size, font size,
 * colours, enabled and text style values, group id, custom property binding and MAUI display
 * options. It also holds a specific element with type-dependent settings. Numeric, Plus and Minus
 * describe the default and pressed images of the plus and minus buttons that Specific refers to.
 * Clone copies the Specific block so a cloned item can be altered without touching the source;
 * every other member is a value type or a string.
 */
using System;
using System.Xml.Serialization;

namespace CylaLia.Client.Net.UI.AppDescription;

public class Item : ICloneable
{
    private string _uid;
    private int _type;
    private int _width;
    private int _height;
    private int _top;
    private int _left;
    private double _fontSize;
    /// <summary>
    /// Starts at -1, and an item keeps that value when its XML has no foreColor attribute.
    /// </summary>
    private int _foreColor = -1;
    private int _enabled;
    private int _textStyle;
    private Specific _specyfic;
    private string _groupId;

    public Item()
    {
        Uid = "";
        BackgroundColor = "";
        GroupId = "";
        CustomPropertyBinding = "";
        DontDrawInMaui = false;
        MauiHighlightedItem = false;
        // ScaleDimensions starts true, so only an explicit false attribute turns it off; the two
        // MAUI flags start false.
        ScaleDimensions = true;
    }

    [XmlAttribute("uid")]
    public string Uid
    {
        get { return _uid; }
        set { _uid = value; }
    }

    [XmlAttribute("type")]
    public int Type
    {
        get { return _type; }
        set { _type = value; }
    }

    [XmlAttribute("width")]
    public int Width
    {
        get { return _width; }
        set { _width = value; }
    }

    [XmlAttribute("height")]
    public int Height
    {
        get { return _height; }
        set { _height = value; }
    }

    [XmlAttribute("top")]
    public int Top
    {
        get { return _top; }
        set { _top = value; }
    }

    [XmlAttribute("left")]
    public int Left
    {
        get { return _left; }
        set { _left = value; }
    }

    [XmlAttribute("fontSize")]
    public double FontSize
    {
        get { return _fontSize; }
        set { _fontSize = value; }
    }

    [XmlAttribute("foreColor")]
    public int ForeColor
    {
        get { return _foreColor; }
        set { _foreColor = value; }
    }

    [XmlAttribute("enabled")]
    public int Enabled
    {
        get { return _enabled; }
        set { _enabled = value; }
    }

    [XmlAttribute("textStyle")]
    public int TextStyle
    {
        get { return _textStyle; }
        set { _textStyle = value; }
    }

    [XmlAttribute("backgroundColor")]
    public string BackgroundColor { get; set; }

    /// <summary>
    /// Read from the specific child element and null when the item has none, which Clone checks
    /// before copying.
    /// </summary>
    [XmlElement("specific")]
    public Specific Specyfic
    {
        get { return _specyfic; }
        set { _specyfic = value; }
    }

    [XmlAttribute("groupId")]
    public string GroupId
    {
        get { return _groupId; }
        set { _groupId = value; }
    }

    [XmlAttribute("customPropertyBinding")]
    public string CustomPropertyBinding { get; set; }

    [XmlAttribute("DontDrawInMaui")]
    public bool DontDrawInMaui { get; set; }

    /// <summary>
    /// Unlike the other strings, MauiType has no constructor default, so it is null when the
    /// attribute is absent.
    /// </summary>
    [XmlAttribute("MauiType")]
    public string MauiType { get; set; }

    [XmlAttribute("MauiHighlightedItem")]
    public bool MauiHighlightedItem { get; set; }

    [XmlAttribute("ScaleDimensions")]
    public bool ScaleDimensions { get; set; }

    public object Clone()
    {
        var clonedItem = (Item)this.MemberwiseClone();
        if (Specyfic != null)
        {
            clonedItem.Specyfic = Specyfic.Clone() as Specific;
        }
        return clonedItem;
    }
}

/// <summary>
/// Has no XML attribute markers, so Plus and Minus are read from child elements named Plus and
/// Minus.
/// </summary>
public class Numeric
{
    public Plus Plus { get; set; }
    public Minus Minus { get; set; }
}

public class Plus
{
    public Plus()
    {
        DefaultImage = "";
        PressedImage = "";
    }

    [XmlAttribute("defaultImage")]
    public string DefaultImage { get; set; }

    [XmlAttribute("pressedImage")]
    public string PressedImage { get; set; }
}

public class Minus
{
    public Minus()
    {
        DefaultImage = "";
        PressedImage = "";
    }

    [XmlAttribute("defaultImage")]
    public string DefaultImage { get; set; }

    [XmlAttribute("pressedImage")]
    public string PressedImage { get; set; }
}

/*
 * Describes one context menu entry: a title and the actions it runs, read from an item element
 * with the actions under itemActions. Clone copies each action through ActionDescription.Clone, so
 * the copy's actions and their parameters are independent of the source.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace CylaLia.Client.Net.UI.AppDescription;

[XmlRoot("item")]
public class ContextMenuItem : ICloneable
{
    private string _title;
    private ActionDescription[] _actions;

    public ContextMenuItem()
    {
        Title = "";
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

    public object Clone()
    {
        var clonedContextMenuItem = (ContextMenuItem)this.MemberwiseClone();

        if (this.Actions != null)
        {
            clonedContextMenuItem.Actions =
                Actions.Select(p => p.Clone()).Cast<ActionDescription>()
                    .ToArray();
        }
        return clonedContextMenuItem;
    }
}

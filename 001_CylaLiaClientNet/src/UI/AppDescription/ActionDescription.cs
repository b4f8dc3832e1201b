/*
 * Holds an action as read from XML: identifiers, trigger event, type, target URL, ordering links,
 * a parameter list and an optional condition. The constructor gives every string an empty default,
 * so attributes missing from the XML read as empty text rather than null. It also gives each
 * instance a fresh Guid. Clone returns a copy whose parameter array and condition are separate
 * objects, so edits to a cloned action leave the source untouched.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using CylaLia.Client.Net.UI.Workflows;

namespace CylaLia.Client.Net.UI.AppDescription;

[XmlRoot("action")]
public class ActionDescription : ICloneable
{
    private ActionParameter[] _parameters;

    public ActionDescription()
    {
        Id = "";
        Name = "";
        OnEvent = "";
        Type = "";
        Url = "";
        Return = "";
        BeforId = "";
        AfterId = "";
        ConstWorkflowId = "";
        Guid = System.Guid.NewGuid();
    }

    [XmlAttribute("id")]
    public string Id { get; set; }

    [XmlAttribute("name")]
    public string Name { get; set; }

    [XmlAttribute("onEvent")]
    public string OnEvent { get; set; }

    [XmlAttribute("type")]
    public string Type { get; set; }

    [XmlAttribute("background")]
    public int Background { get; set; }

    [XmlAttribute("url")]
    public string Url { get; set; }

    [XmlAttribute("return")]
    public string Return { get; set; }

    [XmlAttribute("beforeId")]
    public string BeforId { get; set; }

    [XmlAttribute("afterId")]
    public string AfterId { get; set; }

    [XmlArray("parameters")]
    [XmlArrayItem("parameter")]
    public ActionParameter[] Parameters
    {
        get { return _parameters; }
        set { _parameters = value; }
    }

    [XmlAttribute("ConstWorkflowId")]
    public string ConstWorkflowId { get; set; }

    /// <summary>
    /// Has no XML attribute, so XmlSerializer reads it from a child element named Condition.
    /// </summary>
    public CylaLia.Client.Net.UI.Workflows.Condition Condition { get; set; }

    public object Clone()
    {
        // MemberwiseClone copies the Guid too, so a clone keeps the source's Guid; only Parameters
        // and Condition are replaced with copies.
        var clonedWorkflowDescription = (ActionDescription)this.MemberwiseClone();

        if (Parameters != null)
        {
            clonedWorkflowDescription.Parameters =
                Parameters.Select(p => p.Clone()).Cast<ActionParameter>()
                    .ToArray();
        }

        if (Condition != null)
        {
            clonedWorkflowDescription.Condition = Condition.Clone() as CylaLia.Client.Net.UI.Workflows.Condition;
        }
        return clonedWorkflowDescription;
    }

    public System.Guid Guid { get; set; }
}

[XmlRoot("parameter")]
public class ActionParameter : ICloneable
{
    public ActionParameter()
    {
        Name = "";
        Value = "";
        Type = "";
        OutputType = "";
    }

    [XmlAttribute("name")]
    public string Name { get; set; }

    [XmlAttribute("value")]
    public string Value { get; set; }

    [XmlAttribute("type")]
    public string Type { get; set; }

    [XmlAttribute("outputType")]
    public string OutputType { get; set; }

    /// <summary>
    /// A shallow copy is enough here because every member is an immutable string.
    /// </summary>
    public object Clone()
    {
        return MemberwiseClone();
    }
}

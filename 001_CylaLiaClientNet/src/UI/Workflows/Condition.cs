using System;
using System.Xml.Serialization;

namespace CylaLia.Client.Net.UI.Workflows;

/// <summary>
/// When an action applies (ConditionAction.ToDoLoad). Field and Value are comma-separated lists
/// matched by position: with CompareValue the field values must equal the values, with Empty each
/// field's "has a value" state must equal the flag ("true"/"false"), combined by CompareType AND
/// (default) or OR.
/// </summary>
public class Condition : ICloneable
{
    public Condition()
    {
        Field = "";
        Value = "";
        CompareType = "";
    }

    [XmlAttribute("field")]
    public string Field { get; set; }

    [XmlAttribute("value")]
    public string Value { get; set; }

    [XmlAttribute("compareValue")]
    public bool CompareValue { get; set; }

    [XmlAttribute("empty")]
    public bool Empty { get; set; }

    [XmlAttribute("compareType")]
    public string CompareType { get; set; }

    public object Clone()
    {
        return MemberwiseClone();
    }
}

/*
 * Holds one named, typed value with a required flag and an optional format string. IsValidValue
 * and IsValue treat an empty string, a zero number or DateTime.MinValue as "no value".
 * IsValidValue applies that test only when Required is set, while IsValue always applies it.
 * ToString renders the value, and Clone gives a shallow copy.
 */
using CylaLia.Client.Net.CTBusinessObject;
using CylaLia.Client.Net.Tools;
using System;
using System.Xml.Serialization;

namespace CylaLia.Client.Net.CTBusinessItem;
public class BusinessProperty : ICloneable
{
    public BusinessProperty()
    {
        this.Name = "";
        // With FormatString empty, ToString falls back to the Name=Value form.
        this.FormatString = "";
    }
    public string Name { get; set; }
    public PropertyDataType DataType { get; set; }
    /// <summary>
    /// System.Text.Json reads and writes the dynamic Value through the named converter.
    /// </summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(ObjectToInferredTypesConverter))]
    public dynamic Value { get; set; }
    public bool Required { get; set; }
    public string FormatString { get; set; }
    /// <summary>
    /// A property that is not required always passes. Data types other than the four checked below
    /// also pass, so a required BOInt with Value 0 fails but an unlisted type never does.
    /// </summary>
    public bool IsValidValue()
    {
        var returnValue = true;
        if (this.Required)
        {
            if (this.DataType == PropertyDataType.BOString)
            {
                if (this.Value == null || string.IsNullOrEmpty(this.Value.ToString()))
                    returnValue = false;
            }
            if (this.DataType == PropertyDataType.BOInt)
            {
                if ((int)this.Value == 0)
                    returnValue = false;
            }
            if (this.DataType == PropertyDataType.BODouble)
            {
                if ((double)this.Value == 0)
                    returnValue = false;
            }
            if (this.DataType == PropertyDataType.BODate)
            {
                if ((DateTime)this.Value == DateTime.MinValue)
                    returnValue = false;
            }
        }
        return returnValue;
    }
    /// <summary>
    /// Applies the same emptiness checks as IsValidValue whatever Required says, so it answers
    /// whether a non-default value is set.
    /// </summary>
    public bool IsValue()
    {
        var returnValue = true;
        if (this.DataType == PropertyDataType.BOString)
        {
            if (this.Value == null || string.IsNullOrEmpty(this.Value.ToString()))
                returnValue = false;
        }
        if (this.DataType == PropertyDataType.BOInt)
        {
            if ((int)this.Value == 0)
                returnValue = false;
        }
        if (this.DataType == PropertyDataType.BODouble)
        {
            if ((double)this.Value == 0)
                returnValue = false;
        }
        if (this.DataType == PropertyDataType.BODate)
        {
            if ((DateTime)this.Value == DateTime.MinValue)
                returnValue = false;
        }
        return returnValue;
    }

    public override string? ToString()
    {
        // Value is the only format argument, so with FormatString "{0:N2}" and 3.5 the result is
        // "3.50" in an English culture.
        if (!string.IsNullOrEmpty(this.FormatString))
            return string.Format(FormatString, (object)this.Value);

        // With Name "Color" and Value "red", this gives "Color=red".
        return string.Format("{0}={1}", this.Name, this.Value);
    }

    public object Clone()
    {
        // The copy is shallow, so a reference-type Value is shared with the original.
        return this.MemberwiseClone() as BusinessProperty;
    }
}

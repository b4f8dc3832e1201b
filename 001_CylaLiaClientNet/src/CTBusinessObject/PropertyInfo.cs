/*
 * Describes one field of a business object: its name, data type, default value, required flag and
 * database mapping text; the string members start empty rather than null.
 */
using System;
using System.Xml.Serialization;
using System.Text.Json.Serialization;
using CylaLia.Client.Net.Tools;

namespace CylaLia.Client.Net.CTBusinessObject
{
    public class PropertyInfo : ICloneable
    {
        public PropertyInfo()
        {
            this.Name = "";
            this.DBField = "";
            this.SQL = "";
            this.FormatString = "";
        }

        public string Name { get; set; }

        public PropertyDataType DataType { get; set; }

        /// <summary>
        /// For JSON, DefaultValue is read and written through ObjectToInferredTypesConverter.
        /// </summary>
        [JsonConverter(typeof(ObjectToInferredTypesConverter))]
        public object DefaultValue { get; set; }

        public bool Required { get; set; }

        /// <summary>
        /// In XML, IsUdf is written as an attribute named "udf".
        /// </summary>
        [XmlAttribute("udf")]
        public bool IsUdf { get; set; }

        public string DBField { get; set; }

        public string SQL { get; set; }

        public string FormatString { get; set; }


        /// <summary>
        /// A memberwise copy, so the DefaultValue object is shared with the source.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone() as PropertyInfo;
        }
    }
}

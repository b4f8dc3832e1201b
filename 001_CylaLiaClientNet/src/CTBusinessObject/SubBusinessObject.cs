/*
 * A named group of property infos within a business object; the name is an XML attribute.
 */
using System;
using System.Xml.Serialization;

namespace CylaLia.Client.Net.CTBusinessObject
{
    public class SubBusinessObject : ICloneable
    {
        public SubBusinessObject()
        {
            this.Properties = new PropertyInfos();
            this.Name = "";
        }

        [XmlAttribute("name")] public string Name { get; set; }

        public PropertyInfos Properties { get; set; }

        /// <summary>
        /// Properties must be non-null here, since it is cloned without a check.
        /// </summary>
        public object Clone()
        {
            var obj = this.MemberwiseClone() as SubBusinessObject;
            obj.Properties = this.Properties.Clone() as PropertyInfos;
            return obj;
        }
    }
}

/*
 * Describes a business object's structure as a list of header property infos and a list of named
 * sub-objects; Clone copies both lists deeply.
 */
using System;

namespace CylaLia.Client.Net.CTBusinessObject
{
    public class BusinessObject : ICloneable
    {
        public BusinessObject()
        {
            this.Header = new PropertyInfos();
            this.Childs = new SubBusinessObjects();
        }

        public PropertyInfos Header { get; set; }

        public SubBusinessObjects Childs { get; set; }

        /// <summary>
        /// MemberwiseClone alone would share the two lists, so each non-null list is replaced by
        /// its own clone.
        /// </summary>
        public object Clone()
        {
            var obj = this.MemberwiseClone() as BusinessObject;
            if (this.Header != null)
            {
                obj.Header = this.Header.Clone() as PropertyInfos;
            }
            if (this.Childs != null)
            {
                obj.Childs = this.Childs.Clone() as SubBusinessObjects;
            }
            return obj;
        }
    }
}

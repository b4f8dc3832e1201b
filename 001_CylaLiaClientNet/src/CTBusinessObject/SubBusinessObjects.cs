/*
 * A list of SubBusinessObject whose Clone copies every entry into a new list sized to the current
 * count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.Client.Net.CTBusinessObject
{
    public class SubBusinessObjects : List<SubBusinessObject>, ICloneable
    {
        public SubBusinessObjects() : base()
        {
        }

        /// <summary>
        /// The count only presets capacity; the list still starts empty.
        /// </summary>
        public SubBusinessObjects(int count) : base(count)
        {
        }

        public object Clone()
        {
            var clone = new SubBusinessObjects(this.Count);
            clone.AddRange(this.Select(p => p.Clone() as SubBusinessObject));
            return clone;
        }
    }
}

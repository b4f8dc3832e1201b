/*
 * A list of PropertyInfo whose Clone returns a new list holding a clone of each entry, in order.
 */
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.Client.Net.CTBusinessObject
{
    public class PropertyInfos : List<PropertyInfo>, System.ICloneable
    {
        public object Clone()
        {
            var clone = new PropertyInfos();
            clone.AddRange(this.Select(p => p.Clone() as PropertyInfo));
            return clone;
        }
    }
}

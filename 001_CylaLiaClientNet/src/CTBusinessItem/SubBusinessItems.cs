/*
 * A list of SubBusinessItem objects whose Clone returns a new list filled with each element's own
 * Clone result.
 */
using CylaLia.Client.Net.CTBusinessItem.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.Client.Net.CTBusinessItem
{
    public class SubBusinessItems : List<SubBusinessItem>, ICloneable
    {
        public object Clone()
        {
            var result = new SubBusinessItems();
            result.AddRange(this.Select(p => p.Clone() as SubBusinessItem));
            return result;
        }
    }
}

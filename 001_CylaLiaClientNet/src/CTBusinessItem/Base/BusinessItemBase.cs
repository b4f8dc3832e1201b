/*
 * Base for business items that carry a Header bag and a UserFields bag. Clone shallow-copies every
 * field, then replaces each non-null bag with that bag's own Clone, so the copy does not share the
 * bag objects with the original.
 */
using CylaLia.Client.Net.CTBusinessItem;
using System;

namespace CylaLia.Client.Net.CTBusinessItem.Base
{
    public class BusinessItemBase : ICloneable
    {
        public BusinessItemBase()
        {
            Header = new BusinessProperties();
            UserFields =  new BusinessProperties();
        }
        public BusinessProperties Header { get; set; }

        public BusinessProperties UserFields { get; set; }

        public virtual object Clone()
        {
            var result = this.MemberwiseClone() as BusinessItemBase;
            if (this.Header != null)
            {
                result.Header = this.Header.Clone() as BusinessProperties;
            }
            if (this.UserFields != null)
            {
                result.UserFields = this.UserFields.Clone() as BusinessProperties;
            }
            return result;
        }
    }
}

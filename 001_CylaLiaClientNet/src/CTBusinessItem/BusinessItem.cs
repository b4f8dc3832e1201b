/*
 * Models a business item as a header of named properties plus user fields, child items and license
 * plates, tied to the BusinessObject that describes its fields. The BusinessObject constructor
 * builds the header from that object's property infos. Clone makes a deep copy whose owner links
 * point at the copy. BusinessItemPlaceholder groups items into one list.
 */
using CylaLia.Client.Net.CTBusinessItem.Base;
using CylaLia.Client.Net.CTBusinessObject;
using System;
using System.Collections.Generic;
using System.Linq;


namespace CylaLia.Client.Net.CTBusinessItem
{
    public class BusinessItem : BusinessItemBase
    {
        private object _lock = new object();

        public BusinessItem()
        {
            this.BusinessObject = new BusinessObject();
            Childs = new SubBusinessItems();
            this.LicensePlates = new List<LicensePlate>();
            Header.Owner = this;
            UserFields.Owner = this;
            WorkflowID = "";
        }

        /// <summary>
        /// Adds one header property per PropertyInfo in bo.Header, in the same order, each starting
        /// at the info's DefaultValue; bo is kept by reference.
        /// </summary>
        public BusinessItem(BusinessObject bo)
        {
            this.BusinessObject = bo;
            this.Header.Owner = this;
            this.WorkflowID = "";
            foreach (PropertyInfo pi in bo.Header)
            {
                this.Header.Add(new BusinessProperty { DataType = pi.DataType, Name = pi.Name, Value = pi.DefaultValue, Required = pi.Required });
            }
            Childs = new SubBusinessItems();
            this.LicensePlates = new List<LicensePlate>();
        }

        /// <summary>
        /// Header entries, children and plates go into this item's own lists, while BusinessObject
        /// and the UserFields instance are shared with bi; WorkflowID starts empty.
        /// </summary>
        public BusinessItem(BusinessItem bi)
        {
            this.BusinessObject = bi.BusinessObject;
            this.Header.Owner = this;
            this.Header.AddRange(bi.Header);
            this.WorkflowID = "";
            Childs = new SubBusinessItems();
            Childs.AddRange(bi.Childs);
            this.UserFields = bi.UserFields;
            this.LicensePlates = new List<LicensePlate>();
            LicensePlates.AddRange(bi.LicensePlates);
        }

        public string WorkflowID { get; set; }

        public BusinessObject BusinessObject { get; set; }

        public SubBusinessItems Childs { get; set; }

        public List<LicensePlate> LicensePlates { get; set; }

        public bool ValidateHeader()
        {
            return true;
        }

        /// <summary>
        /// Stops with false at the first header property whose name is in fieldsToCheck and whose
        /// IsValidValue fails; names match case-sensitively. An empty list or no matching name
        /// gives true.
        /// </summary>
        public bool CheckFieldsAreFilled(List<string> fieldsToCheck)
        {
            var retVal = true;
            for (int i = 0; i < Header.Count; i++)
            {
                if (fieldsToCheck.Contains(Header[i].Name))
                {
                    retVal = Header[i].IsValidValue();
                    if (!retVal) break;
                }
            }
            return retVal;
        }

        public object this[string key]
        {
            get
            {
                return this.Header[key];
            }
            set
            {
                this.Header[key] = value;
            }
        }

        /// <summary>
        /// BusinessObject and Childs are replaced by their own clones. Owner links are reset so the
        /// copy's header and user fields name the copy. Plates are cloned into a new list only when
        /// there is at least one.
        /// </summary>
        public override object Clone()
        {
            var retVal = base.Clone() as BusinessItem;
            if (this.BusinessObject != null)
            {
                retVal.BusinessObject = this.BusinessObject.Clone() as BusinessObject;
            }
            if (this.Childs != null)
            {
                retVal.Childs = this.Childs.Clone() as SubBusinessItems;
            }
            if (retVal != null)
            {
                retVal.Header.Owner = retVal;
                retVal.UserFields.Owner = retVal;
            }
            if (this.LicensePlates.Count > 0)
            {
                List<LicensePlate> lstCopy = new List<LicensePlate>();
                lstCopy.AddRange(this.LicensePlates.Select(p => p.Clone() as LicensePlate));
                retVal.LicensePlates = lstCopy;
            }
            return retVal;
        }
    }

    public class BusinessItemPlaceholder
    {
        public BusinessItemPlaceholder()
        {
            this.BusinessItems = new List<BusinessItem>();
        }
        public List<BusinessItem> BusinessItems { get; set; }
    }
}

/*
 * Holds a nested business line as a Properties bag plus four child lists, each holding more
 * containers of the same type, so one line forms a tree. The indexer and GetValue read and write
 * the Properties bag. Clone walks the tree recursively, copying every child list element by
 * element. SubBusinessItemContainers exposes a list of these containers to data binding through
 * ITypedList, building one SubBusinessItemContainerPropertyDescriptor per key of the first item.
 * Each descriptor reads and writes through the container's indexer.
 */
using CylaLia.Client.Net.Converters;
using CylaLia.Client.Net.CTBusinessItem.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace CylaLia.Client.Net.CTBusinessItem
{
    public class SubBusinessItemContainer : ICloneable
    {
        public SubBusinessItemContainer()
        {
            this.Properties = new BusinessProperties();
            BatchNumbers = new SubBusinessItemContainers();
            SerialNumbers = new SubBusinessItemContainers();
            BinAllocations = new SubBusinessItemContainers();
            SubLines = new SubBusinessItemContainers();
            UserFields =  new BusinessProperties();
        }

        public BusinessProperties Properties { get; set; }
        /// <summary>
        /// Forwards to Properties by key; the binding descriptors use this indexer for get, set and
        /// reset.
        /// </summary>
        public object this[string key]
        {
            get
            {
                return this.Properties[key];
            }
            set
            {
                this.Properties[key] = value; 
            }
        }


        /// <summary>
        /// Returns the container itself; serializers skip it because following it would lead back
        /// into the same object.
        /// </summary>
        [JsonIgnore, XmlIgnore]
        public object Header
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// For int and double the stored value is converted through its string form, so a stored
        /// "42" or a boxed 42 both yield 42 as int. Any other T is a direct cast, which throws if
        /// the stored object is not of that type.
        /// </summary>
        public T GetValue<T>(string key)
        {
            var t = typeof(T);
            if (t.Equals(typeof(int))) return (T)(object)int.Parse(Properties[key].ToString());
            if (t.Equals(typeof(double))) return (T)(object)NumberParser.ParseToDouble(Properties[key].ToString());
            return (T)Properties[key];
        }

        public SubBusinessItemContainers SubLines { get; set; }
        public SubBusinessItemContainers BatchNumbers { get; set; }
        public SubBusinessItemContainers SerialNumbers { get; set; }
        public SubBusinessItemContainers BinAllocations { get; set; }
        public BusinessProperties UserFields { get; set; }

        public object Clone()
        {
            // MemberwiseClone shares every reference, so each non-null list and bag below is
            // replaced; a list or bag that is null stays null in the copy.
            var result = this.MemberwiseClone() as SubBusinessItemContainer;
            if (this.BatchNumbers != null)
            {
                result.BatchNumbers = new SubBusinessItemContainers();
                // Each element is copied by this same method, so the copy recurses through the
                // whole tree of child containers.
                result.BatchNumbers.AddRange(this.BatchNumbers.Select(p => p.Clone() as SubBusinessItemContainer));
            }
            if (this.BinAllocations != null)
            {
                result.BinAllocations = new SubBusinessItemContainers();
                result.BinAllocations.AddRange(this.BinAllocations.Select(p => p.Clone() as SubBusinessItemContainer));
            }
            if (this.Properties != null)
            {
                result.Properties = this.Properties.Clone() as BusinessProperties;
            }
            if (this.SerialNumbers != null)
            {
                result.SerialNumbers = new SubBusinessItemContainers();
                result.SerialNumbers.AddRange(this.SerialNumbers.Select(p => p.Clone() as SubBusinessItemContainer));
            }
            if (this.SubLines != null)
            {
                result.SubLines = new SubBusinessItemContainers();
                result.SubLines.AddRange(this.SubLines.Select(p => p.Clone() as SubBusinessItemContainer));
            }
            if (this.UserFields != null)
            {
                result.UserFields = this.UserFields.Clone() as BusinessProperties;
            }
            return result;
        }
    }
    public class SubBusinessItemContainers : List<SubBusinessItemContainer>, ITypedList, ICloneable
    {
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            // Only the top-level list is supported, and any accessor chain throws. Columns come
            // from the names in the first item's Properties, so an empty list yields no columns,
            // and keys that only later items hold get no descriptor.
            if (listAccessors == null || listAccessors.Length == 0)
            {
                var descriptors = new List<PropertyDescriptor>();
                if (this.Count > 0)
                {
                    foreach (var prop in this[0].Properties)
                    {
                        descriptors.Add(new SubBusinessItemContainerPropertyDescriptor(prop.Name));
                    }
                }
                return new PropertyDescriptorCollection(descriptors.ToArray(), true);
            }
            throw new NotImplementedException("Relations not implemented");
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            throw new NotImplementedException();
        }

        public object Clone()
        {
            var result = new SubBusinessItemContainers();
            result.AddRange(this.Select(p => p.Clone() as SubBusinessItemContainer));
            return result;
        }
    }
    /// <summary>
    /// Binding column for one key of a container's Properties. It reports string as its type
    /// whatever value is stored, and reads, writes and resets through the container indexer; a
    /// reset stores null.
    /// </summary>
    public class SubBusinessItemContainerPropertyDescriptor : PropertyDescriptor
    {
        public SubBusinessItemContainerPropertyDescriptor(string name) : base(name, null)
        {

        }
        public override object GetValue(object component)
        {
            return ((SubBusinessItemContainer)component)[this.Name];
        }

        public override void SetValue(object component, object value)
        {
            ((SubBusinessItemContainer)component)[this.Name] = value;
        }

        public override void ResetValue(object component)
        {
            ((SubBusinessItemContainer)component)[this.Name] = null;
        }

        public override bool CanResetValue(object component)
        {
            return true;
        }

        /// <summary>
        /// A value counts for serialization only when the key holds non-null, which matches
        /// ResetValue storing null.
        /// </summary>
        public override bool ShouldSerializeValue(object component)
        {
            return ((SubBusinessItemContainer)component)[this.Name] != null ;
        }

        public override Type PropertyType
        {
            get { return typeof(string); }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type ComponentType
        {
            get { return typeof(SubBusinessItemContainer); }
        }

    }
}

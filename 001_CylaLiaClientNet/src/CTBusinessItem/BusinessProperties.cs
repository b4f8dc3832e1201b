/*
 * Stores a business item's properties as a list and gives case-insensitive, typed access to their
 * values by name. The indexer getter finds a property by name and takes its data type from the
 * owner's BusinessObject header when an Owner is set, or else from the property itself. It then
 * maps a null value to a default for that type and parses any other value. If a FormatException is
 * raised, the raw value is returned as a string. GetValue<T> reads through the indexer and
 * converts the result to T, and Clone copies every property into a new collection.
 */
using CylaLia.Client.Net.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace CylaLia.Client.Net.CTBusinessItem
{
    public class BusinessProperties : List<BusinessProperty>, ICloneable
    {
        /// <summary>
        /// Owner of all business properties in BusinessObject
        /// </summary>
        public BusinessItem Owner { get; set; }

        /// <summary>
        /// Gets or sets value of Business Property acoording to the given key (Case insensitive)
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public object this[string key]
        {
            get
            {
                // When several names differ only in case, the first one in list order wins. A
                // missing key gives "" rather than null or an exception.
                BusinessProperty var = this.FirstOrDefault(p => p.Name.Equals(key, StringComparison.InvariantCultureIgnoreCase));
                if (var == null)
                {
                    return "";
                }


                var dataType = var.DataType;

                // When a header entry with the same name exists, its DataType overrides the
                // property's own one. For example, a property stored as BOString "5" whose header
                // says BOInt is returned as the int 5.
                if (Owner != null)
                {
                    // The "as" cast yields null for header entries that are not PropertyInfo, and
                    // in that case the property's own DataType is kept.
                    var property = Owner.BusinessObject.Header.FirstOrDefault(p => p.Name.Equals(key, StringComparison.InvariantCultureIgnoreCase)) as CylaLia.Client.Net.CTBusinessObject.PropertyInfo;
                    if (property != null)
                    {
                        dataType = property.DataType;
                    }
                }

                if (var.Value == null)
                {
                    // A null value maps to a per-type default; note booleans default to false and
                    // dates to DateTime.MinValue.
                    switch (dataType)
                    {
                        case CylaLia.Client.Net.CTBusinessObject.PropertyDataType.BOInt:
                            return 0;
                        case CylaLia.Client.Net.CTBusinessObject.PropertyDataType.BODouble:
                            return 0;
                        case CylaLia.Client.Net.CTBusinessObject.PropertyDataType.BOString:
                            return "";
                        case CylaLia.Client.Net.CTBusinessObject.PropertyDataType.BODate:
                            return DateTime.MinValue;
                        case CylaLia.Client.Net.CTBusinessObject.PropertyDataType.BOBool:
                            return false;
                        case CylaLia.Client.Net.CTBusinessObject.PropertyDataType.Unknown:
                            return "";
                        default:
                            return "";

                    }
                }
                // Only FormatException is caught here, so int.Parse on a value too large for int
                // throws OverflowException to the caller.
                try
                {

                    switch (dataType)
                    {
                        case CylaLia.Client.Net.CTBusinessObject.PropertyDataType.BOInt:
                            // The value goes through its string form, so both a stored "42" and a
                            // boxed 42 give 42, while an empty string gives 0.
                            string intToStr = var.Value.ToString();
                            if (String.IsNullOrEmpty(intToStr))
                            {
                                return 0;
                            }
                            else
                            {
                                return int.Parse(intToStr);
                            }


                        case CylaLia.Client.Net.CTBusinessObject.PropertyDataType.BODouble:

                            return NumberParser.ParseToDouble(var.Value.ToString());


                        case CylaLia.Client.Net.CTBusinessObject.PropertyDataType.BOString:
                            return var.Value.ToString();
                        case CylaLia.Client.Net.CTBusinessObject.PropertyDataType.BODate:
                            // A value that is already a DateTime is returned as it is; any other
                            // value is parsed from its string form by DateTimeParser.CTParse.
                            if (var.Value is DateTime)
                                return var.Value;
                            if (String.IsNullOrEmpty(var.Value.ToString()))
                                return "";
                            return DateTimeParser.CTParse(var.Value.ToString());

                        case CylaLia.Client.Net.CTBusinessObject.PropertyDataType.BOBool:
                            // Boolean.Parse accepts "True" or "false" in any case, but "1" throws
                            // FormatException, so the catch below returns the string "1".
                            return Boolean.Parse(var.Value.ToString());

                        default:
                            return var.Value;

                    }
                }
                catch (FormatException)
                {
                    return var.Value.ToString();
                }


            }
            set
            {
                // An existing property only gets a new value and keeps its DataType. A new
                // property gets a DataType inferred from the runtime type of the value.
                var item = this.FirstOrDefault(p => p.Name.Equals(key, StringComparison.InvariantCultureIgnoreCase));
                if (item != null)
                {
                    item.Value = value;
                }
                else
                {
                    BusinessProperty prop = new BusinessProperty() { Name = key, Value = value, DataType = PropertyDataTypeConverter.ConvertFromDataType(value.GetType()) };
                    this.Add(prop);
                }
            }
        }

        /// <summary>
        /// Gets value from collection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public T GetValue<T>(string key)
        {
            // An absent key gives default(T), such as 0 or null, where the indexer would give "".
            if (this.Count(pr => pr.Name.Equals(key, StringComparison.InvariantCultureIgnoreCase)) == 0) return default(T);
            var type = typeof(T);
            if (type.Equals(typeof(int)))
            {
                // This reads through the indexer, so a BOString property holding "7" still comes
                // out as the int 7.
                var intToStr = this[key].ToString();
                if (String.IsNullOrEmpty(intToStr))
                {
                    return (T)(object)0;
                }
                else
                {
                    return (T)(object)int.Parse(intToStr);
                }

            }
            if (type.Equals(typeof(double)))
            {
                return (T)(object)NumberParser.ParseToDouble(this[key].ToString());
            }
            // A cast through dynamic converts at runtime, and a type mismatch throws
            // RuntimeBinderException.
            return (T)(dynamic)this[key];
        }

        public object Clone()
        {
            BusinessProperties result = new BusinessProperties();
            // Each property is copied by its own Clone. Owner is not set on the result, so the
            // indexer on the copy uses each property's own DataType.
            result.AddRange(this.Select(p => p.Clone() as BusinessProperty));
            return result;
        }
    }
}

/*
 * Maps enum members to and from the text of their DescriptionAttribute or their names by
 * reflection, and builds lists that pair each member's description with its number, name or
 * StringValueAttribute text. The list methods enumerate T1 but reach GetDescription, whose
 * parameter is T, through a dynamic variable, so that call is bound at run time. A separate static
 * flag class holds one shared boolean.
 */
using System;  
using System.Collections.Generic;  
using System.ComponentModel;  
using System.Linq;  

namespace CylaLia.Client.Net.Tools
{
    public  class EnumUtils<T>
    {
        public static string GetDescription(T enumValue, string defDesc)
        {
            // The field is found by the value's ToString, so a flag combination or an undefined
            // value such as "A, B" or "7" finds no field and returns defDesc.
            System.Reflection.FieldInfo field = enumValue.GetType().GetField(enumValue.ToString());

            if (null != field)
            {
                object[] attribs = field.GetCustomAttributes(typeof(DescriptionAttribute), true);
                if (attribs != null && attribs.Length > 0)
                {
                    // Only the first DescriptionAttribute is used.
                    return ((DescriptionAttribute)attribs[0]).Description;
                }
            }
            return defDesc;
        }

        public static string GetDescription(T enumValue)
        {
            return GetDescription(enumValue, string.Empty);
        }

        public static T FromDescription(string description)
        {
            System.Reflection.FieldInfo[] fiA = typeof(T).GetFields();
            foreach (System.Reflection.FieldInfo fn in fiA)
            {
                object[] attribs = fn.GetCustomAttributes(typeof(DescriptionAttribute), true);
                if (attribs != null && attribs.Length > 0)
                {
                    foreach (var o in attribs)
                    {
                        // Descriptions compare ordinally and case-sensitively, and the first
                        // matching field in GetFields order wins.
                        if (((DescriptionAttribute)o).Description.Equals(description))
                        {
                            return (T)fn.GetValue(null);
                        }
                    }
                }

            }
            // With no match the enum's zero value is returned, which cannot be told apart from a
            // real member equal to zero.
            return default(T);
        }

        public static T FromName(string name)
        {
            System.Reflection.FieldInfo[] fiA = typeof(T).GetFields();
            foreach (System.Reflection.FieldInfo fn in fiA)
            {
                // Names match ignoring case, so "red" finds a member named Red.
                if (fn.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    return (T)fn.GetValue(null);
            }
            return default(T);
        }

        public static IEnumerable<T1> GetValues<T1>()
        {
            return Enum.GetValues(typeof(T1)).Cast<T1>();
        }

        public static IEnumerable<string> GetDescriptions<T1>()
        {
            var descriptionList = new List<string>();
            foreach (dynamic val in Enum.GetValues(typeof(T1)).Cast<T1>())
            {
                // Members without a description add an empty string, so the list keeps one entry
                // per value.
                var description = GetDescription(val, "");
                descriptionList.Add(description);
            }
            return descriptionList.AsEnumerable();
        }

        public static List<KeyValuePair<string, int>> GetDescriptionsWithValues<T1>()
        {
            var descriptionList = new List<KeyValuePair<string, int>>();
            foreach (dynamic val in Enum.GetValues(typeof(T1)).Cast<T1>())
            {
                var description = GetDescription(val, "");
                descriptionList.Add(new KeyValuePair<string, int>(description, (int)val));

            }
            return descriptionList;
        }

        public static List<KeyValuePair<string, string>> GetDescriptionsWithStringValues<T1>()
        {
            var descriptionList = new List<KeyValuePair<string, string>>();
            foreach (dynamic val in Enum.GetValues(typeof(T1)).Cast<T1>())
            {
                var description = GetDescription(val, "");
                // The member name from ToString selects the field whose StringValueAttribute is
                // read, and a member without one gets a null value.
                descriptionList.Add(new KeyValuePair<string, string>(description, EnumUtils<T>.GetStringValue<T1>(val.ToString())));

            }
            return descriptionList;
        }

        public static List<KeyValuePair<string, string>> GetDescriptionsWithName<T1>()
        {
            var descriptionList = new List<KeyValuePair<string, string>>();
            foreach (dynamic val in Enum.GetValues(typeof(T1)).Cast<T1>())
            {
                var description = GetDescription(val, "");
                descriptionList.Add(new KeyValuePair<string, string>(description, Enum.GetName(typeof(T1), val)));

            }
            return descriptionList;
        }

        public static string GetStringValue<T1>(string field)
        {
            // GetCustomAttributes with an attribute type returns an array of that type, so the
            // as-cast holds the attributes; inherited ones are not searched.
            StringValueAttribute[] attributes = typeof(T1).GetField(field).GetCustomAttributes(typeof(StringValueAttribute), false) as StringValueAttribute[];

            if (attributes.Length == 0)
                return null;
            else
                return attributes[0].StringValue;
        }
        
    }

    public class StringValueAttribute : Attribute
    {
        /// <summary>
        /// The protected setter leaves the value to the constructor or to derived attributes.
        /// </summary>
        public string StringValue { get; protected set; }

        public StringValueAttribute(string value)
        {
            this.StringValue = value;
        }
    }

    public class GlobalTaskLock
    {
        /// <summary>
        /// Static, so every caller in the process shares one value; it starts false.
        /// </summary>
        public static bool TaskInRun = false;
    }
}

/*
 * Lets an interface name the System.Text.Json converter type used whenever a value typed as that
 * interface is serialized.
 */
using System;
using System.Text.Json.Serialization;

namespace CylaLia.Client.Net.JsonTools
{
    [AttributeUsage(AttributeTargets.Interface, AllowMultiple = false)]
    public class JsonInterfaceConverterAttribute : JsonConverterAttribute
    {
        public JsonInterfaceConverterAttribute(Type converterType) : base(converterType) { }
    }
}

/*
 * Maps a CLR type to a PropertyDataType by exact type equality: int, double, string, DateTime and
 * bool are recognised, and any other type, nullable forms such as int? included, gives Unknown.
 */
using CylaLia.Client.Net.CTBusinessObject;

namespace CylaLia.Client.Net.Converters;

public class PropertyDataTypeConverter
{
    public static PropertyDataType ConvertFromDataType(System.Type type) {
        if (type == typeof(int))
            return PropertyDataType.BOInt;
        if (type == typeof(double))
            return PropertyDataType.BODouble;
        if (type == typeof(string))
            return PropertyDataType.BOString;
        if (type == typeof(System.DateTime))
            return PropertyDataType.BODate;
        if (type == typeof(bool))
            return PropertyDataType.BOBool;
        return PropertyDataType.Unknown;
    }
}

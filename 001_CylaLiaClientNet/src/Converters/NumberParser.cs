/*
 * Parses typed numbers that may use a comma or a dot as the decimal mark, giving 0 for unparsable
 * text.
 */
using System;
using System.Globalization;
using System.Linq;

namespace CylaLia.Client.Net.Converters;

public class NumberParser
{
    public static double ParseToDouble(string inputString)
    {
        string strValue = PrepareStringToParse(inputString);

        double result;
        if (!double.TryParse(strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
        {
            result = 0;
        }

        return result;
    }

    public static string PrepareStringToParse(string inputString)
    {
        // Spaces are removed and commas become dots; only the last dot stays as the decimal point:
        // "1.234,56" splits into 1, 234, 56 and becomes "1234.56". Null input throws.
        string retValue = inputString.Trim().Replace(" ", "").Replace(",", ".");
        string[] decimals = retValue.Split('.');
        if (decimals.Count() > 1)
        {
            retValue = string.Join("", decimals.Take(decimals.Count() - 1).ToArray());
            retValue = string.Format("{0}.{1}", retValue, decimals.Last());
        }
        return retValue;
    }

    public static string ToInvariantCultureString(double d)
    {
        return d.ToString(CultureInfo.InvariantCulture);
    }

}

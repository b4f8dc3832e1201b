/*
 * Converts between a double and text in bindings. Display uses the "n" format with the app's
 * quantity number format, while text coming back is parsed with the invariant culture and
 * NumberStyles.Any.
 */
using CylaLia.Client.Net.Factory;
using System;
using System.Globalization;
using System.Linq;

namespace CylaLia.Client.Net.Converters;

public class DoubleToStringConverter : Microsoft.Maui.Controls.IValueConverter
{
    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null)
            return null;
        return ((double)value).ToString("n", ControlFactory.CTApp.QtyNumberFormatInfo);
    }

    public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
    {

        if (value == null)
            return null;

        // A non-string value leaves strValue null, so it fails to parse like any unparsable text
        // and gives null rather than a number.
        string strValue = value as string;



        double result = 0;
        if (double.TryParse(strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }

        return null;


    }
    private static string PrepareStringToParse(string inputString)
    {
        string retValue = inputString.Trim().Replace(" ", "").Replace(",", ".");
        string[] decimals = retValue.Split('.');
        if (decimals.Count() > 1)
        {
            retValue = string.Join("", decimals.Take(decimals.Count() - 1).ToArray());
            retValue = string.Format("{0}.{1}", retValue, decimals.Last());
        }
        return retValue;

    }
}

using System;
using System.Globalization;

namespace CylaLia.Client.Net.Converters
{
    /// <summary>
    /// Date parser for Maui
    /// </summary>
    public static class DateTimeParser
    {
        /// <summary>
        /// Formats the date and time, then replaces every '-' with the first character of
        /// dateSeparator. A '-' produced by the pattern itself is replaced too. An empty separator
        /// throws.
        /// </summary>
        public static string CTToString(this DateTime dateTime, string dateFormat, string dateSeparator, string timeFormat)
        {
            return dateTime.ToString(dateFormat + " " + timeFormat).Replace('-', dateSeparator.ToCharArray()[0]);
        }

        /// <summary>
        /// Formats a server date with the given format
        /// </summary>
        /// <param name="dateTime">Date to format</param>
        /// <param name="dateFormat">format pattern</param>
        /// <param name="dateSeparator">Separator char</param>
        public static string CTToShortDateString(this DateTime dateTime, string dateFormat, string dateSeparator)
        {
            // For example, "yyyy-MM-dd" with separator "." turns 2024-03-05 into "2024.03.05".
            return dateTime.ToString(dateFormat).Replace('-', dateSeparator.ToCharArray()[0]);
        }


        /// <summary>
        /// Converts a date from the server
        /// </summary>
        public static DateTime CTParse(string s, string dateFormat, string dateSeparator)
        {
            // Empty input, or input that fails to parse, returns the OLE base date 1899-12-30
            // rather than throwing.
            DateTime baseDate = DateTime.FromOADate(0);
            try
            {
                if (!string.IsNullOrEmpty(s))
                {
                    // The separator is turned back into '-' before exact parsing, so dateFormat
                    // must use '-' as its separator.
                    baseDate =
                        DateTime.ParseExact(s.Replace(dateSeparator, "-"), dateFormat, CultureInfo.InvariantCulture);

                }
            }
            catch (Exception)
            {

            }
            return baseDate;
        }
        /// <summary>
        /// Converts date in iso format yyyy-MM-dd
        /// </summary>

        public static DateTime CTParse(string s)
        {

            // Parses any invariant-culture date text, not only yyyy-MM-dd. Failure or empty input
            // gives 1899-12-30.
            DateTime baseDate = DateTime.FromOADate(0);
            try
            {
                if (!string.IsNullOrEmpty(s))
                {
                    baseDate =
                        DateTime.Parse(s, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
                
            }
            return baseDate;
        }
    }
}

using System;
using System.Globalization;

namespace ALib
{
    public class DateTimeConverter
    {
        /// <summary>
        /// Reads a "yyyyMMdd" date such as "20240105".
        /// </summary>
        public static DateTime ToDate(string dateString)
        {
            return DateTime.ParseExact(dateString, "yyyyMMdd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads an int date such as 20240105.
        /// </summary>
        public static DateTime ToDate(int date)
        {
            return ToDate(date.ToString());
        }

        /// <summary>
        /// Reads the "yyyyMMdd HHmmss.FFF" names of dated folders; a zero fraction is written
        /// without the point, as in "20240105 093000".
        /// </summary>
        public static DateTime ToDateTime(string dateTimeString)
        {
            return DateTime.ParseExact(dateTimeString, "yyyyMMdd HHmmss.FFF", CultureInfo.InvariantCulture);
        }
    }
}

// Working replacement for the vendor framework's data layer: conversions.
using System;
using System.Globalization;

namespace Fensanix.Foundation.Data.Sbo.Utilities
{
    public static class SboBusinessObjectTypeHelper
    {
        /// <summary>
        /// The object code of the type, e.g. "17" for a sales order.
        /// </summary>
        public static string BusinessObjectTypeAsString(SboBusinessObjectType type)
        {
            return ((int)type).ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Conversions between values and the ERP's forms.
    /// </summary>
    public static class SboHelper
    {
        /// <summary>
        /// The yyyyMMdd text of a date field bound to a data source.
        /// </summary>
        public static string ConvertDateToBoundEditTextValue(DateTime date)
        {
            return date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }

        public static DateTime ConvertBoundEditTextValueToDate(string value)
        {
            return DateTime.ParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The date without its time, as the ERP stores dates.
        /// </summary>
        public static DateTime ConvertDateToSboDate(DateTime date)
        {
            return date.Date;
        }
    }
}

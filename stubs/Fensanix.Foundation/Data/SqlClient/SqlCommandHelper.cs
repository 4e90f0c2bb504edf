// Working replacement for the vendor framework's data layer: names and literals.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Fensanix.Foundation.Data.DbClient;

namespace Fensanix.Foundation.Data.SqlClient
{
    /// <summary>
    /// Escapes names and formats values as SQL literals.
    /// </summary>
    public static class SqlCommandHelper
    {
        public static string EscapeTableName(string table)
        {
            return "\"" + table + "\"";
        }

        public static string EscapeColumnName(string column)
        {
            return "\"" + column + "\"";
        }

        public static string EscapeTableColumnName(string table, string column)
        {
            return EscapeTableName(table) + "." + EscapeColumnName(column);
        }

        public static void AddTableColumnName(DbQueryBuilder builder, string table, string column)
        {
            builder.EscTableColumnName(table, column);
        }

        /// <summary>
        /// Formats a value as a literal without escaping quotes inside text.
        /// </summary>
        public static string FormatColumnValue(object value, CultureInfo culture)
        {
            return Format(value, culture, false);
        }

        /// <summary>
        /// Formats a value as a literal: NULL, a number, quoted text with its quotes doubled, a
        /// quoted date and time, or, for a list, its formatted items separated by commas.
        /// </summary>
        public static string FormatAndEscapeColumnValue(object value, CultureInfo culture)
        {
            return Format(value, culture, true);
        }

        private static string Format(object value, CultureInfo culture, bool escape)
        {
            if (value == null || value is DBNull)
            {
                return "NULL";
            }
            string text = value as string;
            if (text != null)
            {
                return "'" + (escape ? text.Replace("'", "''") : text) + "'";
            }
            if (value is DateTime)
            {
                return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            }
            if (value is bool)
            {
                return (bool)value ? "'Y'" : "'N'";
            }
            var list = value as IEnumerable;
            if (list != null)
            {
                return string.Join(", ", list.Cast<object>().Select(item => Format(item, culture, escape)));
            }
            return Convert.ToString(value, culture);
        }
    }
}

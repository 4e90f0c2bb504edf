// Working replacement for the vendor framework's data layer: reading and writing business objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Fensanix.Foundation.Data.Sbo.Attributes;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.SqlClient;
using Fensanix.Foundation.Diagnostics;

namespace Fensanix.Foundation.Data.Sbo.Utilities
{
    /// <summary>
    /// Reads and writes business objects through their SboTableDefinition and SboColumnDefinition
    /// attributes.
    /// </summary>
    public static class TordeniaInternalBusinessObjectHelper
    {
        /// <summary>
        /// Adds to result the objects of boType whose rows match the where clause (all rows when it
        /// is empty), in the given order, at most maxCount of them when it is above 0; with
        /// loadDetails a document's lines are read too.
        /// </summary>
        public static void GetBOsByWhereClause(ILog log, TordeniaDbConnection conn, Type boType, string whereClause, string orderBy, int maxCount, bool loadDetails, IList result)
        {
            foreach (SboBusinessObject bo in Select(conn, boType, whereClause, orderBy, maxCount))
            {
                if (loadDetails)
                {
                    bo.LoadDetails(conn);
                    bo.MarkStored();
                }
                result.Add(bo);
            }
        }

        #region Internal methods

        internal static string GetTableName(Type boType)
        {
            return boType.GetCustomAttributes(typeof(SboTableDefinitionAttribute), true).Cast<SboTableDefinitionAttribute>().First().TableName;
        }

        /// <summary>
        /// The stored properties of the type with their column attributes.
        /// </summary>
        internal static IEnumerable<KeyValuePair<PropertyInfo, SboColumnDefinitionAttribute>> GetColumns(Type boType)
        {
            return boType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => new KeyValuePair<PropertyInfo, SboColumnDefinitionAttribute>(p, (SboColumnDefinitionAttribute)p.GetCustomAttribute(typeof(SboColumnDefinitionAttribute), true)))
                .Where(c => c.Value != null && c.Key.CanWrite);
        }

        /// <summary>
        /// The objects whose rows match the where clause; values are its parameters @p0, @p1, ...
        /// </summary>
        internal static List<SboBusinessObject> Select(TordeniaDbConnection conn, Type boType, string whereClause, string orderBy, int maxCount, params object[] values)
        {
            string sql = "SELECT * FROM " + SqlCommandHelper.EscapeTableName(GetTableName(boType))
                + (string.IsNullOrWhiteSpace(whereClause) ? "" : " WHERE " + whereClause)
                + (string.IsNullOrWhiteSpace(orderBy) ? "" : " ORDER BY " + orderBy)
                + (maxCount > 0 ? " LIMIT " + maxCount.ToString(CultureInfo.InvariantCulture) : "");
            var table = new DataTable();
            using (IDbCommand command = conn.CreateCommand(sql))
            {
                foreach (object value in values)
                {
                    AddParameter(command, value);
                }
                using (IDataReader reader = command.ExecuteReader())
                {
                    table.Load(reader);
                }
            }
            var result = new List<SboBusinessObject>();
            foreach (DataRow row in table.Rows)
            {
                var bo = (SboBusinessObject)Activator.CreateInstance(boType, true);
                foreach (var column in GetColumns(boType).Where(c => table.Columns.Contains(c.Value.ColumnName)))
                {
                    column.Key.SetValue(bo, ToProperty(column.Key.PropertyType, column.Value, row[column.Value.ColumnName]));
                }
                bo.MarkStored();
                result.Add(bo);
            }
            return result;
        }

        /// <summary>
        /// Inserts the object's row; an empty generated key is numbered by the database and set on
        /// the object.
        /// </summary>
        internal static void Insert(TordeniaDbConnection conn, SboBusinessObject bo)
        {
            string key = bo.KeyColumns[0];
            var columns = GetColumns(bo.GetType()).ToList();
            var keyColumn = columns.FirstOrDefault(c => c.Value.ColumnName == key);
            object keyValue = keyColumn.Key == null ? null : keyColumn.Key.GetValue(bo);
            bool generate = bo.KeyIsGenerated && (keyValue == null || Equals(keyValue, 0));
            if (generate)
            {
                columns.Remove(keyColumn);
            }
            using (IDbCommand command = conn.CreateCommand(""))
            {
                command.CommandText = string.Format("INSERT INTO {0} ({1}) VALUES ({2}){3}", SqlCommandHelper.EscapeTableName(GetTableName(bo.GetType())),
                    string.Join(", ", columns.Select(c => SqlCommandHelper.EscapeColumnName(c.Value.ColumnName))),
                    string.Join(", ", columns.Select(c => AddParameter(command, ToColumn(c.Key, c.Value, bo)))),
                    generate ? " RETURNING " + SqlCommandHelper.EscapeColumnName(key) : "");
                object generated = command.ExecuteScalar();
                if (generate)
                {
                    keyColumn.Key.SetValue(bo, generated);
                }
            }
        }

        internal static void Update(TordeniaDbConnection conn, SboBusinessObject bo)
        {
            var columns = GetColumns(bo.GetType()).ToList();
            using (IDbCommand command = conn.CreateCommand(""))
            {
                command.CommandText = string.Format("UPDATE {0} SET {1} WHERE {2}", SqlCommandHelper.EscapeTableName(GetTableName(bo.GetType())),
                    string.Join(", ", columns.Where(c => !bo.KeyColumns.Contains(c.Value.ColumnName)).Select(c => SqlCommandHelper.EscapeColumnName(c.Value.ColumnName) + " = " + AddParameter(command, ToColumn(c.Key, c.Value, bo)))),
                    KeyCondition(command, bo, columns));
                command.ExecuteNonQuery();
            }
        }

        internal static void Delete(TordeniaDbConnection conn, SboBusinessObject bo)
        {
            using (IDbCommand command = conn.CreateCommand(""))
            {
                command.CommandText = "DELETE FROM " + SqlCommandHelper.EscapeTableName(GetTableName(bo.GetType())) + " WHERE " + KeyCondition(command, bo, GetColumns(bo.GetType()).ToList());
                command.ExecuteNonQuery();
            }
        }

        #endregion

        #region Private methods

        private static string KeyCondition(IDbCommand command, SboBusinessObject bo, List<KeyValuePair<PropertyInfo, SboColumnDefinitionAttribute>> columns)
        {
            return string.Join(" AND ", bo.KeyColumns.Select(key => SqlCommandHelper.EscapeColumnName(key) + " = " + AddParameter(command, columns.First(c => c.Value.ColumnName == key).Key.GetValue(bo))));
        }

        private static string AddParameter(IDbCommand command, object value)
        {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = "@p" + command.Parameters.Count.ToString(CultureInfo.InvariantCulture);
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
            return parameter.ParameterName;
        }

        private static ISboBOPropertyColumnConvertor GetConvertor(SboColumnDefinitionAttribute column)
        {
            return column.SboBOColumnConverterType == null ? null : (ISboBOPropertyColumnConvertor)Activator.CreateInstance(column.SboBOColumnConverterType);
        }

        private static object ToColumn(PropertyInfo property, SboColumnDefinitionAttribute column, SboBusinessObject bo)
        {
            object value = property.GetValue(bo);
            ISboBOPropertyColumnConvertor convertor = GetConvertor(column);
            if (value == null)
            {
                return null;
            }
            if (convertor != null)
            {
                return convertor.ConvertBOPropertyToColumn(value);
            }
            return value is Enum ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : value;
        }

        private static object ToProperty(Type propertyType, SboColumnDefinitionAttribute column, object value)
        {
            Type type = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            if (value is DBNull)
            {
                return propertyType.IsValueType && type == propertyType ? Activator.CreateInstance(propertyType) : null;
            }
            ISboBOPropertyColumnConvertor convertor = GetConvertor(column);
            if (convertor != null)
            {
                return convertor.ConvertColumnToBOProperty(value);
            }
            return type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}

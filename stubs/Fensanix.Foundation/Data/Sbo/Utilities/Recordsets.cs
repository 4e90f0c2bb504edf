// Working replacement for the vendor framework's data layer: recordsets.
using System;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using Fensanix.Foundation.Diagnostics;

namespace Fensanix.Foundation.Data.Sbo.Utilities
{
    /// <summary>
    /// Rows of a query, read one after the other.
    /// </summary>
    public interface ISboRecordset : IDisposable
    {
        bool EoF { get; }
        int RecordCount { get; }
        T GetTypedValue<T>(string columnName);
        void MoveNext();
    }

    /// <summary>
    /// Runs queries and scripts on a connection.
    /// </summary>
    public static class SboRecordsetHelper
    {
        /// <summary>
        /// Runs the query and returns its rows, positioned on the first one.
        /// </summary>
        public static ISboRecordset RunQuery(ILog log, string query, TordeniaDbConnection conn)
        {
            var table = new DataTable();
            using (IDbCommand command = conn.CreateCommand(query))
            using (IDataReader reader = command.ExecuteReader())
            {
                table.Load(reader);
            }
            return new SboRecordset(table);
        }

        public static void RunQueryNoReturn(ILog log, string query, TordeniaDbConnection conn)
        {
            using (IDbCommand command = conn.CreateCommand(query))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs a script whose batches are separated by lines holding only GO.
        /// </summary>
        public static void RunSqlScript(ILog log, string script, TordeniaDbConnection conn)
        {
            foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                if (!string.IsNullOrWhiteSpace(batch))
                {
                    RunQueryNoReturn(log, batch, conn);
                }
            }
        }

        /// <summary>
        /// All rows of the recordset, whatever its position, as the one table of a new data set;
        /// the data set stays usable after the recordset is disposed.
        /// </summary>
        public static DataSet ConvertRecordsetToDataSet(ILog log, ISboRecordset recordset)
        {
            var dataSet = new DataSet();
            dataSet.Tables.Add(((SboRecordset)recordset).Table.Copy());
            return dataSet;
        }

        #region Inner classes

        private class SboRecordset : ISboRecordset
        {
            private readonly DataTable m_table;
            private int m_position;

            public SboRecordset(DataTable table)
            {
                m_table = table;
            }

            public DataTable Table
            {
                get { return m_table; }
            }

            public bool EoF
            {
                get { return m_position >= m_table.Rows.Count; }
            }

            public int RecordCount
            {
                get { return m_table.Rows.Count; }
            }

            /// <summary>
            /// The value of the column in the current row converted to T; a database null gives
            /// the default of T.
            /// </summary>
            public T GetTypedValue<T>(string columnName)
            {
                object value = m_table.Rows[m_position][columnName];
                if (value is DBNull)
                {
                    return default(T);
                }
                return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
            }

            public void MoveNext()
            {
                m_position++;
            }

            public void Dispose()
            {
                m_table.Dispose();
            }
        }

        #endregion
    }
}

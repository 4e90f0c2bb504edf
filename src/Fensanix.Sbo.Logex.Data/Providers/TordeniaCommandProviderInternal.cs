using System;
using System.Runtime.CompilerServices;
using System.Data;
using System.Globalization;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Diagnostics;

[assembly: InternalsVisibleTo("Fensanix.Sbo.Logex.AddOn")]

namespace Fensanix.Sbo.Logex.Data.Providers
{
    /// <summary>
    /// Runs SQL on a connection to the company.
    /// </summary>
    public class TordeniaCommandProviderInternal
    {
        #region Private members

        private static readonly ILog s_log = LogProvider.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly TordeniaDbConnection m_connection;

        #endregion

        public TordeniaCommandProviderInternal(TordeniaDbConnection conn)
        {
            m_connection = conn;
        }

        /// <summary>
        /// Runs the query and returns its rows, positioned on the first one.
        /// </summary>
        public ISboRecordset RunQuery(string query)
        {
            return SboRecordsetHelper.RunQuery(s_log, query, m_connection);
        }

        #region Internal methods

        /// <summary>
        /// The rows of the query, whose values are given as the parameters @p0, @p1, ...
        /// </summary>
        internal DataTable Query(string query, params object[] values)
        {
            var table = new DataTable();
            using (IDbCommand command = CreateCommand(query, values))
            using (IDataReader reader = command.ExecuteReader())
            {
                table.Load(reader);
            }
            return table;
        }

        /// <summary>
        /// Runs the command, whose values are given as the parameters @p0, @p1, ..., and returns
        /// the first column of its first row, or null.
        /// </summary>
        internal object Scalar(string command, params object[] values)
        {
            using (IDbCommand dbCommand = CreateCommand(command, values))
            {
                object result = dbCommand.ExecuteScalar();
                return result is DBNull ? null : result;
            }
        }

        #endregion

        #region Private methods

        private IDbCommand CreateCommand(string text, object[] values)
        {
            IDbCommand command = m_connection.CreateCommand(text);
            for (int i = 0; i < values.Length; i++)
            {
                IDbDataParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i.ToString(CultureInfo.InvariantCulture);
                parameter.Value = values[i] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        #endregion
    }
}

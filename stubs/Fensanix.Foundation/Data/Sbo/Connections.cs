// Working replacement for the vendor framework's data layer: connections to the company database stand-in.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Transactions;
using Fensanix.Foundation.Data.DbClient;
using Npgsql;

namespace Fensanix.Foundation.Data.Sbo
{
    /// <summary>
    /// Database server kinds of the ERP.
    /// </summary>
    public enum SboServerType
    {
        MSSQL2012,
        MSSQL2014,
        MSSQL2016,
        MSSQL2017,
        MSSQL2019,
        HANA
    }

    /// <summary>
    /// Object types of the ERP by their object code; the cfl_ names are those of choose-from-lists.
    /// </summary>
    public enum SboBusinessObjectType
    {
        cfl_BUSINESS_PARTNERS = 2,
        Invoice = 13,
        cfl_DELIVERY_NOTES = 15,
        SalesOrder = 17,
        cfl_PURCHASE_INVOICES = 18,
        cfl_INVENTORY_TRANSFERS = 67,
        cfl_RETURN_REQUEST = 234000031
    }

    /// <summary>
    /// Kinds of connection handed out by <see cref="TordeniaDbConnectionMgr"/>.
    /// </summary>
    public enum TordeniaDbConnectionType
    {
        Internal,
        ReadOnly,
        Sbo
    }

    /// <summary>
    /// The schema of the company database.
    /// </summary>
    public class SboDbSchema
    {
        public SboDbSchema(string schemaName)
        {
            SchemaName = schemaName;
        }

        public string SchemaName { get; private set; }
    }

    /// <summary>
    /// Company connection string of the form "Server=...;CompanyDB=...;DbUserName=...;...".
    /// </summary>
    public class SboConnectionString
    {
        /// <summary>
        /// Environment variable with "host:port" of the database that stands in for the server
        /// named in connection strings.
        /// </summary>
        public const string SERVER_SETTING = "FENSANIX_DB_SERVER";

        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Parses the key=value pairs; when validate is set, a string without Server or CompanyDB
        /// is refused.
        /// </summary>
        public static SboConnectionString ParseStringToObject(string connectionString, bool validate)
        {
            var result = new SboConnectionString();
            foreach (string part in connectionString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int pos = part.IndexOf('=');
                if (pos > 0)
                {
                    result.m_values[part.Substring(0, pos).Trim()] = part.Substring(pos + 1).Trim();
                }
            }
            if (validate && (string.IsNullOrEmpty(result.Get("Server")) || string.IsNullOrEmpty(result.CompanyDB)))
            {
                throw new ArgumentException("Connection string needs Server and CompanyDB.", "connectionString");
            }
            return result;
        }

        public string CompanyDB
        {
            get { return Get("CompanyDB"); }
        }

        public SboServerType ServerType
        {
            get { return (SboServerType)Enum.Parse(typeof(SboServerType), Get("ServerType") ?? "MSSQL2012", true); }
        }

        public SboDbSchema CompanyDBSchema
        {
            get { return new SboDbSchema(CompanyDB); }
        }

        public CultureInfo DbCultureInfo
        {
            get { return CultureInfo.GetCultureInfo(Get("DBCultureInfo") ?? "en-US"); }
        }

        /// <summary>
        /// The Npgsql connection string: the server named here, or the one the
        /// FENSANIX_DB_SERVER setting points at.
        /// </summary>
        internal string ToNpgsqlConnectionString()
        {
            string server = Environment.GetEnvironmentVariable(SERVER_SETTING) ?? Get("Server");
            var builder = new NpgsqlConnectionStringBuilder();
            string[] hostPort = server.Split(':');
            builder.Host = hostPort[0];
            if (hostPort.Length > 1)
            {
                builder.Port = int.Parse(hostPort[1], CultureInfo.InvariantCulture);
            }
            builder.Database = CompanyDB;
            builder.Username = Get("DbUserName");
            builder.Password = Get("DbPassword");
            builder.Pooling = !string.Equals(Get("Pooling"), "False", StringComparison.OrdinalIgnoreCase);
            return builder.ConnectionString;
        }

        private string Get(string key)
        {
            string value;
            return m_values.TryGetValue(key, out value) ? value : null;
        }
    }

    /// <summary>
    /// A connection to the company database. Inside a TransactionScope it joins the ambient
    /// transaction; SQL written for the ERP's server is rewritten where PostgreSQL reads it
    /// otherwise.
    /// </summary>
    public class TordeniaDbConnection : IDisposable
    {
        #region Private members

        private const int RETRIES = 3;
        private readonly NpgsqlConnection m_connection;
        private NpgsqlTransaction m_transaction;

        #endregion

        public TordeniaDbConnection(string connectionString)
            : this(SboConnectionString.ParseStringToObject(connectionString, true))
        {
        }

        public TordeniaDbConnection(SboConnectionString connectionString)
        {
            ConnectionStringObject = connectionString;
            m_connection = new NpgsqlConnection(connectionString.ToNpgsqlConnectionString());
            DbTool = new DbTool(this);
        }

        /// <summary>
        /// A scope with read committed isolation.
        /// </summary>
        public static TransactionScope GetNewTransactionScope()
        {
            return new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted, Timeout = TimeSpan.FromMinutes(5) });
        }

        public SboConnectionString ConnectionStringObject { get; private set; }

        public DbTool DbTool { get; private set; }

        public CultureInfo DbCultureInfo
        {
            get { return ConnectionStringObject.DbCultureInfo; }
        }

        public void Open()
        {
            m_connection.Open();
        }

        public void EnlistTransaction(Transaction transaction)
        {
            m_connection.EnlistTransaction(transaction);
        }

        /// <summary>
        /// A command in the connection's current transaction.
        /// </summary>
        public IDbCommand CreateCommand(string commandText)
        {
            return new NpgsqlCommand(TranslateSql(commandText), m_connection, m_transaction);
        }

        /// <summary>
        /// Runs the method in a transaction of its own on this connection; it commits when the
        /// method returns true and rolls back otherwise. A failed attempt is rolled back and tried
        /// again, up to three times, and the last failure is thrown.
        /// </summary>
        public void InvokeMethodInTransactionWithRetries(Func<TordeniaDbConnection, object[], bool> method, params object[] parameters)
        {
            for (int attempt = 1; ; attempt++)
            {
                m_transaction = m_connection.BeginTransaction();
                try
                {
                    if (method(this, parameters))
                    {
                        m_transaction.Commit();
                    }
                    else
                    {
                        m_transaction.Rollback();
                    }
                    return;
                }
                catch (Exception) when (attempt < RETRIES)
                {
                    m_transaction.Rollback();
                }
                finally
                {
                    m_transaction.Dispose();
                    m_transaction = null;
                }
            }
        }

        public void Dispose()
        {
            m_connection.Dispose();
        }

        /// <summary>
        /// Rewrites what the ERP's SQL Server takes and PostgreSQL does not: SELECT TOP n, a table
        /// name before the column in UPDATE ... SET, an unquoted upper-case table name after FROM
        /// (PostgreSQL would read it in lower case), NVARCHAR, and COUNT(*), which SQL Server
        /// returns as int.
        /// </summary>
        internal static string TranslateSql(string sql)
        {
            Match top = Regex.Match(sql, @"^\s*SELECT\s+TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);
            if (top.Success)
            {
                sql = "SELECT " + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
            }
            sql = Regex.Replace(sql, @"(\bSET\s+)""[^""]+""\.(?="")", "$1", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bFROM\s+([A-Z][A-Z0-9_]*)\b", "FROM \"$1\"");
            sql = Regex.Replace(sql, @"\bNVARCHAR\b", "VARCHAR", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"\bCOUNT\s*\(\s*\*\s*\)", "CAST(COUNT(*) AS INT)", RegexOptions.IgnoreCase);
        }
    }

    /// <summary>
    /// Connection to the add-on's own tables.
    /// </summary>
    public class TordeniaDbConnectionSql : TordeniaDbConnection
    {
        /// <summary>
        /// The flag asks for the connection string to be checked.
        /// </summary>
        public TordeniaDbConnectionSql(string connectionString, bool validate)
            : base(SboConnectionString.ParseStringToObject(connectionString, validate))
        {
        }
    }

    /// <summary>
    /// Connection opened directly, outside the add-on's connection manager.
    /// </summary>
    public class TordeniaDbConnectionDirect : TordeniaDbConnection
    {
        public TordeniaDbConnectionDirect(SboConnectionString connectionString)
            : base(connectionString)
        {
        }
    }

    /// <summary>
    /// The company connection of the ERP, through which user fields and the ERP's own objects are
    /// handled.
    /// </summary>
    public class SboConnection : TordeniaDbConnection
    {
        public SboConnection(string connectionString)
            : base(connectionString)
        {
        }
    }

    /// <summary>
    /// Hands out open connections to the company the add-on is connected to.
    /// </summary>
    public class TordeniaDbConnectionMgr
    {
        private static readonly TordeniaDbConnectionMgr s_instance = new TordeniaDbConnectionMgr();

        public static TordeniaDbConnectionMgr GI
        {
            get { return s_instance; }
        }

        /// <summary>
        /// The company connection string; set when the add-on connects.
        /// </summary>
        public string ConnectionString { get; set; }

        public static TordeniaDbConnectionDirect GetDirectConnection(SboConnectionString connectionString)
        {
            return new TordeniaDbConnectionDirect(connectionString);
        }

        /// <summary>
        /// A new open connection; all kinds reach the same company database.
        /// </summary>
        public TordeniaDbConnection GetOpenDbConnection(TordeniaDbConnectionType type)
        {
            var connection = type == TordeniaDbConnectionType.Sbo ? new SboConnection(ConnectionString) : (TordeniaDbConnection)new TordeniaDbConnectionSql(ConnectionString, true);
            connection.Open();
            return connection;
        }

        public TordeniaDbConnection GetOpenSboConnection()
        {
            return GetOpenDbConnection(TordeniaDbConnectionType.Sbo);
        }
    }

    /// <summary>
    /// Converts a business object property to and from the value stored in its column.
    /// </summary>
    public interface ISboBOPropertyColumnConvertor
    {
        object ConvertColumnToBOProperty(object columnValue);
        object ConvertBOPropertyToColumn(object propertyValue);
    }
}

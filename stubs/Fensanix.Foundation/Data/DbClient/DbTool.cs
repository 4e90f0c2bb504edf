// Working replacement for the vendor framework's data layer: query builders, tables and views.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.SqlClient;

namespace Fensanix.Foundation.Data.DbClient
{
    /// <summary>
    /// Query builders and schema work (tables from their TableDefXml, views from scripts) on one
    /// connection.
    /// </summary>
    public class DbTool
    {
        #region Private members

        private readonly TordeniaDbConnection m_connection;

        #endregion

        /// <summary>
        /// Which parts of a table definition are created or updated.
        /// </summary>
        public enum TableParts
        {
            AllParts
        }

        internal DbTool(TordeniaDbConnection connection)
        {
            m_connection = connection;
        }

        /// <summary>
        /// The culture values are formatted in for this database.
        /// </summary>
        public CultureInfo CultureInfo
        {
            get { return m_connection.DbCultureInfo; }
        }

        public DbQueryBuilder GetQueryBuilder()
        {
            return GetQueryBuilder(true);
        }

        /// <summary>
        /// A builder whose CRLF writes a line break, or only a space when lineBreaks is false.
        /// </summary>
        public DbQueryBuilder GetQueryBuilder(bool lineBreaks)
        {
            return new DbQueryBuilder(lineBreaks);
        }

        /// <summary>
        /// Creates the table described by the TableDefXml constant of the given definition class,
        /// with the columns of its InheritedType first; an existing table gets the columns,
        /// primary key, foreign keys and indexes it lacks. Runs outside any transaction.
        /// </summary>
        public void CreateUpdateTableNotInTransaction(Type tableDefinitionType, TableParts parts)
        {
            XElement table = ReadTableDefXml(tableDefinitionType);
            string name = (string)table.Attribute("name");
            var inheritedField = tableDefinitionType.GetField("InheritedType", BindingFlags.Public | BindingFlags.Static);
            var inherited = inheritedField == null ? null : ReadTableDefXml((Type)inheritedField.GetValue(null));
            var columns = (inherited == null ? Enumerable.Empty<XElement>() : inherited.Elements("columnDef")).Concat(table.Elements("columnDef")).ToList();
            var primaryKey = (inherited == null ? null : inherited.Element("primaryKey")) ?? table.Element("primaryKey");
            string[] keyColumns = primaryKey == null ? new string[0] : primaryKey.Elements("column").Select(c => (string)c.Attribute("name")).ToArray();

            var existing = new HashSet<string>(QueryStrings("SELECT column_name FROM information_schema.columns WHERE table_name = @p0", name));
            if (existing.Count == 0)
            {
                var definitions = columns.Select(ColumnSql).ToList();
                if (keyColumns.Length > 0)
                {
                    definitions.Add(string.Format("CONSTRAINT \"PK_{0}\" PRIMARY KEY ({1})", name, ColumnList(keyColumns)));
                }
                Execute(string.Format("CREATE TABLE {0} ({1})", SqlCommandHelper.EscapeTableName(name), string.Join(", ", definitions)));
            }
            else
            {
                foreach (XElement column in columns.Where(c => !existing.Contains((string)c.Attribute("name"))))
                {
                    Execute(string.Format("ALTER TABLE {0} ADD COLUMN {1}", SqlCommandHelper.EscapeTableName(name), ColumnSql(column)));
                }
                if (keyColumns.Length > 0 && !ConstraintExists("PK_" + name))
                {
                    Execute(string.Format("ALTER TABLE {0} ADD CONSTRAINT \"PK_{1}\" PRIMARY KEY ({2})", SqlCommandHelper.EscapeTableName(name), name, ColumnList(keyColumns)));
                }
            }

            foreach (XElement foreignKey in table.Elements("foreignKey"))
            {
                string referenced = (string)foreignKey.Attribute("referencedTable");
                string constraint = "FK_" + name + "_" + referenced;
                if (!ConstraintExists(constraint))
                {
                    Execute(string.Format("ALTER TABLE {0} ADD CONSTRAINT \"{1}\" FOREIGN KEY ({2}) REFERENCES {3} ({4})", SqlCommandHelper.EscapeTableName(name), constraint,
                        ColumnList(foreignKey.Elements("column").Select(c => (string)c.Attribute("from"))), SqlCommandHelper.EscapeTableName(referenced),
                        ColumnList(foreignKey.Elements("column").Select(c => (string)c.Attribute("to")))));
                }
            }

            foreach (XElement index in table.Elements("index"))
            {
                var indexColumns = index.Elements("column").Select(c => (string)c.Attribute("name")).ToList();
                bool unique = (bool?)index.Attribute("unique") ?? false;
                Execute(string.Format("CREATE {0}INDEX IF NOT EXISTS \"{1}_{2}\" ON {3} ({4})", unique ? "UNIQUE " : "", unique ? "UX" : "IX", name + "_" + string.Join("_", indexColumns),
                    SqlCommandHelper.EscapeTableName(name), ColumnList(indexColumns)));
            }
        }

        /// <summary>
        /// Drops the view when it exists and runs the script that creates it again.
        /// </summary>
        public void CreateUpdateView(string viewName, string script)
        {
            Execute("DROP VIEW IF EXISTS " + SqlCommandHelper.EscapeTableName(viewName));
            Execute(script);
        }

        #region Private methods

        private static XElement ReadTableDefXml(Type tableDefinitionType)
        {
            var field = tableDefinitionType.GetField("TableDefXml", BindingFlags.Public | BindingFlags.Static);
            if (field == null)
            {
                throw new ArgumentException(tableDefinitionType + " has no TableDefXml.", "tableDefinitionType");
            }
            return XElement.Parse((string)field.GetValue(null));
        }

        private static string ColumnSql(XElement column)
        {
            string type = ((string)column.Attribute("type")).ToUpperInvariant();
            bool text = type.EndsWith("CHAR");
            switch (type)
            {
                case "NVARCHAR":
                case "VARCHAR":
                case "CHAR":
                    type = (type == "CHAR" ? "CHAR" : "VARCHAR") + "(" + (string)column.Attribute("length") + ")";
                    break;
                case "DECIMAL":
                    type = string.Format("NUMERIC({0},{1})", (string)column.Attribute("precision"), (string)column.Attribute("scale"));
                    break;
            }
            var sql = SqlCommandHelper.EscapeColumnName((string)column.Attribute("name")) + " " + type;
            if ((bool?)column.Attribute("identity") ?? false)
            {
                sql += " GENERATED BY DEFAULT AS IDENTITY";
            }
            if (column.Attribute("default") != null)
            {
                string value = (string)column.Attribute("default");
                sql += " DEFAULT " + (text ? SqlCommandHelper.FormatAndEscapeColumnValue(value, CultureInfo.InvariantCulture) : value);
            }
            return sql + (((bool?)column.Attribute("nullable") ?? false) ? " NULL" : " NOT NULL");
        }

        private static string ColumnList(IEnumerable<string> columns)
        {
            return string.Join(", ", columns.Select(SqlCommandHelper.EscapeColumnName));
        }

        private bool ConstraintExists(string constraint)
        {
            return QueryStrings("SELECT conname::text FROM pg_constraint WHERE conname = @p0", constraint).Any();
        }

        /// <summary>
        /// The first column of the query's rows; the value is its parameter @p0.
        /// </summary>
        private List<string> QueryStrings(string query, string value)
        {
            var result = new List<string>();
            using (var command = m_connection.CreateCommand(query))
            {
                IDbDataParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@p0";
                parameter.Value = value;
                command.Parameters.Add(parameter);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add(reader.GetString(0));
                    }
                }
            }
            return result;
        }

        private void Execute(string sql)
        {
            using (var command = m_connection.CreateCommand(sql))
            {
                command.ExecuteNonQuery();
            }
        }

        #endregion
    }
}

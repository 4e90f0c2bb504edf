// Working replacement for the vendor framework's data layer: SQL query builder.
using System.Text;
using Fensanix.Foundation.Data.SqlClient;

namespace Fensanix.Foundation.Data.DbClient
{
    /// <summary>
    /// Fluent SQL text builder: every keyword and method appends to the text and returns the
    /// builder itself; <see cref="ToString"/> gives the SQL.
    /// </summary>
    public class DbQueryBuilder
    {
        #region Private members

        private readonly StringBuilder m_text = new StringBuilder();
        private readonly bool m_lineBreaks;

        #endregion

        /// <summary>
        /// A builder whose CRLF writes a line break.
        /// </summary>
        public DbQueryBuilder()
            : this(true)
        {
        }

        internal DbQueryBuilder(bool lineBreaks)
        {
            m_lineBreaks = lineBreaks;
        }

        #region Keywords

        public DbQueryBuilder Select { get { return Append(" SELECT "); } }
        public DbQueryBuilder Distinct { get { return Append(" DISTINCT "); } }
        public DbQueryBuilder From { get { return Append(" FROM "); } }
        public DbQueryBuilder Where { get { return Append(" WHERE "); } }
        public DbQueryBuilder And { get { return Append(" AND "); } }
        public DbQueryBuilder On { get { return Append(" ON "); } }
        public DbQueryBuilder Join { get { return Append(" JOIN "); } }
        public DbQueryBuilder InnerJoin { get { return Append(" INNER JOIN "); } }
        public DbQueryBuilder LeftJoin { get { return Append(" LEFT JOIN "); } }
        public DbQueryBuilder Union { get { return Append(" UNION "); } }
        public DbQueryBuilder All { get { return Append(" ALL "); } }
        public DbQueryBuilder OrderBy { get { return Append(" ORDER BY "); } }
        public DbQueryBuilder GroupBy { get { return Append(" GROUP BY "); } }
        public DbQueryBuilder Desc { get { return Append(" DESC "); } }
        public DbQueryBuilder Update { get { return Append(" UPDATE "); } }
        public DbQueryBuilder Set { get { return Append(" SET "); } }
        public DbQueryBuilder As { get { return Append(" AS "); } }
        public DbQueryBuilder In { get { return Append(" IN "); } }
        public DbQueryBuilder Eq { get { return Append(" = "); } }
        public DbQueryBuilder NotEq { get { return Append(" <> "); } }
        public DbQueryBuilder Lt { get { return Append(" < "); } }
        public DbQueryBuilder Gt { get { return Append(" > "); } }
        public DbQueryBuilder Comma { get { return Append(", "); } }

        /// <summary>
        /// A line break, or a space for a builder made without line breaks.
        /// </summary>
        public DbQueryBuilder CRLF { get { return Append(m_lineBreaks ? "\r\n" : " "); } }

        #endregion

        #region Methods

        public DbQueryBuilder Append(string text)
        {
            m_text.Append(text);
            return this;
        }

        public DbQueryBuilder AppendFormat(string format, params object[] args)
        {
            m_text.AppendFormat(format, args);
            return this;
        }

        public DbQueryBuilder EscTableName(string table)
        {
            return Append(SqlCommandHelper.EscapeTableName(table));
        }

        public DbQueryBuilder EscTableNameWithAlias(string table, string alias)
        {
            return Append(SqlCommandHelper.EscapeTableName(table) + " " + SqlCommandHelper.EscapeTableName(alias));
        }

        public DbQueryBuilder EscColumnName(string column)
        {
            return Append(SqlCommandHelper.EscapeColumnName(column));
        }

        public DbQueryBuilder EscTableColumnName(string table, string column)
        {
            return Append(SqlCommandHelper.EscapeTableColumnName(table, column));
        }

        public DbQueryBuilder EscTableColumnNameWithAlias(string table, string column, string alias)
        {
            return Append(SqlCommandHelper.EscapeTableColumnName(table, column) + " AS " + SqlCommandHelper.EscapeColumnName(alias));
        }

        public override string ToString()
        {
            return m_text.ToString().Trim();
        }

        #endregion
    }
}

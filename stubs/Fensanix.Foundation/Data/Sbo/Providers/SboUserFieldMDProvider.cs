// Working replacement for the vendor framework's data layer: user fields.
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Fensanix.Foundation.Data.Sbo.Attributes;
using Fensanix.Foundation.Data.Sbo.BusinessObjects.Definitions;
using Fensanix.Foundation.Data.Sbo.Utilities;

namespace Fensanix.Foundation.Data.Sbo.Providers
{
    /// <summary>
    /// Creates the user fields that business object classes define, as the ERP does: a column
    /// U_name on the table and a row of field metadata in CUFD.
    /// </summary>
    public class SboUserFieldMDProvider
    {
        #region Private members

        /// <summary>
        /// A user field on one document header exists on every document header.
        /// </summary>
        private static readonly string[] s_documentHeaderTables = { "ODLN", "OWTR", "ORRR", "OPCH" };

        private readonly SboConnection m_connection;

        #endregion

        public SboUserFieldMDProvider(SboConnection conn)
        {
            m_connection = conn;
        }

        /// <summary>
        /// Adds the user fields of the types' SboColumnDefinition attributes that carry a field
        /// type, on the table of the type's SboTableDefinition; a field that exists gets its
        /// description and size updated.
        /// </summary>
        public void AddUpdateUserFields(params Type[] types)
        {
            foreach (Type type in types)
            {
                string table = TordeniaInternalBusinessObjectHelper.GetTableName(type);
                string[] tables = s_documentHeaderTables.Contains(table) ? s_documentHeaderTables : new[] { table };
                foreach (var field in TordeniaInternalBusinessObjectHelper.GetColumns(type).Select(c => c.Value).Where(c => c.FieldType.HasValue))
                {
                    foreach (string tableName in tables)
                    {
                        AddUpdateUserField(tableName, field);
                    }
                }
            }
        }

        #region Private methods

        private void AddUpdateUserField(string table, SboColumnDefinitionAttribute field)
        {
            string alias = field.ColumnName.Substring("U_".Length);
            string subType = field.FieldSubType == SboFieldSubType.st_Quantity ? "Q" : field.FieldSubType == SboFieldSubType.st_Percentage ? "%" : null;
            using (IDbCommand command = m_connection.CreateCommand("UPDATE \"CUFD\" SET \"Descr\" = @descr, \"EditType\" = @subType, \"EditSize\" = @size WHERE \"TableID\" = @table AND \"AliasID\" = @alias"))
            {
                AddParameter(command, "@table", table);
                AddParameter(command, "@alias", alias);
                AddParameter(command, "@descr", field.Description);
                AddParameter(command, "@type", field.FieldType == SboFieldType.db_Alpha ? "A" : field.FieldType == SboFieldType.db_Numeric ? "N" : "B");
                AddParameter(command, "@subType", subType);
                AddParameter(command, "@size", field.Size);
                if (command.ExecuteNonQuery() > 0)
                {
                    return;
                }
                string columnType = field.FieldType == SboFieldType.db_Alpha ? "VARCHAR(" + field.Size.ToString(CultureInfo.InvariantCulture) + ")" : field.FieldType == SboFieldType.db_Numeric ? "INTEGER" : "NUMERIC(19,6)";
                using (IDbCommand alter = m_connection.CreateCommand(string.Format("ALTER TABLE \"{0}\" ADD COLUMN \"{1}\" {2} NULL", table, field.ColumnName, columnType)))
                {
                    alter.ExecuteNonQuery();
                }
                command.CommandText = "INSERT INTO \"CUFD\" (\"TableID\", \"FieldID\", \"AliasID\", \"Descr\", \"TypeID\", \"EditType\", \"EditSize\") "
                    + "SELECT @table, COALESCE(MAX(\"FieldID\") + 1, 0), @alias, @descr, @type, @subType, @size FROM \"CUFD\" WHERE \"TableID\" = @table";
                command.ExecuteNonQuery();
            }
        }

        private static void AddParameter(IDbCommand command, string name, object value)
        {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        #endregion
    }
}

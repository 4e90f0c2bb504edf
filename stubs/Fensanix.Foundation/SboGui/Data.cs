// Working replacement for the vendor framework's GUI layer: user data sources and data tables.
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Fensanix.Foundation.SboGui.Data
{
    public enum SboUserDataSourceDataType
    {
        dt_SHORT_TEXT,
        dt_LONG_TEXT,
        dt_DATE,
        dt_PRICE,
        dt_QUANTITY
    }

    public enum SboDataTableColumnType
    {
        BSFormattedString,
        Double
    }

    /// <summary>
    /// A value of the form that items are bound to.
    /// </summary>
    public class SboUserDataSource
    {
        private string m_value = "";

        internal SboUserDataSource(SboUserDataSourceDataType dataType)
        {
            DataType = dataType;
        }

        public SboUserDataSourceDataType DataType { get; private set; }

        public string Value
        {
            get { return m_value; }
            set { m_value = value ?? ""; }
        }
    }

    /// <summary>
    /// A table of the form, filled by a query or by code, that grids and matrices show. An empty
    /// cell reads as "" in a text column and as the type's zero in other columns.
    /// </summary>
    public class SboDataTable : SAPbouiCOM.DataTable
    {
        #region Private members

        private readonly SboForm m_form;

        #endregion

        internal SboDataTable(SboForm form, string uniqueId)
        {
            m_form = form;
            UniqueID = uniqueId;
            Table = new DataTable(uniqueId);
            Rows = new SboDataTableRowCollection(this);
            Columns = new SboDataTableColumnCollection(this);
        }

        public string UniqueID { get; private set; }

        public SboDataTableRowCollection Rows { get; private set; }

        public SboDataTableColumnCollection Columns { get; private set; }

        public SAPbouiCOM.DataTable InternalSboDataTableObject
        {
            get { return this; }
        }

        internal DataTable Table { get; private set; }

        public object GetValue(string columnUid, int row)
        {
            return Read(Table.Rows[row], Table.Columns[columnUid]);
        }

        object SAPbouiCOM.DataTable.GetValue(object Column, int rowIndex)
        {
            return Column is int ? Read(Table.Rows[rowIndex], Table.Columns[(int)Column]) : GetValue((string)Column, rowIndex);
        }

        public void SetValue(string columnUid, int row, object value)
        {
            Write(Table.Rows[row], Table.Columns[columnUid], value);
        }

        public void SetValue(int columnIndex, int row, object value)
        {
            Write(Table.Rows[row], Table.Columns[columnIndex], value);
        }

        /// <summary>
        /// Replaces the columns and rows with the result of the query on the company database.
        /// </summary>
        public void ExecuteQuery(string query)
        {
            var table = new DataTable(UniqueID);
            using (IDbCommand command = m_form.Parent.SboConnection.CreateCommand(query))
            using (IDataReader reader = command.ExecuteReader())
            {
                table.Load(reader);
            }
            table.PrimaryKey = new DataColumn[0];
            table.Constraints.Clear();
            foreach (DataColumn column in table.Columns)
            {
                column.ReadOnly = false;
                column.AllowDBNull = true;
                column.Unique = false;
                column.MaxLength = -1;
            }
            Table = table;
        }

        /// <summary>
        /// Removes the rows and the columns.
        /// </summary>
        public void Clear()
        {
            Table = new DataTable(UniqueID);
        }

        internal static object Read(DataRow row, DataColumn column)
        {
            object value = row[column];
            if (!(value is DBNull))
            {
                return value;
            }
            return column.DataType == typeof(string) ? "" : column.DataType.IsValueType ? Activator.CreateInstance(column.DataType) : null;
        }

        /// <summary>
        /// Writes the value, converted to the column's type; "" or null empties the cell.
        /// </summary>
        internal static void Write(DataRow row, DataColumn column, object value)
        {
            if (value == null || value is DBNull || (value is string && (string)value == "" && column.DataType != typeof(string)))
            {
                row[column] = DBNull.Value;
            }
            else
            {
                row[column] = Convert.ChangeType(value, column.DataType, CultureInfo.InvariantCulture);
            }
        }
    }

    public class SboDataTableRow
    {
        private readonly SboDataTable m_table;

        internal SboDataTableRow(SboDataTable table, int rowNumber)
        {
            m_table = table;
            RowNumber = rowNumber;
        }

        public int RowNumber { get; private set; }

        public object this[string columnUid]
        {
            get { return m_table.GetValue(columnUid, RowNumber); }
        }

        public object this[int columnIndex]
        {
            get { return ((SAPbouiCOM.DataTable)m_table).GetValue(columnIndex, RowNumber); }
        }
    }

    public class SboDataTableRowCollection : IEnumerable
    {
        private readonly SboDataTable m_table;

        internal SboDataTableRowCollection(SboDataTable table)
        {
            m_table = table;
        }

        public int Count
        {
            get { return m_table.Table.Rows.Count; }
        }

        public SboDataTableRow this[int index]
        {
            get { return new SboDataTableRow(m_table, index); }
        }

        public void Add()
        {
            Add(1);
        }

        public void Add(int count)
        {
            for (int i = 0; i < count; i++)
            {
                m_table.Table.Rows.Add(m_table.Table.NewRow());
            }
        }

        public IEnumerator GetEnumerator()
        {
            return Enumerable.Range(0, Count).Select(i => this[i]).GetEnumerator();
        }
    }

    public class SboDataTableColumn
    {
        internal SboDataTableColumn(string uniqueId)
        {
            UniqueID = uniqueId;
        }

        public string UniqueID { get; private set; }
    }

    public class SboDataTableColumnCollection
    {
        private readonly SboDataTable m_table;

        internal SboDataTableColumnCollection(SboDataTable table)
        {
            m_table = table;
        }

        public int Count
        {
            get { return m_table.Table.Columns.Count; }
        }

        public SboDataTableColumn this[int index]
        {
            get { return new SboDataTableColumn(m_table.Table.Columns[index].ColumnName); }
        }

        public void Add(string uniqueId, SboDataTableColumnType type)
        {
            m_table.Table.Columns.Add(uniqueId, type == SboDataTableColumnType.Double ? typeof(double) : typeof(string));
        }
    }
}

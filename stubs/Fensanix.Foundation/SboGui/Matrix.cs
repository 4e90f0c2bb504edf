// Working replacement for the vendor framework's GUI layer: matrices.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.SboGui.Controls.ComboBox;
using Fensanix.Foundation.SboGui.Data;

namespace Fensanix.Foundation.SboGui.Controls.Matrix
{
    public enum SboMatrixSelectionMode
    {
        smx_ROW_SELECTION
    }

    public class SboMatrixEventArgs : EventArgs
    {
        internal SboMatrixEventArgs(bool beforeAction, string columnId, int row)
        {
            BeforeAction = beforeAction;
            ColumnID = columnId;
            Row = row;
        }

        public bool BeforeAction { get; private set; }

        public string ColumnID { get; private set; }

        /// <summary>
        /// The row, counted from 1; 0 is the title row.
        /// </summary>
        public int Row { get; private set; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// A cell of a matrix row.
    /// </summary>
    public class SboMatrixCell
    {
        internal SboMatrix Matrix { get; set; }

        internal string ColumnId { get; set; }

        internal int Row { get; set; }

        internal string CellValue
        {
            get { return Matrix.Rows[Row - 1][ColumnId]; }
            set { Matrix.Rows[Row - 1][ColumnId] = value ?? ""; }
        }
    }

    public class SboMatrixEditTextCell : SboMatrixCell
    {
        public string Value
        {
            get { return CellValue; }
            set { CellValue = value; }
        }

        /// <summary>
        /// Whether the cell has the focus.
        /// </summary>
        public bool Active
        {
            get { return Matrix.ActiveCell != null && Matrix.ActiveCell.ColumnId == ColumnId && Matrix.ActiveCell.Row == Row; }
            set { Matrix.ActiveCell = value ? this : null; }
        }
    }

    public class SboMatrixComboBoxCell : SboMatrixCell
    {
        /// <summary>
        /// The valid value in the cell; null when the cell is empty.
        /// </summary>
        public SAPbouiCOM.ValidValue Selected
        {
            get { return ((SboMatrixComboBoxColumn)Matrix.Columns[ColumnId]).ValidValues.Find(CellValue); }
        }
    }

    /// <summary>
    /// A column of a matrix, showing a column of a data table.
    /// </summary>
    public class SboMatrixColumn
    {
        protected SboMatrixColumn()
        {
            Editable = true;
            Visible = true;
        }

        public string UniqueID { get; internal set; }

        public string Title { get; set; }

        public int Width { get; set; }

        public bool Editable { get; set; }

        public bool RightJustified { get; set; }

        public bool Visible { get; set; }

        internal string DataTableUid { get; private set; }

        internal string DataColumn { get; private set; }

        public void BindDataTable(string dataTableUid, string columnUid)
        {
            DataTableUid = dataTableUid;
            DataColumn = columnUid;
        }
    }

    public class SboMatrixEditTextColumn : SboMatrixColumn
    {
    }

    public class SboMatrixComboBoxColumn : SboMatrixColumn
    {
        public SboMatrixComboBoxColumn()
        {
            ValidValues = new SboValidValueCollection();
        }

        public bool DisplayValidValueDescription { get; set; }

        public SboValidValueCollection ValidValues { get; private set; }
    }

    /// <summary>
    /// A column of keys with a link arrow and a choose-from-list.
    /// </summary>
    public class SboMatrixLinkedButtonColumn : SboMatrixColumn
    {
        public SboBusinessObjectType LinkedBusinessObject { get; set; }

        public string ChooseFromListUID { get; set; }

        public string ChooseFromListAlias { get; set; }
    }

    public class SboMatrixColumnCollection
    {
        private readonly SboMatrix m_matrix;
        private readonly List<SboMatrixColumn> m_columns = new List<SboMatrixColumn>();

        internal SboMatrixColumnCollection(SboMatrix matrix)
        {
            m_matrix = matrix;
        }

        public int Count
        {
            get { return m_columns.Count; }
        }

        public SboMatrixColumn this[int index]
        {
            get { return m_columns[index]; }
        }

        internal SboMatrixColumn this[string uniqueId]
        {
            get { return m_columns.First(c => c.UniqueID == uniqueId); }
        }

        public T Add<T>(string uniqueId) where T : SboMatrixColumn
        {
            var column = (T)Activator.CreateInstance(typeof(T), true);
            column.UniqueID = uniqueId;
            m_columns.Add(column);
            return column;
        }

        internal IEnumerable<SboMatrixColumn> All
        {
            get { return m_columns; }
        }
    }

    /// <summary>
    /// Rows of cells under columns bound to a data table; LoadFromDataSource shows the table and
    /// FlushToDataSource writes the rows back to it.
    /// </summary>
    public class SboMatrix : SboControl
    {
        #region Private members

        private int m_selectedRow;

        #endregion

        public SboMatrix()
        {
            Columns = new SboMatrixColumnCollection(this);
            Rows = new List<Dictionary<string, string>>();
        }

        public SboMatrixSelectionMode SelectionMode { get; set; }

        public SboMatrixColumnCollection Columns { get; private set; }

        public int RowCount
        {
            get { return Rows.Count; }
        }

        public SboMatrixCell ActiveCell { get; internal set; }

        internal List<Dictionary<string, string>> Rows { get; private set; }

        public event EventHandler<SboMatrixEventArgs> Click;

        public event EventHandler<SboMatrixEventArgs> DoubleClick;

        public event EventHandler<SboMatrixEventArgs> ComboBoxSelect;

        public event EventHandler<SboMatrixEventArgs> LinkPressed;

        public event EventHandler<SboChooseFromListEventArgs> ChooseFromList;

        public event EventHandler<KeyDownEventArgs> KeyDown;

        #region Methods

        /// <summary>
        /// The cell; a combo box column gives a combo box cell.
        /// </summary>
        public SboMatrixCell GetCell(string columnUid, int row)
        {
            SboMatrixCell cell = Columns[columnUid] is SboMatrixComboBoxColumn ? (SboMatrixCell)new SboMatrixComboBoxCell() : new SboMatrixEditTextCell();
            cell.Matrix = this;
            cell.ColumnId = columnUid;
            cell.Row = row;
            return cell;
        }

        /// <summary>
        /// The selected row, counted from 1; 0 when none is.
        /// </summary>
        public int GetRealSelectedRow(SboForm form)
        {
            return m_selectedRow;
        }

        public void SelectRow(int row)
        {
            m_selectedRow = row;
        }

        public void AddRow()
        {
            Rows.Add(Columns.All.ToDictionary(c => c.UniqueID, c => ""));
        }

        public void DeleteRow(int row)
        {
            Rows.RemoveAt(row - 1);
            m_selectedRow = m_selectedRow == row ? 0 : m_selectedRow > row ? m_selectedRow - 1 : m_selectedRow;
        }

        /// <summary>
        /// Writes the rows into the bound data table, which then has as many rows as the matrix.
        /// </summary>
        public void FlushToDataSource()
        {
            DataTable table = BoundTable();
            if (table == null)
            {
                return;
            }
            while (table.Rows.Count > RowCount)
            {
                table.Rows.RemoveAt(table.Rows.Count - 1);
            }
            while (table.Rows.Count < RowCount)
            {
                table.Rows.Add(table.NewRow());
            }
            for (int i = 0; i < RowCount; i++)
            {
                foreach (SboMatrixColumn column in Columns.All.Where(c => c.DataColumn != null))
                {
                    SboDataTable.Write(table.Rows[i], table.Columns[column.DataColumn], Rows[i][column.UniqueID]);
                }
            }
        }

        /// <summary>
        /// Shows the rows of the bound data table.
        /// </summary>
        public void LoadFromDataSource()
        {
            DataTable table = BoundTable();
            if (table == null)
            {
                return;
            }
            Rows.Clear();
            ActiveCell = null;
            foreach (DataRow row in table.Rows)
            {
                Rows.Add(Columns.All.ToDictionary(c => c.UniqueID, c => c.DataColumn != null && table.Columns.Contains(c.DataColumn) ? Format(row[c.DataColumn]) : ""));
            }
        }

        #endregion

        #region User actions

        /// <summary>
        /// The user clicks a cell (row 0 is the title row): the row is selected unless the before
        /// event cancels the click, which returns false.
        /// </summary>
        public bool ClickCell(string columnUid, int row)
        {
            CheckUsable();
            var before = new SboMatrixEventArgs(true, columnUid, row);
            Raise(Click, before);
            if (before.Cancel)
            {
                return false;
            }
            if (row > 0)
            {
                SelectRow(row);
                ActiveCell = GetCell(columnUid, row);
                Form.LastMatrix = this;
            }
            Raise(Click, new SboMatrixEventArgs(false, columnUid, row));
            return true;
        }

        public void DoubleClickCell(string columnUid, int row)
        {
            CheckUsable();
            var before = new SboMatrixEventArgs(true, columnUid, row);
            Raise(DoubleClick, before);
            if (!before.Cancel)
            {
                Raise(DoubleClick, new SboMatrixEventArgs(false, columnUid, row));
            }
        }

        /// <summary>
        /// The user picks a value in a combo box cell of an editable column.
        /// </summary>
        public void ChooseCell(string columnUid, int row, string value)
        {
            var column = (SboMatrixComboBoxColumn)EditableColumn(columnUid);
            if (column.ValidValues.Find(value) == null)
            {
                throw new ArgumentException("Value not offered: " + value, "value");
            }
            if (!ClickCell(columnUid, row))
            {
                return;
            }
            var before = new SboMatrixEventArgs(true, columnUid, row);
            Raise(ComboBoxSelect, before);
            if (before.Cancel)
            {
                return;
            }
            Rows[row - 1][columnUid] = value;
            Raise(ComboBoxSelect, new SboMatrixEventArgs(false, columnUid, row));
            UserChanged(row);
        }

        /// <summary>
        /// The user opens the choose-from-list of a cell and picks the row with this key.
        /// </summary>
        public void PickFromListCell(string columnUid, int row, string key)
        {
            var column = (SboMatrixLinkedButtonColumn)EditableColumn(columnUid);
            if (!ClickCell(columnUid, row))
            {
                return;
            }
            if (ChooseFromList != null)
            {
                ChooseFromList(this, new SboChooseFromListEventArgs(true, columnUid, row, null, null, null));
            }
            SboChooseFromListEventArgs after = Form.ChooseFromLists.Get(column.ChooseFromListUID).Choose(column.ChooseFromListAlias, key, columnUid, row);
            if (ChooseFromList != null)
            {
                ChooseFromList(this, after);
            }
        }

        /// <summary>
        /// The user presses the link arrow in a cell.
        /// </summary>
        public void PressLink(string columnUid, int row)
        {
            var before = new SboMatrixEventArgs(true, columnUid, row);
            Raise(LinkPressed, before);
            if (!before.Cancel)
            {
                var column = Columns[columnUid] as SboMatrixLinkedButtonColumn;
                BusinessObjectTables.Open(Form, column == null ? 0 : column.LinkedBusinessObject, Rows[row - 1][columnUid]);
                Raise(LinkPressed, new SboMatrixEventArgs(false, columnUid, row));
            }
        }

        /// <summary>
        /// The user right-clicks a row: it is selected and the form's right-click event runs.
        /// </summary>
        public void RightClickRow(int row)
        {
            CheckUsable();
            SelectRow(row);
            Form.LastMatrix = this;
            Form.RaiseRightClick(row);
        }

        /// <summary>
        /// Only the before and after key events run. The cell's value and the active cell stay as
        /// they were, whereas in the client a key pressed in a cell can also type into it or move
        /// the focus.
        /// </summary>
        public void PressKey(string columnUid, int row, int key)
        {
            CheckUsable();
            if (KeyDown != null)
            {
                KeyDown(this, new KeyDownEventArgs(true, key, columnUid));
                KeyDown(this, new KeyDownEventArgs(false, key, columnUid));
            }
        }

        #endregion

        public override string ToString()
        {
            var visible = Columns.All.Where(c => c.Visible).ToList();
            var lines = new List<string> { base.ToString(), "    " + string.Join(" | ", visible.Select(c => c.Title ?? c.UniqueID)) };
            for (int i = 0; i < RowCount; i++)
            {
                lines.Add(string.Format("  {0}{1,2} {2}", i + 1 == m_selectedRow ? ">" : " ", i + 1, string.Join(" | ", visible.Select(c => CellText(c, Rows[i][c.UniqueID])))));
            }
            return string.Join(Environment.NewLine, lines);
        }

        #region Private methods

        private DataTable BoundTable()
        {
            SboMatrixColumn bound = Columns.All.FirstOrDefault(c => c.DataTableUid != null);
            return bound == null ? null : Form.DataTables.Get(bound.DataTableUid).Table;
        }

        private SboMatrixColumn EditableColumn(string columnUid)
        {
            CheckUsable();
            SboMatrixColumn column = Columns[columnUid];
            if (!column.Editable)
            {
                throw new InvalidOperationException("Column " + columnUid + " is not editable");
            }
            return column;
        }

        private void Raise(EventHandler<SboMatrixEventArgs> handler, SboMatrixEventArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private static string CellText(SboMatrixColumn column, string value)
        {
            var combo = column as SboMatrixComboBoxColumn;
            var valid = combo == null ? null : combo.ValidValues.Find(value);
            return valid == null ? value : valid.ToString();
        }

        internal static string Format(object value)
        {
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}

// Working replacement for the vendor framework's GUI layer: grids.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.SboGui.Controls.ComboBox;
using Fensanix.Foundation.SboGui.Controls.Matrix;
using Fensanix.Foundation.SboGui.Data;

namespace Fensanix.Foundation.SboGui.Controls.Grid
{
    public enum SboGridSelectionMode
    {
        SingleSelection,
        Multi
    }

    public class SboGridEventArgs : EventArgs
    {
        internal SboGridEventArgs(bool beforeAction)
        {
            BeforeAction = beforeAction;
        }

        public bool BeforeAction { get; private set; }
    }

    public class SboLinkPressedEventArgs : EventArgs
    {
        internal SboLinkPressedEventArgs(bool beforeAction, string columnId, int row)
        {
            BeforeAction = beforeAction;
            ColumnID = columnId;
            Row = row;
        }

        public bool BeforeAction { get; private set; }

        public string ColumnID { get; private set; }

        public int Row { get; private set; }
    }

    /// <summary>
    /// A column of a grid; its class follows the column's type.
    /// </summary>
    public class SboGridColumn
    {
        internal SboGridColumn()
        {
        }

        public string UniqueID
        {
            get { return State.UniqueID; }
        }

        public bool Editable
        {
            get { return State.Editable; }
            set { State.Editable = value; }
        }

        public bool Sortable
        {
            get { return State.Sortable; }
            set { State.Sortable = value; }
        }

        public SAPbouiCOM.GridColumn InternalSboColumnObject
        {
            get { return State; }
        }

        internal ColumnState State { get; set; }

        internal class ColumnState : SAPbouiCOM.GridColumn
        {
            public ColumnState(string uniqueId)
            {
                UniqueID = uniqueId;
                Editable = true;
                Type = SAPbouiCOM.BoGridColumnType.gct_EditText;
                ValidValues = new SboValidValueCollection();
            }

            public string UniqueID { get; private set; }

            public bool Editable { get; set; }

            public bool Sortable { get; set; }

            public SAPbouiCOM.BoGridColumnType Type { get; set; }

            public string LinkedObjectType { get; set; }

            public bool DisplayValidValueDescription { get; set; }

            public SboValidValueCollection ValidValues { get; private set; }
        }
    }

    public class SboGridEditTextColumn : SboGridColumn
    {
        /// <summary>
        /// The object type code a link in this column opens.
        /// </summary>
        public string LinkedObjectType
        {
            get { return State.LinkedObjectType; }
            set { State.LinkedObjectType = value; }
        }
    }

    public class SboGridComboBoxColumn : SboGridColumn
    {
        public bool DisplayValidValueDescription
        {
            get { return State.DisplayValidValueDescription; }
            set { State.DisplayValidValueDescription = value; }
        }

        public SboValidValueCollection ValidValues
        {
            get { return State.ValidValues; }
        }
    }

    /// <summary>
    /// The columns of the data table the grid shows, each keeping its settings by name.
    /// </summary>
    public class SboGridColumnCollection
    {
        private readonly Dictionary<string, SboGridColumn.ColumnState> m_states = new Dictionary<string, SboGridColumn.ColumnState>();

        internal SboDataTable DataTable { get; set; }

        public int Count
        {
            get { return States.Count; }
        }

        public SboGridColumn this[int index]
        {
            get
            {
                SboGridColumn.ColumnState state = States[index];
                SboGridColumn column = state.Type == SAPbouiCOM.BoGridColumnType.gct_ComboBox ? (SboGridColumn)new SboGridComboBoxColumn() : new SboGridEditTextColumn();
                column.State = state;
                return column;
            }
        }

        public T GetColumn<T>(string uniqueId)
        {
            return (T)(object)this[States.FindIndex(c => c.UniqueID == uniqueId)];
        }

        internal string Text(int index, object value)
        {
            string text = SboMatrix.Format(value);
            var valid = States[index].ValidValues.Find(text);
            return valid == null ? text : valid.ToString();
        }

        private List<SboGridColumn.ColumnState> States
        {
            get
            {
                var states = new List<SboGridColumn.ColumnState>();
                foreach (DataColumn column in DataTable == null ? Enumerable.Empty<DataColumn>() : DataTable.Table.Columns.Cast<DataColumn>())
                {
                    SboGridColumn.ColumnState state;
                    if (!m_states.TryGetValue(column.ColumnName, out state))
                    {
                        state = m_states[column.ColumnName] = new SboGridColumn.ColumnState(column.ColumnName);
                    }
                    states.Add(state);
                }
                return states;
            }
        }
    }

    /// <summary>
    /// Rows of a data table shown as they are; rows are counted from 0.
    /// </summary>
    public class SboGrid : SboControl
    {
        #region Private members

        private readonly GridObject m_gridObject = new GridObject();
        private int[] m_selectedRows = new int[0];

        #endregion

        public SboGrid()
        {
            Columns = new SboGridColumnCollection();
        }

        public SboGridSelectionMode SelectionMode { get; set; }

        public SboGridColumnCollection Columns { get; private set; }

        public int RowCount
        {
            get { return Columns.DataTable == null ? 0 : Columns.DataTable.Rows.Count; }
        }

        public SAPbouiCOM.Grid InternalSboGridObject
        {
            get { return m_gridObject; }
        }

        public event EventHandler<SboGridEventArgs> Click;

        public event EventHandler<SboLinkPressedEventArgs> LinkPressed;

        /// <summary>
        /// Shows the data table as it is now and after each query it runs, without a selection.
        /// </summary>
        public void DataTable(SboDataTable dataTable)
        {
            Columns.DataTable = dataTable;
            m_selectedRows = new int[0];
            m_gridObject.Bold.Clear();
        }

        public int[] GetSelectedRows()
        {
            return m_selectedRows;
        }

        public int? GetFirstSelectedRow()
        {
            return m_selectedRows.Length == 0 ? (int?)null : m_selectedRows[0];
        }

        /// <summary>
        /// The data table row shown in the grid row.
        /// </summary>
        public int GetDataTableRowIndex(int gridRow)
        {
            // This stub returns the grid row unchanged and never sorts or groups rows; in SAP's UI
            // API, Grid.GetDataTableRowIndex maps a grid row to its data table row, and the two
            // differ once the grid is sorted or grouped.
            return gridRow;
        }

        /// <summary>
        /// The user selects the rows (one at most with single selection) by clicking them.
        /// </summary>
        public void SelectRows(int[] rows)
        {
            if (Click != null)
            {
                Click(this, new SboGridEventArgs(true));
            }
            m_selectedRows = rows.Where(r => r >= 0 && r < RowCount).Distinct().OrderBy(r => r).Take(SelectionMode == SboGridSelectionMode.SingleSelection ? 1 : int.MaxValue).ToArray();
            if (Click != null)
            {
                Click(this, new SboGridEventArgs(false));
            }
        }

        /// <summary>
        /// The user presses the link arrow in a cell.
        /// </summary>
        public void PressLink(string columnUid, int row)
        {
            if (LinkPressed != null)
            {
                LinkPressed(this, new SboLinkPressedEventArgs(true, columnUid, row));
            }
            SboBusinessObjectType objectType;
            Enum.TryParse(Columns.GetColumn<SboGridEditTextColumn>(columnUid).LinkedObjectType, out objectType);
            BusinessObjectTables.Open(Form, objectType, SboMatrix.Format(Columns.DataTable.GetValue(columnUid, row)));
            if (LinkPressed != null)
            {
                LinkPressed(this, new SboLinkPressedEventArgs(false, columnUid, row));
            }
        }

        public override string ToString()
        {
            var lines = new List<string> { base.ToString() };
            if (Columns.DataTable != null)
            {
                lines.Add("    " + string.Join(" | ", Enumerable.Range(0, Columns.Count).Select(i => Columns[i].UniqueID)));
                for (int row = 0; row < RowCount; row++)
                {
                    lines.Add(string.Format("  {0}{1,2} {2}", m_selectedRows.Contains(row) ? ">" : " ", row, string.Join(" | ", Enumerable.Range(0, Columns.Count).Select(i =>
                        (m_gridObject.Bold.Contains(Tuple.Create(row + 1, i + 1)) ? "*" : "") + Columns.Text(i, ((SAPbouiCOM.DataTable)Columns.DataTable).GetValue(i, row))))));
                }
            }
            return string.Join(Environment.NewLine, lines);
        }

        #region Inner classes

        /// <summary>
        /// The grid of the client: cells shown bold, counted from 1.
        /// </summary>
        private class GridObject : SAPbouiCOM.Grid, SAPbouiCOM.CommonSetting
        {
            public GridObject()
            {
                Bold = new HashSet<Tuple<int, int>>();
            }

            public HashSet<Tuple<int, int>> Bold { get; private set; }

            public SAPbouiCOM.CommonSetting CommonSetting
            {
                get { return this; }
            }

            /// <summary>
            /// Only the bold mark is kept here. Any other style, italic included, just removes the
            /// cell's bold, whereas SAP's CommonSetting.SetCellFontStyle applies the style it is
            /// given.
            /// </summary>
            public void SetCellFontStyle(int Row, int Col, SAPbouiCOM.BoFontStyle pVal)
            {
                if (pVal == SAPbouiCOM.BoFontStyle.fs_Bold)
                {
                    Bold.Add(Tuple.Create(Row, Col));
                }
                else
                {
                    Bold.Remove(Tuple.Create(Row, Col));
                }
            }
        }

        #endregion
    }
}

/*
 * Builds three read-only forms around pick list proposals: one proposal with its header and lines,
 * a summary of the proposals just generated, and the sales documents or lines a generation could
 * not fully propose. Each Initialize calls the base first, sets the title, then adds controls
 * through ProposalFormData. Query opens an internal connection for each call and returns a fully
 * loaded DataTable. AddGrid copies that table into a form data table bound to a disabled grid.
 * ProposalEntry, ProposalEntries, SalesHeaders and SalesLines are read in Initialize, so they must
 * be set before it runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.SboGui;
using Fensanix.Foundation.SboGui.Controls;
using Fensanix.Foundation.SboGui.Controls.Grid;
using Fensanix.Foundation.SboGui.Data;
using Fensanix.Sbo.Logex.Data.Providers;

namespace Fensanix.Sbo.Logex.AddOn.Forms
{
    /// <summary>
    /// One pick list proposal: its warehouse, loading dock and date, and its lines.
    /// </summary>
    public class TordeniaPickListProposalForm : SboForm
    {
        /// <summary>
        /// The inner join repeats the header's warehouse, dock and date on every line row, so a
        /// proposal without lines returns no rows at all.
        /// </summary>
        private const string QUERY = @"SELECT ""TORDENIA_PLPL"".""LineNum"", ""TORDENIA_PLPL"".""BaseType"", ""TORDENIA_PLPL"".""BaseEntry"", ""TORDENIA_PLPL"".""BaseLine"",
       ""TORDENIA_PLPL"".""ItemCode"", ""TORDENIA_PLPL"".""Quantity"", ""TORDENIA_PLPH"".""WhsCode"", ""TORDENIA_PLPH"".""DockCode"", ""TORDENIA_PLPH"".""DocDate""
  FROM ""TORDENIA_PLPH"" JOIN ""TORDENIA_PLPL"" ON ""TORDENIA_PLPL"".""DocEntry"" = ""TORDENIA_PLPH"".""DocEntry""
 WHERE ""TORDENIA_PLPH"".""DocEntry"" = @p0 ORDER BY ""TORDENIA_PLPL"".""LineNum""";

        public TordeniaPickListProposalForm(SboAddOn parent, string formUID, SboForm parentForm)
            : base(parent, formUID, parentForm)
        {
        }

        public int ProposalEntry { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            // Invariant culture keeps the number free of group separators, e.g. entry 1234 gives
            // "Pick list proposal 1234".
            Title = "Pick list proposal " + ProposalEntry.ToString(CultureInfo.InvariantCulture);
            DataTable lines = ProposalFormData.Query(QUERY, ProposalEntry);
            // With no rows there is no header to read, so the label is left out and only an empty
            // grid is shown.
            if (lines.Rows.Count > 0)
            {
                // Any row would serve as header, since the joined header columns hold the same
                // values in every row.
                DataRow header = lines.Rows[0];
                ProposalFormData.AddText(this, "LBL_HDR", string.Format(CultureInfo.InvariantCulture, "Warehouse {0}, loading dock {1}, {2:yyyy-MM-dd}", header["WhsCode"], header["DockCode"], header["DocDate"]));
            }
            // ToTable with distinct false keeps every line and drops the repeated header columns
            // from the grid.
            ProposalFormData.AddGrid(this, "GRID_LINES", lines.DefaultView.ToTable(false, "LineNum", "BaseType", "BaseEntry", "BaseLine", "ItemCode", "Quantity"));
        }
    }

    /// <summary>
    /// The pick list proposals just made, one row each.
    /// </summary>
    public class TordeniaGeneratedPickListProposalForm : SboForm
    {
        private const string QUERY = @"SELECT ""TORDENIA_PLPH"".""DocEntry"", ""TORDENIA_PLPH"".""WhsCode"", ""TORDENIA_PLPH"".""DockCode"", COUNT(*) AS ""Lines"", SUM(""TORDENIA_PLPL"".""Quantity"") AS ""Quantity""
  FROM ""TORDENIA_PLPH"" JOIN ""TORDENIA_PLPL"" ON ""TORDENIA_PLPL"".""DocEntry"" = ""TORDENIA_PLPH"".""DocEntry""
 WHERE ""TORDENIA_PLPH"".""DocEntry"" = ANY(@p0)
 GROUP BY ""TORDENIA_PLPH"".""DocEntry"", ""TORDENIA_PLPH"".""WhsCode"", ""TORDENIA_PLPH"".""DockCode"" ORDER BY ""TORDENIA_PLPH"".""DocEntry""";

        public TordeniaGeneratedPickListProposalForm(SboAddOn parent, string formUID, SboForm parentForm)
            : base(parent, formUID, parentForm)
        {
        }

        public Collection<int> ProposalEntries { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            Title = "Generated pick list proposals";
            // ProposalEntries must not be null, since ToArray is called on it; an empty collection
            // gives an empty grid.
            ProposalFormData.AddGrid(this, "GRID_PROP", ProposalFormData.Query(QUERY, ProposalEntries.ToArray()));
        }
    }

    /// <summary>
    /// Sales documents of a generation that have no pick list proposal, and lines that are only
    /// partly proposed.
    /// </summary>
    public class TordeniaSalesNoProposalsMadeForm : SboForm
    {
        public TordeniaSalesNoProposalsMadeForm(SboAddOn parent, string formUID, SboForm parentForm)
            : base(parent, formUID, parentForm)
        {
        }

        public DataTable SalesHeaders { get; set; }

        public DataTable SalesLines { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            Title = "Sales documents without complete proposals";
            // Each table is optional; a null one leaves out both its label and its grid.
            if (SalesHeaders != null)
            {
                ProposalFormData.AddText(this, "LBL_HEAD", "Documents without a proposal");
                ProposalFormData.AddGrid(this, "GRID_HEAD", SalesHeaders);
            }
            if (SalesLines != null)
            {
                ProposalFormData.AddText(this, "LBL_LINE", "Lines partly proposed");
                ProposalFormData.AddGrid(this, "GRID_LINE", SalesLines);
            }
        }
    }

    /// <summary>
    /// Reading and showing the rows of the proposal forms.
    /// </summary>
    internal static class ProposalFormData
    {
        /// <summary>
        /// The rows of the query, whose values are given as the parameters @p0, @p1, ...
        /// </summary>
        internal static DataTable Query(string query, params object[] values)
        {
            // The command provider loads every row into the table before this connection is
            // disposed, so the returned table stays usable.
            using (TordeniaDbConnection conn = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.Internal))
            {
                return new TordeniaCommandProviderInternal(conn).Query(query, values);
            }
        }

        internal static void AddText(SboForm form, string uniqueId, string text)
        {
            var label = form.Controls.Add<SboStaticText>(uniqueId);
            label.Caption = text;
        }

        /// <summary>
        /// Adds a read-only grid showing the rows: numbers as numbers, other values as text.
        /// </summary>
        internal static void AddGrid(SboForm form, string uniqueId, DataTable rows)
        {
            // The data table id derives from uniqueId, e.g. "GRID_LINES" uses "DT_GRID_LINES", so
            // each grid on a form needs its own uniqueId.
            SboDataTable table = form.DataTables.Add("DT_" + uniqueId);
            foreach (DataColumn column in rows.Columns)
            {
                // Every type other than string and DateTime, such as int or decimal, becomes a
                // Double column; DateTime becomes a string column filled by the conversion below.
                bool number = column.DataType != typeof(string) && column.DataType != typeof(DateTime);
                table.Columns.Add(column.ColumnName, number ? SboDataTableColumnType.Double : SboDataTableColumnType.BSFormattedString);
            }
            // All rows are created in one call, then filled cell by cell by column and row index.
            table.Rows.Add(rows.Rows.Count);
            for (int row = 0; row < rows.Rows.Count; row++)
            {
                for (int column = 0; column < rows.Columns.Count; column++)
                {
                    object value = rows.Rows[row][column];
                    // Dates are written as yyyy-MM-dd text to fit their string column; other
                    // values go in unchanged.
                    table.SetValue(column, row, value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : value);
                }
            }
            SboGrid grid = form.Controls.Add<SboGrid>(uniqueId);
            // Disabled so the user cannot edit the shown rows.
            grid.Enabled = false;
            grid.DataTable(table);
        }
    }
}

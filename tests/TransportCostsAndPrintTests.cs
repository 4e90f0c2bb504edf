/*
 * Drives the transport order form through a scripted client session, with a cost service process
 * started from bin on the port of the TransportCostServiceUrl setting. The constructor seeds
 * carrier, customer and delivery rows and saves a transport order on that delivery through its
 * provider. It then starts the service and opens that order in the form, so every test begins on
 * the saved order. The tests pick a carrier from the cost grid and check what is stored. They also
 * check the warnings, that nothing changes when the service is stopped or answers 503, and
 * printing through a report type.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.SboGui;
using Fensanix.Foundation.SboGui.Controls.ComboBox;
using Fensanix.Foundation.SboGui.Controls.Grid;
using Fensanix.Sbo.Logex.AddOn.Forms;
using Fensanix.Sbo.Logex.Data.DataObjects;
using Fensanix.Sbo.Logex.EvdeDex.BusinessObjects;
using Fensanix.Sbo.Logex.EvdeDex.Providers;
using Xunit;

namespace Fensanix.Sbo.Logex.Tests
{
    /// <summary>
    /// The transport order's buttons that open other forms: the carriers' costs, asked from the
    /// cost service stand-in started on the port of the setting in the tests' App.config, and
    /// printing; on rows of their own (9201 and up, transporter T9201).
    /// </summary>
    public class TransportCostsAndPrintTests : IDisposable
    {
        private readonly TordeniaDbConnection m_connection = CompanyDb.Open();
        private readonly ClientSession m_session = new ClientSession();
        /// <summary>
        /// The cost service process. Dispose kills it, and a test may call Dispose early to go on
        /// without the service.
        /// </summary>
        private readonly Process m_service;
        /// <summary>
        /// DocEntry of the order saved in the constructor, which is entered into the form.
        /// </summary>
        private readonly int m_docEntry;

        public TransportCostsAndPrintTests()
        {
            // Clears rows of earlier runs, lines before headers, including orders whose
            // transporter carries the DSV code that the carrier test stores. T9201 is the starting
            // transporter and T9202 the card whose U_TORDENIA_RB_TRCD matches a carrier in the
            // cost grid. T9203 is the customer whose ship-to the delivery uses.
            CompanyDb.Exec(m_connection, @"
                DELETE FROM ""TORDENIA_TOLI_RB"" WHERE ""DocEntry"" IN (SELECT ""DocEntry"" FROM ""TORDENIA_TOHE_RB"" WHERE ""TransporterCardCode"" LIKE 'T92%');
                DELETE FROM ""TORDENIA_TOHE_RB"" WHERE ""TransporterCardCode"" LIKE 'T92%' OR ""TransporterCardCode"" IN (SELECT ""CardCode"" FROM ""OCRD"" WHERE ""U_TORDENIA_RB_TRCD"" = 'DSV');
                DELETE FROM ""DLN1"" WHERE ""DocEntry"" = 9201; DELETE FROM ""ODLN"" WHERE ""DocEntry"" = 9201; DELETE FROM ""CRD1"" WHERE ""CardCode"" LIKE 'T92%'; DELETE FROM ""OCRD"" WHERE ""CardCode"" LIKE 'T92%';
                INSERT INTO ""OCRD"" (""CardCode"", ""CardName"", ""CardType"", ""U_TORDENIA_RB_TRCD"") VALUES ('T9201', 'Test carrier', 'S', 'T92'), ('T9202', 'Test DSV', 'S', 'DSV'), ('T9203', 'Test customer', 'C', NULL);
                INSERT INTO ""CRD1"" VALUES ('T9203', 'Dock', 'S', 'Teststraat 1', '1111 TT', 'Testdorp', 'NL');
                INSERT INTO ""ODLN"" VALUES (9201, 9201, '2026-12-10', 'O', '15', 'T9203', 'Test customer', 'Dock', 'Delivery address');
                INSERT INTO ""DLN1"" VALUES (9201, 0, 'A1000', 1, NULL);");
            // The order starts with transporter T9201, weight 100, volume 2, loading length 0.5
            // and one line on delivery 9201. AddBO returns its DocEntry as text.
            var provider = new TordeniaTransportOrderRBProvider(m_connection);
            TordeniaTransportOrderRB order = provider.GetNewBO();
            order.TransporterCardCode = "T9201";
            order.ShipToAddress = "";
            order.TotalWeight = 100;
            order.TotalVolume = 2;
            order.LoadingLength = 0.5;
            TordeniaTransportOrderLineRB line = provider.GetNewAddedLine(order);
            line.BaseType = "15";
            line.BaseEntry = 9201;
            m_docEntry = int.Parse(provider.AddBO(order));

            // Only the port of the configured URL is handed to the service, so it listens where
            // the form will send its requests.
            string port = new Uri(ConfigurationManager.AppSettings["TransportCostServiceUrl"]).Port.ToString();
            m_service = Process.Start(new ProcessStartInfo("mono", Path.Combine(CompanyDb.Root, "bin", "TransportCostService.exe") + " " + port) { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the service prints its first line, so the form is not opened before the
            // process has produced output.
            m_service.StandardOutput.ReadLine();
            // Opens menu RB_00001, enters the saved DocEntry in PMXC_016 and clicks item 1,
            // leaving that order in the form.
            m_session.Run("menu RB_00001", "set PMXC_016 " + m_docEntry, "click 1");
        }

        public void Dispose()
        {
            // HasExited lets Dispose run twice: after a test has called it, xUnit calls it again
            // and the second call skips Kill.
            if (!m_service.HasExited)
            {
                m_service.Kill();
                m_service.WaitForExit();
            }
        }

        [Fact]
        public void ChosenCarrierBecomesTheTransporterWithItsCostAndTheOrderIsNotPicked()
        {
            SboGrid grid = OpenCostForm();
            // Rows are in name order. Column 0 holds the carrier name and column 1 its estimated
            // cost.
            Assert.Equal(new[] { "DHL - DHL Freight", "DSV - DSV Road", "TNT - TNT Express" }, Cells(grid, 0));
            string[] costs = Cells(grid, 1);
            // Selects row 1 of grid 4, the carrier whose code DSV matches card T9202, and confirms
            // with item 2. The order form comes back in update mode with PMXC_003 set to N.
            m_session.Run("rows 4 1", "click 2");
            Assert.Equal(SboFormMode.fm_UPDATE_MODE, m_session.Client.AddOn.ActiveForm.FormMode);
            Assert.Equal("N", ((SboComboBox)m_session.Client.AddOn.ActiveForm.Controls.Find("PMXC_003")).SelectedValue);
            m_session.Run("click 1");
            var stored = CompanyDb.Query(m_connection, "SELECT \"EstimatedCost\", \"TransportStatus\", \"U_TORDENIA_RB_TRCD\" FROM \"TORDENIA_TOHE_RB\" JOIN \"OCRD\" ON \"CardCode\" = \"TransporterCardCode\" WHERE \"DocEntry\" = " + m_docEntry).Rows[0];
            // The cost read from the grid as invariant text must equal the stored decimal
            // converted to double, with status N and the card's code DSV.
            Assert.Equal(new object[] { double.Parse(costs[1], System.Globalization.CultureInfo.InvariantCulture), "N", "DSV" }, new object[] { (double)(decimal)stored[0], stored[1], stored[2] });
        }

        [Fact]
        public void SelectingNothingWarnsAndAnUnknownCarrierOrCancelChangesNothing()
        {
            OpenCostForm();
            // Confirming with no row selected warns and keeps the selection form open.
            Assert.Contains("Select a transporter first.", m_session.Run("click 2"));
            Assert.Equal("Transporter selection form", m_session.Client.AddOn.ActiveForm.Title);
            // No card carries the code of the row 2 carrier, so the confirm warns. PMXC_001 and
            // PMXC_008 keep T9201 and 0.
            Assert.Contains("Transporter not found.", m_session.Run("rows 4 2", "click 2"));
            Assert.Equal(new[] { "T9201", "0" }, Values("PMXC_001", "PMXC_008"));

            OpenCostForm();
            // Item 1 leaves the selection form without choosing, so the order is unchanged and
            // stays in OK mode.
            m_session.Run("click 1");
            Assert.Equal(new[] { "T9201", "0" }, Values("PMXC_001", "PMXC_008"));
            Assert.Equal(SboFormMode.fm_OK_MODE, m_session.Client.AddOn.ActiveForm.FormMode);

            // Stops the service, so after the one-second wait the cost grid must still be empty.
            Dispose();
            m_session.Run("click BTN_CALC");
            Thread.Sleep(1000);
            Assert.Equal(0, ((SboGrid)m_session.Client.AddOn.ActiveForm.Controls.Find("4")).RowCount);

            // A listener on the service's host and port answers one request with 503, and the grid
            // must stay empty for that error too.
            var listener = new HttpListener();
            listener.Prefixes.Add(new Uri(ConfigurationManager.AppSettings["TransportCostServiceUrl"]).GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            listener.BeginGetContext(r => { HttpListenerResponse response = listener.EndGetContext(r).Response; response.StatusCode = 503; response.Close(); }, null);
            // Leaves the empty cost form and opens it again, so the new request goes to the
            // listener.
            m_session.Run("click 1", "click BTN_CALC");
            Thread.Sleep(1000);
            listener.Stop();
            Assert.Equal(0, ((SboGrid)m_session.Client.AddOn.ActiveForm.Controls.Find("4")).RowCount);
        }

        [Fact]
        public void PrintingPrintsTheReportTypeWithTheDocEntryAndAnUnknownTypeNothing()
        {
            // Gives the report type a layout so that printing reaches the renderer.
            CompanyDb.Exec(m_connection, "UPDATE \"TORDENIA_RPTY\" SET \"DefaultLayout\" = 'TransportOrderRB.rpt' WHERE \"Code\" = 'RB-TOREP'");
            string output = m_session.Run("click BTN_PRNT");
            Assert.Contains("Report renderer: prints 'RB - Transport order' with layout TransportOrderRB.rpt, docEntry = " + m_docEntry, output);

            // A report type code with no row: the added form reports it and never calls the
            // renderer. Run with no commands only collects the output this form produces.
            var unknown = new TordeniaSelectReportForm(m_session.Client.AddOn, null) { ReportType = SelectReportType.fromPreConfig, ReportTypeCode = "RB-NONE", ReportParameters = new System.Collections.ObjectModel.Collection<ReportParameter>() };
            m_session.Client.AddOn.AddUserForm(unknown);
            output = m_session.Run();
            Assert.Contains("Report type not found: RB-NONE", output);
            Assert.DoesNotContain("Report renderer", output);
        }

        /// <summary>
        /// Polls up to 100 × 100 ms, ten seconds, until the grid has rows, since costs may arrive
        /// after the click. The grid is returned even if it is still empty.
        /// </summary>
        private SboGrid OpenCostForm()
        {
            m_session.Run("click BTN_CALC");
            var grid = (SboGrid)m_session.Client.AddOn.ActiveForm.Controls.Find("4");
            for (int i = 0; i < 100 && grid.RowCount == 0; i++)
            {
                Thread.Sleep(100);
            }
            return grid;
        }

        private string[] Cells(SboGrid grid, int column)
        {
            // Reads data table 3 by column name for as many rows as grid 4 shows. Values come out
            // as invariant text, so costs parse back with the invariant culture.
            return Enumerable.Range(0, grid.RowCount).Select(row => System.Convert.ToString(m_session.Client.AddOn.ActiveForm.DataTables.Get("3").GetValue(column == 0 ? "Transporter name" : "Estimated cost", row), System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        }

        private string[] Values(params string[] uniqueIds)
        {
            // Returns the values of the named edit fields on the active form.
            return uniqueIds.Select(id => ((Fensanix.Foundation.SboGui.Controls.SboEditText)m_session.Client.AddOn.ActiveForm.Controls.Find(id)).Value).ToArray();
        }
    }
}

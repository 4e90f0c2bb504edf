/*
 * Tests the open sales orders form through typed client commands, checking its grid and the
 * proposal tables. The constructor adds warehouses and a dock with ON CONFLICT DO NOTHING, so
 * repeated runs reuse them. It also deletes its own earlier documents and proposals, turns order
 * grouping off and opens the form. Every test therefore starts on that form with WH01 chosen.
 */
using System.Linq;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.SboGui.Controls;
using Fensanix.Foundation.SboGui.Controls.ComboBox;
using Fensanix.Foundation.SboGui.Controls.Grid;
using Xunit;

namespace Fensanix.Sbo.Logex.Tests
{
    /// <summary>
    /// The open sales orders form, opened from the add-on's menu in the client, on warehouses
    /// WH9101 (dock D9101) and WH9102 (no dock) and sales documents 9101 and up of its own.
    /// </summary>
    public class OpenSalesOrderFormTests
    {
        private readonly TordeniaDbConnection m_connection = CompanyDb.Open();
        private readonly ClientSession m_session = new ClientSession();

        public OpenSalesOrderFormTests()
        {
            CompanyDb.Exec(m_connection, @"
                INSERT INTO ""OWHS"" (""WhsCode"", ""WhsName"") VALUES ('9101', 'Test warehouse'), ('9102', 'Test warehouse 2') ON CONFLICT DO NOTHING;
                INSERT INTO ""TORDENIA_OSWH"" VALUES ('WH9101', 'Test', '9101', 'N'), ('WH9102', 'Test 2', '9102', 'N') ON CONFLICT DO NOTHING;
                INSERT INTO ""TORDENIA_OSDK"" VALUES ('D9101', 'Test dock', 'WH9101') ON CONFLICT DO NOTHING;
                DELETE FROM ""TORDENIA_PLPL"" WHERE ""DocEntry"" IN (SELECT ""DocEntry"" FROM ""TORDENIA_PLPH"" WHERE ""WhsCode"" LIKE 'WH91%'); DELETE FROM ""TORDENIA_PLPH"" WHERE ""WhsCode"" LIKE 'WH91%';
                DELETE FROM ""RDR1"" WHERE ""DocEntry"" >= 9101; DELETE FROM ""ORDR"" WHERE ""DocEntry"" >= 9101; DELETE FROM ""INV1"" WHERE ""DocEntry"" >= 9101; DELETE FROM ""OINV"" WHERE ""DocEntry"" >= 9101;
                UPDATE ""TORDENIA_SETT"" SET ""Value"" = 'N' WHERE ""Code"" = 'GroupOrders';
                INSERT INTO ""ORDR"" VALUES (9101, 9101, CURRENT_DATE, CURRENT_DATE, 'O', '17', 'C10000', 'Jansen'), (9102, 9102, CURRENT_DATE, CURRENT_DATE + 2, 'O', '17', 'C10000', 'Jansen');
                INSERT INTO ""RDR1"" VALUES (9101, 0, '17', 'A1000', '9101', 3, 3, 'O'), (9102, 0, '17', 'A1000', '9101', 2, 2, 'O'), (9102, 1, '17', 'A2000', '9102', 1, 1, 'O');
                INSERT INTO ""OINV"" VALUES (9101, 9101, CURRENT_DATE, CURRENT_DATE + 1, 'O', '13', 'C10000', 'Jansen');
                INSERT INTO ""INV1"" VALUES (9101, 0, '13', 'A2000', '9101', 4, 4, 'O');");
            m_session.Run("menu RB_00002");
        }

        [Fact]
        public void FormListsTheOpenDocumentsAndDocksOfTheChosenWarehouse()
        {
            Assert.Contains("CMB_WH        ComboBox    = WH01 ", m_session.Run("show"));
            m_session.Run("select CMB_WH WH9101");
            // After WH9101 is chosen, the dock combo offers an empty entry and D9101. The grid
            // lists both documents numbered 9101, told apart by object type 17 or 13.
            Assert.Contains("CMB_DK        ComboBox    =   { , D9101}", m_session.Run("show"));
            Assert.Equal(new[] { "*9101:17", "9101:13", "9102:17" }, Rows());
            Assert.Contains("No loading dock found.", m_session.Run("select CMB_WH WH9102"));
            Assert.Contains("{ , D9101}", m_session.Run("show"));
            Assert.Equal(new[] { "9102:17" }, Rows());

            m_session.Run("select CMB_WH WH9101");
            // The generate button follows the row selection: it is disabled with no row selected
            // and enabled with one.
            Assert.False(Item("BTN_GEN_PL").Enabled);
            m_session.Run("rows GRID_SO 1");
            Assert.True(Item("BTN_GEN_PL").Enabled);
            // Rows 0 and 1 share DocEntry 9101, so the link must choose the object by the row's
            // type.
            Assert.Contains("Opens A/R invoice 9101", m_session.Run("cell-link GRID_SO 1 DocEntry"));
            Assert.Contains("Opens Sales order 9101", m_session.Run("cell-link GRID_SO 0 DocEntry"));
            m_session.Run("rows GRID_SO");
            Assert.False(Item("BTN_GEN_PL").Enabled);
        }

        [Fact]
        public void GeneratingMakesProposalsOpensThemAndReportsWhatIsLeft()
        {
            m_session.Run("select CMB_WH WH9101", "select CMB_DK", "rows GRID_SO 0");
            Assert.Contains("Form opened: TordeniaPickListProposalForm", m_session.Run("click BTN_GEN_PL"));
            Assert.Equal("WH9101:D9101 0=17-9101-0:3", Proposals());

            // The opened proposal form becomes the active one. Item reads controls from the active
            // form, so the open orders form is activated again first.
            m_session.Run("activate " + m_session.Client.AddOn.Forms.First(f => f.FormType == "RB_00002").UniqueID, "rows GRID_SO 1,2");
            string output = m_session.Run("click BTN_GEN_PL");
            Assert.Contains("Form opened: TordeniaGeneratedPickListProposalForm", output);
            Assert.Contains("Form opened: TordeniaSalesNoProposalsMadeForm", output);
            Assert.Contains(" 9102 | 17 | 9102 | C10000 | Jansen | 1 | A2000 | 9102 | 1 | 0", m_session.Run("show"));
            Assert.Equal("WH9101:D9101 0=17-9101-0:3 / WH9101:D9101 0=13-9101-0:4 / WH9101:D9101 0=17-9102-0:2", Proposals());

            m_session.Run("activate " + m_session.Client.AddOn.Forms.First(f => f.FormType == "RB_00002").UniqueID, "rows GRID_SO 0");
            // Order 9101 is already fully proposed. The OK answer is queued before the click, so
            // the message box finds it.
            Assert.Contains("Message box: Nothing is left to propose for: Sales order - 9101 [OK]", m_session.Answer("OK").Run("click BTN_GEN_PL"));
        }

        private SboControl Item(string uniqueId)
        {
            return m_session.Client.AddOn.ActiveForm.Controls.Find(uniqueId);
        }

        private string[] Rows()
        {
            // Skips the grid's two header lines. Each row becomes the second word of column 0 and
            // the first word of column 1, for example "9101:13", with a leading * when column 5
            // contains one.
            return ((SboGrid)Item("GRID_SO")).ToString().Split('\n').Skip(2).Select(l => l.Split('|')).Select(c => (c[5].Contains("*") ? "*" : "") + c[0].Trim().Split(' ')[1] + ":" + c[1].Trim().Split(' ')[0]).ToArray();
        }

        private string Proposals()
        {
            // Gives one text per proposal header in DocEntry order: "Whs:Dock", then its lines as
            // LineNum=BaseType-BaseEntry-BaseLine:Quantity, with trim_scale dropping trailing
            // zeros. Headers are joined by " / ".
            return (string)CompanyDb.Scalar(m_connection, @"SELECT string_agg(h, ' / ' ORDER BY e) FROM (SELECT h.""DocEntry"" AS e, h.""WhsCode"" || ':' || h.""DockCode"" || ' ' ||
                string_agg(l.""LineNum"" || '=' || l.""BaseType"" || '-' || l.""BaseEntry"" || '-' || l.""BaseLine"" || ':' || trim_scale(l.""Quantity""), ', ' ORDER BY l.""LineNum"") AS h
                FROM ""TORDENIA_PLPH"" h JOIN ""TORDENIA_PLPL"" l ON l.""DocEntry"" = h.""DocEntry"" WHERE h.""WhsCode"" LIKE 'WH91%' GROUP BY h.""DocEntry"") p");
        }
    }
}

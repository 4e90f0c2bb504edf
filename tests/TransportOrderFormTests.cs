/*
 * Drives the transport order form through a scripted client session against a seeded company
 * database, then checks both the form's state and the stored rows. The constructor deletes and
 * re-inserts a fixed set of partners, logistic unit rows and documents numbered from 9101 before
 * every test, because xUnit builds a new instance per test. Tests type commands into the session
 * and read control values through the two helpers at the end. Orders that need to exist beforehand
 * are written with the business-object provider in AddOrder rather than through the form.
 */
using System.Linq;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.SboGui;
using Fensanix.Foundation.SboGui.Controls;
using Fensanix.Sbo.Logex.EvdeDex.BusinessObjects;
using Fensanix.Sbo.Logex.EvdeDex.Providers;
using Xunit;

namespace Fensanix.Sbo.Logex.Tests
{
    /// <summary>
    /// The transport order form, opened from the add-on's menu in the client, on documents of its
    /// own (DocEntry 9101 and up, transporter T9101).
    /// </summary>
    public class TransportOrderFormTests
    {
        /// <summary>
        /// Created per test instance, so every test gets its own connection and client session.
        /// </summary>
        private readonly TordeniaDbConnection m_connection = CompanyDb.Open();
        private readonly ClientSession m_session = new ClientSession();

        public TransportOrderFormTests()
        {
            // Line rows are deleted before their headers, and address rows before their partners,
            // so no child row is left pointing at a missing parent. Orders with a null transporter
            // are swept as well as those for T91 codes. In the seeded data, T9102 is a carrier
            // with no carrier code and T9103 is a customer with a 'Dock' address in country XT.
            // Each document line points at one logistic unit row, 9101 to 9103. These rows supply
            // the unit totals that the tests assert.
            CompanyDb.Exec(m_connection, @"
                DELETE FROM ""TORDENIA_TOLI_RB"" WHERE ""DocEntry"" IN (SELECT ""DocEntry"" FROM ""TORDENIA_TOHE_RB"" WHERE ""TransporterCardCode"" LIKE 'T91%' OR ""TransporterCardCode"" IS NULL);
                DELETE FROM ""TORDENIA_TOHE_RB"" WHERE ""TransporterCardCode"" LIKE 'T91%' OR ""TransporterCardCode"" IS NULL;
                DELETE FROM ""DLN1"" WHERE ""DocEntry"" >= 9101; DELETE FROM ""ODLN"" WHERE ""DocEntry"" >= 9101; DELETE FROM ""WTR1"" WHERE ""DocEntry"" >= 9101; DELETE FROM ""OWTR"" WHERE ""DocEntry"" >= 9101;
                DELETE FROM ""RRR1"" WHERE ""DocEntry"" >= 9101; DELETE FROM ""ORRR"" WHERE ""DocEntry"" >= 9101; DELETE FROM ""OPCH"" WHERE ""DocEntry"" >= 9101; DELETE FROM ""TORDENIA_LUID"" WHERE ""InternalKey"" >= 9101;
                DELETE FROM ""CRD1"" WHERE ""CardCode"" LIKE 'T91%'; DELETE FROM ""OCRD"" WHERE ""CardCode"" LIKE 'T91%';
                INSERT INTO ""OCRY"" VALUES ('XT', 'Testland') ON CONFLICT DO NOTHING;
                INSERT INTO ""OCRD"" (""CardCode"", ""CardName"", ""CardType"", ""U_TORDENIA_RB_TRCD"") VALUES ('T9101', 'Test carrier', 'S', 'T91'), ('T9102', 'Carrier without code', 'S', NULL), ('T9103', 'Test customer', 'C', NULL);
                INSERT INTO ""CRD1"" VALUES ('T9103', 'Dock', 'S', 'Teststraat 1', '1111 TT', 'Testdorp', 'XT');
                INSERT INTO ""TORDENIA_LUID"" VALUES (9101, 'PALLET', 1, 100, 1.5, 0.4), (9102, 'PALLET', 1, 50, 0.5, 0.8), (9103, 'BOX', 1, 7, 0.25, 0.1);
                INSERT INTO ""ODLN"" VALUES (9101, 9101, '2026-12-10', 'O', '15', 'T9103', 'Test customer', 'Dock', 'Delivery address'), (9102, 9102, '2026-12-11', 'O', '15', 'T9103', 'Test customer', 'Dock', 'Delivery address');
                INSERT INTO ""DLN1"" VALUES (9101, 0, 'A1000', 1, 9101), (9102, 0, 'A1000', 1, 9102);
                INSERT INTO ""OWTR"" VALUES (9101, 9201, '2026-12-10', 'O', '67', 'T9103', 'Test customer', 'Dock', '01');
                INSERT INTO ""WTR1"" VALUES (9101, 0, 'A1000', 1, 9102);
                INSERT INTO ""ORRR"" VALUES (9101, 9301, '2026-12-10', 'O', '234000031', 'T9103', 'Test customer', 'Dock', 'Return address');
                INSERT INTO ""RRR1"" VALUES (9101, 0, 'A1000', 1, 9103);
                INSERT INTO ""OPCH"" VALUES (9101, 9401, '2026-12-10', 'O', '18', 'T9101', 'Test carrier', 1210, 210, 50), (9102, 9402, '2026-12-11', 'O', '18', 'T9101', 'Test carrier', 100, 0, 0);");
        }

        [Fact]
        public void MenuAddsItsBranchAndOpensANewTransportOrderFormInFindModeEachTime()
        {
            // Line breaks are normalised to '|' so the indented menu tree compares as one string
            // on any platform.
            Assert.Equal("TORDENIA_ROOT Logistics|  TORDENIA_0031 Logistics|    RB_00001 Transport order|    RB_00002 Open sales orders|",
                m_session.Run("menus").Replace("\r", "").Replace("\n", "|"));
            // Running the same menu twice must give two separate forms, both in find mode, with
            // distinct unique IDs.
            m_session.Run("menu RB_00001", "menu RB_00001");
            Assert.Equal(new[] { SboFormMode.fm_FIND_MODE, SboFormMode.fm_FIND_MODE }, m_session.Client.AddOn.Forms.Select(f => f.FormMode).ToArray());
            Assert.Equal(2, m_session.Client.AddOn.Forms.Select(f => f.UniqueID).Distinct().Count());
        }

        [Fact]
        public void AddingAnOrderStoresItsLinesAndLinksTheirDocuments()
        {
            m_session.Run("menu RB_00001", "menu 1282");
            // T9102 has no carrier code, so the transporter choose list leaves it out.
            Assert.Contains("Not in the list: T9102", m_session.Run("choose PMXC_001 T9102"));
            m_session.Run("choose PMXC_001 T9101", "cell-choose PMXMX_01 1 PMXML_02 9101");
            // Carrier code T91 comes from the partner row. 1.5, 100 and 0.4 are the values of
            // logistic unit 9101 on the delivery's single line.
            Assert.Equal(new[] { "T91", "1.5", "100", "0.4" }, Values("PMXC_002", "PMXC_005", "PMXC_006", "PMXC_007"));
            m_session.Run("cell-select PMXMX_01 2 PMXMC_01 67", "cell-choose PMXMX_01 2 PMXML_02 9101", "cell-select PMXMX_01 3 PMXMC_01 234000031", "cell-choose PMXMX_01 3 PMXML_02 9101");
            // The totals add up the units of all three rows: 1.5+0.5+0.25=2.25, 100+50+7=157 and
            // 0.4+0.8+0.1=1.3. The address field takes the last chosen document's address name.
            Assert.Equal(new[] { "2.25", "157", "1.3", "Return address" }, Values("PMXC_005", "PMXC_006", "PMXC_007", "PMXC_004"));
            // Country name, city, postcode and street are filled from the customer's 'Dock'
            // address row and the country table.
            Assert.Contains("| 234000031 Sales return request | 9101 | 9301 | 2026-12-10 | T9103 | Test customer | Testland | Testdorp | 1111 TT | Teststraat 1", m_session.Run("show"));
            // Row 4 gets no type, just like row 1, which was stored under type 15. So choosing
            // 9101 here repeats the first line and is refused.
            Assert.Contains("This document is on the transport order already.", m_session.Run("cell-choose PMXMX_01 4 PMXML_02 9101"));

            m_session.Run("click 1");
            int docEntry = (int)CompanyDb.Scalar(m_connection, "SELECT \"DocEntry\" FROM \"TORDENIA_TOHE_RB\" WHERE \"TransporterCardCode\" = 'T9101'");
            // Lines are stored in row order as type and base entry.
            Assert.Equal("15:9101,67:9101,234000031:9101", CompanyDb.Scalar(m_connection, "SELECT string_agg(\"BaseType\" || ':' || \"BaseEntry\", ',' ORDER BY \"LineNum\") FROM \"TORDENIA_TOLI_RB\" WHERE \"DocEntry\" = " + docEntry));
            // Every linked base document gets the new order's DocEntry in its link field.
            Assert.Equal(docEntry + "," + docEntry + "," + docEntry, CompanyDb.Scalar(m_connection, "SELECT (SELECT \"U_TORDENIA_RB_TROR\" FROM \"ODLN\" WHERE \"DocEntry\" = 9101) || ',' || (SELECT \"U_TORDENIA_RB_TROR\" FROM \"OWTR\" WHERE \"DocEntry\" = 9101) || ',' || (SELECT \"U_TORDENIA_RB_TROR\" FROM \"ORRR\" WHERE \"DocEntry\" = 9101)"));
            Assert.Equal(SboFormMode.fm_ADD_MODE, m_session.Client.AddOn.ActiveForm.FormMode);
            // After an add, the form stays in add mode with the transporter and DocEntry fields
            // cleared.
            Assert.Equal(new[] { "", "" }, Values("PMXC_001", "PMXC_016"));
        }

        [Fact]
        public void ADocumentWithoutPartnerIsAddedWithItsNumberAndDateAndEmptyAddress()
        {
            // A warehouse transfer with null partner and address fields, whose only line uses
            // logistic unit 9103.
            CompanyDb.Exec(m_connection, @"INSERT INTO ""OWTR"" VALUES (9102, 9202, '2026-12-11', 'O', '67', NULL, NULL, NULL, '01'); INSERT INTO ""WTR1"" VALUES (9102, 0, 'A1000', 1, 9103);");
            m_session.Run("menu RB_00001", "menu 1282", "choose PMXC_001 T9101", "cell-select PMXMX_01 1 PMXMC_01 67", "cell-choose PMXMX_01 1 PMXML_02 9102");
            // The partner and address columns stay blank instead of failing.
            Assert.Contains("| 67 Warehouse transfer | 9102 | 9202 | 2026-12-11 |  |  |  |  |  |", m_session.Run("show"));
            Assert.Equal(new[] { "0.25", "7", "0.1" }, Values("PMXC_005", "PMXC_006", "PMXC_007"));

            m_session.Run("click 1");
            Assert.Equal(CompanyDb.Scalar(m_connection, "SELECT \"DocEntry\" FROM \"TORDENIA_TOHE_RB\" WHERE \"TransporterCardCode\" = 'T9101'"), CompanyDb.Scalar(m_connection, "SELECT \"U_TORDENIA_RB_TROR\" FROM \"OWTR\" WHERE \"DocEntry\" = 9102"));
        }

        [Fact]
        public void FindLoadsOneResultListsSeveralAndRecordsAreWalkedByDocEntry()
        {
            // The walk assertions below rely on these keys rising in call order. Only the second
            // order has the status that the first find filters on.
            int first = AddOrder(TordeniaTransportStatusRB.Unknown), second = AddOrder(TordeniaTransportStatusRB.NotPickedUp), third = AddOrder(TordeniaTransportStatusRB.Unknown);
            m_session.Run("menu RB_00001", "set PMXC_001 T9101", "select PMXC_003 N", "click 1");
            // A find matching one order loads it directly in OK mode.
            Assert.Equal(new object[] { SboFormMode.fm_OK_MODE, second.ToString() }, new object[] { m_session.Client.AddOn.ActiveForm.FormMode, Values("PMXC_016")[0] });

            // Matching all three orders shows a result list with a choose button.
            m_session.Run("menu 1281", "set PMXC_001 T9101", "click 1");
            Assert.True(Item("BTN_CHOO").Visible);
            // Down, down, up leaves the second row selected.
            m_session.Run("key PMXC_024 down", "key PMXC_024 down", "key PMXC_024 up", "click BTN_CHOO");
            Assert.Equal(second.ToString(), Values("PMXC_016")[0]);
            Assert.False(Item("PMXC_011").Visible);
            // The asserted entries show that 1288 and 1289 step one DocEntry up and down, that
            // 1291 jumps to the highest and that 1290 jumps to the lowest.
            m_session.Run("menu 1288");
            Assert.Equal(third.ToString(), Values("PMXC_016")[0]);
            m_session.Run("menu 1289", "menu 1289");
            Assert.Equal(first.ToString(), Values("PMXC_016")[0]);
            m_session.Run("menu 1291");
            Assert.Equal(third.ToString(), Values("PMXC_016")[0]);
            m_session.Run("menu 1290");
            // Only "at most first" holds, because orders of other transporters may have lower
            // DocEntry values.
            Assert.True(int.Parse(Values("PMXC_016")[0]) <= first);

            // Double-clicking a list row loads that order, just as the choose button does.
            m_session.Run("menu 1281", "set PMXC_001 T9101", "click 1", "cell-dblclick PMXMX_02 1");
            Assert.Equal(first.ToString(), Values("PMXC_016")[0]);
            Assert.Contains("No results found.", m_session.Run("menu 1281", "set PMXC_001 T9102", "click 1"));

            m_session.Run("menu 1281", "set PMXC_001 T9101", "click 1", "click 2", "menu 1291", "set PMXC_009 Changed");
            // With unsaved edits, switching mode asks first. Cancel keeps both the form and the
            // edited value.
            Assert.Contains("Changes that are not saved will be lost.", m_session.Answer("Cancel").Run("menu 1282"));
            Assert.Equal("Changed", Values("PMXC_009")[0]);
            Assert.Contains("Save the changes?", m_session.Answer("No").Run("close"));
        }

        [Fact]
        public void UpdatingAnOrderUnlinksRemovedLinesLinksTheInvoiceAndClosesIt()
        {
            // Seeds an order with a delivery line and a warehouse transfer line so that one can be
            // removed through the form.
            int docEntry = AddOrder(TordeniaTransportStatusRB.Unknown, "15:9101", "67:9101");
            m_session.Run("menu RB_00001", "set PMXC_016 " + docEntry, "click 1", "cell-click PMXMX_01 2 PMXMC_03", "menu 1293");
            // Once the second row is removed, the totals fall back to unit 9101 alone.
            Assert.Equal(new[] { "1.5", "100" }, Values("PMXC_005", "PMXC_006"));
            m_session.Run("click 1");
            Assert.Equal("15:9101", CompanyDb.Scalar(m_connection, "SELECT string_agg(\"BaseType\" || ':' || \"BaseEntry\", ',') FROM \"TORDENIA_TOLI_RB\" WHERE \"DocEntry\" = " + docEntry));
            // Saving clears the link field on the document of the removed line.
            Assert.Equal(System.DBNull.Value, CompanyDb.Scalar(m_connection, "SELECT \"U_TORDENIA_RB_TROR\" FROM \"OWTR\" WHERE \"DocEntry\" = 9101"));

            // Diesel tax is disabled here. The next step picks status N and invoice 9101 before it
            // sets the field.
            Assert.False(Item("PMXC_013").Enabled);
            m_session.Run("select PMXC_003 N", "choose PMXC_027 9101", "set PMXC_013 12.5", "click 1");
            // The header keeps the invoice's entry and number, a total of 1050 taken from the
            // invoice, the diesel tax and the status.
            Assert.Equal("9101|9401|1050.000000|12.500000|N", CompanyDb.Scalar(m_connection, "SELECT \"InvoiceDocEntry\" || '|' || \"InvoiceDocNum\" || '|' || \"TotalAmount\" || '|' || \"DieselTax\" || '|' || \"TransportStatus\" FROM \"TORDENIA_TOHE_RB\" WHERE \"DocEntry\" = " + docEntry));
            // The invoice is linked back to the order, just like base documents.
            Assert.Equal(docEntry, CompanyDb.Scalar(m_connection, "SELECT \"U_TORDENIA_RB_TROR\" FROM \"OPCH\" WHERE \"DocEntry\" = 9101"));

            m_session.Run("select PMXC_017 C", "click 1");
            Assert.Equal("C", CompanyDb.Scalar(m_connection, "SELECT \"DocStatus\" FROM \"TORDENIA_TOHE_RB\" WHERE \"DocEntry\" = " + docEntry));
            // A closed order locks the diesel tax, document status and transport status fields.
            Assert.False(Item("PMXC_013").Enabled || Item("PMXC_017").Enabled || Item("PMXC_003").Enabled);
        }

        [Fact]
        public void InvoicesOnOtherOrdersChangesByOthersAndNonNumbersAreRefused()
        {
            int other = AddOrder(TordeniaTransportStatusRB.Unknown);
            // Invoice 9101 is marked as linked to the other order, while 9102 is only stored in
            // that order's header. These two setups produce the two refusals asserted below.
            CompanyDb.Exec(m_connection, "UPDATE \"TORDENIA_TOHE_RB\" SET \"InvoiceDocEntry\" = 9102 WHERE \"DocEntry\" = " + other + "; UPDATE \"OPCH\" SET \"U_TORDENIA_RB_TROR\" = " + other + " WHERE \"DocEntry\" = 9101");
            int docEntry = AddOrder(TordeniaTransportStatusRB.NotPickedUp);
            m_session.Run("menu RB_00001");
            // Non-numeric input in the DocEntry field is rejected and the field is left empty.
            Assert.Contains("Value refused", m_session.Run("set PMXC_016 abc"));
            Assert.Equal("", Values("PMXC_016")[0]);
            m_session.Run("set PMXC_016 " + docEntry, "click 1");
            Assert.Contains("Not in the list: 9101", m_session.Run("choose PMXC_027 9101"));
            Assert.Contains("This invoice is on another transport order.", m_session.Run("choose PMXC_027 9102"));
            // A refused invoice leaves the field empty.
            Assert.Equal("", Values("PMXC_027")[0]);

            // Saves the loaded order through a second provider so that the form's copy becomes
            // stale.
            using (var provider = new TordeniaTransportOrderRBProvider(m_connection).GetBO(docEntry))
            {
                new TordeniaTransportOrderRBProvider(m_connection).UpdateBO(provider, true, false);
            }
            // The form's save is refused and the stored diesel tax stays null.
            Assert.Contains("was changed by another user", m_session.Run("set PMXC_013 5", "click 1"));
            Assert.Equal(System.DBNull.Value, CompanyDb.Scalar(m_connection, "SELECT \"DieselTax\" FROM \"TORDENIA_TOHE_RB\" WHERE \"DocEntry\" = " + docEntry));

            // Answering Yes on close retries the save, hits the same conflict and keeps the form
            // open.
            Assert.Contains("was changed by another user", m_session.Answer("Yes").Run("close"));
            Assert.Single(m_session.Client.AddOn.Forms);
            Assert.Contains("Save the changes?", m_session.Answer("Cancel").Run("close"));
            Assert.Single(m_session.Client.AddOn.Forms);
            Assert.Contains("Form closed", m_session.Answer("No").Run("close"));

            // A freshly loaded copy has no conflict, so Yes on close saves 5 and closes the form.
            m_session.Answer("Yes").Run("menu RB_00001", "set PMXC_016 " + docEntry, "click 1", "set PMXC_013 5", "close");
            Assert.Empty(m_session.Client.AddOn.Forms);
            Assert.Equal(5m, CompanyDb.Scalar(m_connection, "SELECT \"DieselTax\" FROM \"TORDENIA_TOHE_RB\" WHERE \"DocEntry\" = " + docEntry));
        }

        /// <summary>
        /// Each entry of lines is "type:entry". The return value is the key that AddBO gives back,
        /// parsed as the DocEntry.
        /// </summary>
        private int AddOrder(TordeniaTransportStatusRB status, params string[] lines)
        {
            var provider = new TordeniaTransportOrderRBProvider(m_connection);
            TordeniaTransportOrderRB order = provider.GetNewBO();
            order.TransporterCardCode = "T9101";
            order.ShipToAddress = "";
            order.TransportStatus = status;
            foreach (string[] line in lines.Select(l => l.Split(':')))
            {
                TordeniaTransportOrderLineRB orderLine = provider.GetNewAddedLine(order);
                orderLine.BaseType = line[0];
                orderLine.BaseEntry = int.Parse(line[1]);
            }
            return int.Parse(provider.AddBO(order));
        }

        /// <summary>
        /// Looks controls up on whichever form is active at call time.
        /// </summary>
        private SboControl Item(string uniqueId)
        {
            return m_session.Client.AddOn.ActiveForm.Controls.Find(uniqueId);
        }

        private string[] Values(params string[] uniqueIds)
        {
            // Any control that is not an SboEditText is cast to SboMultiLineEditText. Passing any
            // other control type throws an InvalidCastException.
            return uniqueIds.Select(id => Item(id) is SboEditText ? ((SboEditText)Item(id)).Value : ((SboMultiLineEditText)Item(id)).Value).ToArray();
        }
    }
}

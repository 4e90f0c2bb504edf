using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.SboNotification.Config;
using Fensanix.Foundation.SboNotification.Messages;
using Fensanix.Sbo.Logex.EvdeDex.Extensions.Interfacing;
using Xunit;

namespace Fensanix.Sbo.Logex.Tests
{
    /// <summary>
    /// The sales order action that locks stock in advance, on a sales order (DocEntry 9001) and an
    /// item (T9001) of their own: 9 free in Rotterdam (6 of batch 1, 3 of batch 2), besides stock on a
    /// disallowed location, of a status that cannot be shipped and in Antwerp.
    /// </summary>
    public class NotificationActionTests
    {
        private readonly TordeniaDbConnection m_connection = CompanyDb.Open();

        public NotificationActionTests()
        {
            // Rows are deleted child before parent: lines before headers, and stock and bins
            // before the item. Only stock keys 1 and 2 count as free; the class summary explains
            // why the other three do not.
            CompanyDb.Exec(m_connection, @"
                DELETE FROM ""TORDENIA_INLD"" WHERE ""BaseEntry"" >= 9001 OR ""ItemCode"" = 'T9001'; DELETE FROM ""TORDENIA_AINL"" WHERE ""U_RB_BaseEntry"" >= 9001;
                DELETE FROM ""RDR1"" WHERE ""DocEntry"" >= 9001; DELETE FROM ""ORDR"" WHERE ""DocEntry"" >= 9001;
                DELETE FROM ""TORDENIA_STCK"" WHERE ""ItemCode"" = 'T9001'; DELETE FROM ""TORDENIA_BINL"" WHERE ""Code"" LIKE 'T9-%'; DELETE FROM ""OITM"" WHERE ""ItemCode"" = 'T9001';
                INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"") VALUES ('T9001', 'Test chair');
                INSERT INTO ""TORDENIA_BINL"" VALUES ('T9-A', 'WH01', 'N'), ('T9-B', 'WH01', 'N'), ('T9-RCV', 'WH01', 'Y'), ('T9-W2', 'WH02', 'N');
                INSERT INTO ""TORDENIA_STCK"" (""BinLocationCode"", ""ItemCode"", ""ItemTransactionalInfoKey"", ""QualityStatusCode"", ""Quantity"") VALUES
                    ('T9-A', 'T9001', 1, 'OK', 6), ('T9-B', 'T9001', 2, 'OK', 3), ('T9-RCV', 'T9001', 3, 'OK', 5), ('T9-A', 'T9001', 4, 'QC', 5), ('T9-W2', 'T9001', 5, 'OK', 4);
                INSERT INTO ""ORDR"" VALUES (9001, 9501, '2026-12-10', '2026-12-17', 'O', '17', 'C10000', 'Jansen Meubelen BV');
                INSERT INTO ""RDR1"" VALUES (9001, 0, '17', 'T9001', '01', 12, 12, 'O'), (9001, 1, '17', 'T9001', '04', 2, 2, 'O');");
        }

        [Fact]
        public void HostLocksFreeStockForTheOpenLinesAndLocksTheRestInAdvance()
        {
            // This test goes through the host program with DocEntry=9001, while the other tests
            // call the interface in process through Run.
            Assert.Contains("Done", CompanyDb.RunProgram("NotificationHost.exe", null, "17", "DocEntry=9001"));
            Assert.Equal("0:2:3|0:1:6", Lockings());
            Assert.Equal("17:OK:RESERVED:3:C10000:Jansen Meubelen BV:WH01", CompanyDb.Scalar(m_connection,
                "SELECT string_agg(DISTINCT concat_ws(':', \"BaseType\", \"QualityStatusCode\", \"InventoryLockStatusCode\", \"InventoryLockingLevel\", \"CardCode\", \"CardName\", \"TordeniaWhsCode\"), '|') FROM \"TORDENIA_INLD\" WHERE \"BaseEntry\" = 9001"));
            Assert.Equal("17:9001:0:T9001:C10000:01:3:9001", Advance());

            // A message keyed by DocNum instead of DocEntry is logged as an error that names the
            // missing key.
            Assert.Contains("ERROR Fensanix.Sbo.Logex.EvdeDex.Extensions.Interfacing.TordeniaRBSalesOrderInterface - Key with name 'DocEntry' is missing: <QueueMessage ObjectType=\"17\"><Key Name=\"DocNum\">9501</Key></QueueMessage>",
                CompanyDb.RunProgram("NotificationHost.exe", null, "17", "DocNum=9501"));
        }

        [Fact]
        public void CoveredLineLosesItsAdvanceLocking()
        {
            Run();
            // Four more units arrive as key 6, but only 3 are still uncovered. The second run
            // therefore locks 3 of them and removes the advance locking.
            CompanyDb.Exec(m_connection, "INSERT INTO \"TORDENIA_STCK\" (\"BinLocationCode\", \"ItemCode\", \"ItemTransactionalInfoKey\", \"QualityStatusCode\", \"Quantity\") VALUES ('T9-B', 'T9001', 6, 'OK', 4)");
            Run();
            Assert.Equal("0:2:3|0:1:6|0:6:3", Lockings());
            Assert.Equal("", Advance());
        }

        [Fact]
        public void PartialCoverReplacesAnAdvanceLockingOfAnotherQuantityAndARerunChangesNothing()
        {
            CompanyDb.Exec(m_connection, "INSERT INTO \"TORDENIA_AINL\" (\"ItemCode\", \"Quantity\", \"Sequence\", \"U_RB_BaseEntry\", \"U_RB_BaseType\", \"U_RB_BaseLine\") VALUES ('T9001', 7, 9001, 9001, 17, 0)");
            Run();
            Assert.Equal("17:9001:0:T9001:C10000:01:3:9001", Advance());
            string rows = Rows();
            Run();
            Assert.Equal(rows, Rows());
        }

        [Fact]
        public void SurplusLockingsAreDeletedOrReducedInListOrder()
        {
            Run();
            // Open quantity drops from 12 to 4, a surplus of 5 over the 9 locked. The first listed
            // locking (key 2, 3) is deleted, and key 1 is cut by the remaining 2, which leaves
            // 0:1:4.
            CompanyDb.Exec(m_connection, "UPDATE \"RDR1\" SET \"OpenQty\" = 4 WHERE \"DocEntry\" = 9001 AND \"LineNum\" = 0");
            Run();
            Assert.Equal("0:1:4", Lockings());
            Assert.Equal("", Advance());
        }

        private static void Run()
        {
            new TordeniaRBSalesOrderInterface().Execute(new NotificationAction("17", "TordeniaRBSalesOrderInterface"),
                new QueueMessage("17", new[] { new QueueMessageKey("DocEntry", "9001") }), CompanyDb.CONNECTION_STRING);
        }

        private string Lockings()
        {
            // Gives BaseLine:key:Quantity in InternalKey order, so the text also shows which
            // locking came first. COALESCE turns no rows into an empty string, and the float8 cast
            // prints whole quantities without decimals.
            return (string)CompanyDb.Scalar(m_connection, "SELECT COALESCE(string_agg(concat_ws(':', \"BaseLine\", \"ItemTransactionalInfoKey\", \"Quantity\"::float8), '|' ORDER BY \"InternalKey\"), '') FROM \"TORDENIA_INLD\" WHERE \"BaseEntry\" = 9001");
        }

        private string Advance()
        {
            return (string)CompanyDb.Scalar(m_connection, "SELECT COALESCE(string_agg(concat_ws(':', \"U_RB_BaseType\", \"U_RB_BaseEntry\", \"U_RB_BaseLine\", \"ItemCode\", \"CardCode\", \"SboWhsCode\", \"Quantity\"::float8, \"Sequence\"), '|'), '') FROM \"TORDENIA_AINL\" WHERE \"U_RB_BaseEntry\" = 9001");
        }

        private string Rows()
        {
            // Whole-row text of both tables, used only to compare two runs. If either table has no
            // rows, its string_agg is null and so is the whole result.
            return (string)CompanyDb.Scalar(m_connection, "SELECT (SELECT string_agg(i::text, '|' ORDER BY \"InternalKey\") FROM \"TORDENIA_INLD\" i WHERE \"BaseEntry\" = 9001) || (SELECT string_agg(a::text, '|') FROM \"TORDENIA_AINL\" a WHERE \"U_RB_BaseEntry\" = 9001)");
        }
    }
}

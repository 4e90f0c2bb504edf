using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Transactions;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.DataObjects;
using Fensanix.Sbo.Logex.Data.Providers;
using Fensanix.Sbo.Logex.EvdeDex;
using Xunit;

namespace Fensanix.Sbo.Logex.Tests
{
    /// <summary>
    /// Pick list proposals for open sales orders and invoices of a warehouse of its own (WH9001 on
    /// ERP warehouse 9001, documents 9001 and up), with grouping off unless a test turns it on.
    /// </summary>
    public class PickListProposalTests : IDisposable
    {
        /// <summary>
        /// The first three are ORDR orders of type "17" and the last is the OINV invoice of type
        /// "13". Order 9003 has nothing left to propose, so every generating run reports it in
        /// error.
        /// </summary>
        private static readonly DocumentRef[] s_documents = { new DocumentRef("17", 9001), new DocumentRef("17", 9002), new DocumentRef("17", 9003), new DocumentRef("13", 9001) };

        /// <summary>
        /// xUnit builds a new instance for each test, so every test runs on a freshly seeded
        /// database through this connection, which Dispose closes.
        /// </summary>
        private readonly TordeniaDbConnection m_connection = CompanyDb.Open();

        public PickListProposalTests()
        {
            // Order 9001: line 0 (10) has 4 proposed already, line 1 is partly delivered (5, open 3),
            // line 2 in another warehouse and line 3 closed; order 9003 is proposed completely.
            CompanyDb.Exec(m_connection, @"
                DELETE FROM ""TORDENIA_PLPL"" WHERE ""BaseEntry"" >= 9001; DELETE FROM ""TORDENIA_PLPH"" WHERE ""WhsCode"" = 'WH9001'; DELETE FROM ""TORDENIA_OSDK"" WHERE ""WhsCode"" = 'WH9001';
                DELETE FROM ""RDR1"" WHERE ""DocEntry"" >= 9001; DELETE FROM ""ORDR"" WHERE ""DocEntry"" >= 9001; DELETE FROM ""INV1"" WHERE ""DocEntry"" >= 9001; DELETE FROM ""OINV"" WHERE ""DocEntry"" >= 9001;
                DELETE FROM ""TORDENIA_OSWH"" WHERE ""Code"" = 'WH9001'; DELETE FROM ""OWHS"" WHERE ""WhsCode"" = '9001'; UPDATE ""TORDENIA_SETT"" SET ""Value"" = 'N' WHERE ""Code"" = 'GroupOrders';
                INSERT INTO ""OWHS"" (""WhsCode"", ""WhsName"") VALUES ('9001', 'Test warehouse'); INSERT INTO ""TORDENIA_OSWH"" VALUES ('WH9001', 'Test', '9001', 'N');
                INSERT INTO ""TORDENIA_OSDK"" VALUES ('D9002', 'Dock two', 'WH9001'), ('D9001', 'Dock one', 'WH9001');
                INSERT INTO ""ORDR"" VALUES (9001, 9101, CURRENT_DATE, CURRENT_DATE, 'O', '17', 'C10000', 'Jansen'), (9002, 9102, CURRENT_DATE, CURRENT_DATE + 1, 'O', '17', 'C20000', 'Dupont'),
                                            (9003, 9103, CURRENT_DATE, CURRENT_DATE + 2, 'O', '17', 'C30000', 'Mueller');
                INSERT INTO ""RDR1"" VALUES (9001, 0, '17', 'A1000', '9001', 10, 10, 'O'), (9001, 1, '17', 'A2000', '9001', 5, 3, 'O'), (9001, 2, '17', 'A1000', '01', 4, 4, 'O'),
                                            (9001, 3, '17', 'A2000', '9001', 2, 2, 'C'), (9002, 0, '17', 'A1000', '9001', 2, 2, 'O'), (9003, 0, '17', 'A2000', '9001', 1, 1, 'O');
                INSERT INTO ""OINV"" VALUES (9001, 9201, CURRENT_DATE, CURRENT_DATE + 1, 'O', '13', 'C20000', 'Dupont'); INSERT INTO ""INV1"" VALUES (9001, 0, '13', 'A2000', '9001', 7, 7, 'O');
                WITH h AS (INSERT INTO ""TORDENIA_PLPH"" (""WhsCode"") VALUES ('WH9001') RETURNING ""DocEntry"")
                INSERT INTO ""TORDENIA_PLPL"" SELECT ""DocEntry"", 0, '17', 9001, 0, 'A1000', 4 FROM h UNION ALL SELECT ""DocEntry"", 1, '17', 9003, 0, 'A2000', 1 FROM h;");
        }

        public void Dispose()
        {
            // Reset here too, so a failing grouped test does not leave grouping on for tests that
            // expect it off.
            CompanyDb.Exec(m_connection, @"UPDATE ""TORDENIA_SETT"" SET ""Value"" = 'N' WHERE ""Code"" = 'GroupOrders'");
            m_connection.Dispose();
        }

        [Fact]
        public void UngroupedEachOrderInItsOwnScopeGetsAProposalForWhatIsNotYetProposedAndOneWithNothingLeftIsInError()
        {
            var entries = new List<int>();
            var errors = new List<DocumentRef>();
            var progress = new List<int>();
            TordeniaOseWarehouseProvider.ClearListOfWhsByOse(true);
            using (var connection = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.Internal))
            {
                Assert.False(new TordeniaPickListProposalProvider(connection).IsGroupOrders());
                // One document per call, each in its own committed scope, so a later call sees the
                // proposals written by earlier ones. Order 9003 yields no entry and lands in
                // inError instead.
                foreach (DocumentRef document in s_documents)
                {
                    using (TransactionScope scope = TordeniaDbConnection.GetNewTransactionScope())
                    {
                        // The connection was opened before this scope, so it is enlisted in the
                        // ambient transaction explicitly.
                        connection.EnlistTransaction(Transaction.Current);
                        Collection<DocumentRef> inError;
                        entries.AddRange(new TordeniaPickListProposalProvider(connection).GeneratePickListProposalsForSalesOrders(
                            new Collection<DocumentRef> { document }, "WH9001", "D9002", (sender, e) => progress.Add(e.ProgressPercentage), null, out inError));
                        errors.AddRange(inError);
                        scope.Complete();
                    }
                }
            }
            TordeniaOseWarehouseProvider.ClearListOfWhsByOse(false);

            Assert.Equal("WH9001:D9002 0=17-9001-0:A1000:6, 1=17-9001-1:A2000:3 / WH9001:D9002 0=17-9002-0:A1000:2 / WH9001:D9002 0=13-9001-0:A2000:7", Proposals(entries));
            Assert.Equal(new[] { new DocumentRef("17", 9003) }, errors);
            // Each call holds a single document, so each reports only 100; the call for 9003
            // reports too, giving four values.
            Assert.Equal(new[] { 100, 100, 100, 100 }, progress);

            Collection<DocumentRef> again;
            // After the committed runs, order 9001 has 4 + 6 of 10 and 3 of 3 proposed, so a new
            // call returns no entries and lists the order in error.
            Assert.Empty(new TordeniaPickListProposalProvider(m_connection).GeneratePickListProposalsForSalesOrders(
                new Collection<DocumentRef> { new DocumentRef("17", 9001) }, "WH9001", "D9001", null, null, out again));
            Assert.Equal(new[] { new DocumentRef("17", 9001) }, again);
        }

        [Fact]
        public void GroupedOrdersGeneratedTogetherShareOneProposal()
        {
            // With grouping on, one call over all four documents builds a single proposal.
            CompanyDb.Exec(m_connection, @"UPDATE ""TORDENIA_SETT"" SET ""Value"" = 'Y' WHERE ""Code"" = 'GroupOrders'");
            Collection<int> entries;
            Collection<DocumentRef> errors;
            var progress = new List<string>();
            using (TransactionScope scope = TordeniaDbConnection.GetNewTransactionScope())
            {
                using (var connection = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.Internal))
                {
                    var provider = new TordeniaPickListProposalProvider(connection);
                    Assert.True(provider.IsGroupOrders());
                    entries = provider.GeneratePickListProposalsForSalesOrders(new Collection<DocumentRef>(s_documents), "WH9001", null,
                        (sender, e) => progress.Add(e.ProgressPercentage + ":" + e.UserState), "run", out errors);
                }
                scope.Complete();
            }

            Assert.Equal("WH9001: 0=17-9001-0:A1000:6, 1=17-9001-1:A2000:3, 2=17-9002-0:A1000:2, 3=13-9001-0:A2000:7", Proposals(entries));
            Assert.Equal(new[] { new DocumentRef("17", 9003) }, errors);
            // Progress rises once per input document in steps of 100/4, counting 9003 too.
            // UserState carries the "run" argument through unchanged.
            Assert.Equal(new[] { "25:run", "50:run", "75:run", "100:run" }, progress);
        }

        [Fact]
        public void QueriesListOpenDocumentsDocksAndDocumentsWithNoOrPartialProposals()
        {
            DataTable open = CompanyDb.Query(m_connection, new TordeniaSalesOrderProvider((SboConnection)m_connection).GetOpenSalesOrdersQuery("WH9001"));
            Assert.Equal(new[] { "17-9001:13", "13-9001:7", "17-9002:2", "17-9003:1" }, open.Rows.Cast<DataRow>().Select(r => r["ObjType"] + "-" + r["DocEntry"] + ":" + Convert.ToDouble(r["OpenQty"])));

            // Docks come back sorted by code even though D9002 was inserted first. They appear
            // only when the list holds 9001, the ERP warehouse of WH9001; a list with only 01, an
            // empty list or a null warehouse code returns no rows.
            Assert.Equal("D9001=Dock one, D9002=Dock two", Docks("WH9001", new[] { "01", "9001" }));
            Assert.Equal("", Docks("WH9001", new[] { "01" }));
            Assert.Equal("", Docks("WH9001", new string[0]));
            Assert.Equal("", Docks(null, new[] { "9001" }));
            // The lowest code wins, not the first inserted dock.
            Assert.Equal("D9001", new TordeniaOseDockProvider(m_connection).GetFirstLoadingDockOfWarehouse("WH9001"));

            var documents = new Collection<DocumentRef>(s_documents);
            // Only documents without any TORDENIA_PLPL row are listed, since 9001 and 9003 have
            // seeded lines.
            Assert.Equal("17-9002, 13-9001", Rows(SboCommands.GetAllSalesDocumentsNoProposalsMade(documents, CultureInfo.CurrentCulture), "DocEntry"));
            Assert.Equal("17-9001-0, 17-9001-1, 17-9001-2", Rows(SboCommands.GetAllSalesDocumentsPartiallyProposalsMade(documents, CultureInfo.CurrentCulture, m_connection.DbTool), "DocEntry", "LineNum"));
            Collection<DocumentRef> errors;
            new TordeniaPickListProposalProvider(m_connection).GeneratePickListProposalsForSalesOrders(new Collection<DocumentRef> { s_documents[0] }, "WH9001", null, null, null, out errors);
            Assert.Equal("17-9001-2", Rows(SboCommands.GetAllSalesDocumentsPartiallyProposalsMade(documents, CultureInfo.CurrentCulture, m_connection.DbTool), "DocEntry", "LineNum"));
        }

        /// <summary>
        /// Renders each proposal as "Whs:Dock n=Type-Entry-Line:Item:Qty, ..." ordered by LineNum,
        /// with proposals joined by " / ". Quantity is cast to float so 6 prints as 6, and the int
        /// entry is concatenated into the SQL.
        /// </summary>
        private string Proposals(IEnumerable<int> entries)
        {
            return string.Join(" / ", entries.Select(entry => CompanyDb.Scalar(m_connection, @"SELECT concat(h.""WhsCode"", ':', h.""DockCode"", ' ',
                string_agg(concat(l.""LineNum"", '=', l.""BaseType"", '-', l.""BaseEntry"", '-', l.""BaseLine"", ':', l.""ItemCode"", ':', l.""Quantity""::float), ', ' ORDER BY l.""LineNum""))
                FROM ""TORDENIA_PLPH"" h JOIN ""TORDENIA_PLPL"" l ON l.""DocEntry"" = h.""DocEntry"" WHERE h.""DocEntry"" = " + entry + @" GROUP BY h.""WhsCode"", h.""DockCode""")));
        }

        /// <summary>
        /// Gives Code=Name for each row of the destinations query, in the order the query returns
        /// them.
        /// </summary>
        private string Docks(string whsCode, string[] warehouses)
        {
            return string.Join(", ", CompanyDb.Query(m_connection, SboCommands.GetQueryGetAllDestinationsForPickList(whsCode, warehouses, m_connection.DbTool)).Rows.Cast<DataRow>().Select(r => r["Code"] + "=" + r["Name"]));
        }

        private string Rows(string query, params string[] columns)
        {
            // Each row becomes its ObjType followed by the named columns, all joined with dashes.
            return string.Join(", ", CompanyDb.Query(m_connection, query).Rows.Cast<DataRow>().Select(r => r["ObjType"] + "-" + string.Join("-", columns.Select(c => r[c]))));
        }
    }
}

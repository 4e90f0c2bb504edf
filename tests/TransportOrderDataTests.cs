/*
 * Seeds deliveries, a stock transfer, a return request, purchase invoices, TORDENIA_LUID units and
 * one pick list in rows from 9001 up. It then checks the transport order provider and the
 * SboCommands queries against them. Saving an order writes its DocEntry into U_TORDENIA_RB_TROR on
 * each base document and on the invoice, and updates clear that field where a line or the invoice
 * went away; Links reads these fields back. getTransportOrderInfo totals weight, volume and
 * loading length from the units on the documents' lines and picks ship-to and shipping ID. The
 * last test covers the status convertor on its own.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.DataObjects;
using Fensanix.Sbo.Logex.EvdeDex;
using Fensanix.Sbo.Logex.EvdeDex.BusinessObjects;
using Fensanix.Sbo.Logex.EvdeDex.BusinessObjects.Convertors;
using Fensanix.Sbo.Logex.EvdeDex.DataObjects;
using Fensanix.Sbo.Logex.EvdeDex.Providers;
using Xunit;

namespace Fensanix.Sbo.Logex.Tests
{
    /// <summary>
    /// Transport orders stored through their provider, and the queries of SboCommands, on rows of
    /// their own (DocEntry 9001 and up).
    /// </summary>
    public class TransportOrderDataTests
    {
        /// <summary>
        /// Each test gets its own instance, so the seed runs before every test.
        /// </summary>
        private readonly TordeniaDbConnection m_connection = CompanyDb.Open();

        public TransportOrderDataTests()
        {
            CompanyDb.Exec(m_connection, @"
                DELETE FROM ""TORDENIA_TOLI_RB"" WHERE ""BaseEntry"" >= 9001; DELETE FROM ""TORDENIA_TOHE_RB"" h WHERE NOT EXISTS (SELECT 1 FROM ""TORDENIA_TOLI_RB"" l WHERE l.""DocEntry"" = h.""DocEntry"");
                DELETE FROM ""TORDENIA_DLPL"" WHERE ""PickListLineDocEntry"" >= 9001; DELETE FROM ""TORDENIA_PLLI"" WHERE ""DocEntry"" >= 9001; DELETE FROM ""TORDENIA_PLPH"" WHERE ""DocEntry"" >= 9001;
                DELETE FROM ""DLN1"" WHERE ""DocEntry"" >= 9001; DELETE FROM ""ODLN"" WHERE ""DocEntry"" >= 9001; DELETE FROM ""WTR1"" WHERE ""DocEntry"" >= 9001; DELETE FROM ""OWTR"" WHERE ""DocEntry"" >= 9001;
                DELETE FROM ""RRR1"" WHERE ""DocEntry"" >= 9001; DELETE FROM ""ORRR"" WHERE ""DocEntry"" >= 9001; DELETE FROM ""OPCH"" WHERE ""DocEntry"" >= 9001; DELETE FROM ""TORDENIA_LUID"" WHERE ""InternalKey"" >= 9001;
                DELETE FROM ""OCRD"" WHERE ""CardCode"" = 'T9001'; INSERT INTO ""OCRD"" (""CardCode"", ""CardName"", ""CardType"", ""U_TORDENIA_RB_TRCD"") VALUES ('T9001', 'Test carrier', 'S', 'T9');
                INSERT INTO ""TORDENIA_LUID"" VALUES (9001, 'PALLET', 1, 100, 1.5, 0.4), (9002, 'PALLET', 1, 50.5, 0.5, 0.8), (9003, 'BOX', 1, 7, 0.25, 0.1);
                INSERT INTO ""ODLN"" VALUES (9001, 9101, '2026-12-10', 'O', '15', 'C10000', 'Jansen Meubelen BV', 'Ship to', 'Dorpsstraat 5, Utrecht'),
                                            (9002, 9102, '2026-12-11', 'O', '15', 'C20000', 'Dupont Mobilier SA', 'Entrepot', 'Rue de Lyon 10, Paris');
                INSERT INTO ""DLN1"" VALUES (9001, 0, 'A1000', 1, 9001), (9001, 1, 'A2000', 1, 9002), (9002, 0, 'A1000', 1, 9001);
                INSERT INTO ""OWTR"" VALUES (9001, 9201, '2026-12-10', 'O', '67', 'C20000', 'Dupont Mobilier SA', 'Entrepot', '02');
                INSERT INTO ""WTR1"" VALUES (9001, 0, 'A1000', 1, 9003);
                INSERT INTO ""ORRR"" VALUES (9001, 9301, '2026-12-10', 'O', '234000031', 'C30000', 'Moebel Mueller GmbH', 'Lager', 'Hauptstrasse 7, Koeln');
                INSERT INTO ""RRR1"" VALUES (9001, 0, 'A1000', 1, 9003);
                INSERT INTO ""OPCH"" VALUES (9001, 9401, '2026-12-10', 'O', '18', 'V10000', 'DHL Freight', 1210, 210, 50), (9002, 9402, '2026-12-11', 'O', '18', 'V10000', 'DHL Freight', 100, 0, 0);
                INSERT INTO ""TORDENIA_PLPH"" (""DocEntry"", ""WhsCode"", ""ShippingID"") VALUES (9001, 'WH01', 8001);
                INSERT INTO ""TORDENIA_PLLI"" VALUES (9001, 0, 9001, 0, 'A1000', 1, 1), (9001, 1, 9001, 1, 'A2000', 1, 1);
                INSERT INTO ""TORDENIA_DLPL"" (""SalesDeliveryNoteLineDocEntry"", ""SalesDeliveryNoteLineLineNum"", ""StockTransferDocEntry"", ""StockTransferLineNum"", ""PickListLineDocEntry"", ""PickListLineLineNum"")
                    VALUES (9001, 0, NULL, NULL, 9001, 0), (NULL, NULL, 9001, 0, 9001, 1);");
        }

        [Fact]
        public void ProviderLinksTheBaseDocumentsAndInvoiceOfAnOrderAndUnlinksWhatIsRemoved()
        {
            var provider = new TordeniaTransportOrderRBProvider(m_connection);
            TordeniaTransportOrderRB order = provider.GetNewBO();
            order.TransporterCardCode = "V10000";
            order.ShipToAddress = "Dorpsstraat 5, Utrecht";
            order.InvoiceDocEntry = 9001;
            // The types 15, 67 and 234000031 on entry 9001 are the seeded ODLN, OWTR and ORRR
            // rows, and invoice 9001 is the OPCH row.
            foreach (string baseType in new[] { "15", "67", "234000031" })
            {
                TordeniaTransportOrderLineRB line = provider.GetNewAddedLine(order);
                line.BaseType = baseType;
                line.BaseEntry = 9001;
            }
            int docEntry = int.Parse(provider.AddBO(order));
            // After AddBO the order's DocEntry sits on all three base documents and on invoice
            // 9001, while invoice 9002 stays null.
            Assert.Equal(new object[] { docEntry, docEntry, docEntry, docEntry, null }, Links());

            TordeniaTransportOrderRB stored = provider.GetBO(docEntry);
            // Lines are numbered 0, 1, 2 in the order they were added, and a new order's status is
            // Unknown.
            Assert.Equal(new int?[] { 0, 1, 2 }, stored.Lines.Select(l => l.LineNum));
            Assert.Equal(TordeniaTransportStatusRB.Unknown, stored.TransportStatus);
            stored.Lines.Remove(stored.Lines.Single(l => l.BaseType == "67"));
            stored.InvoiceDocEntry = 9002;
            provider.UpdateBO(stored, false, false);
            // Removing the transfer line and moving the invoice clear OWTR and OPCH 9001 and set
            // OPCH 9002.
            Assert.Equal(new object[] { docEntry, null, docEntry, null, docEntry }, Links());

            stored = provider.GetBO(docEntry);
            // One update raises Version to 1.
            Assert.Equal(1, stored.Version);
            Assert.Equal(new[] { "15", "234000031" }, stored.Lines.Select(l => l.BaseType));
            TordeniaTransportOrderLineRB added = provider.GetNewAddedLine(stored);
            added.BaseType = "67";
            added.BaseEntry = 9001;
            provider.CloseDocument(stored);
            stored = provider.GetBO(docEntry);
            Assert.Equal(new int?[] { 0, 2, 3 }, stored.Lines.Select(l => l.LineNum));
            Assert.Equal("C|C,C,C", CompanyDb.Scalar(m_connection, "SELECT h.\"DocStatus\" || '|' || string_agg(l.\"LineStatus\", ',') FROM \"TORDENIA_TOHE_RB\" h JOIN \"TORDENIA_TOLI_RB\" l ON l.\"DocEntry\" = h.\"DocEntry\" WHERE h.\"DocEntry\" = " + docEntry + " GROUP BY h.\"DocStatus\""));
        }

        [Fact]
        public void TransportOrderInfoSumsEachLogisticUnitOnceAndTakesShipToAndShippingIdOfTheLastType()
        {
            var provider = new TordeniaTransportOrderRBProvider(m_connection);
            var info = provider.getTransportOrderInfo(new List<DocumentRef> { new DocumentRef("15", 9001), new DocumentRef("15", 9002) });
            // A unit counts once however many lines carry it; unit 9001 sits on both deliveries.
            // So weight is 100 + 50.5 = 150.5, volume 1.5 + 0.5 = 2 and loading length 0.4 + 0.8 =
            // 1.2. Shipping ID 8001 comes from pick list 9001 through TORDENIA_DLPL.
            Assert.Equal(new object[] { 2.0, 150.5, 1.2, "Dorpsstraat 5, Utrecht", "8001" }, Values(info));

            info = provider.getTransportOrderInfo(new List<DocumentRef> { new DocumentRef("15", 9001), new DocumentRef("67", 9001), new DocumentRef("234000031", 9001) });
            // Unit 9003 sits on both the transfer and the return and is added for each: weight
            // 150.5 + 7 + 7 = 164.5, volume 2 + 0.25 + 0.25 = 2.5 and length 1.2 + 0.1 + 0.1 =
            // 1.4. The return comes last, so ship-to is its address and shipping ID is "0", as no
            // TORDENIA_DLPL row leads from it to a pick list.
            Assert.Equal(new object[] { 2.5, 164.5, 1.4, "Hauptstrasse 7, Koeln", "0" }, Values(info));

            info = provider.getTransportOrderInfo(new List<DocumentRef> { new DocumentRef("67", 9001) });
            // A transfer alone gets a ship-to that is not its seeded text, built as name, street,
            // zip - city, country. Its shipping ID 8001 comes through its TORDENIA_DLPL row.
            Assert.Equal("Antwerp depot, Kaai 12, 2000 - Antwerpen, Belgium|8001", info.ShipToAddress + "|" + info.ShippingID);
        }

        [Fact]
        public void DocumentQueriesReturnTheDocumentsAddressesAndAmounts()
        {
            // Country, city, zip and street come from the customer data stored for C20000, not
            // from the ODLN address text.
            DataTable document = CompanyDb.Query(m_connection, SboCommands.GetQueryGetDocumentData(9002, "15", m_connection));
            Assert.Equal(new object[] { 9102, new System.DateTime(2026, 12, 11), "C20000", "Dupont Mobilier SA", "France", "Paris", "75012", "Rue de Lyon 10" }, document.Rows[0].ItemArray);
            // Invoice 9001 is seeded with 1210, 210 and 50, and the query's total of 1050 equals
            // 1210 − 210 + 50.
            Assert.Equal(1050.0, System.Convert.ToDouble(CompanyDb.Scalar(m_connection, SboCommands.GetQueryGetInvoiceDocTotal(9001, m_connection))));
            // The query returns the carrier's U_TORDENIA_RB_TRCD value T9, not its CardName.
            Assert.Equal("T9", CompanyDb.Scalar(m_connection, SboCommands.GetQueryGetTransporterName("T9001", m_connection)));
        }

        [Fact]
        public void AvailabilityQueriesCountOtherOrdersOnly()
        {
            var provider = new TordeniaTransportOrderRBProvider(m_connection);
            TordeniaTransportOrderRB order = provider.GetNewBO();
            order.ShipToAddress = "";
            order.InvoiceDocEntry = 9002;
            TordeniaTransportOrderLineRB line = provider.GetNewAddedLine(order);
            line.BaseType = "15";
            line.BaseEntry = 9002;
            int docEntry = int.Parse(provider.AddBO(order));

            // Counts orders that use delivery 9002: 1 with nothing excluded, 0 when the new
            // order's own DocEntry is excluded, and 0 for transfer 9002, which no order uses.
            Assert.Equal(1, CompanyDb.Scalar(m_connection, SboCommands.GetQueryGetDocumentAvailability(null, 9002, "15", m_connection)));
            Assert.Equal(0, CompanyDb.Scalar(m_connection, SboCommands.GetQueryGetDocumentAvailability(docEntry, 9002, "15", m_connection)));
            Assert.Equal(0, CompanyDb.Scalar(m_connection, SboCommands.GetQueryGetDocumentAvailability(null, 9002, "67", m_connection)));
            // Invoice 9002 is counted the same way, and excluding the order that holds it leaves
            // 0.
            Assert.Equal(1, CompanyDb.Scalar(m_connection, SboCommands.GetQueryGetInvoiceAvailability(null, 9002, m_connection)));
            Assert.Equal(0, CompanyDb.Scalar(m_connection, SboCommands.GetQueryGetInvoiceAvailability(docEntry, 9002, m_connection)));

            DataTable lines = CompanyDb.Query(m_connection, SboCommands.GetQueryGetAllTransportOrderLines(docEntry, m_connection));
            // LineNum, BaseType and BaseEntry come back as text, followed by the same document and
            // address fields as the document data query.
            Assert.Equal(new object[] { "0", "15", "9002", 9102, new System.DateTime(2026, 12, 11), "C20000", "Dupont Mobilier SA", "France", "Paris", "75012", "Rue de Lyon 10" }, lines.Rows[0].ItemArray);
            // Filtering on status U and open status O finds the new order. Its row holds DocEntry
            // first, then the requested DocEntry and TransportStatus columns.
            DataTable found = CompanyDb.Query(m_connection, SboCommands.GetQueryFindTransportOrder(null, "U", null, "O", null, 9002, null, new List<string> { "DocEntry", "TransportStatus" }, m_connection));
            Assert.Equal(new object[] { docEntry, docEntry, "U" }, found.Rows.Cast<DataRow>().Single().ItemArray);
            // Carrier V20000 together with the order's own DocEntry finds nothing, because the
            // order was saved without a transporter.
            Assert.Empty(CompanyDb.Query(m_connection, SboCommands.GetQueryFindTransportOrder("V20000", null, docEntry, null, null, null, null, new List<string>(), m_connection)).Rows);
        }

        [Fact]
        public void TransportStatusIsStoredAsItsLetter()
        {
            var convertor = new TordeniaTransportStatusRBConvertor();
            // Letters U, N and P map to their values and any other letter, such as O, maps to
            // Unknown. An enum value outside the three, such as 8, is written as U.
            Assert.Equal(new object[] { TordeniaTransportStatusRB.Unknown, TordeniaTransportStatusRB.NotPickedUp, TordeniaTransportStatusRB.PickedUp, TordeniaTransportStatusRB.Unknown },
                new[] { "U", "N", "P", "O" }.Select(convertor.ConvertColumnToBOProperty));
            Assert.Equal(new object[] { "U", "N", "P", "U" },
                new object[] { TordeniaTransportStatusRB.Unknown, TordeniaTransportStatusRB.NotPickedUp, TordeniaTransportStatusRB.PickedUp, (TordeniaTransportStatusRB)8 }.Select(convertor.ConvertBOPropertyToColumn));
            // Null throws ArgumentNullException; a non-string column value or a non-enum property
            // throws ArgumentException.
            Assert.Throws<System.ArgumentNullException>(() => convertor.ConvertColumnToBOProperty(null));
            Assert.Throws<System.ArgumentException>(() => convertor.ConvertColumnToBOProperty(1));
            Assert.Throws<System.ArgumentException>(() => convertor.ConvertBOPropertyToColumn("U"));
        }

        private static object[] Values(TordeniaTransportOrderInfoRB info)
        {
            // Values are rounded to six places because double sums such as 0.4 + 0.8 give
            // 1.2000000000000002.
            return new object[] { System.Math.Round(info.TotalVolume, 6), System.Math.Round(info.TotalWeight, 6), System.Math.Round(info.LoadingLength, 6), info.ShipToAddress, info.ShippingID };
        }

        private object[] Links()
        {
            // Reads U_TORDENIA_RB_TROR of ODLN, OWTR, ORRR and OPCH 9001, then of OPCH 9002,
            // turning DBNull into null so empty links compare as null.
            return new[] { "ODLN", "OWTR", "ORRR", "OPCH" }.Select(t => CompanyDb.Scalar(m_connection, "SELECT \"U_TORDENIA_RB_TROR\" FROM \"" + t + "\" WHERE \"DocEntry\" = 9001"))
                .Concat(new[] { CompanyDb.Scalar(m_connection, "SELECT \"U_TORDENIA_RB_TROR\" FROM \"OPCH\" WHERE \"DocEntry\" = 9002") })
                .Select(v => v is System.DBNull ? null : v).ToArray();
        }
    }
}

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.DataObjects;

namespace Fensanix.Sbo.Logex.Data.Providers
{
    /// <summary>
    /// Makes pick list proposals (tables TORDENIA_PLPH, lines TORDENIA_PLPL) for sales orders and
    /// sales invoices.
    /// </summary>
    public class TordeniaPickListProposalProvider
    {
        #region Private members

        /// <summary>
        /// Open lines of a document ({0}: its line table; @p0 type, @p1 entry) in an ERP warehouse
        /// (@p2), each with the quantity not yet proposed: its open quantity less what proposals
        /// hold of it.
        /// </summary>
        private const string LINES_TO_PROPOSE_QUERY = @"SELECT ""{0}"".""LineNum"", ""{0}"".""ItemCode"", ""{0}"".""OpenQty"" - COALESCE(P.""Quantity"", 0) AS ""Quantity""
  FROM ""{0}"" LEFT JOIN (SELECT ""BaseLine"", SUM(""Quantity"") AS ""Quantity"" FROM ""TORDENIA_PLPL""
                         WHERE ""BaseType"" = @p0 AND ""BaseEntry"" = @p1 GROUP BY ""BaseLine"") P ON P.""BaseLine"" = ""{0}"".""LineNum""
 WHERE ""{0}"".""DocEntry"" = @p1 AND ""{0}"".""LineStatus"" = 'O' AND ""{0}"".""WhsCode"" = @p2
 ORDER BY ""{0}"".""LineNum""";

        /// <summary>
        /// Line table of each document type proposals are made for: sales order, sales invoice.
        /// </summary>
        private static readonly Dictionary<string, string> s_lineTables = new Dictionary<string, string> { { "17", "RDR1" }, { "13", "INV1" } };

        private readonly TordeniaDbConnection m_connection;
        private readonly TordeniaCommandProviderInternal m_commandProvider;

        #endregion

        public TordeniaPickListProposalProvider(TordeniaDbConnection conn)
        {
            m_connection = conn;
            m_commandProvider = new TordeniaCommandProviderInternal(conn);
        }

        /// <summary>
        /// Whether orders generated together share one proposal (setting GroupOrders).
        /// </summary>
        public bool IsGroupOrders()
        {
            return "Y".Equals(m_commandProvider.Scalar(@"SELECT ""Value"" FROM ""TORDENIA_SETT"" WHERE ""Code"" = 'GroupOrders'"));
        }

        /// <summary>
        /// Makes a proposal for the warehouse and loading dock with a line for each open line of a
        /// document in that warehouse, for the quantity not yet proposed: one proposal per
        /// document, or one for all of them when orders are grouped. A document with nothing left
        /// to propose gets no proposal and is returned in documentsInError. Progress is reported
        /// after each document.
        /// </summary>
        /// <param name="userState">Passed on in each progress event.</param>
        /// <returns>DocEntry of each new proposal.</returns>
        public Collection<int> GeneratePickListProposalsForSalesOrders(Collection<DocumentRef> documentRefs, string whsCode, string loadDock,
            ProgressChangedEventHandler progressChanged, object userState, out Collection<DocumentRef> documentsInError)
        {
            var proposalEntries = new Collection<int>();
            documentsInError = new Collection<DocumentRef>();
            bool groupOrders = IsGroupOrders();
            string sboWhsCode = new TordeniaOseWarehouseProvider(m_connection).GetSboWhsCode(whsCode);
            int lineNum = 0;
            for (int i = 0; i < documentRefs.Count; i++)
            {
                DocumentRef documentRef = documentRefs[i];
                List<DataRow> lines = m_commandProvider.Query(string.Format(LINES_TO_PROPOSE_QUERY, s_lineTables[documentRef.DocType]), documentRef.DocType, documentRef.DocEntry, sboWhsCode)
                    .Rows.Cast<DataRow>().Where(line => (decimal)line["Quantity"] > 0).ToList();
                if (lines.Count == 0)
                {
                    documentsInError.Add(documentRef);
                }
                else
                {
                    if (!groupOrders || proposalEntries.Count == 0)
                    {
                        proposalEntries.Add((int)m_commandProvider.Scalar(@"INSERT INTO ""TORDENIA_PLPH"" (""WhsCode"", ""DockCode"") VALUES (@p0, @p1) RETURNING ""DocEntry""", whsCode, loadDock));
                        lineNum = 0;
                    }
                    foreach (DataRow line in lines)
                    {
                        m_commandProvider.Scalar(@"INSERT INTO ""TORDENIA_PLPL"" (""DocEntry"", ""LineNum"", ""BaseType"", ""BaseEntry"", ""BaseLine"", ""ItemCode"", ""Quantity"")
                                                   VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                            proposalEntries.Last(), lineNum++, documentRef.DocType, documentRef.DocEntry, line["LineNum"], line["ItemCode"], line["Quantity"]);
                    }
                }
                if (progressChanged != null)
                {
                    progressChanged(this, new ProgressChangedEventArgs((i + 1) * 100 / documentRefs.Count, userState));
                }
            }
            return proposalEntries;
        }
    }
}

using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.SqlClient;

namespace Fensanix.Sbo.Logex.Data.Providers
{
    /// <summary>
    /// Queries on the ERP's sales orders and sales invoices for the warehouse product's screens.
    /// </summary>
    public class TordeniaSalesOrderProvider
    {
        #region Private members

        private const string OPEN_SALES_ORDER_SCREEN_LOCALIZATION_KEY = "Logex.AddOn.TordeniaOpenSalesOrderForm.OpenSalesOrders";

        /// <summary>
        /// Open documents of a header table ({0}) and line table ({1}) with open lines in the
        /// warehouse ({2}), with their open quantity there.
        /// </summary>
        private const string OPEN_DOCUMENTS_QUERY = @"SELECT ""{0}"".""DocEntry"", ""{0}"".""ObjType"", ""{0}"".""DocNum"", ""{0}"".""CardCode"", ""{0}"".""CardName"", ""{0}"".""DocDueDate"", SUM(""{1}"".""OpenQty"") AS ""OpenQty""
  FROM ""{0}"" JOIN ""{1}"" ON ""{1}"".""DocEntry"" = ""{0}"".""DocEntry""
  JOIN ""TORDENIA_OSWH"" ON ""TORDENIA_OSWH"".""SboWhsCode"" = ""{1}"".""WhsCode""
 WHERE ""{0}"".""DocStatus"" = 'O' AND ""{1}"".""LineStatus"" = 'O' AND ""{1}"".""OpenQty"" > 0 AND ""TORDENIA_OSWH"".""Code"" = {2}
 GROUP BY ""{0}"".""DocEntry"", ""{0}"".""ObjType"", ""{0}"".""DocNum"", ""{0}"".""CardCode"", ""{0}"".""CardName"", ""{0}"".""DocDueDate""";

        private readonly SboConnection m_connection;

        #endregion

        public TordeniaSalesOrderProvider(SboConnection conn)
        {
            m_connection = conn;
        }

        /// <summary>
        /// Query of the open sales orders and open sales invoices with open lines in the warehouse:
        /// DocEntry, ObjType, DocNum, CardCode, CardName, DocDueDate and the open quantity in the
        /// warehouse (OpenQty), by due date. The caller runs the text, so the warehouse code is in it.
        /// </summary>
        public string GetOpenSalesOrdersQuery(string whsCode)
        {
            string whsValue = SqlCommandHelper.FormatAndEscapeColumnValue(whsCode, m_connection.DbCultureInfo);
            return string.Format(OPEN_DOCUMENTS_QUERY, "ORDR", "RDR1", whsValue) + "\r\nUNION ALL\r\n"
                + string.Format(OPEN_DOCUMENTS_QUERY, "OINV", "INV1", whsValue) + "\r\nORDER BY \"DocDueDate\", \"ObjType\", \"DocEntry\"";
        }

        /// <summary>
        /// Localization key of the open sales order screen's texts, the columns of
        /// <see cref="GetOpenSalesOrdersQuery"/> among them.
        /// </summary>
        public string GetOpenSalesOrderScreenLocalizationKey()
        {
            return OPEN_SALES_ORDER_SCREEN_LOCALIZATION_KEY;
        }
    }
}

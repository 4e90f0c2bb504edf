/*
 * Builds SQL statements as strings over SAP Business One tables and the add-on tables for
 * transport orders, pick lists, stock reservations and locks; none of these methods runs a query.
 * Each method gets a query builder, chains keywords, escaped names and escaped values onto it, and
 * returns builder.ToString() for the caller to execute. The builder comes from a DbTool or a
 * connection's DbTool, except in GetAllSalesDocumentsNoProposalsMade, which creates a new
 * DbQueryBuilder. Caller values are formatted by SqlCommandHelper.FormatAndEscapeColumnValue with
 * the supplied culture, and a null transport order link is written as a NULL literal instead.
 * Several methods pick their header and line tables from a document type string such as 15, 67 or
 * 234000031. The only field is the read-only s_salesDocumentTables list, which the two
 * sales-document methods share, and each call works on its own builder, so the methods need no
 * particular call order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Fensanix.Foundation.Data.DbClient;
using Fensanix.Foundation.Data.SqlClient;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.DataObjects;


namespace Fensanix.Sbo.Logex.EvdeDex
{
    /// <summary>
    /// Common static class for SAP Business One database manipulation.
    /// </summary>
    public static class SboCommands
    {
        /// <summary>
        /// Object type, header table and line table of the sales documents pick list proposals are
        /// made for: sales orders and sales invoices.
        /// </summary>
        private static readonly string[][] s_salesDocumentTables = { new[] { "17", "ORDR", "RDR1" }, new[] { "13", "OINV", "INV1" } };

        /// <summary>
        /// Returns with query that selects data about delivery notification and stock transfer lines.
        /// </summary>
        /// <param name="transportDocEntry">Filters the given transport doc entry's lines.</param>
        /// <param name="dbConn"></param>
        /// <returns>query that selects data about delivery notification and stock transfer lines.</returns>
        public static string GetQueryGetAllTransportOrderLines(int? transportDocEntry, TordeniaDbConnection dbConn)
        {

            // Everything below is appended to this one builder, so the three SELECTs joined by
            // UNION ALL and the closing ORDER BY form a single statement.
            var builder = dbConn.DbTool.GetQueryBuilder();
            // A null transportDocEntry becomes 0, and that number is written into all three WHERE
            // clauses, so every branch always gets a numeric filter value.
            int transportDocEntryFilter = transportDocEntry.HasValue ? transportDocEntry.Value : 0;
            // The cast is to NVARCHAR(11), which holds the text of any int, since -2147483648 has
            // eleven characters. The same expression text is reused as the first column of every
            // branch, so the union's first column has a single type and the name LineNum.
            string lineNumField = string.Format(" CAST ({0} AS NVARCHAR (11)) AS {1} ", SqlCommandHelper.EscapeTableColumnName("TORDENIA_TOLI_RB", "LineNum"), SqlCommandHelper.EscapeColumnName("LineNum"));
            // BaseEntry gets the same cast and alias and is reused in each branch, so the third
            // union column is text named BaseEntry in all three.
            string baseEntryField = string.Format(" CAST ({0} AS NVARCHAR (11)) AS {1} ", SqlCommandHelper.EscapeTableColumnName("TORDENIA_TOLI_RB", "BaseEntry"), SqlCommandHelper.EscapeColumnName("BaseEntry"));
            // The three branches differ only in their header table: ODLN, then OWTR, then ORRR.
            // Each inner-joins its header on DocEntry = BaseEntry and ObjType = BaseType, so a
            // transport order line shows up only in the branch whose header has its base type, and
            // a line based on any other document type appears in none. CRD1 is a left join on the
            // header's CardCode and ShipToCode with AdresType S, and OCRY is a left join on that
            // address's country, so a document with no matching ship-to address still returns a
            // row, with City, ZipCode, Street and Country NULL.
            builder.Select.Append(lineNumField).Comma.CRLF.EscTableColumnName("TORDENIA_TOLI_RB", "BaseType").Comma.CRLF.Append(baseEntryField).Comma.CRLF
                         .EscTableColumnNameWithAlias("ODLN", "DocNum", "DocNum").Comma.CRLF
                         .EscTableColumnNameWithAlias("ODLN", "DocDate", "DocDate").Comma.CRLF
                         .EscTableColumnNameWithAlias("ODLN", "CardCode", "CardCode").Comma.CRLF
                         .EscTableColumnNameWithAlias("ODLN", "CardName", "CardName").Comma.CRLF
                         .EscTableColumnNameWithAlias("OCRY", "Name", "Country").Comma.CRLF
                         .EscTableColumnNameWithAlias("CRD1", "City", "City").Comma.CRLF
                         .EscTableColumnNameWithAlias("CRD1", "ZipCode", "ZipCode").Comma.CRLF
                         .EscTableColumnNameWithAlias("CRD1", "Street", "Street").CRLF
                     .From.EscTableName("TORDENIA_TOLI_RB").CRLF
                         .InnerJoin.EscTableName("ODLN").On.EscTableColumnName("ODLN", "DocEntry").Eq.EscTableColumnName("TORDENIA_TOLI_RB", "BaseEntry").CRLF
                         .And.EscTableColumnName("ODLN", "ObjType").Eq.EscTableColumnName("TORDENIA_TOLI_RB", "BaseType").CRLF
                         .LeftJoin.EscTableName("CRD1").On.EscTableColumnName("CRD1", "Address").Eq.EscTableColumnName("ODLN", "ShipToCode").CRLF
                         .And.EscTableColumnName("CRD1", "CardCode").Eq.EscTableColumnName("ODLN", "CardCode").CRLF
                         .And.EscTableColumnName("CRD1", "AdresType").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue("S", dbConn.DbCultureInfo)).CRLF
                         .LeftJoin.EscTableName("OCRY").On.EscTableColumnName("OCRY", "Code").Eq.EscTableColumnName("CRD1", "Country").CRLF
                     .Where.EscTableColumnName("TORDENIA_TOLI_RB", "DocEntry").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(transportDocEntryFilter, dbConn.DbCultureInfo)).CRLF

                     .Union.All.CRLF
                     .Select.Append(lineNumField).Comma.CRLF.EscTableColumnName("TORDENIA_TOLI_RB", "BaseType").Comma.CRLF.Append(baseEntryField).Comma.CRLF
                         .EscTableColumnNameWithAlias("OWTR", "DocNum", "DocNum").Comma.CRLF
                         .EscTableColumnNameWithAlias("OWTR", "DocDate", "DocDate").Comma.CRLF
                         .EscTableColumnNameWithAlias("OWTR", "CardCode", "CardCode").Comma.CRLF
                         .EscTableColumnNameWithAlias("OWTR", "CardName", "CardName").Comma.CRLF
                         .EscTableColumnNameWithAlias("OCRY", "Name", "Country").Comma.CRLF
                         .EscTableColumnNameWithAlias("CRD1", "City", "City").Comma.CRLF
                         .EscTableColumnNameWithAlias("CRD1", "ZipCode", "ZipCode").Comma.CRLF
                         .EscTableColumnNameWithAlias("CRD1", "Street", "Street").CRLF
                     .From.EscTableName("TORDENIA_TOLI_RB").CRLF
                         .InnerJoin.EscTableName("OWTR").On.EscTableColumnName("OWTR", "DocEntry").Eq.EscTableColumnName("TORDENIA_TOLI_RB", "BaseEntry").CRLF
                         .And.EscTableColumnName("OWTR", "ObjType").Eq.EscTableColumnName("TORDENIA_TOLI_RB", "BaseType").CRLF
                         .LeftJoin.EscTableName("CRD1").On.EscTableColumnName("CRD1", "Address").Eq.EscTableColumnName("OWTR", "ShipToCode").CRLF
                         .And.EscTableColumnName("CRD1", "CardCode").Eq.EscTableColumnName("OWTR", "CardCode").CRLF
                         .And.EscTableColumnName("CRD1", "AdresType").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue("S", dbConn.DbCultureInfo)).CRLF
                         .LeftJoin.EscTableName("OCRY").On.EscTableColumnName("OCRY", "Code").Eq.EscTableColumnName("CRD1", "Country").CRLF
                     .Where.EscTableColumnName("TORDENIA_TOLI_RB", "DocEntry").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(transportDocEntryFilter, dbConn.DbCultureInfo)).CRLF

                     .Union.All.CRLF
                     .Select.Append(lineNumField).Comma.CRLF.EscTableColumnName("TORDENIA_TOLI_RB", "BaseType").Comma.CRLF.Append(baseEntryField).Comma.CRLF
                         .EscTableColumnNameWithAlias("ORRR", "DocNum", "DocNum").Comma.CRLF
                         .EscTableColumnNameWithAlias("ORRR", "DocDate", "DocDate").Comma.CRLF
                         .EscTableColumnNameWithAlias("ORRR", "CardCode", "CardCode").Comma.CRLF
                         .EscTableColumnNameWithAlias("ORRR", "CardName", "CardName").Comma.CRLF
                         .EscTableColumnNameWithAlias("OCRY", "Name", "Country").Comma.CRLF
                         .EscTableColumnNameWithAlias("CRD1", "City", "City").Comma.CRLF
                         .EscTableColumnNameWithAlias("CRD1", "ZipCode", "ZipCode").Comma.CRLF
                         .EscTableColumnNameWithAlias("CRD1", "Street", "Street").CRLF
                     .From.EscTableName("TORDENIA_TOLI_RB").CRLF
                         .InnerJoin.EscTableName("ORRR").On.EscTableColumnName("ORRR", "DocEntry").Eq.EscTableColumnName("TORDENIA_TOLI_RB", "BaseEntry").CRLF
                         .And.EscTableColumnName("ORRR", "ObjType").Eq.EscTableColumnName("TORDENIA_TOLI_RB", "BaseType").CRLF
                         .LeftJoin.EscTableName("CRD1").On.EscTableColumnName("CRD1", "Address").Eq.EscTableColumnName("ORRR", "ShipToCode").CRLF
                         .And.EscTableColumnName("CRD1", "CardCode").Eq.EscTableColumnName("ORRR", "CardCode").CRLF
                         .And.EscTableColumnName("CRD1", "AdresType").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue("S", dbConn.DbCultureInfo)).CRLF
                         .LeftJoin.EscTableName("OCRY").On.EscTableColumnName("OCRY", "Code").Eq.EscTableColumnName("CRD1", "Country").CRLF
                     .Where.EscTableColumnName("TORDENIA_TOLI_RB", "DocEntry").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(transportDocEntryFilter, dbConn.DbCultureInfo)).CRLF

                     .OrderBy.EscColumnName("LineNum");
            // The trailing ORDER BY belongs to the whole union and sorts on the LineNum output
            // column, which holds the NVARCHAR text produced by the cast.
            return builder.ToString();
        }

        /// <summary>
        /// Returns with an update query that updates link to transport order.
        /// </summary>
        /// <param name="tableName">Name of table in the DB.</param>
        /// <param name="docEntry">DocEntry of the row.</param>
        /// <param name="transportOrderDocEntry">DocEntry of the transport order.</param>
        /// <param name="dbTool"></param>
        /// <returns>update query that updates link to transport order</returns>
        internal static string UpdateTransportOrderNumber(string tableName, int docEntry, int? transportOrderDocEntry, DbTool dbTool)
        {
            // The spaces on both sides keep the literal apart from the equals sign before it and
            // from the WHERE that follows it.
            const string nullValue = " NULL ";

            // Example: tableName ODLN, docEntry 42 and transportOrderDocEntry 7 give an UPDATE
            // that sets U_TORDENIA_RB_TROR to 7 on ODLN row 42. The same call with a null
            // transportOrderDocEntry writes the NULL literal there instead, which removes the
            // link. Values are formatted with the DbTool's culture, so only a DbTool is needed,
            // not a connection.
            DbQueryBuilder builder = dbTool.GetQueryBuilder();
            // Only the row with the given DocEntry in tableName is changed. The table must have a
            // U_TORDENIA_RB_TROR column.
            builder.Update.EscTableName(tableName)
                   .CRLF.Set.EscTableColumnName(tableName, "U_TORDENIA_RB_TROR").Eq.Append(
                        (transportOrderDocEntry.HasValue) ? SqlCommandHelper.FormatAndEscapeColumnValue(transportOrderDocEntry.Value, dbTool.CultureInfo) : nullValue)
                   .Where.EscTableColumnName(tableName, "DocEntry").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(docEntry, dbTool.CultureInfo));

            return builder.ToString();
        }

        /// <summary>
        /// Returns with query that selects transporter contact person from OCRD.
        /// </summary>
        /// <param name="cardCode"></param>
        /// <param name="dbConn"></param>
        /// <returns>query that selects the transporter of the business partner</returns>
        public static string GetQueryGetTransporterName(string cardCode, TordeniaDbConnection dbConn)
        {
            // The card code goes through FormatAndEscapeColumnValue with the connection's culture,
            // like the other values in this class, before it is compared with OCRD.CardCode.
            var builder = dbConn.DbTool.GetQueryBuilder();

            // This returns the U_TORDENIA_RB_TRCD value of the given business partner. An unknown card
            // code returns no rows.
            builder.Select.EscTableColumnName("OCRD", "U_TORDENIA_RB_TRCD").CRLF
            .From.EscTableName("OCRD").CRLF
            .Where.EscTableColumnName("OCRD", "CardCode").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(cardCode, dbConn.DbCultureInfo));

            return builder.ToString();
        }

        /// <summary>
        /// Returns with query that selects DocTotal of an invoice.
        /// </summary>
        /// <param name="invoiceDocEntry"></param>
        /// <param name="dbConn"></param>
        /// <returns></returns>
        public static string GetQueryGetInvoiceDocTotal(int invoiceDocEntry, TordeniaDbConnection dbConn)
        {
            var builder = dbConn.DbTool.GetQueryBuilder();

            // The single column is DocTotal minus VatSum plus DiscSum of the OPCH row, returned
            // under the alias DocTotal. Example: DocTotal 1190, VatSum 190 and DiscSum 50 give
            // 1190 - 190 + 50 = 1050. A DocEntry with no OPCH row yields no rows.
            builder.Select.AppendFormat("{0} - {1} + {2}", 
                                        SqlCommandHelper.EscapeTableColumnName("OPCH", "DocTotal"),
                                        SqlCommandHelper.EscapeTableColumnName("OPCH", "VatSum"),
                                        SqlCommandHelper.EscapeTableColumnName("OPCH", "DiscSum")).As.EscColumnName("DocTotal").CRLF
            .From.EscTableName("OPCH").CRLF
            .Where.EscTableColumnName("OPCH", "DocEntry").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(invoiceDocEntry, dbConn.DbCultureInfo));

            return builder.ToString();
        }

        /// <summary>
        /// Returns with query that selects data about base document due to type and docentry.
        /// </summary>
        /// <param name="docEntry"></param>
        /// <param name="docType"></param>
        /// <param name="dbConn"></param>
        /// <returns></returns>
        public static string GetQueryGetDocumentData(int docEntry, string docType, TordeniaDbConnection dbConn)
        {
            var builder = dbConn.DbTool.GetQueryBuilder();

            // The docType string picks the header table, and the three cases build the same eight
            // columns and joins around it. A docType other than 15, 67 or 234000031 matches no
            // case, so nothing is appended to the fresh builder.
            switch (docType)
            {
                // Delivery case: the ODLN row is found by DocEntry.
                case "15": //dln
                    // CRD1 is left-joined on the header's ShipToCode and CardCode with AdresType
                    // S, and OCRY on that address's country. The header row therefore comes back
                    // even when no address matches, with City, ZipCode, Street and Country NULL.
                    builder.Select.EscTableColumnNameWithAlias("ODLN", "DocNum", "DocNum").Comma.CRLF
                                   .EscTableColumnNameWithAlias("ODLN", "DocDate", "DocDate").Comma.CRLF
                                   .EscTableColumnNameWithAlias("ODLN", "CardCode", "CardCode").Comma.CRLF
                                   .EscTableColumnNameWithAlias("ODLN", "CardName", "CardName").Comma.CRLF
                                   .EscTableColumnNameWithAlias("OCRY", "Name", "Country").Comma.CRLF
                                   .EscTableColumnNameWithAlias("CRD1", "City", "City").Comma.CRLF
                                   .EscTableColumnNameWithAlias("CRD1", "ZipCode", "ZipCode").Comma.CRLF
                                   .EscTableColumnNameWithAlias("CRD1", "Street", "Street").CRLF
                             .From.EscTableName("ODLN").CRLF
                                   .LeftJoin.EscTableName("CRD1").On.EscTableColumnName("CRD1", "Address").Eq.EscTableColumnName("ODLN", "ShipToCode").CRLF
                                   .And.EscTableColumnName("CRD1", "CardCode").Eq.EscTableColumnName("ODLN", "CardCode").CRLF
                                   .And.EscTableColumnName("CRD1", "AdresType").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue("S", dbConn.DbCultureInfo)).CRLF
                                   .LeftJoin.EscTableName("OCRY").On.EscTableColumnName("OCRY", "Code").Eq.EscTableColumnName("CRD1", "Country").CRLF
                             .Where.EscTableColumnName("ODLN", "DocEntry").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(docEntry, dbConn.DbCultureInfo));
                    break;
                // Stock transfer case, the same shape with OWTR as the header. OWTR's own CardCode
                // and ShipToCode locate the address.
                case "67": //owtr
                    builder.Select.EscTableColumnNameWithAlias("OWTR", "DocNum", "DocNum").Comma.CRLF
                                   .EscTableColumnNameWithAlias("OWTR", "DocDate", "DocDate").Comma.CRLF
                                   .EscTableColumnNameWithAlias("OWTR", "CardCode", "CardCode").Comma.CRLF
                                   .EscTableColumnNameWithAlias("OWTR", "CardName", "CardName").Comma.CRLF
                                   .EscTableColumnNameWithAlias("OCRY", "Name", "Country").Comma.CRLF
                                   .EscTableColumnNameWithAlias("CRD1", "City", "City").Comma.CRLF
                                   .EscTableColumnNameWithAlias("CRD1", "ZipCode", "ZipCode").Comma.CRLF
                                   .EscTableColumnNameWithAlias("CRD1", "Street", "Street").CRLF
                             .From.EscTableName("OWTR").CRLF
                                   .LeftJoin.EscTableName("CRD1").On.EscTableColumnName("CRD1", "Address").Eq.EscTableColumnName("OWTR", "ShipToCode").CRLF
                                   .And.EscTableColumnName("CRD1", "CardCode").Eq.EscTableColumnName("OWTR", "CardCode").CRLF
                                   .And.EscTableColumnName("CRD1", "AdresType").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue("S", dbConn.DbCultureInfo)).CRLF
                                   .LeftJoin.EscTableName("OCRY").On.EscTableColumnName("OCRY", "Code").Eq.EscTableColumnName("CRD1", "Country").CRLF
                             .Where.EscTableColumnName("OWTR", "DocEntry").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(docEntry, dbConn.DbCultureInfo));
                    break;
                // ORRR case, again the same columns and left joins, with ORRR as the header.
                case "234000031": //ORRR
                    builder.Select.EscTableColumnNameWithAlias("ORRR", "DocNum", "DocNum").Comma.CRLF
                                   .EscTableColumnNameWithAlias("ORRR", "DocDate", "DocDate").Comma.CRLF
                                   .EscTableColumnNameWithAlias("ORRR", "CardCode", "CardCode").Comma.CRLF
                                   .EscTableColumnNameWithAlias("ORRR", "CardName", "CardName").Comma.CRLF
                                   .EscTableColumnNameWithAlias("OCRY", "Name", "Country").Comma.CRLF
                                   .EscTableColumnNameWithAlias("CRD1", "City", "City").Comma.CRLF
                                   .EscTableColumnNameWithAlias("CRD1", "ZipCode", "ZipCode").Comma.CRLF
                                   .EscTableColumnNameWithAlias("CRD1", "Street", "Street").CRLF
                             .From.EscTableName("ORRR").CRLF
                                   .LeftJoin.EscTableName("CRD1").On.EscTableColumnName("CRD1", "Address").Eq.EscTableColumnName("ORRR", "ShipToCode").CRLF
                                   .And.EscTableColumnName("CRD1", "CardCode").Eq.EscTableColumnName("ORRR", "CardCode").CRLF
                                   .And.EscTableColumnName("CRD1", "AdresType").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue("S", dbConn.DbCultureInfo)).CRLF
                                   .LeftJoin.EscTableName("OCRY").On.EscTableColumnName("OCRY", "Code").Eq.EscTableColumnName("CRD1", "Country").CRLF
                             .Where.EscTableColumnName("ORRR", "DocEntry").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(docEntry, dbConn.DbCultureInfo));
                    break;
            }

            // The switch has no default, so an unmatched docType still reaches this return and
            // yields the builder's text without throwing.
            return builder.ToString();
        }

        /// <summary>
        /// Returns with query that selects availability of the document with the current parameters.
        /// </summary>
        /// <param name="docEntry"></param>
        /// <param name="baseEntry"></param>
        /// <param name="baseType"></param>
        /// <param name="dbConn"></param>
        /// <returns></returns>
        public static string GetQueryGetDocumentAvailability(int? docEntry, int baseEntry, string baseType, TordeniaDbConnection dbConn)
        {
            var builder = dbConn.DbTool.GetQueryBuilder();

            // COUNT(*) without GROUP BY always returns exactly one row. The count is named
            // DocEntry even though it holds a number of rows, and 0 means no transport order line
            // has this base type and entry.
            builder.Select.Append(" COUNT(*) AS ").EscColumnName("DocEntry").CRLF
           .From.EscTableName("TORDENIA_TOLI_RB").CRLF
           .Where.EscTableColumnName("TORDENIA_TOLI_RB", "BaseType").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(baseType, dbConn.DbCultureInfo)).CRLF
           .And.EscTableColumnName("TORDENIA_TOLI_RB", "BaseEntry").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(baseEntry, dbConn.DbCultureInfo));

            // When docEntry has a value, the lines of that transport order are left out of the
            // count. Example: transport orders 8 and 9 each have a line with base entry 100 and
            // base type 15. A null docEntry gives 2, and docEntry 8 gives 1.
            if (docEntry.HasValue)
            {
                // NotEq writes an inequality, and the condition is appended after a line break
                // with AND, so it narrows the filter on BaseType and BaseEntry.
                builder.CRLF.And.EscTableColumnName("TORDENIA_TOLI_RB", "DocEntry").NotEq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(docEntry.Value, dbConn.DbCultureInfo));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Returns with query that selects availability of the invoice with the current parameters.
        /// </summary>
        /// <param name="docEntry"></param>
        /// <param name="invoiceDocEntry"></param>
        /// <param name="dbConn"></param>
        /// <returns></returns>
        public static string GetQueryGetInvoiceAvailability(int? docEntry, int invoiceDocEntry, TordeniaDbConnection dbConn)
        {
            var builder = dbConn.DbTool.GetQueryBuilder();

            // The same counting pattern runs against TORDENIA_TOHE_RB and counts the transport
            // order headers whose InvoiceDocEntry equals the given invoice, always in one row.
            builder.Select.Append(" COUNT(*) AS ").EscColumnName("DocEntry").CRLF
            .From.EscTableName("TORDENIA_TOHE_RB").CRLF
            .Where.EscTableColumnName("TORDENIA_TOHE_RB", "InvoiceDocEntry").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(invoiceDocEntry, dbConn.DbCultureInfo));

            // A docEntry value excludes that header. Example: header 5 is the only one linked to
            // invoice 300, so docEntry 5 gives 0 and a null docEntry gives 1.
            if (docEntry.HasValue)
            {
                builder.CRLF.And.EscTableColumnName("TORDENIA_TOHE_RB", "DocEntry").NotEq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(docEntry.Value, dbConn.DbCultureInfo));
            }

            return builder.ToString();
        }

        /// <summary>
        /// If <paramref name="firstWhereClause"/> is <c>true</c> then this method returns with 'WHERE' and negates the value of <paramref name="firstWhereClause"/> else this method returns with 'AND'.
        /// </summary>
        /// <param name="firstWhereClause"></param>
        /// <returns></returns>
        private static string AddCondition(ref bool firstWhereClause)
        {
            // Returns WHERE on the first call for a given flag and AND on every later call. Both
            // are padded with spaces so they can sit between the pieces appended before and after
            // them.
            string condition = (firstWhereClause) ? " WHERE " : " AND ";
            // Clearing the flag through ref is what makes the next call return AND. Starting again
            // with a flag that is still true would write a second WHERE.
            firstWhereClause = false;
            return condition;
        }

        /// <summary>
        /// Returns with select query for find transport order with the current filter and selected columns.
        /// </summary>
        /// <remarks>If transporter is not empty, returns the transport order where the transporter is the given parameter.
        /// If transport number is greater than 0, returns the transport order where the docEntry is the given parameter.
        /// If transport status is not empty, returns the transport order where the doc status is the given parameter.
        /// </remarks>
        /// <param name="transporter"></param>
        /// <param name="transportStatus"></param>
        /// <param name="docEntry"></param>
        /// <param name="docStatus"></param>
        /// <param name="loadDate"></param>
        /// <param name="invoiceNumber"></param>
        /// <param name="routeNumber"></param>
        /// <param name="selectColumns">Name of the column that must be entered in the result table.</param>
        /// <param name="dbConn"></param>
        /// <returns>select query for find transport order with the current filter</returns>
        public static string GetQueryFindTransportOrder(string transporter, string transportStatus, int? docEntry, string docStatus, DateTime? loadDate, int? invoiceNumber, string routeNumber,
                                                        List<string> selectColumns, TordeniaDbConnection dbConn)
        {
            var builder = dbConn.DbTool.GetQueryBuilder();
            // InternalKey is always the first column. Names in selectColumns are appended after it
            // without a table prefix, so they must be columns of TORDENIA_TOHE_RB. An empty list yields
            // InternalKey only.
            builder.Select.EscTableColumnNameWithAlias("TORDENIA_TOHE_RB", "DocEntry", "InternalKey");

            // Each extra name is written after a line break and a comma, so InternalKey stays the
            // first column. A name that appears twice in selectColumns is written twice.
            foreach (string columnName in selectColumns)
            {
                builder.CRLF.Comma
                       .EscColumnName(columnName);
            }
            builder.CRLF.From.EscTableName("TORDENIA_TOHE_RB");

            // This one flag is passed to AddCondition by every optional filter below. Whichever
            // filter is added first opens the WHERE clause and the rest follow with AND, and with
            // no filter set no WHERE is written and every row is returned. Example: only
            // transporter C1 and docStatus O set gives WHERE TransporterCardCode = C1 AND
            // DocStatus = O, with the values escaped by the helper.
            bool firstCondition = true;

            // transporter and routeNumber are tested with IsNullOrEmpty, so a string of spaces
            // still adds a filter. transportStatus and docStatus use IsNullOrWhiteSpace and skip
            // such a string.
            if (!string.IsNullOrEmpty(transporter))
            {
                // Filter columns are written without a table prefix. This does not clash because
                // TORDENIA_TOHE_RB is the only table in FROM.
                builder.CRLF.Append(AddCondition(ref firstCondition)).EscColumnName("TransporterCardCode").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(transporter, dbConn.DbCultureInfo));
            }

            if (!string.IsNullOrEmpty(routeNumber))
            {
                // The route number is matched against the DocNum column as an escaped string
                // value.
                builder.CRLF.Append(AddCondition(ref firstCondition)).EscColumnName("DocNum").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(routeNumber, dbConn.DbCultureInfo));
            }

            if (!string.IsNullOrWhiteSpace(transportStatus))
            {
                builder.CRLF.Append(AddCondition(ref firstCondition)).EscColumnName("TransportStatus").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(transportStatus, dbConn.DbCultureInfo));
            }
            
            // Any value adds the filter, 0 included. The nullable itself is handed to the
            // formatter, but only when it has a value.
            if (docEntry.HasValue)
            {
                builder.CRLF.Append(AddCondition(ref firstCondition)).EscColumnName("DocEntry")
                       .Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(docEntry, dbConn.DbCultureInfo));
            }

            if (!string.IsNullOrWhiteSpace(docStatus))
            {
                // docStatus is compared with DocStatus as escaped text, after whitespace-only
                // input has already been skipped.
                builder.CRLF.Append(AddCondition(ref firstCondition)).EscColumnName("DocStatus").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(docStatus, dbConn.DbCultureInfo));
            }

            // The date filter is an equality test on LoadDate, and the nullable date is formatted
            // with the connection's culture.
            if (loadDate.HasValue)
            {
                builder.CRLF.Append(AddCondition(ref firstCondition)).EscColumnName("LoadDate").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(loadDate, dbConn.DbCultureInfo));
            }

            if (invoiceNumber.HasValue)
            {
                // invoiceNumber is compared with the InvoiceDocEntry column.
                builder.CRLF.Append(AddCondition(ref firstCondition)).EscColumnName("InvoiceDocEntry").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(invoiceNumber, dbConn.DbCultureInfo));
            }
            // Sorting on DocEntry gives the same order whichever filters were applied.
            builder.CRLF.OrderBy.EscColumnName("DocEntry");

            return builder.ToString();
        }

        /// <summary>
        /// Returns with query that selects the Total Volume, Total Weight and Loading Meter for by DocEntries and Object Type in TORDENIA_RB_TRANSPORTORDER_DIMENSIONS table concurrently.
        /// </summary>
        /// <param name="docEntries">List of docEntries.</param>
        /// <param name="docType">Object type.</param>
        /// <param name="dbConn"></param>
        /// <returns></returns>
        public static string GetQueryGetVolumeWeightTransportOrder(List<int> docEntries, string docType, TordeniaDbConnection dbConn)
        {
            // The inner query is limited to dimension rows whose DocEntry is in docEntries and
            // whose ObjType equals docType, so an entry of another document type with the same
            // number is not counted.
            var builder = dbConn.DbTool.GetQueryBuilder();

            // The inner SELECT groups by ObjType and LUID, and since ObjType is fixed by the
            // filter, it yields one row per LUID holding the largest volume, weight and loading
            // meter among that LUID's rows. The outer SELECT then sums per LUID over that single
            // row. Example: LUID 5 has weight 20 on document 10 and weight 20 again on document
            // 11, so the result is 20, not 40. The derived table is aliased d, which SQL requires
            // for a subquery in FROM.
            builder.Select.AppendFormat("SUM ({0}) AS {1}", SqlCommandHelper.EscapeColumnName("TotalVolume"), SqlCommandHelper.EscapeColumnName("TotalVolume")).Comma
                   .AppendFormat("{0} AS {1}", SqlCommandHelper.EscapeColumnName("LUID"), SqlCommandHelper.EscapeColumnName("LUID")).Comma
                   .AppendFormat("SUM ({0}) AS {1}", SqlCommandHelper.EscapeColumnName("TotalWeight"), SqlCommandHelper.EscapeColumnName("TotalWeight")).Comma
                   .AppendFormat("SUM ({0}) AS {1}", SqlCommandHelper.EscapeColumnName("LoadingMeter"), SqlCommandHelper.EscapeColumnName("LoadingMeter"))
                   .CRLF.From
                   .CRLF.Append("(").Select.AppendFormat("MAX ({0}) AS {1}", SqlCommandHelper.EscapeTableColumnName("TORDENIA_RB_TRANSPORTORDER_DIMENSIONS", "TotalVolume"), SqlCommandHelper.EscapeColumnName("TotalVolume")).Comma
                   .AppendFormat("{0} AS {1}", SqlCommandHelper.EscapeTableColumnName("TORDENIA_RB_TRANSPORTORDER_DIMENSIONS", "LUID"), SqlCommandHelper.EscapeColumnName("LUID")).Comma
                   .AppendFormat("MAX ({0}) AS {1}", SqlCommandHelper.EscapeTableColumnName("TORDENIA_RB_TRANSPORTORDER_DIMENSIONS", "TotalWeight"), SqlCommandHelper.EscapeColumnName("TotalWeight")).Comma
                   .AppendFormat("MAX ({0}) AS {1}", SqlCommandHelper.EscapeTableColumnName("TORDENIA_RB_TRANSPORTORDER_DIMENSIONS", "LoadingMeter"), SqlCommandHelper.EscapeColumnName("LoadingMeter"))
                   .CRLF.From
                   .CRLF.EscTableName("TORDENIA_RB_TRANSPORTORDER_DIMENSIONS")
                   .CRLF.Where
                   .EscTableColumnName("TORDENIA_RB_TRANSPORTORDER_DIMENSIONS", "DocEntry").In.AppendFormat("( {0} ) ", SqlCommandHelper.FormatAndEscapeColumnValue(docEntries, dbConn.DbTool.CultureInfo))
                   .CRLF.And.EscTableColumnName("TORDENIA_RB_TRANSPORTORDER_DIMENSIONS", "ObjType").Eq.AppendFormat(" {0}  ", SqlCommandHelper.FormatAndEscapeColumnValue(docType, dbConn.DbTool.CultureInfo))
                   .GroupBy.EscColumnName("ObjType").Comma.EscColumnName("LUID")
                   .Append(") d").GroupBy.EscColumnName("LUID");


            return builder.ToString();
        }


        /// <summary>
        /// Returns with query that selects the shipToCode for by DocEntries in OWTR and ODLN table concurrently.
        /// </summary>
        /// <param name="docEntries">List of docEntries.</param>
        /// <param name="docType">Object type.</param>
        /// <param name="dbConn"></param>
        /// <returns></returns>
        public static string GetQueryGetInfoTransportOrder(List<int> docEntries, string docType, TordeniaDbConnection dbConn)
        {
            // Each case returns ShipToAddress and ShippingID for the documents listed in
            // docEntries. A docType other than 15, 67 or 234000031 appends nothing.
            var builder = dbConn.DbTool.GetQueryBuilder();
            switch (docType)
            {
                    case "15":
                    // Inner joins through TORDENIA_DLPL, TORDENIA_PLLI and TORDENIA_PLPH keep only deliveries
                    // that have a pick list link. GROUP BY returns each distinct address and
                    // shipping ID pair once.
                    builder.Select.EscTableColumnNameWithAlias("ODLN", "Address2", "ShipToAddress").Comma
                                  .EscTableColumnName("TORDENIA_PLPH", "ShippingID").CRLF
                           .From
                           .CRLF.EscTableName("ODLN")
                           .CRLF.Join.EscTableName("DLN1").On.EscTableColumnName("DLN1", "DocEntry").Eq.EscTableColumnName("ODLN", "DocEntry")
                           .CRLF.Join.EscTableName("TORDENIA_DLPL").On.EscTableColumnName("TORDENIA_DLPL", "SalesDeliveryNoteLineDocEntry").Eq.EscTableColumnName("DLN1", "DocEntry")
                           .CRLF.And.EscTableColumnName("TORDENIA_DLPL", "SalesDeliveryNoteLineLineNum").Eq.EscTableColumnName("DLN1", "LineNum")
                           .CRLF.Join.EscTableName("TORDENIA_PLLI").On.EscTableColumnName("TORDENIA_PLLI", "DocEntry").Eq.EscTableColumnName("TORDENIA_DLPL", "PickListLineDocEntry")
                           .CRLF.And.EscTableColumnName("TORDENIA_PLLI", "LineNum").Eq.EscTableColumnName("TORDENIA_DLPL", "PickListLineLineNum")
                           .CRLF.Join.EscTableName("TORDENIA_PLPH").On.EscTableColumnName("TORDENIA_PLPH", "DocEntry").Eq.EscTableColumnName("TORDENIA_PLLI", "BaseEntry")
                           .CRLF.Where.EscTableColumnName("ODLN", "DocEntry").In.AppendFormat("( {0} ) ", SqlCommandHelper.FormatAndEscapeColumnValue(docEntries, dbConn.DbTool.CultureInfo))
                           .GroupBy.EscTableColumnName("ODLN", "Address2").Comma
                                .EscTableColumnName("TORDENIA_PLPH", "ShippingID");
                        break;
                     case "67":
                    // Stock transfer case: the address is not read from a column. It is assembled
                    // from the transfer's target warehouse, OWTR.ToWhsCode, as name, street, zip
                    // code - city, country, e.g. North, Main 1, 1000 - Town, Land. OWHS and OCRY
                    // are inner joins, so a transfer whose target warehouse or that warehouse's
                    // country has no row drops out. The pick list chain through TORDENIA_DLPL,
                    // TORDENIA_PLLI and TORDENIA_PLPH is followed from the transfer lines, as it
                    // is from delivery lines in the first case.
                    builder.Select
                           .AppendFormat("({0} + ', ' + {1} + ', ' +{2} + ' - ' + {3} + ', ' + {4}) as {5} ", 
                                SqlCommandHelper.EscapeTableColumnName("OWHS", "WhsName"), 
                                SqlCommandHelper.EscapeTableColumnName("OWHS", "Street"),
                                SqlCommandHelper.EscapeTableColumnName("OWHS", "ZipCode"), 
                                SqlCommandHelper.EscapeTableColumnName("OWHS", "City"), 
                                SqlCommandHelper.EscapeTableColumnName("OCRY", "Name"), 
                                SqlCommandHelper.EscapeColumnName("ShipToAddress")).Comma
                           .EscTableColumnName("TORDENIA_PLPH", "ShippingID").CRLF
                        .From
                           .CRLF.EscTableName("OWTR")
                           .CRLF.Join.EscTableName("WTR1").On.EscTableColumnName("WTR1", "DocEntry").Eq.EscTableColumnName("OWTR", "DocEntry")
                           .CRLF.Join.EscTableName("OWHS").On.EscTableColumnName("OWHS", "WhsCode").Eq.EscTableColumnName("OWTR", "ToWhsCode")
                           .CRLF.Join.EscTableName("OCRY").On.EscTableColumnName("OWHS", "Country").Eq.EscTableColumnName("OCRY", "Code")
                           .CRLF.Join.EscTableName("TORDENIA_DLPL").On.EscTableColumnName("TORDENIA_DLPL", "StockTransferDocEntry").Eq.EscTableColumnName("WTR1", "DocEntry")
                           .CRLF.And.EscTableColumnName("TORDENIA_DLPL", "StockTransferLineNum").Eq.EscTableColumnName("WTR1", "LineNum")
                           .CRLF.Join.EscTableName("TORDENIA_PLLI").On.EscTableColumnName("TORDENIA_PLLI", "DocEntry").Eq.EscTableColumnName("TORDENIA_DLPL", "PickListLineDocEntry")
                           .CRLF.And.EscTableColumnName("TORDENIA_PLLI", "LineNum").Eq.EscTableColumnName("TORDENIA_DLPL", "PickListLineLineNum")
                           .CRLF.Join.EscTableName("TORDENIA_PLPH").On.EscTableColumnName("TORDENIA_PLPH", "DocEntry").Eq.EscTableColumnName("TORDENIA_PLLI", "BaseEntry")
                           .CRLF.Where.EscTableColumnName("OWTR", "DocEntry").In.AppendFormat("( {0} ) ", SqlCommandHelper.FormatAndEscapeColumnValue(docEntries, dbConn.DbTool.CultureInfo))
                           .GroupBy.EscTableColumnName("OWHS", "WhsName").Comma
                                .EscTableColumnName("OWHS", "Street").Comma
                                .EscTableColumnName("OWHS", "ZipCode").Comma
                                .EscTableColumnName("OWHS", "City").Comma
                                .EscTableColumnName("OCRY", "Name").Comma
                                .EscTableColumnName("TORDENIA_PLPH", "ShippingID");
                    break;

                        case "234000031":
                    // Return case: no pick list tables are joined, and ShippingID is a NULL
                    // literal, so the result still has the same two columns as the other cases.
                    // Grouping on Address2 returns each distinct address of the given documents
                    // once. The RRR1 join only limits the result to documents that have lines.
                    builder.Select.EscTableColumnNameWithAlias("ORRR", "Address2", "ShipToAddress").Comma
                                  .AppendFormat("null as {0} ", SqlCommandHelper.EscapeColumnName("ShippingID")).CRLF
                           .From
                           .CRLF.EscTableName("ORRR")
                           .CRLF.Join.EscTableName("RRR1").On.EscTableColumnName("RRR1", "DocEntry").Eq.EscTableColumnName("ORRR", "DocEntry")
                           .CRLF.Where.EscTableColumnName("ORRR", "DocEntry").In.AppendFormat("( {0} ) ", SqlCommandHelper.FormatAndEscapeColumnValue(docEntries, dbConn.DbTool.CultureInfo))
                           .GroupBy.EscTableColumnName("ORRR", "Address2");
                    break;
            }
            return builder.ToString();
        }


        /// <summary>
        /// Returns with query that selects the volume for by DocEntries and Object Type concurrently.
        /// </summary>
        /// <param name="docEntries">List of docEntries.</param>
        /// <param name="docType">Object type.</param>
        /// <param name="dbConn"></param>
        /// <returns></returns>
        public static string GetQueryGetVolumeTransportOrder(List<int> docEntries, string docType, TordeniaDbConnection dbConn)
        {
            var builder = dbConn.DbTool.GetQueryBuilder();

            // Every case returns one number, aliased SHeight1, summed over the TORDENIA_LUID rows
            // whose InternalKey the subquery lists. Each side of a unit is multiplied by its
            // unit's SizeInMM and by 1E-3. Example: sizes 120, 80 and 1500 with SizeInMM 10, 10
            // and 1 give 1.2 × 0.8 × 1.5 = 1.44. A NULL size counts as 0. A unit with no OLGT
            // match makes that product NULL, which SUM skips, and the outer ISNULL turns an empty
            // or all-NULL sum into 0.
            switch (docType)
            {
                // Length and width come from TORDENIA_OITM_MANAGED_BY_TORDENIA, with their units
                // taken from TORDENIA_OITM_MEASUREMENTS. Height comes from the TORDENIA_LUID row,
                // in the length unit read from OADM.DefLengthU. The inner join on
                // LogisticCarrierCode keeps only units whose carrier item is in the managed item
                // table. In the subquery, field values containing '|' and empty ones are dropped
                // before the text is converted to INT. Because the outer query reads TORDENIA_LUID
                // rows through IN, a unit named on several lines is counted once.
                case "15":
                    //in case type is delivery
                    builder.Select
                           .AppendFormat("ISNULL(SUM((isnull({0},0)  * {1} * 1E-3) * (isnull({2},0)  * {3} * 1E-3) * (isnull({4},0)  * {5} * 1E-3)),0) as {6} "
                                            , SqlCommandHelper.EscapeTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "SLength1")
                                            , SqlCommandHelper.EscapeTableColumnName("M1", "SizeInMM")
                                            , SqlCommandHelper.EscapeTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "SWidth1")
                                            , SqlCommandHelper.EscapeTableColumnName("M2", "SizeInMM")
                                            , SqlCommandHelper.EscapeTableColumnName("TORDENIA_LUID", "Height")
                                            , SqlCommandHelper.EscapeTableColumnName("M3", "SizeInMM")
                                            , SqlCommandHelper.EscapeColumnName("SHeight1")).CRLF
                           .From.CRLF.EscTableName("TORDENIA_LUID")
                           .CRLF.Join.EscTableName("TORDENIA_OITM_MANAGED_BY_TORDENIA").On.EscTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "ItemCode").Eq.EscTableColumnName("TORDENIA_LUID", "LogisticCarrierCode")
                           .CRLF.LeftJoin.EscTableName("TORDENIA_OITM_MEASUREMENTS").On.EscTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "ItemCode").Eq.EscTableColumnName("TORDENIA_OITM_MEASUREMENTS", "ItemCode")
                           .CRLF.LeftJoin.EscTableNameWithAlias("OLGT", "M1").On.EscTableColumnName("TORDENIA_OITM_MEASUREMENTS", "SLen1Unit").Eq.EscTableColumnName("M1", "UnitCode")
                           .CRLF.LeftJoin.EscTableNameWithAlias("OLGT", "M2").On.EscTableColumnName("TORDENIA_OITM_MEASUREMENTS", "SWdth1Unit").Eq.EscTableColumnName("M2", "UnitCode")
                           .CRLF.LeftJoin.EscTableNameWithAlias("OLGT", "M3").On.AppendFormat("(SELECT {0} FROM {1} ) "
                                                                                                , SqlCommandHelper.EscapeTableColumnName("OADM", "DefLengthU")
                                                                                                , SqlCommandHelper.EscapeTableName("OADM")).Eq.EscTableColumnName("M3", "UnitCode")
                           .CRLF.Where.EscTableColumnName("TORDENIA_LUID", "InternalKey").In.Append(" ( ")
                           .CRLF.Select.Distinct.CRLF.AppendFormat("CONVERT(INT,CONVERT(NVARCHAR(100),{0})) as {1} "
                                                                    , SqlCommandHelper.EscapeTableColumnName("DLN1", "U_TORDENIA_LUID")
                                                                    , SqlCommandHelper.EscapeColumnName("U_TORDENIA_LUID"))
                           .CRLF.From.EscTableName("DLN1")
                           .CRLF.LeftJoin.EscTableName("TORDENIA_OITM_MANAGED_BY_TORDENIA")
                            .On.EscTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "ItemCode").Eq.EscTableColumnName("DLN1", "ItemCode")
                            .CRLF.And.EscTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "U_TORDENIA_LOCA").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue("N", dbConn.DbTool.CultureInfo))
                            .CRLF.Where.EscTableColumnName("DLN1", "DocEntry").In.AppendFormat("( {0} ) ", SqlCommandHelper.FormatAndEscapeColumnValue(docEntries, dbConn.DbTool.CultureInfo))
                            .And.EscTableColumnName("DLN1", "U_TORDENIA_LUID").Append(" not like '%|%'")
                            .And.AppendFormat("CONVERT(NVARCHAR(100),{0}) <> '' ", SqlCommandHelper.EscapeTableColumnName("DLN1", "U_TORDENIA_LUID"))
                            .Append(" )");
                    break;
                // The DISTINCT INT conversion and the '|' and empty-value exclusions work on
                // U_TORDENIA_SLUI exactly as they do on the delivery line field.
                case "67":
                    // The volume formula and joins are the same as in the delivery branch. Only
                    // the source of the unit keys changes: U_TORDENIA_SLUI on WTR1.
                    builder.Select
                           .AppendFormat("ISNULL(SUM((isnull({0},0)  * {1} * 1E-3) * (isnull({2},0)  * {3} * 1E-3) * (isnull({4},0)  * {5} * 1E-3)),0) as {6} "
                                            , SqlCommandHelper.EscapeTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "SLength1")
                                            , SqlCommandHelper.EscapeTableColumnName("M1", "SizeInMM")
                                            , SqlCommandHelper.EscapeTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "SWidth1")
                                            , SqlCommandHelper.EscapeTableColumnName("M2", "SizeInMM")
                                            , SqlCommandHelper.EscapeTableColumnName("TORDENIA_LUID", "Height")
                                            , SqlCommandHelper.EscapeTableColumnName("M3", "SizeInMM")
                                            , SqlCommandHelper.EscapeColumnName("SHeight1")).CRLF
                           .From.CRLF.EscTableName("TORDENIA_LUID")
                           .CRLF.Join.EscTableName("TORDENIA_OITM_MANAGED_BY_TORDENIA").On.EscTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "ItemCode").Eq.EscTableColumnName("TORDENIA_LUID", "LogisticCarrierCode")
                           .CRLF.LeftJoin.EscTableName("TORDENIA_OITM_MEASUREMENTS").On.EscTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "ItemCode").Eq.EscTableColumnName("TORDENIA_OITM_MEASUREMENTS", "ItemCode")
                           .CRLF.LeftJoin.EscTableNameWithAlias("OLGT", "M1").On.EscTableColumnName("TORDENIA_OITM_MEASUREMENTS", "SLen1Unit").Eq.EscTableColumnName("M1", "UnitCode")
                           .CRLF.LeftJoin.EscTableNameWithAlias("OLGT", "M2").On.EscTableColumnName("TORDENIA_OITM_MEASUREMENTS", "SWdth1Unit").Eq.EscTableColumnName("M2", "UnitCode")
                           .CRLF.LeftJoin.EscTableNameWithAlias("OLGT", "M3").On.AppendFormat("(SELECT {0} FROM {1} ) "
                                                                                                , SqlCommandHelper.EscapeTableColumnName("OADM", "DefLengthU")
                                                                                                , SqlCommandHelper.EscapeTableName("OADM")).Eq.EscTableColumnName("M3", "UnitCode")
                           .CRLF.Where.EscTableColumnName("TORDENIA_LUID", "InternalKey").In.Append(" ( ")
                           .CRLF.Select.Distinct.CRLF.AppendFormat("CONVERT(INT,CONVERT(NVARCHAR(100),{0})) as {1} "
                                                                    , SqlCommandHelper.EscapeTableColumnName("WTR1", "U_TORDENIA_SLUI")
                                                                    , SqlCommandHelper.EscapeColumnName("U_TORDENIA_SLUI"))
                           .CRLF.From.EscTableName("WTR1")
                           .CRLF.LeftJoin.EscTableName("TORDENIA_OITM_MANAGED_BY_TORDENIA")
                            .On.EscTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "ItemCode").Eq.EscTableColumnName("WTR1", "ItemCode")
                            .CRLF.And.EscTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "U_TORDENIA_LOCA").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue("N", dbConn.DbTool.CultureInfo))
                            .CRLF.Where.EscTableColumnName("WTR1", "DocEntry").In.AppendFormat("( {0} ) ", SqlCommandHelper.FormatAndEscapeColumnValue(docEntries, dbConn.DbTool.CultureInfo))
                            .And.EscTableColumnName("WTR1", "U_TORDENIA_SLUI").Append(" not like '%|%'")
                            .And.AppendFormat("CONVERT(NVARCHAR(100),{0}) <> '' ", SqlCommandHelper.EscapeTableColumnName("WTR1", "U_TORDENIA_SLUI"))
                            .Append(" )");
                    break;

                case "234000031":

                    // The formula and joins are again the same as in the delivery branch. Here the
                    // unit keys come from U_TORDENIA_LUID on RRR1.
                    builder.Select
                           .AppendFormat("ISNULL(SUM((isnull({0},0)  * {1} * 1E-3) * (isnull({2},0)  * {3} * 1E-3) * (isnull({4},0)  * {5} * 1E-3)),0) as {6} "
                                            , SqlCommandHelper.EscapeTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "SLength1")
                                            , SqlCommandHelper.EscapeTableColumnName("M1", "SizeInMM")
                                            , SqlCommandHelper.EscapeTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "SWidth1")
                                            , SqlCommandHelper.EscapeTableColumnName("M2", "SizeInMM")
                                            , SqlCommandHelper.EscapeTableColumnName("TORDENIA_LUID", "Height")
                                            , SqlCommandHelper.EscapeTableColumnName("M3", "SizeInMM")
                                            , SqlCommandHelper.EscapeColumnName("SHeight1")).CRLF
                           .From.CRLF.EscTableName("TORDENIA_LUID")
                           .CRLF.Join.EscTableName("TORDENIA_OITM_MANAGED_BY_TORDENIA").On.EscTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "ItemCode").Eq.EscTableColumnName("TORDENIA_LUID", "LogisticCarrierCode")
                           .CRLF.LeftJoin.EscTableName("TORDENIA_OITM_MEASUREMENTS").On.EscTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "ItemCode").Eq.EscTableColumnName("TORDENIA_OITM_MEASUREMENTS", "ItemCode")
                           .CRLF.LeftJoin.EscTableNameWithAlias("OLGT", "M1").On.EscTableColumnName("TORDENIA_OITM_MEASUREMENTS", "SLen1Unit").Eq.EscTableColumnName("M1", "UnitCode")
                           .CRLF.LeftJoin.EscTableNameWithAlias("OLGT", "M2").On.EscTableColumnName("TORDENIA_OITM_MEASUREMENTS", "SWdth1Unit").Eq.EscTableColumnName("M2", "UnitCode")
                           .CRLF.LeftJoin.EscTableNameWithAlias("OLGT", "M3").On.AppendFormat("(SELECT {0} FROM {1} ) "
                                                                                                , SqlCommandHelper.EscapeTableColumnName("OADM", "DefLengthU")
                                                                                                , SqlCommandHelper.EscapeTableName("OADM")).Eq.EscTableColumnName("M3", "UnitCode")
                           .CRLF.Where.EscTableColumnName("TORDENIA_LUID", "InternalKey").In.Append(" ( ")
                           .CRLF.Select.Distinct.CRLF.AppendFormat("CONVERT(INT,CONVERT(NVARCHAR(100),{0})) as {1} "
                                                                    , SqlCommandHelper.EscapeTableColumnName("RRR1", "U_TORDENIA_LUID")
                                                                    , SqlCommandHelper.EscapeColumnName("U_TORDENIA_LUID"))
                           .CRLF.From.EscTableName("RRR1")
                           .CRLF.LeftJoin.EscTableName("TORDENIA_OITM_MANAGED_BY_TORDENIA")
                            .On.EscTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "ItemCode").Eq.EscTableColumnName("RRR1", "ItemCode")
                            .CRLF.And.EscTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "U_TORDENIA_LOCA").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue("N", dbConn.DbTool.CultureInfo))
                            .CRLF.Where.EscTableColumnName("RRR1", "DocEntry").In.AppendFormat("( {0} ) ", SqlCommandHelper.FormatAndEscapeColumnValue(docEntries, dbConn.DbTool.CultureInfo))
                            .And.EscTableColumnName("RRR1", "U_TORDENIA_LUID").Append(" not like '%|%'")
                            .And.AppendFormat("CONVERT(NVARCHAR(100),{0}) <> '' ", SqlCommandHelper.EscapeTableColumnName("RRR1", "U_TORDENIA_LUID"))
                            .Append(" )");
                    break;

            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns a query where lock quantity is bigger than openquantity of order.
        /// </summary>
        /// <param name="docEntry"></param>
        /// <param name="dbTool"></param>
        /// <returns></returns>
        public static string GetQueryDiffInventoryLocking(int docEntry, DbTool dbTool)
        {
            // The lock subquery first sums TORDENIA_DOLL per DocEntry, LineNum and ObjType and is
            // aliased TORDENIA_DOLL, so the outer references to that name read the summed value.
            // Several lock rows on one line therefore cannot multiply the reservation rows that
            // are summed. OpenQty and LockedQuantity are in the GROUP BY, not inside SUM, so each
            // counts once per line. Only reservations whose BaseEntry is docEntry are read.
            var builder = dbTool.GetQueryBuilder();

            // The result is the stock reserved in TORDENIA_INLD minus what is still open on the sales
            // order line after the TORDENIA_DOLL locks. For example, open 10, locked 4 and reserved 7
            // gives 7 - (10 - 4) = 1. A missing order line or lock counts as 0 through ISNULL.
            builder.Select.AppendFormat("{0}, {1}, (sum({2}) - (isnull({3},0) - isnull({4},0))) as {5} "
                , SqlCommandHelper.EscapeTableColumnName("TORDENIA_INLD", "BaseEntry")
                , SqlCommandHelper.EscapeTableColumnName("TORDENIA_INLD", "BaseLine")
                , SqlCommandHelper.EscapeTableColumnName("TORDENIA_INLD", "Quantity")
                , SqlCommandHelper.EscapeTableColumnName("RDR1", "OpenQty")
                , SqlCommandHelper.EscapeTableColumnName("TORDENIA_DOLL", "LockedQuantity")
                , SqlCommandHelper.EscapeColumnName("Quantity"))

               .CRLF.From.CRLF.EscTableName("TORDENIA_INLD")
               .CRLF.LeftJoin.EscTableName("RDR1")
               .On.EscTableColumnName("RDR1", "DocEntry").Eq.EscTableColumnName("TORDENIA_INLD", "BaseEntry")
               .CRLF.And.EscTableColumnName("RDR1", "LineNum").Eq.EscTableColumnName("TORDENIA_INLD", "BaseLine")
               .CRLF.And.EscTableColumnName("TORDENIA_INLD", "BaseType").Eq.EscTableColumnName("RDR1", "ObjType")
               .CRLF.LeftJoin.AppendFormat("(")
                    .CRLF.Select.AppendFormat("SUM({0}) as {1} ", SqlCommandHelper.EscapeTableColumnName("TORDENIA_DOLL", "LockedQuantity"), SqlCommandHelper.EscapeColumnName("LockedQuantity")).Comma
                    .EscTableColumnName("TORDENIA_DOLL", "DocEntry").Comma.EscTableColumnName("TORDENIA_DOLL", "LineNum").Comma.EscTableColumnName("TORDENIA_DOLL", "ObjType")
                    .CRLF.From.CRLF.EscTableName("TORDENIA_DOLL")
                    .GroupBy.EscTableColumnName("TORDENIA_DOLL", "DocEntry").Comma.EscTableColumnName("TORDENIA_DOLL", "LineNum").Comma.EscTableColumnName("TORDENIA_DOLL", "ObjType")
                .CRLF.AppendFormat(") AS ")
               .CRLF.EscTableName("TORDENIA_DOLL")
               .On.EscTableColumnName("RDR1", "DocEntry").Eq.EscTableColumnName("TORDENIA_DOLL", "DocEntry")
               .CRLF.And.EscTableColumnName("RDR1", "LineNum").Eq.EscTableColumnName("TORDENIA_DOLL", "LineNum")
               .CRLF.And.EscTableColumnName("TORDENIA_DOLL", "ObjType").Eq.EscTableColumnName("RDR1", "ObjType")
               .CRLF.Where.EscTableColumnName("TORDENIA_INLD", "BaseEntry").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(docEntry, dbTool.CultureInfo))
               .CRLF.GroupBy.EscTableColumnName("TORDENIA_INLD", "BaseEntry").Comma.EscTableColumnName("TORDENIA_INLD", "BaseLine").Comma.EscTableColumnName("RDR1", "OpenQty").Comma.EscTableColumnName("TORDENIA_DOLL", "LockedQuantity")
               .CRLF.AppendFormat("having(sum({0}) > (isnull({1},0)- isnull({2}, 0)))"
                    , SqlCommandHelper.EscapeTableColumnName("TORDENIA_INLD", "Quantity")
                    , SqlCommandHelper.EscapeTableColumnName("RDR1", "OpenQty")
                    , SqlCommandHelper.EscapeTableColumnName("TORDENIA_DOLL", "LockedQuantity"));
            // The HAVING clause repeats the select expression as a test, so only lines where the
            // reserved quantity exceeds the open quantity minus the locked quantity come back.
            // With open 10 and locked 4, a reservation of 6 gives 0 and is left out, while 7 gives
            // 1 and is kept.
            return builder.ToString();
        }

        /// <summary>
        /// Returns a query where quantity of locked stocks are not bigger than openquantity of order.
        /// </summary>
        /// <param name="docEntry"></param>
        /// <param name="dbTool"></param>
        /// <returns></returns>
        public static string GetQueryNotLockedStock(int docEntry, DbTool dbTool)
        {
            // Inner joins keep only order lines whose warehouse has a TORDENIA_OSWH row and whose
            // item is in TORDENIA_OITM_MANAGED_BY_TORDENIA with InvntItem Y. That warehouse's Code
            // is returned next to the order's WhsCode, CardCode and CardName. Reservations are
            // left-joined and summed, while the pre-summed locks are joined and grouped as in
            // GetQueryDiffInventoryLocking, so several lock rows do not multiply the reservation
            // rows.
            var builder = dbTool.GetQueryBuilder();

            // The result is what is still open on the order line after the TORDENIA_DOLL locks and the
            // TORDENIA_INLD reservations are subtracted. For example, open 10, locked 4 and reserved 3
            // gives 10 - (4 + 3) = 3. ISNULL inside the SUM lets a line with no reservation count
            // as 0 instead of producing NULL.
            builder.Select.AppendFormat("{0}, {1}, {6}, {7},{8},{9},{10}, ({3} - (isnull({4},0) + sum(isnull({2},0)))) as {5} "
                , SqlCommandHelper.EscapeTableColumnName("RDR1", "DocEntry")
                , SqlCommandHelper.EscapeTableColumnName("RDR1", "LineNum")
                , SqlCommandHelper.EscapeTableColumnName("TORDENIA_INLD", "Quantity")
                , SqlCommandHelper.EscapeTableColumnName("RDR1", "OpenQty")
                , SqlCommandHelper.EscapeTableColumnName("TORDENIA_DOLL", "LockedQuantity")
                , SqlCommandHelper.EscapeColumnName("Quantity")
                , SqlCommandHelper.EscapeTableColumnName("RDR1", "ItemCode")
                , SqlCommandHelper.EscapeTableColumnName("RDR1", "WhsCode")
                , SqlCommandHelper.EscapeTableColumnName("TORDENIA_OSWH", "Code")
                , SqlCommandHelper.EscapeTableColumnName("ORDR", "CardCode")
                , SqlCommandHelper.EscapeTableColumnName("ORDR", "CardName"))
               .CRLF.From.CRLF.EscTableName("RDR1")
               .CRLF.Join.EscTableName("ORDR")
               .On.EscTableColumnName("ORDR", "DocEntry").Eq.EscTableColumnName("RDR1", "DocEntry")
               .CRLF.Join.EscTableName("TORDENIA_OSWH")
               .On.EscTableColumnName("TORDENIA_OSWH", "SboWhsCode").Eq.EscTableColumnName("RDR1", "WhsCode")
               .CRLF.Join.EscTableName("TORDENIA_OITM_MANAGED_BY_TORDENIA")
               .On.EscTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "ItemCode").Eq.EscTableColumnName("RDR1", "ItemCode")
                .And.EscTableColumnName("TORDENIA_OITM_MANAGED_BY_TORDENIA", "InvntItem").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue("Y", dbTool.CultureInfo))
               .CRLF.LeftJoin.EscTableName("TORDENIA_INLD")
               .On.EscTableColumnName("RDR1", "DocEntry").Eq.EscTableColumnName("TORDENIA_INLD", "BaseEntry")
               .CRLF.And.EscTableColumnName("RDR1", "LineNum").Eq.EscTableColumnName("TORDENIA_INLD", "BaseLine")
               .CRLF.And.EscTableColumnName("TORDENIA_INLD", "BaseType").Eq.EscTableColumnName("RDR1", "ObjType")
               .CRLF.LeftJoin.AppendFormat("(")
                    .CRLF.Select.AppendFormat("SUM({0}) as {1} ", SqlCommandHelper.EscapeTableColumnName("TORDENIA_DOLL", "LockedQuantity"), SqlCommandHelper.EscapeColumnName("LockedQuantity")).Comma
                    .EscTableColumnName("TORDENIA_DOLL", "DocEntry").Comma.EscTableColumnName("TORDENIA_DOLL", "LineNum").Comma.EscTableColumnName("TORDENIA_DOLL", "ObjType")
                    .CRLF.From.CRLF.EscTableName("TORDENIA_DOLL")
                    .GroupBy.EscTableColumnName("TORDENIA_DOLL", "DocEntry").Comma.EscTableColumnName("TORDENIA_DOLL", "LineNum").Comma.EscTableColumnName("TORDENIA_DOLL", "ObjType")
                .CRLF.AppendFormat(") AS ")
               .CRLF.EscTableName("TORDENIA_DOLL")
               .On.EscTableColumnName("RDR1", "DocEntry").Eq.EscTableColumnName("TORDENIA_DOLL", "DocEntry")
               .CRLF.And.EscTableColumnName("RDR1", "LineNum").Eq.EscTableColumnName("TORDENIA_DOLL", "LineNum")
               .CRLF.And.EscTableColumnName("TORDENIA_DOLL", "ObjType").Eq.EscTableColumnName("RDR1", "ObjType")
               .CRLF.Where.EscTableColumnName("RDR1", "DocEntry").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(docEntry, dbTool.CultureInfo))
               .CRLF.GroupBy.EscTableColumnName("RDR1", "DocEntry").Comma.EscTableColumnName("RDR1", "LineNum")
                                    .Comma.EscTableColumnName("RDR1", "ItemCode")
                                    .Comma.EscTableColumnName("RDR1", "OpenQty")
                                    .Comma.EscTableColumnName("RDR1", "WhsCode")
                                    .Comma.EscTableColumnName("TORDENIA_OSWH", "Code")
                                    .Comma.EscTableColumnName("ORDR", "CardCode")
                                    .Comma.EscTableColumnName("ORDR", "CardName")
                                    .Comma.EscTableColumnName("TORDENIA_DOLL", "LockedQuantity")
               .CRLF.AppendFormat("having(  {1}- (isnull({2}, 0) + sum(isnull({0},0))) >= 0)"
                    , SqlCommandHelper.EscapeTableColumnName("TORDENIA_INLD", "Quantity")
                    , SqlCommandHelper.EscapeTableColumnName("RDR1", "OpenQty")
                    , SqlCommandHelper.EscapeTableColumnName("TORDENIA_DOLL", "LockedQuantity"));
            // The HAVING clause keeps lines whose remaining quantity is zero or more. Open 5,
            // locked 3 and reserved 2 gives 0, and the line is kept. Reserved 3 gives -1, and the
            // line is dropped.
            return builder.ToString();
        }

        /// <summary>
        /// Returns a query that count all the locking in advance by base entry and base type.
        /// </summary>
        /// <param name="docEntry"></param>
        /// <param name="dbTool"></param>
        /// <returns></returns>
        public static string GetQueryAllLockingInAdvance(int docEntry, string objType, DbTool dbTool)
        {
            var builder = dbTool.GetQueryBuilder();

            // Returns every column of each TORDENIA_AINL row with the given base entry and base
            // type, not a count. A document with no such rows yields an empty result.
            builder.Select.AppendFormat(" * ")
               .From.CRLF.EscTableName("TORDENIA_AINL")
               .CRLF.Where.EscTableColumnName("TORDENIA_AINL", "U_RB_BaseEntry").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(docEntry, dbTool.CultureInfo))
               .And.EscTableColumnName("TORDENIA_AINL", "U_RB_BaseType").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(objType, dbTool.CultureInfo));
            return builder.ToString();
        }
        /// <summary>
        /// Delete existing locking in advance by base entry, base type and base line.
        /// </summary>
        /// <param name="docEntry"></param>
        /// <param name="lineNum"></param>
        /// <param name="objType"></param>
        /// <param name="dbTool"></param>
        /// <returns></returns>
        internal static string GetQueryDeleteLockingInAdvance(int docEntry, int lineNum, string objType, DbTool dbTool)
        {
            // Built with plain Append calls instead of the fluent keywords. The statement deletes
            // from TORDENIA_AINL only where base type, base entry and base line all match, so rows
            // for other lines of the same document remain. Example: docEntry 100 and lineNum 2
            // remove only rows whose U_RB_BaseEntry is 100 and U_RB_BaseLine is 2 for the given
            // objType.
            DbQueryBuilder builder = dbTool.GetQueryBuilder();

            builder.AppendFormat("DELETE FROM {0}", SqlCommandHelper.EscapeTableName("TORDENIA_AINL"));

            // The line break and indent only affect layout. The spaces around WHERE, = and AND
            // separate the tokens.
            builder.Append("\r\n   WHERE ");
            SqlCommandHelper.AddTableColumnName(builder, "TORDENIA_AINL", "U_RB_BaseType");
            builder.Append(" = ");
            // objType is formatted as a value with the DbTool culture, as docEntry and lineNum are
            // below.
            builder.Append(SqlCommandHelper.FormatAndEscapeColumnValue(objType, dbTool.CultureInfo));

            builder.Append(" AND ");
            SqlCommandHelper.AddTableColumnName(builder, "TORDENIA_AINL", "U_RB_BaseEntry");
            builder.Append(" = ");
            builder.Append(SqlCommandHelper.FormatAndEscapeColumnValue(docEntry, dbTool.CultureInfo));

            builder.Append(" AND ");
            SqlCommandHelper.AddTableColumnName(builder, "TORDENIA_AINL", "U_RB_BaseLine");
            builder.Append(" = ");
            builder.Append(SqlCommandHelper.FormatAndEscapeColumnValue(lineNum, dbTool.CultureInfo));

            return builder.ToString();
        }

        /// <summary>
        /// Returns with query that selects the loading docks (Code, Name) of the warehouse, if its
        /// ERP warehouse is one of the given ones.
        /// </summary>
        /// <param name="whsCode">Warehouse of the warehouse product; null selects no dock.</param>
        /// <param name="warehouses">Codes of the ERP warehouses shown to the user.</param>
        /// <param name="dbTool"></param>
        /// <returns></returns>
        public static string GetQueryGetAllDestinationsForPickList(string whsCode, IEnumerable<string> warehouses, DbTool dbTool)
        {
            // Docks are joined to TORDENIA_OSWH on the dock's WhsCode. A dock is returned only if
            // its WhsCode equals whsCode, its warehouse row exists, and that row's SboWhsCode is
            // in warehouses. Example: whsCode W1 maps to SboWhsCode 01, so warehouses {01, 02}
            // returns W1's docks and {02} returns none. The result is sorted by dock Code.
            var builder = dbTool.GetQueryBuilder();

            // An empty list of ERP warehouses is written as IN ( NULL ), which matches no dock,
            // since IN ( ) is not valid SQL.
            builder.Select.EscTableColumnNameWithAlias("TORDENIA_OSDK", "Code", "Code").Comma
                          .EscTableColumnNameWithAlias("TORDENIA_OSDK", "Name", "Name").CRLF
                   .From.EscTableName("TORDENIA_OSDK").CRLF
                   .Join.EscTableName("TORDENIA_OSWH").On.EscTableColumnName("TORDENIA_OSWH", "Code").Eq.EscTableColumnName("TORDENIA_OSDK", "WhsCode").CRLF
                   .Where.EscTableColumnName("TORDENIA_OSDK", "WhsCode").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue(whsCode, dbTool.CultureInfo)).CRLF
                   .And.EscTableColumnName("TORDENIA_OSWH", "SboWhsCode").In.AppendFormat("( {0} ) ", SqlCommandHelper.FormatAndEscapeColumnValue(warehouses.DefaultIfEmpty(null), dbTool.CultureInfo)).CRLF
                   .OrderBy.EscTableColumnName("TORDENIA_OSDK", "Code");
            return builder.ToString();
        }

        /// <summary>
        /// Returns with query that selects the sales orders and sales invoices among the given
        /// documents that no pick list proposal has a line of.
        /// </summary>
        /// <param name="documentRefs">Sales orders (17) and sales invoices (13).</param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public static string GetAllSalesDocumentsNoProposalsMade(Collection<DocumentRef> documentRefs, CultureInfo culture)
        {
            // Creates its own DbQueryBuilder and formats values with the given culture alone. Only
            // the two entries of s_salesDocumentTables whose type occurs in documentRefs are used,
            // in array order, and references of any other type are ignored. When neither type
            // occurs, no SELECT is appended before the ORDER BY.
            var builder = new DbQueryBuilder();

            // One SELECT per document type among the given documents; the ones after the first are
            // joined by UNION ALL.
            foreach (string[] tables in s_salesDocumentTables.Where(t => documentRefs.Any(d => d.DocType == t[0])))
            {
                // Only the header table is used here; the line table in tables[2] is not read.
                string header = tables[1];
                // The builder text is empty before the first branch, so the first SELECT is
                // written directly and each later one is appended after UNION ALL.
                DbQueryBuilder branch = builder.ToString().Length == 0 ? builder : builder.Union.All.CRLF;
                // Each branch puts the DocEntry values of its own type into one IN list. NOT
                // EXISTS drops a document as soon as any TORDENIA_PLPL row has that document's
                // ObjType and DocEntry as base type and entry, whichever line the row is for.
                branch.Select.EscTableColumnName(header, "DocEntry").Comma.EscTableColumnName(header, "ObjType").Comma
                             .EscTableColumnName(header, "DocNum").Comma.EscTableColumnName(header, "CardCode").Comma
                             .EscTableColumnName(header, "CardName").Comma.EscTableColumnName(header, "DocDueDate").CRLF
                     .From.EscTableName(header).CRLF
                     .Where.EscTableColumnName(header, "DocEntry").In.AppendFormat("( {0} ) ", SqlCommandHelper.FormatAndEscapeColumnValue(documentRefs.Where(d => d.DocType == tables[0]).Select(d => d.DocEntry), culture)).CRLF
                     .And.Append(" NOT EXISTS (").Select.Append("1").From.EscTableName("TORDENIA_PLPL")
                          .Where.EscTableColumnName("TORDENIA_PLPL", "BaseType").Eq.EscTableColumnName(header, "ObjType")
                          .And.EscTableColumnName("TORDENIA_PLPL", "BaseEntry").Eq.EscTableColumnName(header, "DocEntry").Append(")");
            }
            // ObjType sorts descending, so with the two types 17 and 13, orders come before
            // invoices whether ObjType compares as text or as a number. DocEntry ascends within
            // each type.
            builder.OrderBy.EscColumnName("ObjType").Desc.Comma.EscColumnName("DocEntry");
            return builder.ToString();
        }

        /// <summary>
        /// Returns with query that selects the open lines not completely proposed of those given
        /// sales orders and sales invoices that a pick list proposal already has a line of, e.g.
        /// the lines in a second warehouse of an order proposed for the first.
        /// </summary>
        /// <param name="documentRefs">Sales orders (17) and sales invoices (13).</param>
        /// <param name="culture"></param>
        /// <param name="dbTool"></param>
        /// <returns></returns>
        public static string GetAllSalesDocumentsPartiallyProposalsMade(Collection<DocumentRef> documentRefs, CultureInfo culture, DbTool dbTool)
        {
            // The builder comes from dbTool, but every value below is formatted with the separate
            // culture argument.
            var builder = dbTool.GetQueryBuilder();

            // As in GetAllSalesDocumentsNoProposalsMade, one SELECT per document type. A line is
            // not completely proposed while it is open and its open quantity is more than its
            // proposal lines hold (PROPOSED, summed per line).
            foreach (string[] tables in s_salesDocumentTables.Where(t => documentRefs.Any(d => d.DocType == t[0])))
            {
                string header = tables[1];
                // Header and line tables of the current type, e.g. ORDR and RDR1 for 17.
                string lines = tables[2];
                // As in the other sales-document query, the first SELECT goes onto the empty
                // builder and later ones follow UNION ALL.
                DbQueryBuilder branch = builder.ToString().Length == 0 ? builder : builder.Union.All.CRLF;
                // Proposal quantities are summed per base type, entry and line in the PROPOSED
                // derived table before the left join, so each document line appears once, and a
                // line with no proposal gets ProposedQty 0. Example: OpenQty 10 with proposal
                // lines of 4 and 3 gives 7, and 10 - 7 = 3 > 0, so the line is returned; with 6
                // and 4 it is not. The EXISTS clause keeps only documents with at least one
                // TORDENIA_PLPL row for the same type and entry, on any line. Only lines with
                // LineStatus O are considered.
                branch.Select.EscTableColumnName(lines, "DocEntry").Comma.EscTableColumnName(lines, "ObjType").Comma
                             .EscTableColumnName(header, "DocNum").Comma.EscTableColumnName(header, "CardCode").Comma
                             .EscTableColumnName(header, "CardName").Comma.EscTableColumnName(lines, "LineNum").Comma
                             .EscTableColumnName(lines, "ItemCode").Comma.EscTableColumnName(lines, "WhsCode").Comma
                             .EscTableColumnName(lines, "OpenQty").Comma
                             .AppendFormat("isnull({0}, 0) AS {1}", SqlCommandHelper.EscapeTableColumnName("PROPOSED", "Quantity"), SqlCommandHelper.EscapeColumnName("ProposedQty")).CRLF
                     .From.EscTableName(lines).CRLF
                     .Join.EscTableName(header).On.EscTableColumnName(header, "DocEntry").Eq.EscTableColumnName(lines, "DocEntry").CRLF
                     .LeftJoin.Append("(").Select.EscColumnName("BaseType").Comma.EscColumnName("BaseEntry").Comma.EscColumnName("BaseLine").Comma
                              .AppendFormat("SUM({0}) AS {0}", SqlCommandHelper.EscapeColumnName("Quantity"))
                              .From.EscTableName("TORDENIA_PLPL").GroupBy.EscColumnName("BaseType").Comma.EscColumnName("BaseEntry").Comma.EscColumnName("BaseLine")
                          .Append(") AS ").EscTableName("PROPOSED")
                          .On.EscTableColumnName("PROPOSED", "BaseType").Eq.EscTableColumnName(lines, "ObjType")
                          .And.EscTableColumnName("PROPOSED", "BaseEntry").Eq.EscTableColumnName(lines, "DocEntry")
                          .And.EscTableColumnName("PROPOSED", "BaseLine").Eq.EscTableColumnName(lines, "LineNum").CRLF
                     .Where.EscTableColumnName(lines, "DocEntry").In.AppendFormat("( {0} ) ", SqlCommandHelper.FormatAndEscapeColumnValue(documentRefs.Where(d => d.DocType == tables[0]).Select(d => d.DocEntry), culture)).CRLF
                     .And.EscTableColumnName(lines, "LineStatus").Eq.Append(SqlCommandHelper.FormatAndEscapeColumnValue("O", culture))
                     .And.AppendFormat("{0} - isnull({1}, 0) > 0", SqlCommandHelper.EscapeTableColumnName(lines, "OpenQty"), SqlCommandHelper.EscapeTableColumnName("PROPOSED", "Quantity")).CRLF
                     .And.Append(" EXISTS (").Select.Append("1").From.EscTableName("TORDENIA_PLPL")
                          .Where.EscTableColumnName("TORDENIA_PLPL", "BaseType").Eq.EscTableColumnName(lines, "ObjType")
                          .And.EscTableColumnName("TORDENIA_PLPL", "BaseEntry").Eq.EscTableColumnName(lines, "DocEntry").Append(")");
            }
            // The result is ordered by type descending, as in the other sales-document query, then
            // by DocEntry and LineNum.
            builder.OrderBy.EscColumnName("ObjType").Desc.Comma.EscColumnName("DocEntry").Comma.EscColumnName("LineNum");
            return builder.ToString();
        }
    }
}

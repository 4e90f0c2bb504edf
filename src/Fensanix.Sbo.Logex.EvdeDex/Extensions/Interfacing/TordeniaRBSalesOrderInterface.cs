/*
 * Reserves free stock for the open lines of a sales order when a queue notification for that order
 * arrives. Execute takes the DocEntry key from the message, opens a direct connection and passes
 * it to LockStockInAdvance. LockStockInAdvance runs three transactions on that one connection. The
 * first loads the order's existing advance lockings into a table. The second trims inventory
 * lockings that now exceed the order. The third locks free stock line by line and records any
 * uncovered rest as an advance locking. The table filled in the first transaction and the locking
 * list loaded before the second carry state between the steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Extensions;
using Fensanix.Foundation.SboNotification;
using Fensanix.Foundation.SboNotification.Config;
using Fensanix.Foundation.SboNotification.Messages;
using Fensanix.Sbo.Logex.Data;
using Fensanix.Sbo.Logex.Data.Providers;
using Fensanix.Sbo.Logex.Data.SearchObjects;
using Fensanix.Sbo.Logex.EvdeDex.BusinessObjects;
using System.Data;
using Fensanix.Sbo.Logex.Data.SearchParams;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Sbo.Logex.Data.ViewObjects;
using Fensanix.Sbo.Logex.Data.BusinessObjects;

namespace Fensanix.Sbo.Logex.EvdeDex.Extensions.Interfacing
{
    /// <summary>
    /// Notification action that reserves free stock in advance for a sales order (object type 17).
    /// </summary>
    public class TordeniaRBSalesOrderInterface : INotificationAction
    {
        #region private fields

        /// <summary>
        /// The logger is created once for the type, named after the declaring type of this static
        /// initializer.
        /// </summary>
        private static readonly ILog s_log = LogProvider.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region public methods

        /// <summary>
        /// The SBO connection string is parsed into a connection object only after a DocEntry has
        /// been found, so a message without one never opens a connection.
        /// </summary>
        public void Execute(NotificationAction action, QueueMessage msg, string connStrSbo)
        {
            int? docEntry = null;
            foreach (QueueMessageKey key in msg.KeyColumns)
            {
                // If several DocEntry keys appear, the last one wins.
                if (key.KeyName == "DocEntry")
                {
                    // A key value that cannot be converted to an integer throws here, before any
                    // connection is opened.
                    docEntry = Convert.ToInt32(key.KeyValue);
                }
            }

            // Without a DocEntry nothing is locked; the whole message is logged as XML so the bad
            // notification can be traced.
            if (docEntry == null)
            {
                s_log.ErrorFormat("Key with name 'DocEntry' is missing: {0}", msg.ToXml());
                return;
            }

            // The using block disposes the connection after all three transactions of
            // LockStockInAdvance have run on it.
            using (TordeniaDbConnectionDirect conn = TordeniaDbConnectionMgr.GetDirectConnection(SboConnectionString.ParseStringToObject(connStrSbo, true)))
            {
                // LockStockInAdvance sends its queries straight through this connection, so it
                // must already be open.
                conn.Open();
                LockStockInAdvance(docEntry.Value, conn);
            }
        }

        /// <summary>
        /// Runs three separate transactions: load existing advance lockings, reduce lockings that
        /// exceed the order, then lock free stock or record the shortfall as an advance locking.
        /// </summary>
        public void LockStockInAdvance(int docEntry, TordeniaDbConnection conn)
        {
            // The table is declared outside the delegates so the first transaction can fill it and
            // the third can read it.
            DataTable tbl = new DataTable();

            // One provider bound to conn serves both the reduction step and the new lockings.
            TordeniaInventoryLockingDetailProvider invLockProv = new TordeniaInventoryLockingDetailProvider(conn);

            // Loaded once before the transactions; the reduction step updates and deletes these
            // same objects.
            var listOfLockings = invLockProv.GetInventoryLockingDetailsByBase("17", docEntry, null, true);
            // This transaction only reads, and it runs before any locking is changed, so the table
            // shows the advance lockings as they stood before this run. Its delegate uses the
            // captured conn, not connInDelegate.
            conn.InvokeMethodInTransactionWithRetries(
                (connInDelegate, parameters) =>
                {
                    // The query selects the advance lockings for this DocEntry with base type 17.
                    string query = SboCommands.GetQueryAllLockingInAdvance(docEntry, "17", conn.DbTool);
                    using (var reader = conn.CreateCommand(query).ExecuteReader())
                    {
                        // tbl is read later to tell whether advance lockings for a line already
                        // match the open quantity.
                        tbl.Load(reader);
                    }

                    return true;
                });



            // delete old lockings in case quantities changed
            conn.InvokeMethodInTransactionWithRetries(
                (connInDelegate, parameters) =>
                {
                    try
                    {
                        // Each row of this query gives a base line and the quantity to take off
                        // that line's existing inventory lockings.
                        string queryDiffInvLock = SboCommands.GetQueryDiffInventoryLocking(docEntry, conn.DbTool);
                        using (ISboRecordset rsetInventoryLock = SboRecordsetHelper.RunQuery(s_log, queryDiffInvLock, conn))
                        {
                            // The loop handles one row, and so one line, per pass.
                            while (!rsetInventoryLock.EoF)
                            {

                                int lineNum = rsetInventoryLock.GetTypedValue<int>("BaseLine");
                                double qtyDiffLock = rsetInventoryLock.GetTypedValue<double>("Quantity");

                                // Lockings for the line are consumed in list order until the
                                // surplus is gone. E.g. surplus 7 on lockings 5 and 4: the 5 is
                                // deleted, the 4 drops to 2.
                                IEnumerable<TordeniaInventoryLockingDetail> ilQuery = listOfLockings.Where(x => x.BaseLine == lineNum);
                                foreach (TordeniaInventoryLockingDetail il in ilQuery)
                                {
                                    // A zero or negative amount removes nothing, and it also ends
                                    // the scan once the surplus has been used up.
                                    if (qtyDiffLock <= 0)
                                        break;
                                    // This locking holds more than the remaining surplus, so it is
                                    // shrunk rather than removed, and no later locking for the
                                    // line is touched.
                                    if (il.Quantity > qtyDiffLock)
                                    {
                                        il.Quantity = il.Quantity - qtyDiffLock;
                                        invLockProv.UpdateBO(il);
                                        break;
                                    }
                                    else
                                    {
                                        // A locking equal to or smaller than the surplus is
                                        // deleted whole. An exact match leaves 0, and the next
                                        // pass then stops.
                                        qtyDiffLock = qtyDiffLock - il.Quantity;
                                        invLockProv.DeleteBO(il);
                                    }
                                }

                                // Without this step the loop would never reach EoF.
                                rsetInventoryLock.MoveNext();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and thrown on, so the transaction is rolled back and
                        // retried, and the lockings of the next step are not made on a partial
                        // reduction.
                        s_log.Error("", ex);
                        throw;
                    }
                    return true;
                });

            // This transaction holds all new inventory lockings and advance lockings, so a failure
            // rolls back the work done for every line together.
            conn.InvokeMethodInTransactionWithRetries(
                (connInDelegate, parameters) =>
                {
                    try
                    {
                        // The providers are created inside the delegate, so each retry starts with
                        // new instances.
                        TordeniaAdvanceInventoryLockingProvider advInvLockProv = new TordeniaAdvanceInventoryLockingProvider(conn);
                        TordeniaQualityStatusProvider qualityStatusProv = new TordeniaQualityStatusProvider(conn);
                        TordeniaInventoryProvider invProv = new TordeniaInventoryProvider(conn);

                        // Each row is an order line whose quantity is not yet covered by lockings,
                        // with its item, customer and both warehouse codes.
                        string queryNotLockedStock = SboCommands.GetQueryNotLockedStock(docEntry, conn.DbTool);
                        // qtyDiff is declared outside the loop but is overwritten for every row
                        // before use.
                        double qtyDiff = 0;
                        using (ISboRecordset rsetNotLockedStock = SboRecordsetHelper.RunQuery(s_log, queryNotLockedStock, conn))
                        {
                            while (!rsetNotLockedStock.EoF)
                            {

                                int lineNum = rsetNotLockedStock.GetTypedValue<int>("LineNum");
                                qtyDiff = rsetNotLockedStock.GetTypedValue<double>("Quantity");
                                string itemCode = rsetNotLockedStock.GetTypedValue<string>("ItemCode");
                                string cardCode = rsetNotLockedStock.GetTypedValue<string>("CardCode");
                                string whsCode = rsetNotLockedStock.GetTypedValue<string>("WhsCode");
                                // The "Code" column is the Tordenia warehouse code used for the
                                // stock search and on the inventory locking. whsCode is used only
                                // on the advance locking.
                                string tordeniaWhsCode = rsetNotLockedStock.GetTypedValue<string>("Code");
                                string cardName = rsetNotLockedStock.GetTypedValue<string>("CardName");

                                GetFreeStockParams stockParams = new GetFreeStockParams();
                                stockParams.GroupingLevel = InventoryGroupingLevel.BatchNumberQualityStatus;
                                stockParams.ItemCode = itemCode;
                                stockParams.TordeniaWarehouseCode = tordeniaWhsCode;
                                // The shippable quality statuses are fetched again for every line,
                                // so only stock in those statuses is offered.
                                List<String> allowedQualityStatusCodes = new List<String>(qualityStatusProv.GetQualityStatusesCanBeShippedAsCollection());
                                stockParams.QualityStatusCodes = allowedQualityStatusCodes;
                                // Only stock in locations that are not excluded counts as free.
                                stockParams.ExcludeDisallowedLocations = true;
                                // Stock is taken in the order the free stock view returns it.
                                stockParams.OrderBy = FreeStockOrderBy.SelectedNTimesQuantity;

                                // The stock view is disposed after each line and opened again for
                                // the next one.
                                using (TordeniaGetFreeStockDetailView stock = invProv.GetFreeStock<TordeniaGetFreeStockDetailView>(stockParams))
                                {
                                    // When there is no stock, qtyDiff stays at the full open
                                    // quantity, and the whole line goes to advance locking.
                                    if (stock.RecordCount > 0)
                                    {
                                        while (!stock.EoF)
                                        {
                                            // Each lock takes the lesser of what the line still
                                            // needs and what this stock record holds.
                                            double quantityForLock = Math.Min(qtyDiff, stock.Quantity);

                                            // A stock record with zero or negative quantity ends
                                            // the scan for this line. Whatever is still needed is
                                            // then handled as an advance locking.
                                            if (quantityForLock <= 0.0) break;

                                            // The new business object comes from the provider and
                                            // is disposed once AddBO has stored it.
                                            using (TordeniaInventoryLockingDetail invLock = invLockProv.GetNewBO())
                                            {
                                                invLock.BaseType = "17";
                                                invLock.BaseEntry = docEntry;
                                                invLock.BaseLine = lineNum;
                                                invLock.ItemTransactionalInfoKey = stock.ItemTransactionalInfoKey;
                                                invLock.ItemCode = stock.ItemCode;
                                                invLock.Quantity = quantityForLock;
                                                invLock.QualityStatusCode = stock.QualityStatusCode;
                                                // New lockings are reserved at bin location /
                                                // license level.
                                                invLock.InventoryLockStatusCode = "RESERVED";
                                                invLock.InventoryLockingLevel = TordeniaInventoryLockingLevel.BinLocationLicense;
                                                invLock.CardCode = cardCode;
                                                invLock.CardName = cardName;
                                                invLock.QuantityUom2 = stock.QuantityUom2;
                                                invLock.TordeniaWhsCode = tordeniaWhsCode;
                                                invLockProv.AddBO(invLock);
                                            }
                                            // Example: a line needs 10 and stock records hold 6
                                            // and 8. The loop locks 6, then 4, and qtyDiff reaches
                                            // 0.
                                            qtyDiff -= quantityForLock;
                                            if (qtyDiff <= 0.0) break;

                                            // The scan moves to the next stock record only while
                                            // the line still needs quantity.
                                            stock.MoveNext();
                                        }
                                    }
                                }

                                // The line is fully covered by real lockings, so any advance
                                // locking for it is removed.
                                if (qtyDiff <= 0.0)                                
                                {
                                    // This runs inside the current transaction, so the deletion is
                                    // rolled back together with the new lockings.
                                    DeleteLines(docEntry, lineNum, "17", conn);
                                }
                                else
                                {
                                    // if records for this BaseLine already exist, but are not enough, then delete them and re-add them
                                    var advanceLockingRows = from r in tbl.AsEnumerable()
                                            where r.Field<int>("U_RB_BaseEntry") == docEntry
                                                    && r.Field<int>("U_RB_BaseLine") == lineNum
                                                    && r.Field<int>("U_RB_BaseType") == Convert.ToInt32("17")
                                            select r;
                                    // The Quantity column is read as decimal and converted to
                                    // double for the comparison.
                                    double advanceLockedQty = (double)advanceLockingRows.ToList().Sum(r => r.Field<decimal>("Quantity"));
                                    // Example: 3 units are still open. A table sum of 3 leaves
                                    // everything as it is, while a sum of 2 deletes the old
                                    // advance lockings and adds one for 3. The double values are
                                    // compared exactly.
                                    if (advanceLockedQty != qtyDiff)
                                    {
                                        // When the table has no advance locking for the line,
                                        // there is nothing to delete before the add.
                                        if (advanceLockedQty != 0.0)
                                        {
                                            DeleteLines(docEntry, lineNum, "17", conn);
                                        }
                                        // invLock only supplies the base fields. The object stored
                                        // is boRB, a new TordeniaAdvanceInventoryLockingRB.
                                        using (TordeniaAdvanceInventoryLocking invLock = advInvLockProv.GetNewBO())
                                        {
                                            TordeniaAdvanceInventoryLockingRB boRB = new TordeniaAdvanceInventoryLockingRB();
                                            // The new locking copies the base object's fields,
                                            // then takes the sales order keys; Sequence is set to
                                            // the DocEntry.
                                            boRB.CopySboBusinesObjectFields(invLock);
                                            boRB.CardCode = cardCode;
                                            boRB.ItemCode = itemCode;
                                            // The string "17" is converted to the integer 17, the
                                            // same sales order type used in the table filter.
                                            boRB.BaseType = Convert.ToInt32("17");
                                            boRB.Sequence = docEntry;
                                            boRB.BaseEntry = docEntry;
                                            boRB.BaseLine = lineNum;
                                            boRB.Quantity = qtyDiff;
                                            boRB.SboWhsCode = whsCode;
                                            // One advance locking holds the whole uncovered
                                            // quantity of the line.
                                            advInvLockProv.AddBO(boRB);
                                        }
                                    }

                                }

                                // The next row is the next order line that still has open
                                // quantity.
                                rsetNotLockedStock.MoveNext();

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        s_log.Error("", ex);
                        throw;
                    }

                    return true;
                });
        }

        /// <summary>
        /// Removes all advance lockings for one base document line.
        /// </summary>
        public void DeleteLines(int docEntry, int lineNum, string objType, TordeniaDbConnection dbConn)
        {
            // The query is built from the document, line and object type, so only that line's
            // advance lockings are removed.
            string query = SboCommands.GetQueryDeleteLockingInAdvance(docEntry, lineNum, objType, dbConn.DbTool);
            // The statement runs directly on dbConn. Called from inside LockStockInAdvance, it
            // joins the caller's open transaction.
            SboRecordsetHelper.RunQueryNoReturn(s_log, query, dbConn);
        }

        #endregion
    }
}

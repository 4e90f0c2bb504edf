/*
 * Manages transport order documents through the base document provider and keeps the documents
 * they cover pointing at them. Adding or removing a line writes or clears the transport order
 * number on the line's base delivery, inventory transfer or return request. Adding or updating an
 * order does the same on its linked invoice in OPCH. Each write is a query built by SboCommands
 * and run on Connection, so a connection must be in place before use. Separately,
 * getTransportOrderInfo sums weight, volume and loading length over a set of base documents.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fensanix.Foundation.Data.Sbo.Providers.Generics;
using Fensanix.Sbo.Logex.Data.Providers;
using Fensanix.Sbo.Logex.EvdeDex.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Sbo.Logex.Data.BusinessObjects;
using Fensanix.Foundation;
using Fensanix.Sbo.Logex.Data.SearchObjects;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Sbo.Logex.EvdeDex.DataObjects;
using Fensanix.Foundation.Data.Sbo.DataObjects;
using Fensanix.Sbo.Logex.Data.SearchParams;
using Fensanix.Sbo.Logex.Data.ViewObjects;
using Fensanix.Foundation.Extensions;

using Fensanix.Foundation.Collections;
using Fensanix.Foundation.Diagnostics;

namespace Fensanix.Sbo.Logex.EvdeDex.Providers
{
    public class TordeniaTransportOrderRBProvider : TordeniaBasicDocumentProvider<TordeniaTransportOrderRB, TordeniaTransportOrderLineRB>
    {
        /// <summary>
        /// Logger for this type, passed to every SboRecordsetHelper call below.
        /// </summary>
        private static readonly ILog s_log = LogProvider.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region constructor
        public TordeniaTransportOrderRBProvider()
            : base()
        {
        }
        /// <summary>
        /// Sets Connection after the base constructor runs, because every query below is built
        /// against Connection and run on it; with the parameterless constructor, Connection is
        /// whatever the base provides.
        /// </summary>
        public TordeniaTransportOrderRBProvider(Foundation.Data.Sbo.TordeniaDbConnection conn)
            : base()
        {
            Connection = conn;
        }
        #endregion

        #region Override

        /// <summary>
        /// New orders start with TransportStatus Unknown, replacing whatever the base object set.
        /// </summary>
        public override TordeniaTransportOrderRB GetNewBO()
        {
            TordeniaTransportOrderRB bo = base.GetNewBO();
            bo.TransportStatus = TordeniaTransportStatusRB.Unknown;

            return bo;
        }
        /// <summary>
        /// The order is added first, and only then does the invoice update run, using bo.DocEntry
        /// as it stands after the add. If InvoiceDocEntry is null, no invoice is touched. The base
        /// result string is returned unchanged.
        /// </summary>
        public override string AddBO(TordeniaTransportOrderRB bo)
        {
            string retVal = base.AddBO(bo);
            if (bo.InvoiceDocEntry.HasValue)
            {
                string queryUpdateInvoice = SboCommands.UpdateTransportOrderNumber("OPCH", bo.InvoiceDocEntry.Value, bo.DocEntry, Connection.DbTool);
                SboRecordsetHelper.RunQueryNoReturn(s_log, queryUpdateInvoice, Connection);
            }

            return retVal;
        }

        /// <summary>
        /// After the base adds the line, the line's BaseType is mapped to its header table (15 to
        /// ODLN, 67 to OWTR, 234000031 to ORRR) and this order's DocEntry is written onto that base
        /// document. Any other BaseType leaves queryUpdateBaseDocument null, so no query runs.
        /// </summary>
        protected override void AddLine(SboBusinessObject bo, TordeniaBusinessObjectLine line)
        {
            base.AddLine(bo, line);

            TordeniaTransportOrderRB boTransportOrder = bo as TordeniaTransportOrderRB;
            TordeniaTransportOrderLineRB transportOrderLine = line as TordeniaTransportOrderLineRB;

            string queryUpdateBaseDocument = null;
            switch (transportOrderLine.BaseType)
            {
                case "15":
                    queryUpdateBaseDocument = "ODLN";
                    break;
                case "67":
                    queryUpdateBaseDocument = "OWTR";
                    break;
                case "234000031":
                    queryUpdateBaseDocument = "ORRR";
                    break;
            }

            if (!string.IsNullOrEmpty(queryUpdateBaseDocument))
            {
                // A null BaseEntry is passed as -1.
                queryUpdateBaseDocument = SboCommands.UpdateTransportOrderNumber(queryUpdateBaseDocument, transportOrderLine.BaseEntry ?? -1, boTransportOrder.DocEntry, Connection.DbTool);
                SboRecordsetHelper.RunQueryNoReturn(s_log, queryUpdateBaseDocument, Connection);
            }
        }

        /// <summary>
        /// Invoice links are rewritten before base.UpdateBO saves the order.
        /// </summary>
        public override void UpdateBO(TordeniaTransportOrderRB bo, bool onlyUpdateHeader, bool baseDocumentIsClosing)
        {
            // check if invoice docEntry changed, if so then update the previous one too
            TordeniaTransportOrderRB boDb = (TordeniaTransportOrderRB)bo.SelfCloneForDBUpdate;
            // Runs only when the stored copy had an invoice that differs from the new one. For
            // example, with stored 120 and new 135 or new null, invoice 120 gets null as its
            // transport order number. A stored null skips this step.
            if (boDb != null && boDb.InvoiceDocEntry != null && boDb.InvoiceDocEntry != bo.InvoiceDocEntry)
            {
                string queryUpdateInvoice = SboCommands.UpdateTransportOrderNumber("OPCH", boDb.InvoiceDocEntry.Value, null, Connection.DbTool);
                SboRecordsetHelper.RunQueryNoReturn(s_log, queryUpdateInvoice, Connection);
            }
            // The current invoice is written on every update that has one, even when it did not
            // change.
            if (bo.InvoiceDocEntry != null)
            {
                string queryUpdateInvoice = SboCommands.UpdateTransportOrderNumber("OPCH", bo.InvoiceDocEntry.Value, bo.DocEntry, Connection.DbTool);
                SboRecordsetHelper.RunQueryNoReturn(s_log, queryUpdateInvoice, Connection);
            }
            base.UpdateBO(bo, onlyUpdateHeader, baseDocumentIsClosing);
        }



        /// <summary>
        /// Only delegates to the base provider; the same is true of CloseDocument, CloseLine and
        /// CheckBO below.
        /// </summary>
        protected override TordeniaTransportOrderLineRB GetNewLine(TordeniaTransportOrderRB bo, bool autoLineNum)
        {
            return base.GetNewLine(bo, autoLineNum);
        }
        public override void CloseDocument(TordeniaTransportOrderRB document)
        {
            base.CloseDocument(document);
        }
        /// <summary>
        /// Mirror of AddLine: after the base deletes the line, the same BaseType mapping picks the
        /// base document table and writes null as its transport order number. A null BaseEntry is
        /// again sent as -1.
        /// </summary>
        protected override void DeleteLine(TordeniaBusinessObjectLine line)
        {
            base.DeleteLine(line);

            TordeniaTransportOrderLineRB transportOrderLine = line as TordeniaTransportOrderLineRB;

            string queryUpdateBaseDocument = null;
            switch (transportOrderLine.BaseType)
            {
                case "15":
                    queryUpdateBaseDocument = "ODLN";
                    break;
                case "67":
                    queryUpdateBaseDocument = "OWTR";
                    break;
                case "234000031":
                    queryUpdateBaseDocument = "ORRR";
                    break;
            }

            if (!string.IsNullOrEmpty(queryUpdateBaseDocument))
            {
                queryUpdateBaseDocument = SboCommands.UpdateTransportOrderNumber(queryUpdateBaseDocument, transportOrderLine.BaseEntry ?? -1, null, Connection.DbTool);
                SboRecordsetHelper.RunQueryNoReturn(s_log, queryUpdateBaseDocument, Connection);
            }
        }
        protected override void CloseLine(TordeniaTransportOrderLineRB line)
        {
            base.CloseLine(line);
        }
        protected override void CheckBO(Collection<FensanixError> errors, TordeniaTransportOrderRB bo, bool baseDocumentIsClosing)
        {
            base.CheckBO(errors, bo, baseDocumentIsClosing);
        }

        #endregion
        #region public methods

        /// <summary>
        /// Gets the weight, volume, loading meter, ship-to address and shipping ID for the given documents
        /// </summary>
        /// <param name="documentRefs"></param>
        public TordeniaTransportOrderInfoRB getTransportOrderInfo(List<DocumentRef> documentRefs)
        {
            // Splits the references by DocType into the three supported kinds, and any other
            // DocType is skipped. Each non-empty group is then queried once, in the order
            // delivery, transfer, return request, and every group fills the same result.
            List<int> documentDeliveryNoteEntries = new List<int>();
            List<int> documentInventoryTransferEntries = new List<int>();
            List<int> documentReturnRequestEntries = new List<int>();

            foreach (DocumentRef documentRef in documentRefs)
            {
                switch (documentRef.DocType)
                {
                    case "15":
                        documentDeliveryNoteEntries.Add(documentRef.DocEntry);
                        break;
                    case "67":
                        documentInventoryTransferEntries.Add(documentRef.DocEntry);
                        break;
                    case "234000031":
                        documentReturnRequestEntries.Add(documentRef.DocEntry);
                        break;

                }
            }
            // Totals start at 0 and the address fields at null; with no matching references, this
            // empty object is returned. Because each group overwrites ShipToAddress and
            // ShippingID, the last group with rows decides them, so a return request's address
            // wins over a delivery's.
            TordeniaTransportOrderInfoRB transportOrderInfo = new TordeniaTransportOrderInfoRB();

            if (documentDeliveryNoteEntries.Count > 0)
            {
                getTransportOrderInfoDetails(documentDeliveryNoteEntries, "15", ref transportOrderInfo);
            }

            if (documentInventoryTransferEntries.Count > 0)
            {
                getTransportOrderInfoDetails(documentInventoryTransferEntries, "67", ref transportOrderInfo);
            }

            if (documentReturnRequestEntries.Count > 0)
            {
                getTransportOrderInfoDetails(documentReturnRequestEntries, "234000031", ref transportOrderInfo);
            }

            return transportOrderInfo;
        }

        /// <summary>
        /// Gets details for a type of document (delivery/transfer/return request)
        /// </summary>
        /// <param name="docEntries"></param>
        /// <param name="docType"></param>
        public void getTransportOrderInfoDetails(List<int> docEntries, string docType, ref TordeniaTransportOrderInfoRB transportOrderInfo)
        {
            // First query: only its first row is read, giving the ship-to address and the shipping
            // ID, which is read as an int and stored as text. With no rows, earlier values stay.
            string query = SboCommands.GetQueryGetInfoTransportOrder(docEntries, docType, Connection);

            using (ISboRecordset rs = SboRecordsetHelper.RunQuery(s_log, query, Connection))
            {
                if (!rs.EoF)
                {
                    transportOrderInfo.ShipToAddress = rs.GetTypedValue<string>("ShipToAddress");
                    transportOrderInfo.ShippingID = Convert.ToString(rs.GetTypedValue<int>("ShippingID"));
                }
            }


            // Second query: rows are summed into local totals that are then added to the running
            // totals, so calls for several document types accumulate.
            query = SboCommands.GetQueryGetVolumeWeightTransportOrder(docEntries, docType, Connection);
            using (ISboRecordset rs = SboRecordsetHelper.RunQuery(s_log, query, Connection))
            {
                double totalVolume = 0;
                double totalWeight = 0;
                double loadingLength = 0;
                int? luid = null;

                // Holds the LUIDs already counted; only the keys matter, and the stored value is
                // always 0.
                TordeniaDictionary<string, double> intermediateBoxes = new TordeniaDictionary<string, double>();
                while (!rs.EoF)
                {
                    luid = rs.GetTypedValue<int?>("LUID");

                    // A null LUID is treated as 0. Rows with LUID 0 are always counted, while rows
                    // that share a nonzero LUID are counted once, for the first such row. For
                    // example, rows (LUID 7, volume 2), (7, 2), (0, 1), (0, 1) give a volume of 2
                    // + 1 + 1 = 4.
                    luid = luid ?? 0;                    
                    if (luid == 0 || !intermediateBoxes.ContainsKey(luid.Value.ToString()))
                    {
                        intermediateBoxes[luid.Value.ToString()] = 0;
                        totalVolume += rs.GetTypedValue<double>("TotalVolume");
                        totalWeight += rs.GetTypedValue<double>("TotalWeight");
                        loadingLength += rs.GetTypedValue<double>("LoadingMeter");
                    }

                    rs.MoveNext();
                }

                transportOrderInfo.TotalVolume += totalVolume;
                transportOrderInfo.TotalWeight += totalWeight;
                transportOrderInfo.LoadingLength += loadingLength;
            }

        }
        #endregion
    }

}

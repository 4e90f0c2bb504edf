/*
 * Sales delivery note business object built from an SBO document, which adds a numeric transporter
 * order field (U_TORDENIA_RB_TROR) to the delivery note's mapped columns.
 */
using System;
using Fensanix.Foundation.Data.Sbo.Attributes;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.BusinessObjects.Definitions;

namespace Fensanix.Sbo.Logex.EvdeDex.BusinessObjects
{
    public class TordeniaSalesDeliveryRB : SboSalesDeliveryNote
    {
        #region constructor

        [System.CLSCompliant(false)]
        public TordeniaSalesDeliveryRB(SAPbobsCOM.IDocuments doc, bool isNewDocument)
            : base(doc, isNewDocument)
        { }

        #endregion

        [SboColumnDefinition("U_TORDENIA_RB_TROR", "Transporter order", SboFieldType.db_Numeric, 11, SboFieldSubType.None)]
        public int TransportOrder { get; set; }

    }
}

/*
 * Maps two stock locking tables through the column attributes: TORDENIA_INLD rows lock a quantity
 * of an item for one line of a base document, and TORDENIA_AINL rows hold quantities of an item to
 * lock ahead. The free stock query subtracts the summed Quantity and QuantityUom2 of the detail
 * rows from stock per warehouse, item, ItemTransactionalInfoKey and quality status, and counts
 * those rows as SelectedNTimes. Details are read back by BaseType and BaseEntry, optionally one
 * BaseLine, ordered by InternalKey.
 */
using Fensanix.Foundation.Data.Sbo.Attributes;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;

namespace Fensanix.Sbo.Logex.Data.BusinessObjects
{
    /// <summary>
    /// Level at which stock is locked.
    /// </summary>
    public enum TordeniaInventoryLockingLevel
    {
        /// <summary>
        /// The values are explicit, so reordering the members does not change them.
        /// </summary>
        Warehouse = 1,
        BinLocation = 2,
        BinLocationLicense = 3
    }

    /// <summary>
    /// A quantity of stock locked for a line of a base document (table TORDENIA_INLD).
    /// </summary>
    [SboTableDefinition("TORDENIA_INLD")]
    public class TordeniaInventoryLockingDetail : SboBusinessObject
    {
        [SboColumnDefinition("InternalKey")]
        public int? InternalKey { get; set; }

        [SboColumnDefinition("BaseType")]
        public string BaseType { get; set; }

        [SboColumnDefinition("BaseEntry")]
        public int BaseEntry { get; set; }

        [SboColumnDefinition("BaseLine")]
        public int BaseLine { get; set; }

        /// <summary>
        /// A null key matches stock that has no key, because the free stock query compares the two
        /// with IS NOT DISTINCT FROM.
        /// </summary>
        [SboColumnDefinition("ItemTransactionalInfoKey", CanBeNull = true)]
        public int? ItemTransactionalInfoKey { get; set; }

        [SboColumnDefinition("ItemCode")]
        public string ItemCode { get; set; }

        [SboColumnDefinition("Quantity")]
        public double Quantity { get; set; }

        /// <summary>
        /// When null, this row adds nothing to the QuantityUom2 sum of the free stock query, since
        /// SQL SUM skips nulls.
        /// </summary>
        [SboColumnDefinition("QuantityUom2", CanBeNull = true)]
        public double? QuantityUom2 { get; set; }

        [SboColumnDefinition("QualityStatusCode")]
        public string QualityStatusCode { get; set; }

        [SboColumnDefinition("InventoryLockStatusCode")]
        public string InventoryLockStatusCode { get; set; }

        [SboColumnDefinition("InventoryLockingLevel")]
        public TordeniaInventoryLockingLevel InventoryLockingLevel { get; set; }

        [SboColumnDefinition("CardCode", CanBeNull = true)]
        public string CardCode { get; set; }

        [SboColumnDefinition("CardName", CanBeNull = true)]
        public string CardName { get; set; }

        /// <summary>
        /// The free stock query matches this against the WhsCode of the stock's bin location in
        /// TORDENIA_BINL.
        /// </summary>
        [SboColumnDefinition("TordeniaWhsCode")]
        public string TordeniaWhsCode { get; set; }
    }

    /// <summary>
    /// A quantity of an item to lock as soon as there is free stock (table TORDENIA_AINL).
    /// </summary>
    [SboTableDefinition("TORDENIA_AINL")]
    public class TordeniaAdvanceInventoryLocking : SboBusinessObject
    {
        [SboColumnDefinition("InternalKey")]
        public int? InternalKey { get; set; }

        [SboColumnDefinition("ItemCode")]
        public string ItemCode { get; set; }

        [SboColumnDefinition("Quantity")]
        public double Quantity { get; set; }

        [SboColumnDefinition("Uom", CanBeNull = true)]
        public string Uom { get; set; }

        [SboColumnDefinition("Sequence")]
        public int Sequence { get; set; }

        [SboColumnDefinition("CardCode", CanBeNull = true)]
        public string CardCode { get; set; }

        [SboColumnDefinition("CardName", CanBeNull = true)]
        public string CardName { get; set; }

        [SboColumnDefinition("SboWhsCode", CanBeNull = true)]
        public string SboWhsCode { get; set; }
    }
}

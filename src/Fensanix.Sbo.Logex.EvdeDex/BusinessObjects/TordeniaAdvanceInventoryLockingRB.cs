using System;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.Utilities;
using SAPbobsCOM;
using Fensanix.Foundation.Data.Sbo.Attributes;
using Fensanix.Sbo.Logex.Data.BusinessObjects;

namespace Fensanix.Sbo.Logex.EvdeDex.BusinessObjects
{
    /// <summary>
    /// Inventory locking in advance
    /// </summary>
    [SboTableDefinition("TORDENIA_AINL")]
    public class TordeniaAdvanceInventoryLockingRB : TordeniaAdvanceInventoryLocking
    {
        #region SboTableDefinition

        /// <summary>
        /// Object type
        /// </summary>
        [SboColumnDefinition("U_RB_BaseType", CanBeNull = false)]
        public int BaseType { get; set; }

        /// <summary>
        /// DocEntry of the base document
        /// </summary>
        [SboColumnDefinition("U_RB_BaseEntry", CanBeNull = false)]
        public int BaseEntry { get; set; }

        /// <summary>
        /// Line num of the base document
        /// </summary>
        [SboColumnDefinition("U_RB_BaseLine", CanBeNull = false)]
        public int BaseLine { get; set; }

        #endregion
    }
}

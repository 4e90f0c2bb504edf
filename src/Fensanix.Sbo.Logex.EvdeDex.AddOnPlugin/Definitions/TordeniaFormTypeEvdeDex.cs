//************************************************************************************************
// Class:   TordeniaFormTypeEvdeDex (static)
// Summary: Contains constants of type string that refer to UIDs of tordenia form types
//************************************************************************************************
namespace Fensanix.Sbo.Logex.EvdeDex.AddOnPlugin.Definitions
{
    public static class TordeniaFormTypeEvdeDex
    {
        #region Form types

        /// <summary>
        /// Each form type matches the menu UID of the same name in TordeniaMenuUIDEvdeDex, so the
        /// form opened from a menu entry carries that entry's identifier; change both together.
        /// </summary>
        public const string TRANSPORT_ORDER = "RB_00001";
        public const string OPEN_SALES_ORDERS = "RB_00002";

        #endregion
    }
}

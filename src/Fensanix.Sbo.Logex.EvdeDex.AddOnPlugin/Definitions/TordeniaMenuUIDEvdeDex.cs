//************************************************************************************************
// Class:   TordeniaMenuUIDEvdeDex (Static)
// Summary: Contains constants of type string that refer to UIDs in this module
//************************************************************************************************
namespace Fensanix.Sbo.Logex.EvdeDex.AddOnPlugin.Definitions
{
    public static class TordeniaMenuUIDEvdeDex
    {
        /// <summary>
        /// Values equal the form types in TordeniaFormTypeEvdeDex; a menu entry and its form must
        /// keep the same string, or the pairing between them is lost.
        /// </summary>
        public const string TRANSPORT_ORDER = "RB_00001";
        public const string OPEN_SALES_ORDERS = "RB_00002";
    }
}

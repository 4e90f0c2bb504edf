using Fensanix.Foundation.Data.Sbo.BusinessObjects.Definitions;

namespace Fensanix.Sbo.Logex.EvdeDex.BusinessObjects.Definitions.Tables
{
    public static class TordeniaItemTableRB
    {
        public static class Columns
        {
            /// <summary>
            /// A user-defined field on items, carrying the "U_" prefix.
            /// </summary>
            public static class LoadingLength
            {
                public const string NAME = "U_TORDENIA_RB_LOADING_MTR";
                public const string DESCR = "Loading length";
                public const SboFieldType TYPE = SboFieldType.db_Float;
                /// <summary>
                /// The field is stored as a float with the quantity subtype, as the item's business
                /// object defines it.
                /// </summary>
                public const SboFieldSubType SUBTYPE = SboFieldSubType.st_Quantity;
            }
        }
    }
}

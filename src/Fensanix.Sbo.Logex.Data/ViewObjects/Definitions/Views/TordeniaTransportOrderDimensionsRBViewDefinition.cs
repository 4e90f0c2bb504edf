/*
 * Holds the name of the transport order dimensions view and the names of its columns. Each nested
 * class is the C# handle, and its NAME is the column text itself. The two can differ:
 * LoadingLength maps to the column "LoadingMeter". Renaming a view column therefore means changing
 * the NAME constant, not the class.
 */
namespace Fensanix.Sbo.Logex.Data.ViewObjects.Definitions.Views
{
    /// <summary>
    /// Transport Dimensions View Definition
    /// </summary>
    public static class TordeniaTransportOrderDimensionsRBViewDefinition
    {
        public const string NAME = "TORDENIA_RB_TRANSPORTORDER_DIMENSIONS";

        public static class Columns
        {
            public static class DocEntry
            {
                public const string NAME = "DocEntry";
            }

            public static class DocNum
            {
                public const string NAME = "DocNum";
            }

            public static class LUID
            {
                public const string NAME = "LUID";
            }

            public static class LoadingLength
            {
                public const string NAME = "LoadingMeter";
            }

            public static class ObjType
            {
                public const string NAME = "ObjType";
            }

            public static class TotalVolume
            {
                public const string NAME = "TotalVolume";
            }

            public static class TotalWeight
            {
                public const string NAME = "TotalWeight";
            }
        }
    }
}

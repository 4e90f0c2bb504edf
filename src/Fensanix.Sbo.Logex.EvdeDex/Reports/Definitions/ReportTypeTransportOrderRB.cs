/*
 * Holds the transport order report's document-entry parameter name, plus a separate upper-case P_
 * form for HANA.
 */
namespace Fensanix.Sbo.Logex.EvdeDex.Reports.Definitions
{
    public static class ReportTypeTransportOrderRB
    {
        public static class Parameters
        {
            public static class DocEntry
            {
                public const string NAME = "docEntry";
                public const string NAME_HANA = "P_DOCENTRY";
            }
        }
    }
}

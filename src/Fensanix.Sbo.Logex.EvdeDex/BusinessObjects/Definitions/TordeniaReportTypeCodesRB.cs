namespace Fensanix.Sbo.Logex.EvdeDex.BusinessObjects.Definitions
{
    /// <summary>
    /// Collection of report type codes used in Fensanix
    /// </summary>
    public static class TordeniaReportTypeCodesRB
    {
        /// <summary>
        /// This code identifies the transport-order report type, which the setup tool creates as
        /// locked.
        /// </summary>
        public const string TRANSPORT_ORDER_REPORT_TYPE_CODE = "RB-TOREP";
    }
}

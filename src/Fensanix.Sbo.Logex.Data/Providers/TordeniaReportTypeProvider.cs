using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Providers.Generics;
using Fensanix.Sbo.Logex.Data.BusinessObjects;

namespace Fensanix.Sbo.Logex.Data.Providers
{
    /// <summary>
    /// Stores report types (table TORDENIA_RPTY).
    /// </summary>
    public class TordeniaReportTypeProvider : TordeniaBusinessObjectProvider<TordeniaReportType>
    {
        public TordeniaReportTypeProvider(TordeniaDbConnection conn)
            : base(conn)
        {
        }

        /// <summary>
        /// The report type with this code, or null.
        /// </summary>
        public TordeniaReportType GetBO(string code)
        {
            return GetBOByColumn("Code", code);
        }
    }
}

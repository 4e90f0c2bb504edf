using System.Collections.ObjectModel;
using System.Linq;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.SboGui;
using Fensanix.Sbo.Logex.Data.BusinessObjects;
using Fensanix.Sbo.Logex.Data.DataObjects;
using Fensanix.Sbo.Logex.Data.Providers;

namespace Fensanix.Sbo.Logex.AddOn.Forms
{
    /// <summary>
    /// How the report to print is chosen.
    /// </summary>
    public enum SelectReportType
    {
        /// <summary>
        /// The report type is given and printed with its default layout, without asking.
        /// </summary>
        fromPreConfig
    }

    /// <summary>
    /// Prints a report of a type with the given parameters through the client's report renderer,
    /// then closes.
    /// </summary>
    public class TordeniaSelectReportForm : SboForm
    {
        public TordeniaSelectReportForm(SboAddOn parent, SboForm parentForm)
            : base(parent, parentForm)
        {
        }

        public SelectReportType ReportType { get; set; }

        public string ReportTypeCode { get; set; }

        public Collection<ReportParameter> ReportParameters { get; set; }

        /// <summary>
        /// Looks up the report type by its code and prints it; an unknown code shows an error.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Title = "Select report";
            using (TordeniaDbConnection conn = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.Internal))
            {
                TordeniaReportType reportType = new TordeniaReportTypeProvider(conn).GetBO(ReportTypeCode);
                if (reportType == null)
                {
                    Parent.SetStatusBarMessage("Report type not found: " + ReportTypeCode, SboStatusBarMessageTime.Medium, SboStatusBarMessageType.Error);
                }
                else
                {
                    Parent.Host.PrintReport(reportType.Name, reportType.DefaultLayout, ReportParameters.ToDictionary(p => p.Name, p => p.Value));
                }
            }
            Close();
        }
    }
}

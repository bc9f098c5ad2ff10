using GrapeCity.ActiveReports.PageReportModel;
using Grapecity.Enterprise.WorkerApp;

namespace Grapecity.Enterprise.ReportingWorker
{
    /// <summary>
    /// A loaded report definition with the description of the document it came from.
    /// </summary>
    internal class ReportData
    {
        public ReportData(Report report, DocumentDescription description)
        {
            Report = report;
            Description = description;
        }

        public Report Report { get; }

        public DocumentDescription Description { get; }
    }
}

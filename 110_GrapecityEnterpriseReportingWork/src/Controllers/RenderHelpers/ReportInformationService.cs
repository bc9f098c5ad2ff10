/*
 * Holds report execution details (time, user, language, folder and name) as plain settable
 * properties for IReportInformationService, with no logic of its own.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace Grapecity.Enterprise.ReportingWorker.Controllers.RenderHelpers
{
    internal class ReportInformationService : IReportInformationService
    {
        public DateTime ExecutionTime { get; set; }
        public string UserID { get; set; }
        public string Language { get; set; }

        public string ReportFolder { get; set; }
        public string ReportName { get; set; }
    }
}

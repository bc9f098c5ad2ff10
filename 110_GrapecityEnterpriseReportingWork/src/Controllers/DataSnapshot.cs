/*
 * Carries a report data snapshot together with two string-keyed maps of parameter values and
 * parameter definitions, each entry holding an array.
 */
using GrapeCity.ActiveReports.Core.Rendering.Data;
using System.Collections.Generic;

namespace Grapecity.Enterprise.ReportingWorker.Controllers
{
    public class DataSnapshot
    {
        public ReportDataSnapshot Data { get; set; }
        public Dictionary<string, object[]> Parameters { get; set; }
        public Dictionary<string, string[]> ParametersDefinitions { get; set; }
    }
}

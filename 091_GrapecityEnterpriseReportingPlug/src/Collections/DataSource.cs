/*
 * Pairs a data source's connection properties with a boolean Transaction flag, both freely
 * settable.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Reporting.Plugin.Collections
{
    public sealed class DataSource
    {
        public ConnectionProperties ConnectionProperties { get; set; }
        
        public bool Transaction { get; set; }
    }
}

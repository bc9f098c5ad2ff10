/*
 * Holds the identifier of the data source that a data set refers to.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Reporting.Plugin.Collections
{
    public sealed class DataSet
    {
        public string DataSourceId { get; set; }
    }
}

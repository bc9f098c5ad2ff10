/*
 * Bundles the inputs of a data set query: the document, the data source infos and the parameter
 * values. SQL optimization defaults on, while multi-tenancy and incremental update default off.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    public class FennetixQueryParameter
    {
        public DataSetDocument DataSetDocument { get; set; }
        public IList<DataSourceInfo> DataSourceInfos { get; set; }
        public Dictionary<string, object> Parameters { get; set; }
        public bool OptimizeSql { get; set; } = true;
        public bool IsMultiTenant { get; set; } = false;
        public bool SupportIncrementalUpdate { get; set; } = false;
    }
}

/*
 * Request to preview rows of one table in a data source, named by schema and table, capped by a
 * row limit, with data source parameters.
 */
using GrapeCity.Enterprise.Data.DatasetManager;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class PreviewTableViewModel
    {
        public string DatasourceId { get; set; }

        public string SchemaName { get; set; }

        public string TableName { get; set; }

        public int RowLimit { get; set; }

        public DataSourceParameter[] DataSourceParameters { get; set; }
    }
}

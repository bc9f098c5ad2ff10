/*
 * Request to check one SQL expression against a chosen table of a data source, with the query
 * parameters it may reference.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class ValidateSqlExpressionViewModel
    {
        public string DatasourceId { get; set; }

        public string SelectedTableName { get; set; }

        public string SelectedTableSchema { get; set; }

        public string Expression { get; set; }

        public List<QueryParameterViewModel> Parameters { get; set; }
    }
}

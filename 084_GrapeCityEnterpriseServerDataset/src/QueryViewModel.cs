/*
 * Dataset query shape: data sources, parameters, command text and type, and a structured join
 * model held alongside the raw command text.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class QueryViewModel
    {
        public List<DataSourceViewModel> DataSources { get; set; }

        public List<QueryParameterViewModel> Parameters { get; set; }

        public string CommandText { get; set; }

        public string CommandType { get; set; }

        public TableJoinQueryViewModel CommandModel { get; set; }
    }
}

using System.Data;
using System.Linq;
using Fennetix.Data.Common.SqlParse.IServices;
using Fennetix.Data.Common.SqlParse.SqlAnalysis;
using Belrovan.AnalysisService.Facade;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.Common;
using GrapeCity.Enterprise.Data.CommonExtensions;
using GrapeCity.Enterprise.Data.DataProcessing.Common;
using GrapeCity.Enterprise.Data.DataProcessing.SqlParse.Expression;
using GrapeCity.Enterprise.Data.DataProcessing.SqlParse.QueryModel;
using GrapeCity.Enterprise.Data.DatasetManager;
using GrapeCity.Enterprise.Data.DbInterface;
using Microsoft.Extensions.Logging;
using MySqlConnector;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    class ClickHouseModelGenerator : ModelGeneratorDefault
    {
        public ClickHouseModelGenerator(ILoggerFactory loggerFactory) : base(loggerFactory)
        {
        }

        /// <summary>
        /// Only UnionType.Union becomes "Union Distinct". Every other value becomes "Union All".
        /// </summary>
        protected override ResultSet HandleUnionQuery(TableQuery table, TableContext context) =>
            new UnionResult()
            {
                UnionType = table.UnionType == UnionType.Union ? "Union Distinct" : "Union All",
                UnionedResults = table.Tables.Select(s => ToResultSet(s, context | TableContext.Union))
                    .ToList(),
            };
        
    }
}

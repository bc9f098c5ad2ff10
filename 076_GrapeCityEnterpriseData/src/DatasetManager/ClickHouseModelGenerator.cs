/*
 * Adapts the default model generator for ClickHouse, overriding only the conversion of union
 * queries into result sets.
 */
using System.Data;
using System.Linq;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager;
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
        /// Union maps to the explicit "Union Distinct" and any other type to "Union All"; each
        /// member gets the Union flag added to its context.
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

using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Xunit;

namespace Analysis.Tests
{
    /// <summary>The JSON engine (060) and the JSON-to-DAX engine (061), run by the execution engine (059) on the model of <see cref="QueryEngineTests"/>.</summary>
    public partial class QueryEngineTests
    {
        [Fact]
        public void PivotQuery_PercentageRankDividedByCity_RunsFromZeroToOneInEachCity()
        {
            const string sum = "{ \"aggregationType\": \"sum\", \"column\": { \"tableName\": \"sales\", \"columnId\": \"amount\" } }";
            const string city = "{ \"tableName\": \"shops\", \"columnId\": \"city\" }";
            var json =
                "{ \"pivots\": [ { \"id\": \"p1\", \"dimensions\": [ { \"column\": " + city + " }, { \"column\": { \"tableName\": \"shops\", \"columnId\": \"id\" } } ]," +
                "  \"values\": [ " + sum + " ], \"calcValues\": [ { \"type\": \"rank\", \"value\": " + sum + ", \"divideBy\": { \"type\": \"partition\", \"columns\": [ " + city + " ] }," +
                "  \"options\": { \"order\": \"descending\", \"treatDuplicateAs\": \"Competition\", \"usePercentage\": true } } ] } ], \"tables\": [] }";
            var pivot = new JsonQueryModelBuilder(_context).Build(json, new ExtensionInfo()).Single();

            var result = new QueryModelActuator(_context).BuildQueryModel(pivot.Table);

            // City, its order, shop, its order, the sum, the percentage rank: Oslo's two shops give 0 and 1, Bergen's one shop no value.
            var rows = Query(result.Query, result.Parameters).Select(r => ((string)r[0], r[5] is DBNull ? (double?)null : Convert.ToDouble(r[5]))).OrderBy(r => r);
            Assert.Equal(new[] { ("Bergen", (double?)null), ("Oslo", 0d), ("Oslo", 1d) }, rows);
        }

        [Fact]
        public void JsonToDax_PercentageRankDividedByCity_RunsFromZeroToOneInEachCity()
        {
            const string sum = "{ \"aggregationType\": \"sum\", \"column\": { \"tableName\": \"sales\", \"columnId\": \"amount\" } }";
            const string city = "{ \"tableName\": \"shops\", \"columnId\": \"city\" }";
            var json =
                "{ \"pivots\": [ { \"id\": \"p1\", \"dimensions\": [ { \"column\": " + city + " }, { \"column\": { \"tableName\": \"shops\", \"columnId\": \"id\" } } ]," +
                "  \"values\": [ " + sum + " ], \"calcValues\": [ { \"type\": \"rank\", \"value\": " + sum + ", \"divideBy\": { \"type\": \"partition\", \"columns\": [ " + city + " ] }," +
                "  \"options\": { \"order\": \"descending\", \"treatDuplicateAs\": \"Competition\", \"usePercentage\": true } } ] } ], \"tables\": [] }";
            var table = Assert.Single(new JsonToDaxBuilder(_context, 1000).Build(json, new Dictionary<string, object>()));

            // The JSON-to-DAX engine (061) through the DAX engine (056), as the server runs a dashboard query.
            var result = new QueryModelActuator(_context).BuildQueryModel(new GcDaxEngine(_context).Build(table.QueryStatement));

            // Same columns and values as the JSON engine's query above: the row count n is taken per city too.
            var rows = Query(result.Query, result.Parameters).Select(r => ((string)r[0], r[5] is DBNull ? (double?)null : Convert.ToDouble(r[5]))).OrderBy(r => r);
            Assert.Equal(new[] { ("Bergen", (double?)null), ("Oslo", 0d), ("Oslo", 1d) }, rows);
        }
    }
}

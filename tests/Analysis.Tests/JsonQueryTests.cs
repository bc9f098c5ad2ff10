using System;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Xunit;

namespace Analysis.Tests
{
    /// <summary>
    /// The JSON pivot query of the analysis service facade (065) read into its model.
    /// </summary>
    public class JsonQueryTests
    {
        private const string Pivot =
            "{ \"id\": \"q1\"," +
            "  \"dimensions\": [" +
            "    { \"column\": { \"tableName\": \"customers\", \"columnId\": \"region\" }, \"orderBy\": { \"type\": \"auto\", \"order\": \"descending\" } }," +
            "    { \"column\": { \"tableName\": \"orders\", \"columnId\": \"ordered_at\" }, \"orderBy\": { \"type\": \"value\", \"order\": \"ascending\", \"value\": { \"aggregationType\": \"cnt\", \"column\": { \"tableName\": \"orders\", \"columnId\": \"id\" } } } } ]," +
            "  \"values\": [ { \"aggregationType\": \"sum\", \"column\": { \"tableName\": \"orders\", \"columnId\": \"amount\" } } ] }";

        [Fact]
        public void PivotQuery_ReadsDimensionsSortsAndValues_AndRejectsUnknownSort()
        {
            var model = PivotModel.FromJson(Pivot);

            var byRegion = Assert.IsType<OrderByAuto>(model.Dimensions[0].OrderBy);
            Assert.Equal(OrderByTypeEnum.Auto, byRegion.Type);
            Assert.Equal(OrderEnum.Desc, byRegion.Order);
            var byCount = Assert.IsType<OrderByValue>(model.Dimensions[1].OrderBy);
            Assert.Equal(OrderByTypeEnum.Value, byCount.Type);
            Assert.Equal(AggregationMethodEnum.Cnt, byCount.Value.AggregationType);
            Assert.Equal("amount", Assert.Single(model.Values).Column.ColumnId);

            Assert.Throws<NotSupportedException>(() => PivotModel.FromJson(Pivot.Replace("\"type\": \"auto\"", "\"type\": \"topN\"")));
        }
    }
}

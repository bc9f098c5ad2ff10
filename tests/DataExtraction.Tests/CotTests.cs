using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Abstraction;
using Xunit;

namespace DataExtraction.Tests
{
    /// <summary>
    /// A column-oriented table written in the compact form is read back with each column's value
    /// mapping rebuilt from its look-ups and values.
    /// </summary>
    public class CotTests
    {
        [Fact]
        public void Compact_cot_round_trips_with_its_value_mapping()
        {
            var column = new DataColumn { Name = "city", ClrTypeName = typeof(string).FullName };
            foreach (var value in new object[] { "a", "b", "a", DBNull.Value })
            {
                column.AddValue(value);
            }
            var cot = new ColumnOrientedTable { RowCount = 4, Columns = { ["city"] = column } };

            var read = COTSerializer.Deserialize(COTSerializer.Serialize(cot), 1).Columns["city"];

            Assert.Equal(new List<int> { 0, 1, 0, 2 }, read.Values);
            Assert.Equal(new List<int> { 0, 2 }, read.Mapping["a"].EntryIndices);
            Assert.True(read.Mapping[DBNull.Value].IsNull);
        }
    }
}

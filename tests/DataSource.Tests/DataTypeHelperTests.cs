using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using Xunit;

namespace DataSource.Tests
{
    /// <summary>
    /// A decimal literal in a query keeps its value whatever the thread culture.
    /// </summary>
    public class DataTypeHelperTests
    {
        [Fact]
        public void DecimalLiteralIsReadWithADotUnderGermanCulture()
        {
            var data = new DataTable();
            data.Columns.Add("name", typeof(string));
            data.Columns.Add("price", typeof(double));
            data.Rows.Add("bolt", 0.5);
            data.Rows.Add("glue", 3.0);
            data.Rows.Add("oil", 20.0);
            var items = SourceTable.LoadFromReader(data.CreateDataReader(), "items", null);

            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var statement = (SelectStatement)new GcSqlParser().Parse("SELECT name FROM items WHERE price < 2.5");
                var rows = new MemorySqlExecutor(new[] { items }).Execute(statement, new Dictionary<string, object>()).GetRows();

                Assert.Equal(new[] { "bolt" }, rows.Select(r => (string)r.First()));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}

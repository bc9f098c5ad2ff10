using System;
using System.Data;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal;
using Xunit;

namespace FileProviders.Tests
{
    /// <summary>
    /// SQL turned into MongoDB commands over a collection whose columns are known (no server here):
    /// nested fields are addressed by their path, the filter and order go into the command.
    /// </summary>
    public class MongoDBProviderTests
    {
        private static MongoDBTableInfo Orders()
        {
            var columns = new DataTable("Columns");
            columns.Columns.Add("ColumnName", typeof(string));
            columns.Columns.Add("TableName", typeof(string));
            columns.Columns.Add("DataType", typeof(Type));
            columns.Columns.Add("Path", typeof(string));
            columns.Columns.Add("IsSubTable", typeof(bool));
            columns.Rows.Add("_id", "orders", typeof(string), "", false);
            columns.Rows.Add("name", "orders", typeof(string), "", false);
            columns.Rows.Add("qty", "orders", typeof(int), "", false);
            columns.Rows.Add("addr_city", "orders", typeof(string), "addr", false);
            return new MongoDBTableInfo { TableName = "orders", IsSubTable = false, ParentTableName = null, TablePath = null, Columns = columns.Select() };
        }

        [Fact]
        public void SelectBecomesFindWithFilterProjectionAndSort()
        {
            var converter = new MongoDBCommandConverter(new System.Collections.Generic.Dictionary<string, MongoDBTableInfo> { ["orders"] = Orders() }, null, 100);

            var command = converter.SQLToMongoDBCommand("SELECT name, addr_city FROM orders WHERE qty > 5 ORDER BY name").Single();

            Assert.Equal("orders", command["aggregate"].AsString);
            var pipeline = command["pipeline"].AsBsonArray.Select(s => s.AsBsonDocument).ToList();
            Assert.Equal("{ \"$and\" : [{ \"qty\" : { \"$ne\" : null } }, { \"qty\" : { \"$gt\" : 5 } }] }", pipeline[0]["$match"].ToString());
            Assert.Equal("{ \"name\" : 1, \"addr.city\" : 1 }", pipeline[1]["$project"].ToString());
            Assert.Equal("{ \"name\" : 1 }", pipeline[2]["$sort"].ToString());
            Assert.Equal(100, command["cursor"]["batchSize"].AsInt32);
        }

        [Fact]
        public void LeftJoinLooksUpTheJoinedCollection()
        {
            var columns = new DataTable("Columns");
            columns.Columns.Add("ColumnName", typeof(string));
            columns.Columns.Add("TableName", typeof(string));
            columns.Columns.Add("DataType", typeof(Type));
            columns.Columns.Add("Path", typeof(string));
            columns.Columns.Add("IsSubTable", typeof(bool));
            columns.Rows.Add("code", "cities", typeof(string), "", false);
            columns.Rows.Add("country", "cities", typeof(string), "", false);
            var cities = new MongoDBTableInfo { TableName = "cities", IsSubTable = false, ParentTableName = null, TablePath = null, Columns = columns.Select() };
            var converter = new MongoDBCommandConverter(new System.Collections.Generic.Dictionary<string, MongoDBTableInfo> { ["orders"] = Orders(), ["cities"] = cities }, null);

            var command = converter.SQLToMongoDBCommand("SELECT orders.qty, cities.country FROM orders LEFT JOIN cities ON orders.name = cities.code").Single();

            Assert.Equal("orders", command["aggregate"].AsString);
            var pipeline = command["pipeline"].AsBsonArray.Select(s => s.AsBsonDocument).ToList();
            Assert.Equal("{ \"localField\" : \"name\", \"from\" : \"cities\", \"foreignField\" : \"code\", \"as\" : \"cities\" }", pipeline[0]["$lookup"].ToString());
            Assert.Equal("{ \"country\" : \"$cities.country\" }", pipeline[2]["$addFields"].ToString());
        }

        [Fact]
        public void ExpressionOverSubTableColumnReadsTheDottedPath()
        {
            var columns = new DataTable("Columns");
            columns.Columns.Add("ColumnName", typeof(string));
            columns.Columns.Add("TableName", typeof(string));
            columns.Columns.Add("DataType", typeof(Type));
            columns.Columns.Add("Path", typeof(string));
            columns.Columns.Add("IsSubTable", typeof(bool));
            columns.Rows.Add("price", "orders.items", typeof(int), "detail,items", false);
            var items = new MongoDBTableInfo { TableName = "orders.items", IsSubTable = true, ParentTableName = "orders", TablePath = "detail,items", Columns = columns.Select() };
            var converter = new MongoDBCommandConverter(new System.Collections.Generic.Dictionary<string, MongoDBTableInfo> { ["orders.items"] = items }, null);

            var command = converter.SQLToMongoDBCommand("SELECT price * 2 AS dbl FROM \"orders.items\"").Single();

            Assert.Equal("orders", command["aggregate"].AsString);
            Assert.Contains("\"$detail.items.price\"", command["pipeline"].ToString());
            Assert.DoesNotContain("detail,items", command["pipeline"].ToString());
        }
    }
}

using System;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Json;
using Xunit;

namespace FileProviders.Tests
{
    /// <summary>
    /// A JSON source over HTTP with several JSONPATH tables and a schema definition
    /// that lists them in another order.
    /// </summary>
    public class JsonPathSchemaTests : IDisposable
    {
        private readonly LoopbackServer _server = new LoopbackServer();

        public void Dispose() => _server.Dispose();

        [Fact]
        public void SchemaDefinitionInAnotherOrderThanJsonPathReadsEachTableFromItsOwnPath()
        {
            _server.Add("/shop.json", "application/json",
                "{\"items\":[{\"name\":\"bolt\"},{\"name\":\"nut\"},{\"name\":\"glue\"}],\"tags\":[{\"tag\":\"new\"},{\"tag\":\"sale\"}]}");
            var schema = "{\"tables\":["
                + "{\"name\":\"tags\",\"columns\":[{\"columnName\":\"tag\",\"dataType\":\"System.String\",\"JSONPath\":\"tag\"}]},"
                + "{\"name\":\"stock\",\"columns\":[{\"columnName\":\"name\",\"dataType\":\"System.String\",\"JSONPath\":\"name\"}]}]}";

            var (_, rows) = FileProviderTests.Query(
                new GcJsonConnection($"URI={_server.BaseUrl}shop.json;JSONPATH=stock:$.items[*],tags:$.tags[*];SchemaDefinition='{schema}'"),
                "SELECT tag FROM tags");

            Assert.Equal(new object[] { "new", "sale" }, rows.Select(r => r[0]));
        }
    }
}

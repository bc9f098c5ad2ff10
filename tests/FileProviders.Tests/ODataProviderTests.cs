using System;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.OData;
using Xunit;

namespace FileProviders.Tests
{
    /// <summary>
    /// OData v4 source served by a loopback listener: metadata gives the tables and types, the
    /// filter and order of the query go into the request.
    /// </summary>
    public class ODataProviderTests : IDisposable
    {
        private const string Metadata =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<edmx:Edmx Version=\"4.0\" xmlns:edmx=\"http://docs.oasis-open.org/odata/ns/edmx\"><edmx:DataServices>" +
            "<Schema Namespace=\"Shop\" xmlns=\"http://docs.oasis-open.org/odata/ns/edm\">" +
            "<EntityType Name=\"Product\"><Key><PropertyRef Name=\"Id\"/></Key>" +
            "<Property Name=\"Id\" Type=\"Edm.Int32\" Nullable=\"false\"/><Property Name=\"Name\" Type=\"Edm.String\"/>" +
            "<Property Name=\"Price\" Type=\"Edm.Double\"/></EntityType>" +
            "<EntityContainer Name=\"Container\"><EntitySet Name=\"Products\" EntityType=\"Shop.Product\"/></EntityContainer>" +
            "</Schema></edmx:DataServices></edmx:Edmx>";

        private const string Products =
            "{\"@odata.context\":\"$metadata#Products\",\"value\":[{\"Id\":3,\"Name\":\"glue\",\"Price\":3.5},{\"Id\":1,\"Name\":\"bolt\",\"Price\":2.25}]}";

        private readonly LoopbackServer _server = new LoopbackServer();

        public void Dispose() => _server.Dispose();

        [Fact]
        public void QueryIsSentAsODataRequestAndReadIntoTypedRows()
        {
            _server.Add("/odata/$metadata", "application/xml", Metadata);
            _server.Add("/odata/Products", "application/json", Products);

            var (types, rows) = FileProviderTests.Query(new GcODataConnection($"Url={_server.BaseUrl}odata/"),
                "SELECT Id, Name, Price FROM Products WHERE Price > 2 ORDER BY Price DESC");

            Assert.Equal(new[] { typeof(int), typeof(string), typeof(double) }, types);
            Assert.Equal(new object[] { 3, "glue", 3.5 }, rows[0]);
            Assert.Equal(new object[] { 1, "bolt", 2.25 }, rows[1]);
            var request = _server.Requests.Last(r => r.StartsWith("/odata/Products")).Replace('+', ' ');
            Assert.Contains("$filter=Price gt 2", request);
            Assert.Contains("$orderby=Price desc", request);
        }
    }
}

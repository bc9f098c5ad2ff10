using System;
using GrapeCity.Enterprise.Data.DataSource.OData;
using Xunit;

namespace FileProviders.Tests
{
    /// <summary>
    /// OData metadata as services commonly write it still loads.
    /// </summary>
    public class ODataMetadataTests : IDisposable
    {
        private readonly LoopbackServer _server = new LoopbackServer();

        public void Dispose() => _server.Dispose();

        [Fact]
        public void ComplexTypeWithAnAnnotationStillLoadsTheSchema()
        {
            _server.Add("/odata/$metadata", "application/xml",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<edmx:Edmx Version=\"4.0\" xmlns:edmx=\"http://docs.oasis-open.org/odata/ns/edmx\"><edmx:DataServices>" +
                "<Schema Namespace=\"Shop\" xmlns=\"http://docs.oasis-open.org/odata/ns/edm\">" +
                "<ComplexType Name=\"Address\"><Property Name=\"City\" Type=\"Edm.String\"/>" +
                "<Annotation Term=\"Core.Description\" String=\"Postal address\"/></ComplexType>" +
                "<EntityType Name=\"Product\"><Key><PropertyRef Name=\"Id\"/></Key>" +
                "<Property Name=\"Id\" Type=\"Edm.Int32\" Nullable=\"false\"/><Property Name=\"Name\" Type=\"Edm.String\"/>" +
                "<Property Name=\"Maker\" Type=\"Shop.Address\"/></EntityType>" +
                "<EntityContainer Name=\"Container\"><EntitySet Name=\"Products\" EntityType=\"Shop.Product\"/></EntityContainer>" +
                "</Schema></edmx:DataServices></edmx:Edmx>");
            _server.Add("/odata/Products", "application/json",
                "{\"@odata.context\":\"$metadata#Products\",\"value\":[{\"Id\":1,\"Name\":\"bolt\",\"Maker\":{\"City\":\"Oslo\"}}]}");

            var (_, rows) = FileProviderTests.Query(new GcODataConnection($"Url={_server.BaseUrl}odata/"), "SELECT Id, Name FROM Products");

            Assert.Equal(new object[] { 1, "bolt" }, Assert.Single(rows));
        }
    }
}

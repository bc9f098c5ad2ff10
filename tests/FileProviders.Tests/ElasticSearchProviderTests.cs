using System;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL;
using Xunit;

namespace FileProviders.Tests
{
    /// <summary>
    /// The query-DSL provider against a loopback listener answering as an Elasticsearch node: the
    /// parameters go into the DSL sent, the hits come back as rows.
    /// </summary>
    public class ElasticSearchProviderTests : IDisposable
    {
        private readonly LoopbackServer _server = new LoopbackServer();

        public void Dispose() => _server.Dispose();

        [Fact]
        public void DslQueryWithParameterReturnsHitsAsRows()
        {
            _server.Add("/", "application/json", "{\"name\":\"node\",\"version\":{\"number\":\"7.17.0\",\"build_flavor\":\"default\"},\"tagline\":\"You Know, for Search\"}");
            _server.Add("/_cluster/health", "application/json", "{\"cluster_name\":\"test\",\"status\":\"green\",\"number_of_nodes\":1}");
            _server.Add("/items/_mapping", "application/json",
                "{\"items\":{\"mappings\":{\"properties\":{\"name\":{\"type\":\"keyword\"},\"qty\":{\"type\":\"long\"}}}}}");
            _server.Add("/_search", "application/json",
                "{\"took\":1,\"timed_out\":false,\"_shards\":{\"total\":1,\"successful\":1,\"skipped\":0,\"failed\":0}," +
                "\"hits\":{\"total\":{\"value\":2,\"relation\":\"eq\"},\"max_score\":1.0,\"hits\":[" +
                "{\"_index\":\"items\",\"_id\":\"1\",\"_score\":1.0,\"_source\":{\"name\":\"bolt\",\"qty\":10}}," +
                "{\"_index\":\"items\",\"_id\":\"3\",\"_score\":1.0,\"_source\":{\"name\":\"glue\",\"qty\":7}}]}}");

            using var connection = new GcElasticSearchConnection($"hostname=127.0.0.1;port={new Uri(_server.BaseUrl).Port}");
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = "{\"query\":{\"bool\":{\"must\":[{\"match\":{\"_index\":\"items\"}},{\"range\":{\"qty\":{\"gt\":@minQty}}}]}},\"size\":10}";
            command.Parameters.Add(new GCDbParameter { ParameterName = "@minQty", Value = 5, DbType = System.Data.DbType.Int32 });
            using var reader = command.ExecuteReader();
            var columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
            var rows = new System.Collections.Generic.List<(object Name, object Qty)>();
            while (reader.Read())
            {
                rows.Add((reader[columns.IndexOf("name")], reader[columns.IndexOf("qty")]));
            }

            Assert.Equal(new[] { ("bolt", 10L), ("glue", 7L) }, rows.Select(r => ((string)r.Name, Convert.ToInt64(r.Qty))));
            var search = _server.Bodies.ElementAt(_server.Requests.ToList().FindIndex(r => r.StartsWith("/_search")));
            Assert.Contains("\"gt\":5", search.Replace(" ", ""));
        }
    }
}

using System;
using System.Globalization;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL;
using Xunit;

namespace FileProviders.Tests
{
    /// <summary>
    /// The query-DSL provider on a bool query led by a range clause, and on a decimal
    /// parameter under a culture that writes a decimal comma.
    /// </summary>
    public class ElasticSearchQueryDslTests : IDisposable
    {
        private readonly LoopbackServer _server = new LoopbackServer();

        public ElasticSearchQueryDslTests()
        {
            _server.Add("/", "application/json", "{\"name\":\"node\",\"version\":{\"number\":\"7.17.0\",\"build_flavor\":\"default\"},\"tagline\":\"You Know, for Search\"}");
            _server.Add("/_cluster/health", "application/json", "{\"cluster_name\":\"test\",\"status\":\"green\",\"number_of_nodes\":1}");
            _server.Add("/items/_mapping", "application/json",
                "{\"items\":{\"mappings\":{\"properties\":{\"name\":{\"type\":\"keyword\"},\"price\":{\"type\":\"double\"}}}}}");
            _server.Add("/_search", "application/json",
                "{\"took\":1,\"timed_out\":false,\"_shards\":{\"total\":1,\"successful\":1,\"skipped\":0,\"failed\":0}," +
                "\"hits\":{\"total\":{\"value\":1,\"relation\":\"eq\"},\"max_score\":1.0,\"hits\":[" +
                "{\"_index\":\"items\",\"_id\":\"1\",\"_score\":1.0,\"_source\":{\"name\":\"bolt\",\"price\":2.75}}]}}");
        }

        public void Dispose() => _server.Dispose();

        private string[] Names(string dsl, params GCDbParameter[] parameters)
        {
            using var connection = new GcElasticSearchConnection($"hostname=127.0.0.1;port={new Uri(_server.BaseUrl).Port}");
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = dsl;
            command.Parameters.AddRange(parameters);
            using var reader = command.ExecuteReader();
            var name = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList().IndexOf("name");
            var names = new System.Collections.Generic.List<string>();
            while (reader.Read())
            {
                names.Add((string)reader[name]);
            }
            return names.ToArray();
        }

        [Fact]
        public void BoolQueryWhoseFirstMustIsARangeReturnsTheHits()
        {
            Assert.Equal(new[] { "bolt" }, Names("{\"query\":{\"bool\":{\"must\":[{\"range\":{\"price\":{\"gt\":1}}}]}},\"size\":10}"));
        }

        [Fact]
        public void CommandGivenItsConnectionLaterOrMadeBeforeOpenReturnsTheHits()
        {
            const string dsl = "{\"query\":{\"bool\":{\"must\":[{\"range\":{\"price\":{\"gt\":1}}}]}},\"size\":10}";
            using var connection = new GcElasticSearchConnection($"hostname=127.0.0.1;port={new Uri(_server.BaseUrl).Port}");
            using var early = connection.CreateCommand();
            connection.Open();
            using var later = new GcElasticSearchCommand { Connection = connection };
            foreach (var command in new System.Data.Common.DbCommand[] { later, early })
            {
                command.CommandText = dsl;
                using var reader = command.ExecuteReader();
                Assert.True(reader.Read());
                Assert.Equal("bolt", reader[Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList().IndexOf("name")]);
            }
        }

        [Fact]
        public void DecimalParameterGoesOutWithAPointUnderACommaCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Names("{\"query\":{\"bool\":{\"must\":[{\"match\":{\"_index\":\"items\"}},{\"range\":{\"price\":{\"gt\":@min}}}]}},\"size\":10}",
                    new GCDbParameter { ParameterName = "@min", Value = 2.5m, DbType = System.Data.DbType.Decimal });
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            var search = _server.Bodies.ElementAt(_server.Requests.ToList().FindIndex(r => r.StartsWith("/_search")));
            Assert.Contains("\"gt\":2.5}", search.Replace(" ", ""));
        }
    }
}

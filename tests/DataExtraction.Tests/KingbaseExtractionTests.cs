using System;
using System.Linq;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.Kingbase;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.Kingbase.Extract;
using Newtonsoft.Json;
using Npgsql;
using Xunit;

namespace DataExtraction.Tests
{
    /// <summary>
    /// Extraction into KingbaseES through the driver stand-in, which speaks to the local PostgreSQL.
    /// </summary>
    public class KingbaseExtractionTests
    {
        private const string PgServer = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";

        [Fact]
        public void Kingbase_extraction_round_trips_a_table()
        {
            var db = "kb_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            using (var admin = new NpgsqlConnection(PgServer)) { admin.Open(); new NpgsqlCommand($"create database {db}", admin).ExecuteNonQuery(); }
            var target = $"{PgServer};Database={db}";
            try
            {
                var extractor = new KingbaseExtractor(null);
                using (var source = new NpgsqlConnection(target))
                {
                    source.Open();
                    var cmd = new NpgsqlCommand("select 1::float8 as id, 'one' as name union all select 2, 'two'", source);
                    extractor.ExtractData(target, "kb1", 1, new[] { new ExtractionTests.ImportingTableOf("items", cmd.ExecuteReader()) });
                }
                using (var source = new NpgsqlConnection(target))
                {
                    source.Open();
                    var cmd = new NpgsqlCommand("select 3::float8 as id, 'three' as name", source);
                    extractor.AppendData(target, "kb1", 1, new[] { new ExtractionTests.ImportingTableOf("items", cmd.ExecuteReader()) });
                }

                var definition = ExtractionTests.Definition();
                Assert.Equal(new[] { "one", "two", "three" }, extractor.RetrieveDataPack(target, "kb1", 1, definition).Single().Item2.Select(r => (string)r[1]));
                using (var adapter = new GcKingbaseAdapterConnection($"TablePrefix=kb1V1;SchemaDefinition=\"{JsonConvert.SerializeObject(definition).Replace("\"", "\"\"")}\";{target}"))
                {
                    Assert.Equal(new[] { "one", "two", "three" }, ExtractionTests.ReadThroughAdapter(adapter));
                }

                extractor.RenameExtractedData(target, "kb1", 1, "kb1", 2);
                Assert.Equal(3, extractor.RetrieveDataPack(target, "kb1", 2, definition).Single().Item2.Count());
                Assert.True(extractor.DropExtractedData(target, "kb1"));
            }
            finally
            {
                NpgsqlConnection.ClearAllPools();
                using var admin = new NpgsqlConnection(PgServer);
                admin.Open();
                new NpgsqlCommand($"drop database if exists {db} with (force)", admin).ExecuteNonQuery();
            }
        }
    }
}

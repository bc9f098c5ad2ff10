using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.MySql;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.MySql.Extract;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.Postgres;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.Postgres.Extract;
using MySqlConnector;
using Newtonsoft.Json;
using Npgsql;
using Xunit;

namespace DataExtraction.Tests
{
    /// <summary>
    /// A table made on the server is extracted into the extraction database, appended to, read back
    /// as a data pack and through the adapter connection, renamed to a new version and dropped.
    /// </summary>
    public class ExtractionTests
    {
        private const string PgServer = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";
        private const string MyServer = "Server=127.0.0.1;Port=3306;User ID=root;Password=root";

        internal class ImportingTableOf : IImportingTable
        {
            public ImportingTableOf(string tableName, DbDataReader reader)
            {
                TableName = tableName;
                Reader = reader;
            }

            public string TableName { get; set; }
            public DbDataReader Reader { get; set; }
        }

        private static string UniqueName() => "ext_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        private static void Exec(DbConnection connection, string sql)
        {
            using var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }

        private static IImportingTable Source(DbConnection connection, string sql)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            return new ImportingTableOf("items", cmd.ExecuteReader());
        }

        internal static SchemaDefinition Definition() => new SchemaDefinition
        {
            Tables =
            {
                new TableShemaDefination
                {
                    OriginTableName = "items", NewTableName = "items",
                    Columns =
                    {
                        new ColumnSchemaDefinition { OriginColumnName = "id", NewColumnName = "id", DataType = "Number" },
                        new ColumnSchemaDefinition { OriginColumnName = "name", NewColumnName = "name", DataType = "String" },
                    }
                }
            }
        };

        /// <summary>Reads the extracted table the way a data set does: through the adapter connection with a TablePrefix.</summary>
        internal static List<string> ReadThroughAdapter(DbConnection adapter)
        {
            adapter.Open();
            using var cmd = adapter.CreateCommand();
            cmd.CommandText = "select name from items";
            using var reader = cmd.ExecuteReader();
            var names = new List<string>();
            while (reader.Read()) names.Add(Convert.ToString(reader.GetValue(0)));
            return names;
        }

        [Fact]
        public void Postgres_extraction_round_trips_a_table()
        {
            var db = UniqueName();
            using (var admin = new NpgsqlConnection(PgServer)) { admin.Open(); Exec(admin, $"create database {db}"); }
            var target = $"{PgServer};Database={db}";
            try
            {
                var extractor = new PostgresExtractor(null);
                using (var source = new NpgsqlConnection(target))
                {
                    source.Open();
                    Exec(source, "create table src(id float8, name text); insert into src values (1,'one'),(2,'two')");
                    extractor.ExtractData(target, "ds1", 1, new[] { Source(source, "select id, name from src") });
                }
                using (var source = new NpgsqlConnection(target))
                {
                    source.Open();
                    extractor.AppendData(target, "ds1", 1, new[] { Source(source, "select 3::float8 as id, 'three' as name") });
                }

                var pack = extractor.RetrieveDataPack(target, "ds1", 1, Definition()).Single();
                Assert.Equal("items", pack.table);
                Assert.Equal(new[] { "one", "two", "three" }, pack.data.Select(r => (string)r[1]));

                var definition = JsonConvert.SerializeObject(Definition()).Replace("\"", "\"\"");
                using (var adapter = new GcPostgresAdapterConnection($"TablePrefix=ds1V1;SchemaDefinition=\"{definition}\";{target}"))
                {
                    Assert.Equal(new[] { "one", "two", "three" }, ReadThroughAdapter(adapter));
                }

                extractor.RenameExtractedData(target, "ds1", 1, "ds1", 2);
                Assert.Equal(3, extractor.RetrieveDataPack(target, "ds1", 2, Definition()).Single().data.Count());
                Assert.True(extractor.DropExtractedData(target, "ds1"));
                Assert.Throws<PostgresException>(() => extractor.RetrieveDataPack(target, "ds1", 2, Definition()));
            }
            finally
            {
                NpgsqlConnection.ClearAllPools();
                using var admin = new NpgsqlConnection(PgServer);
                admin.Open();
                Exec(admin, $"drop database if exists {db} with (force)");
            }
        }

        [Fact]
        public void MariaDB_extraction_round_trips_a_table()
        {
            var db = UniqueName();
            using (var admin = new MySqlConnection(MyServer)) { admin.Open(); Exec(admin, $"create database {db}"); }
            var target = $"{MyServer};Database={db}";
            try
            {
                var extractor = new MySqlExtractor(null);
                using (var source = new MySqlConnection(target))
                {
                    source.Open();
                    Exec(source, "create table src(id double, name varchar(20)); insert into src values (1,'one'),(2,'two')");
                    extractor.ExtractData(target, "ds1", 1, new[] { Source(source, "select id, name from src") });
                }
                using (var source = new MySqlConnection(target))
                {
                    source.Open();
                    extractor.AppendData(target, "ds1", 1, new[] { Source(source, "select cast(3 as double) as id, 'three' as name") });
                }

                var pack = extractor.RetrieveDataPack(target, "ds1", 1, Definition()).Single();
                Assert.Equal(new[] { "one", "two", "three" }, pack.Item2.Select(r => (string)r[1]));

                var definition = JsonConvert.SerializeObject(Definition()).Replace("\"", "\"\"");
                using (var adapter = new GcMySqlAdapterConnection($"TablePrefix=ds1V1;SchemaDefinition=\"{definition}\";{target}"))
                {
                    Assert.Equal(new[] { "one", "two", "three" }, ReadThroughAdapter(adapter));
                }

                extractor.RenameExtractedData(target, "ds1", 1, "ds1", 2);
                Assert.Equal(3, extractor.RetrieveDataPack(target, "ds1", 2, Definition()).Single().Item2.Count());
                Assert.True(extractor.DropExtractedData(target, "ds1"));
                // The mapping row went with the table: the definition now names a table that is not there.
                var e = Assert.Throws<InvalidOperationException>(() => extractor.RetrieveDataPack(target, "ds1", 2, Definition()));
                Assert.Contains("not found", e.Message);
            }
            finally
            {
                using var admin = new MySqlConnection(MyServer);
                admin.Open();
                Exec(admin, $"drop database if exists {db}");
            }
        }
    }
}

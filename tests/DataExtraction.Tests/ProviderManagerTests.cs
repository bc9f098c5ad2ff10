using System;
using System.Linq;
using System.Security.Claims;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using Newtonsoft.Json;
using Npgsql;
using Xunit;

namespace DataExtraction.Tests
{
    /// <summary>
    /// The provider table as the dataset plug-in builds it, connections made by provider name, and
    /// sources read back from the extraction database once extracted.
    /// </summary>
    public class ProviderManagerTests
    {
        private const string PgServer = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";

        private static readonly DataProviderManagerFactory Factory = new DataProviderManagerFactory(new ProvidersConfig(), new ProxyProvider(), null);

        private static DataProviderManager Manager(string extraction, IUserContextProvider user = null)
            => new DataProviderManager(Factory, new DataExtractionConfig { StorageType = "postgres", ConnectionString = extraction }, user);

        [Fact]
        public void Provider_table_lists_providers_with_display_names_and_categories()
        {
            var manager = Manager(PgServer);
            var sources = manager.GetLoadedProviders(false);
            Assert.Contains(sources, p => p.ProviderName == "SqlServer" && p.DisplayName == "SQL Server" && p.Category == "RDBMS");
            Assert.Contains(sources, p => p.ProviderName == "MariaDB" && p.Category == "RDBMS");
            Assert.Contains(sources, p => p.ProviderName == "Kingbase" && p.IsProxied);
            // the dependent Hana provider, found by name beside the manager with its vendor DLL
            Assert.Contains(sources, p => p.ConnectionType.Name == "GcHanaConnection");
            Assert.DoesNotContain(sources, p => p.Category == "Adapter");
            Assert.Contains(manager.GetLoadedProviders(true), p => p.ProviderName == "PostgresAdapter");
        }

        [Fact]
        public void Connection_made_by_provider_name_runs_a_query()
        {
            var (connection, info) = Manager(PgServer).CreateConnection("postgres", $"{PgServer};Database=postgres");
            using (connection)
            {
                connection.Open();
                using var cmd = connection.CreateCommand();
                cmd.CommandText = "select 40 + 2";
                Assert.Equal(42, Convert.ToInt32(cmd.ExecuteScalar()));
                Assert.Equal("Postgres", info.ProviderName);
            }
        }

        [Fact]
        public void Editor_configuration_is_found_for_its_provider()
        {
            var configs = Manager(PgServer).GetLoadedProviderEditorConfig();
            Assert.Contains("jdbc:kingbase8://", configs["Kingbase"]);
        }

        /// <summary>
        /// A source with a TablePrefix is read from the extraction database through the storage's
        /// adapter, not from the source itself.
        /// </summary>
        [Fact]
        public void Extracted_source_is_read_through_the_adapter()
        {
            var db = "pm_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            using (var admin = new NpgsqlConnection(PgServer)) { admin.Open(); using var c = admin.CreateCommand(); c.CommandText = $"create database {db}"; c.ExecuteNonQuery(); }
            var extraction = $"{PgServer};Database={db}";
            try
            {
                var manager = Manager(extraction);
                using (var source = new NpgsqlConnection(extraction))
                {
                    source.Open();
                    var cmd = source.CreateCommand();
                    cmd.CommandText = "select 'one' as name";
                    manager.GetDataExtractor().ExtractData(extraction, "csv1", 1, new[] { new ExtractionTests.ImportingTableOf("items", cmd.ExecuteReader()) });
                }

                var definition = new SchemaDefinition { Tables = { new TableShemaDefination { OriginTableName = "items", NewTableName = "items", Columns = { new ColumnSchemaDefinition { OriginColumnName = "name", NewColumnName = "name", DataType = "String" } } } } };
                var csv = $"TablePrefix=csv1V1;SchemaDefinition=\"{JsonConvert.SerializeObject(definition).Replace("\"", "\"\"")}\";Path=items.csv";
                var (connection, info) = manager.CreateConnection("Csv", csv);
                using (connection)
                {
                    Assert.Equal("PostgresAdapter", info.ProviderName);
                    connection.Open();
                    using var cmd = connection.CreateCommand();
                    cmd.CommandText = "select name from items";
                    Assert.Equal("one", cmd.ExecuteScalar());
                }
            }
            finally
            {
                NpgsqlConnection.ClearAllPools();
                using var admin = new NpgsqlConnection(PgServer);
                admin.Open();
                using var c = admin.CreateCommand();
                c.CommandText = $"drop database if exists {db} with (force)";
                c.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// "@{claim}" is filled from the user's claims; a claim the user lacks stops the connection,
        /// while an escaped "@@{x}" is left alone.
        /// </summary>
        [Fact]
        public void User_claims_fill_the_connection_string_and_a_missing_one_fails()
        {
            var manager = Manager(PgServer, new UserContextProvider(new[] { new Claim("dept", "sales") }));
            Assert.Equal("Database=sales;App=@@{x}", manager.FillContextWithConnectionString("Database=@{dept};App=@@{x}"));
            var e = Assert.Throws<GcException>(() => manager.CreateConnection("postgres", "Database=@{region}"));
            Assert.Equal(GcErrorCode.userAttributeInconsistentWithConnectionString, e.ErrorCode);
        }
    }
}

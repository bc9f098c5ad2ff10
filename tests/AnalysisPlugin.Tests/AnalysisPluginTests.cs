using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Builder;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Server.AnalysisModel;
using GrapeCity.Enterprise.Storage;
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Npgsql;
using Xunit;
using IEntityParameter = GrapeCity.Enterprise.AnalysisModel.Provider.Facade.IEntityParameter;

namespace AnalysisPlugin.Tests
{
    /// <summary>
    /// Customer databases as the server's dataset plug-in hands them to the analysis plug-in, here
    /// only for PostgreSQL connections: the direct-mode query opens connections through it.
    /// </summary>
    public class PostgresBridge : IDataSourceBridgeFactory, IDataSourceBridge
    {
        public IDataSourceBridge GetBridge(IEnumerable<Claim> userClaims) => this;
        public IDataSourceUtility GetUtility(string provider) => throw new NotSupportedException();
        public DbConnection CreateConnection(string provider, string connectionString) => new NpgsqlConnection(connectionString);
        public DbParameter MarkCommandParameterIsDate(DbParameter commandParameter) => commandParameter;
        public DbConnection CreateLocalEntityConnection(string provider, string connectionString) => throw new NotSupportedException();
        public void TestConnection(string provider, string connectionString) => throw new NotSupportedException();
        public IReadOnlyList<string> ListDatabases(string provider, string connectionString) => throw new NotSupportedException();
        public DataTable ListTables(string provider, string connectionString) => throw new NotSupportedException();
        public DataTable ListViews(string provider, string connectionString) => throw new NotSupportedException();
        public DataTable ListColumns(string provider, string connectionString, (string schema, string table)[] restrictions = null) => throw new NotSupportedException();
        public DataTable ListForeignKeys(string provider, string connectionString, (string schema, string table)[] restrictions = null) => throw new NotSupportedException();
        public IPreviewResult PreviewBySQL(string provider, string connectionString, string sql, int? nextMountRows, bool tryTakeExtraRow = false, IList<(string name, object value, bool isDate)> parameters = null) => throw new NotSupportedException();
        public IReadOnlyDictionary<string, IReadOnlyList<IEntityParameter>> GetEntityParameters(string provider, string connectionString) => throw new NotSupportedException();
    }

    /// <summary>
    /// The analysis plug-in (063) joined as the server joins it (PluginRepository's ConfigureServices
    /// and Configure, a storage database of its own in the local PostgreSQL); a model over a table of
    /// that database answers a dashboard's table query in direct mode.
    /// </summary>
    public sealed class AnalysisPluginTests : IAsyncLifetime
    {
        private const string Admin = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres";
        private readonly string _database = "analysis_plugin_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private string _connectionString;
        private WebApplication _app;

        private class DataSource : IEmbeddedDataSource
        {
            public string Provider { get; set; }
            public string DatabaseVersion { get; set; }
            public string ConnectionString { get; set; }
        }

        public async Task InitializeAsync()
        {
            await using (var admin = new NpgsqlConnection(Admin))
            {
                await admin.OpenAsync();
                await new NpgsqlCommand($"create database {_database}", admin).ExecuteNonQueryAsync();
            }
            _connectionString = new NpgsqlConnectionStringBuilder(Admin) { Database = _database }.ConnectionString;
            await using (var connection = new NpgsqlConnection(_connectionString))
            {
                await connection.OpenAsync();
                await new NpgsqlCommand("create table sales (region text, amount numeric(10,2));" +
                    "insert into sales values ('North', 10.5), ('South', 7), ('North', 4.5), ('West', 1.25)", connection).ExecuteNonQueryAsync();
            }

            var plugin = new AnalysisModelPlugin();
            var repository = new PluginRepository { new PluginInfo(plugin) };
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.Services.AddStorageServices(
                dataStore: (_, c) => c.UseDataStore(StorageEngineDatabaseType.Postgres, _connectionString),
                dataPlugin: (_, c) =>
                {
                    c.AddPlugin(new StorageDataPluginConfigItem { PluginName = "server", Version = 1, DataModels = new[] { typeof(Document) } });
                    c.AddPlugin(new StorageDataPluginConfigItem { PluginName = plugin.Key, Version = 1, DataModels = plugin.StorageCollections.ToArray() });
                },
                userProvider: (_, c) => c.SetUserProvider(_ => Users.LocalAdmin),
                executeSession: (_, c) => c.UseAlternativeReadPermission(Operations.Execute));
            // Handed in by the server: the dataset plug-in's data-source bridge and the MonetDB
            // cluster client, which direct mode does not use.
            builder.Services.AddSingleton<IDataSourceBridgeFactory, PostgresBridge>();
            builder.Services.AddSingleton<IMonetDbClusterClient>(_ => null);
            builder.Services.AddHttpContextAccessor();
            repository.ConfigureServices(builder.Services, builder.Configuration);
            _app = builder.Build();
            repository.Configure(_app);
        }

        public async Task DisposeAsync()
        {
            await _app.DisposeAsync();
            NpgsqlConnection.ClearAllPools();
            await using var admin = new NpgsqlConnection(Admin);
            await admin.OpenAsync();
            await new NpgsqlCommand($"drop database if exists {_database} with (force)", admin).ExecuteNonQueryAsync();
        }

        /// <summary>Saves a model document as the designer's save does, readable by role "analyst".</summary>
        private string SaveModel(IDataAnalysisModel model)
        {
            var content = JsonConvert.SerializeObject(new AnalysisDataModelDocument { DataAnalysisModel = model.ToJObject() });
            using var session = _app.Services.GetRequiredService<IStorageSessionFactory>().OpenSession(Users.LocalAdmin);
            var attachmentId = session.UploadAttachment<Document>(new MemoryStream(Encoding.UTF8.GetBytes(content)));
            var document = session.Add(new Document { Title = "sales model", DocumentType = "smdsc", FileExt = "modelx" }, attachmentId);
            session.ChangePermission(document, "analyst", Operations.Read | Operations.Execute);
            session.ApplyChanges();
            return document.Id;
        }

        [Fact]
        public async Task DirectModeModel_AnswersTableQueryFromItsPostgresTable()
        {
            var model = ModelBuilderFactory.GetModelBuilder()
                .UseEmbeddedDatasource(new DataSource { Provider = "Postgres", ConnectionString = _connectionString })
                .AddEntity("sales", e => e.SetBinding("\"public\".\"sales\"", EntityBindingType.Table)
                    .AddAttribute("region", a => a.SetBinding("\"region\"", AttributeBindingType.Native).SetDataType(AttributeLogicalDataType.Text).SetCLRDataType("System.String"))
                    .AddAttribute("amount", a => a.SetBinding("\"amount\"", AttributeBindingType.Native).SetDataType(AttributeLogicalDataType.Numeric).SetCLRDataType("System.Decimal")))
                .Build();
            var documentId = SaveModel(model);

            var analyzer = _app.Services.GetRequiredService<IModelXAnalyzerFactory>()
                .Create(new[] { new Claim("userid", "u1"), new Claim("role", "analyst") }, "token");
            var query = AggregationModel.FromJson(
                "{ \"pivots\": [], \"tables\": [ { \"id\": \"t1\", \"options\": { \"capacity\": 100, \"index\": 0 }," +
                "  \"dimensions\": [ { \"column\": { \"tableName\": \"sales\", \"columnId\": \"region\" } }," +
                "                    { \"column\": { \"tableName\": \"sales\", \"columnId\": \"amount\" } } ] } ] }");
            var result = await analyzer.Analyze(null, documentId, query);

            var data = result.GetResultData(Assert.Single(result.GetModelIdList()));
            var rows = data.GetColumnData(0).Zip(data.GetColumnData(1), (region, amount) => ((string)region, Convert.ToDecimal(amount)));
            Assert.Equal(new[] { ("North", 4.5m), ("North", 10.5m), ("South", 7m), ("West", 1.25m) }, rows.OrderBy(r => r.Item1).ThenBy(r => r.Item2));
        }
    }
}

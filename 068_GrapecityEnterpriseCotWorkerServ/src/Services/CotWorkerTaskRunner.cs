using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.CotManager.Abstractions;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Servicing.Worker;
using Grapecity.Enterprise.WorkerApp;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.CotWorker.Services
{
    /// <summary>
    /// What the dataset plug-in sends with a "cot" task (the serialized part of its payload detail).
    /// </summary>
    public class CotWorkerPayload
    {
        public bool AppendData { get; set; }
        public string CotKey { get; set; }
        public bool AddSortColumns { get; set; }
        public long RowCount { get; set; }
        /// <summary>The organization a multi-tenant dataset's cache is built for (null for others).</summary>
        public CotWorkerTenant Tenant { get; set; }
    }

    /// <summary>
    /// The organization of the payload, as the identity service lists it (its id, name, path and property values).
    /// </summary>
    public class CotWorkerTenant
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public List<CotWorkerTenantProp> Props { get; set; }
    }

    public class CotWorkerTenantProp
    {
        public string Name { get; set; }
        public List<string> Values { get; set; }
    }

    /// <summary>
    /// Runs a "cot" task: reads the rows of the task's dataset from its data sources, converts
    /// each column to its COT type and creates (or appends to) the COT table.
    /// The result carries what the plug-in keeps of it: CotKey, Columns, InsertedRows.
    /// </summary>
    public class CotWorkerTaskRunner : IWorkerTaskRunner, IPayloadBinding<CotWorkerPayload>
    {
        private readonly ICotDbManager _cotDbManager;
        private readonly IConfiguration _configuration;
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly ILoggerFactory _loggerFactory;
        private readonly ILogger<CotWorkerTaskRunner> _logger;

        public CotWorkerTaskRunner(ICotDbManager cotDbManager, IConfiguration configuration, IServiceScopeFactory scopeFactory, ILoggerFactory loggerFactory, ILogger<CotWorkerTaskRunner> logger)
        {
            _cotDbManager = cotDbManager;
            _configuration = configuration;
            _scopeFactory = scopeFactory;
            _loggerFactory = loggerFactory;
            _logger = logger;
        }

        public CotWorkerPayload Payload { get; set; }

        public async Task<TaskResponseMessage> RunAsync(TaskSimpleRequestMessage task, CancellationToken token)
        {
            _logger.LogInformation("Building COT {cotKey} of dataset {datasetId}.", Payload?.CotKey, task.DocumentId);
            ResourceCleanUp cleanUp = null;
            try
            {
                var cotKey = Guid.Parse(Payload.CotKey);
                IResultProvider result;
                (result, cleanUp) = await QuerySourceAsync(task);
                await using var reader = result.ToDbDataReader();

                var converters = Enumerable.Range(0, reader.FieldCount)
                    .Select(i => CotDataTypeConversion.MakeValueConverter(reader.GetFieldType(i), GetClientDataType(reader.GetFieldType(i))))
                    .ToArray();
                var columns = converters.Select((c, i) => (reader.GetName(i), c.LogicalDataType, (bool?)null, CotColumnDataVizAIHint.None)).ToList();
                var data = new RowBasedData { Columns = columns, Rows = ReadRows(reader, converters, token) };

                long insertedRows;
                if (Payload.AppendData)
                {
                    await _cotDbManager.AppendData(cotKey, data, Payload.RowCount, Payload.AddSortColumns);
                    insertedRows = ((CountingRows)data.Rows).Count;
                }
                else
                {
                    insertedRows = await _cotDbManager.Create(cotKey, data, Payload.AddSortColumns);
                }

                var response = task.CreateSuccessResponse();
                response.Result["CotKey"] = Payload.CotKey;
                response.Result["Columns"] = JsonConvert.SerializeObject(columns.Select(c => new { ColumnName = c.Item1, DataType = c.LogicalDataType }));
                response.Result["InsertedRows"] = insertedRows;
                response.Result["Succeeded"] = true;
                return response;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "COT task of dataset {datasetId} failed.", task.DocumentId);
                return task.CreateFailResponse(new TaskError { Message = ex.Message, Exception = ex.ToString() });
            }
            finally
            {
                cleanUp?.Release();
            }
        }

        /// <summary>
        /// The dataset's rows from its data sources (not its cache), as the server reads a dataset's
        /// rows: its document and its data sources' are read from the server as the task's user, and
        /// the server's data extraction store (DataExtraction) serves extracted sources.
        /// </summary>
        private async Task<(IResultProvider, ResourceCleanUp)> QuerySourceAsync(TaskSimpleRequestMessage task)
        {
            using var scope = _scopeFactory.CreateScope();
            scope.ServiceProvider.GetRequiredService<ITokenCache>().SetToken(task.Token);
            var server = scope.ServiceProvider.GetRequiredService<IBackendServer>();
            var dataset = await ReadDocumentAsync<DataSetDocument>(server, task.DocumentId);
            var sources = new List<DataSourceInfo>();
            foreach (var ds in dataset.Query.DataSources)
            {
                var source = await ReadDocumentAsync<DataSourceDocument>(server, ds.Id);
                sources.Add(new DataSourceInfo { Id = ds.Id, Provider = source.Provider, Name = source.Name, ConnectionString = source.ConnectionString, MappingConfigs = source.MappingConfigs });
            }
            var extraction = new DataExtractionConfig();
            _configuration.Bind("DataExtraction", extraction);
            // A multi-tenant dataset's sources take the organization's values ("#{name}") from its "tenant$" claims, as the identity service makes them.
            var tenant = Payload.Tenant;
            var tenantClaims = tenant == null ? null : new UserContextProvider(new[] { new Claim("tenant$id", tenant.Id), new Claim("tenant$name", tenant.Name ?? ""), new Claim("tenant$path", tenant.Path ?? "") }
                .Concat((tenant.Props ?? new()).SelectMany(p => (p.Values?.Count > 0 ? p.Values : new List<string> { "" }).Select(v => new Claim("tenant$" + p.Name, v ?? "")))));
            var providers = new DataProviderManager(new DataProviderManagerFactory(new ProvidersConfig(), new ProxyProvider(), _loggerFactory), extraction, tenantClaims);
            return new DatasetManager(providers).QueryDataInIndexedMode(new FennetixQueryParameter { DataSetDocument = dataset, DataSourceInfos = sources, Parameters = new Dictionary<string, object>() });
        }

        private static async Task<T> ReadDocumentAsync<T>(IBackendServer server, string documentId)
        {
            using var response = await server.ReadDocument(documentId);
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// The logical type name CotDataTypeConversion takes for a column of the given type.
        /// </summary>
        internal static string GetClientDataType(Type type)
        {
            if (type == typeof(bool)) return "boolean";
            if (type == typeof(Guid)) return "guid";
            if (type == typeof(byte[])) return "binary";
            if (DataTypeHelper.DateTimeTypes.Contains(type)) return "datetime";
            if (DataTypeHelper.IsNumericType(type)) return "number";
            return "string";
        }

        private static IEnumerable<object[]> ReadRows(DbDataReader reader, CotDataTypeConversion.ConversionInfo[] converters, CancellationToken token)
        {
            return new CountingRows(Rows());

            IEnumerable<object[]> Rows()
            {
                while (reader.Read())
                {
                    token.ThrowIfCancellationRequested();
                    var row = new object[converters.Length];
                    for (var i = 0; i < row.Length; i++)
                    {
                        row[i] = converters[i].Converter(reader.GetValue(i));
                    }
                    yield return row;
                }
            }
        }

        /// <summary>
        /// Counts the rows as the COT manager reads them, for appends, whose call returns no count.
        /// </summary>
        private class CountingRows : IEnumerable<object[]>
        {
            private readonly IEnumerable<object[]> _rows;

            public CountingRows(IEnumerable<object[]> rows) => _rows = rows;

            public long Count { get; private set; }

            public IEnumerator<object[]> GetEnumerator()
            {
                foreach (var row in _rows)
                {
                    Count++;
                    yield return row;
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        }

        public void Dispose()
        {
        }
    }
}

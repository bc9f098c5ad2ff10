/*
 * Carries out in-memory database operations by calling a remote proxy over HTTP, with every
 * relative path joined to MemoryDbProxyUri by "/". Table creation, SQL commands, inserts and
 * expiration updates send JSON and parse the JSON reply into a SqlExecuteResult. Queries instead
 * read an Avro container stream and materialise it into a ProxiedDataReader. Two static
 * HttpClients are shared by all instances. Each constructor sets their Authorization header from
 * its provider, so the most recently constructed instance decides the credential for all.
 * InsertDataAsync also raises a "DatasetRefreshed" notification.
 */
using Grapecity.Enterprise.Server.Dataset;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Numerics;
using System.Text;
using Avro.File;
using Avro.Generic;
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;
using UnionSchema = Avro.UnionSchema;
using Decoder = GrapeCity.Enterprise.Data.DataSource.Common.Proxy.Decoders.Decoder;

namespace Grapecity.Enterprise.Server.Services
{
    internal class DuckDbOperationProviderService : IDatabaseOperationService
    {
        private readonly INotifyCenter _notify;
        private readonly IMemoryDbProvider _memoryDbProvider;
        private readonly ILogger _logger;
        /// <summary>
        /// Both clients are static and shared by every instance. _queryClient is used only for
        /// ExecuteQuerySqlAsync, and _client for everything else.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient();
        private static readonly HttpClient _queryClient = new HttpClient();
        IMemoryDbProvider IDatabaseOperationService.MemoryDbProvider => _memoryDbProvider;

        public DuckDbOperationProviderService(
            INotifyCenter notify,
            IMemoryDbProvider memoryDbProvider,
            ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory?.CreateLogger<DuckDbOperationProviderService>() ?? NullLogger<DuckDbOperationProviderService>.Instance;
            // Because the clients are static, this assignment replaces the header for every
            // existing instance as well.
            _client.DefaultRequestHeaders.Authorization = memoryDbProvider.AuthenticationHeaderValue;
            _queryClient.DefaultRequestHeaders.Authorization = memoryDbProvider.AuthenticationHeaderValue;
            _memoryDbProvider = memoryDbProvider;
            _notify = notify;
            _logger.LogInformation("In-memory database proxy URL set to {@url}.", _memoryDbProvider.MemoryDbProxyUri);
        }

        public async Task<SqlExecuteResult> AddTableAsync(AddTableParam param)
        {
            var url = "api/streaming/table";
            // Only these four column properties are sent to the proxy; other members of the column
            // model are not serialised.
            var columns = param.Columns.Select(c => new { c.DbColumnName, c.Type, c.AddIndex, c.FieldDescription }).ToList();
            var realParam = new
            {
                tableName = param.TableName,
                columns,
                expirationTime = param.ExpirationTime
            };

            using HttpRequestMessage post = GetRequestMessage(realParam, url);

            try
            {
                using (HttpResponseMessage response = await _client.SendAsync(post))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        _logger.LogError("create memory table request failed: " + response.ReasonPhrase);
                    }

                    // The body is parsed even when the status is unsuccessful, so the proxy's own
                    // error details reach the caller.
                    return await GetResponseDataAsync(response);
                }
            }
            catch (HttpRequestException e)
            {
                _logger.LogError(e, "create memory table request failed.");
                // Only transport failures are caught here; they are turned into error code 100002
                // instead of being thrown.
                return new SqlExecuteResult { ErrorMessage = "create memory table request failed.", ErrorCode = 100002 };
            }
        }

        public async Task<SqlExecuteResult> UpdateTableAsync(AddTableParam param)
        {
            // The delete result is not checked, so the table is created even when there was none
            // to delete.
            await DeleteTableAsync(param.TableName);
            return await AddTableAsync(param);
        }

        public async Task<SqlExecuteResult> DeleteTableAsync(string tableName)
        {
            // DELETE carries no body, so the URL is built here rather than through
            // GetRequestMessage, which always creates a POST.
            var url = _memoryDbProvider.MemoryDbProxyUri + $"/api/streaming/table/{tableName}";

            HttpRequestMessage delete = new HttpRequestMessage(HttpMethod.Delete, url);
            using HttpResponseMessage response = await _client.SendAsync(delete);
            return await GetResponseDataAsync(response);
        }

        public async Task<DbDataReader> ExecuteQuerySqlAsync(string sql, List<object>? sqlParameter)
        {
            var url = "api/streaming/querysql/execute";

            var realParam = new { sql = sql, parameters = sqlParameter };
            url = _memoryDbProvider.MemoryDbProxyUri + "/" + url;
            var paramJson = JsonConvert.SerializeObject(realParam);
            HttpRequestMessage post = new HttpRequestMessage(HttpMethod.Post, url);

            HttpContent httpContent = new StringContent(paramJson);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("avro/binary");
            post.Content = httpContent;

            try
            {
                using (HttpResponseMessage response = await _queryClient.SendAsync(post))
                {
                    var stream = await response.Content.ReadAsStreamAsync();
                    // ConvertToProxiedDataReader reads every row before it returns, so the data is
                    // already in memory when the response is disposed.
                    return ConvertToProxiedDataReader(stream);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "streaming dataset execute query error. query: " + sql);
                throw ex;
            }
        }

        /// <summary>
        /// Expects the stream to start with a record whose first field holds the column count n.
        /// Next come n records, each giving columnName and targetType. The remaining records are
        /// data rows with fields column_1 to column_n, or an error record.
        /// </summary>
        internal static ProxiedDataReader ConvertToProxiedDataReader(Stream stream)
        {
            IFileReader<GenericRecord> reader = DataFileReader<GenericRecord>.OpenReader(stream);
            UnionSchema schema = (UnionSchema)reader.GetSchema();

            var recordOfMeta = reader.Next();
            recordOfMeta.TryGetValue(recordOfMeta.Schema.Fields[0].Name, out var metaCount);
            int count = (int)metaCount;
            var columnsInfo = new ColumnInfo[count];
            for (int i = 0; i < count; i++)
            {
                var record = reader.Next();
                record.TryGetValue("columnName", out var columnName);
                record.TryGetValue("targetType", out var targetType);
                // Type.GetType returns null for names it cannot resolve. In that case
                // PhysicalAddress and BigInteger are recognised by substring, and any other type
                // falls back to object.
                var type = Type.GetType((string)targetType);
                if (type == null)
                {
                    if (((string)targetType).Contains("PhysicalAddress"))
                    {
                        type = typeof(PhysicalAddress);
                    }
                    else if (((string)targetType).Contains("BigInteger"))
                    {
                        type = typeof(BigInteger);
                    }
                    else
                    {
                        type = typeof(Object);
                    }
                }
                columnsInfo[i] = new ColumnInfo { ColumnName = (string)columnName, DataType = type };
            }
            // One decoder is built per column, in column order, so decoders[j] matches
            // columnsInfo[j].
            var decoders = columnsInfo.Select(c => Decoder.CreateDecoder(c.DataType)).ToArray();
            var rows = new List<object[]>();
            while (reader.HasNext())
            {
                var record = reader.Next();
                // A record whose schema has errorMessage aborts the whole read. Rows collected
                // before it are dropped, and the proxy's message is attached to the exception.
                if (record.Schema.Contains("errorMessage"))
                {
                    throw new GrapeCity.Data.DataSource.Common.Abstraction.Exceptions.GcException(GrapeCity.Data.DataSource.Common.Abstraction.Exceptions.GcErrorCode.InvalidParameterValue).AddInfo("message", record["errorMessage"]);
                }
                var row = new object[count];
                for (int j = 0; j < count; j++)
                {
                    // Field names are 1-based, so j = 0 reads "column_1".
                    row[j] = decoders[j](record[$"column_{j + 1}"]);
                }
                rows.Add(row);
            }
            // The Avro reader is handed to the result along with the buffered rows and column
            // info.
            return new ProxiedDataReader(columnsInfo, rows, reader);
        }

        public async Task<SqlExecuteResult> ExecuteSqlCommandAsync(string sql)
        {
            var url = "api/streaming/sqlcommand/execute";
            var realParam = new
            {
                sql = sql
            };
            HttpRequestMessage post = GetRequestMessage(realParam, url);

            using HttpResponseMessage response = await _client.SendAsync(post);
            return await GetResponseDataAsync(response);

        }

        public async Task<SqlExecuteResult> InsertDataAsync(InsertDataParam param)
        {
            var url = "api/streaming/tabledata";
            var realParam = new
            {
                tableName = "table-" + param.DatasetId,
                columns = param.Columns,
                rows = param.Rows,
                overwrite = param.Overwrite
            };
            HttpRequestMessage post = GetRequestMessage(realParam, url);
            using HttpResponseMessage response = await _client.SendAsync(post);
            SqlExecuteResult result = await GetResponseDataAsync(response);
            // The notification is raised whatever the proxy returned, so listeners are told the
            // cache changed even if the insert failed.
            var eventArg = new Dictionary<string, object>
            {
                { "DatasetDocId", param.DatasetId! },
                { "CacheDataChanged", true }
            };
            // _notify may be null, in which case no event is raised.
            _notify?.Trigger("DatasetRefreshed", eventArg);
            return result;

        }

        private static async Task<SqlExecuteResult> GetResponseDataAsync(HttpResponseMessage response)
        {
            var responseContent = await response.Content.ReadAsStringAsync();
            var respModel = JsonConvert.DeserializeObject<SqlExecuteResult>(responseContent);
            return respModel;
        }

        private HttpRequestMessage GetRequestMessage(object realParam, string tokenUrl)
        {
            // Joining with "/" requires MemoryDbProxyUri not to end in "/"; otherwise the path
            // would contain "//".
            tokenUrl = _memoryDbProvider.MemoryDbProxyUri + "/" + tokenUrl;
            var paramJson = JsonConvert.SerializeObject(realParam);
            HttpRequestMessage post = new HttpRequestMessage(HttpMethod.Post, tokenUrl)
            {
                Content = new StringContent(paramJson, Encoding.UTF8, "application/json")
            };
            return post;
        }

        /// <summary>
        /// This call uses PUT, so it builds its own request instead of using GetRequestMessage,
        /// which always creates a POST.
        /// </summary>
        public async Task<SqlExecuteResult> UpdateExpirationTimeAsync(string tableName, long expirationTime)
        {
            var url = "api/streaming/table/expirationtime";

            var realParam = new
            {
                tableName = tableName,
                expirationTime = expirationTime,
            };

            string tokenUrl = _memoryDbProvider.MemoryDbProxyUri;
            tokenUrl = tokenUrl + "/" + url;

            var paramJson = JsonConvert.SerializeObject(realParam);
            HttpRequestMessage post = new HttpRequestMessage(HttpMethod.Put, tokenUrl)
            {
                Content = new StringContent(paramJson, Encoding.UTF8, "application/json")
            };

            using HttpResponseMessage response = await _client.SendAsync(post);
            SqlExecuteResult result = await GetResponseDataAsync(response);
            return result;
        }

        /// <summary>
        /// Holds the proxy address and credential that the service reads once in its constructor.
        /// </summary>
        public class MemoryDbProvider : IMemoryDbProvider
        {
            /// <summary>
            /// The address default applies only when the setting is not supplied; the proxy address
            /// must not end in "/" because paths are joined with "/". The credential comes from the
            /// settings (MemoryDBService:Auth) alone; without them none is sent.
            /// </summary>
            public string MemoryDbProxyUri { get; set; } = "http://localhost:42008".TrimEnd('/');

            public AuthenticationHeaderValue AuthenticationHeaderValue { get; set; }
        }

    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Avro;
using Avro.File;
using Avro.Generic;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy.Decoders;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Proxy
{
    /// <summary>
    /// Connection to a data source reached through the JDBC proxy service over HTTP. The proxy is
    /// told the provider name and the connection string with each call:
    /// POST {ProxyUri}/open, /schema, /databases and /query with a JSON body. Result sets come back
    /// as an Avro object container whose record fields carry the column's name, source type and
    /// target CLR type (properties columnName, sourceType, transType, targetType).
    /// </summary>
    public class ProxiedConnection : DbConnection
    {
        private static readonly HttpClient _httpClient = new HttpClient();
        private string _connectionString;
        private ConnectionState _state = ConnectionState.Closed;

        public ProxiedConnection()
        {
        }

        public ProxiedConnection(string connectionString)
        {
            _connectionString = connectionString;
        }

        public string ProxyProviderName { get; set; }

        public IProxyProvider Proxy { get; set; }

        public override string ConnectionString
        {
            get => _connectionString;
            set => _connectionString = value;
        }

        public override int ConnectionTimeout => 30;

        public override string Database => GetConnectionStringItem("Database") ?? string.Empty;

        public override string DataSource => GetConnectionStringItem("Data Source") ?? GetConnectionStringItem("Host") ?? string.Empty;

        public override string ServerVersion => string.Empty;

        public override ConnectionState State => _state;

        public override void ChangeDatabase(string databaseName)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = _connectionString ?? string.Empty };
            builder["Database"] = databaseName;
            _connectionString = builder.ConnectionString;
        }

        public override void Open()
        {
            if (Proxy == null || !Proxy.IsAlive())
            {
                throw new GcException(GcErrorCode.E_110001);
            }
            Send("open", new { }, GcErrorCode.E_110001).Dispose();
            _state = ConnectionState.Open;
        }

        public override void Close()
        {
            _state = ConnectionState.Closed;
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new GcException(GcErrorCode.NotSupported);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new ProxiedCommand { Connection = this };
        }

        public override DataTable GetSchema() => GetSchema("tables");

        public override DataTable GetSchema(string collectionName) => GetSchema(collectionName, null);

        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            using var response = Send("schema", new { collectionName, restrictionValues }, GcErrorCode.E_110002);
            var (columns, rows) = ReadAvro(response, GcErrorCode.E_110002);
            var table = new DataTable(collectionName);
            foreach (var (name, type) in columns)
            {
                table.Columns.Add(name, type);
            }
            foreach (var row in rows)
            {
                table.Rows.Add(row);
            }
            return table;
        }

        public string[] GetDatabases()
        {
            using var response = Send("databases", new { }, GcErrorCode.E_110005);
            using var reader = new StreamReader(response, Encoding.UTF8);
            return JsonConvert.DeserializeObject<string[]>(reader.ReadToEnd());
        }

        internal (List<(string Name, Type Type)> Columns, List<object[]> Rows) Query(string commandText, IEnumerable<DbParameter> parameters, int timeoutSeconds)
        {
            var body = new
            {
                sql = commandText,
                parameters = parameters.Select(p => new { name = p.ParameterName, value = p.Value is DBNull ? null : p.Value, dbType = p.DbType.ToString() }).ToArray(),
                timeout = timeoutSeconds
            };
            using var response = Send("query", body, GcErrorCode.E_110003);
            return ReadAvro(response, GcErrorCode.E_110003);
        }

        private Stream Send(string action, object content, GcErrorCode failure)
        {
            if (Proxy == null)
            {
                throw new GcException(GcErrorCode.E_110001);
            }
            var payload = JsonConvert.SerializeObject(new
            {
                providerName = ProxyProviderName,
                connectionString = _connectionString,
                request = content
            });
            var request = new HttpRequestMessage(HttpMethod.Post, Proxy.ProxyUri.TrimEnd('/') + "/" + action)
            {
                Content = new StringContent(payload, Encoding.UTF8, "application/json")
            };
            request.Headers.Authorization = Proxy.AuthenticationHeaderValue;
            HttpResponseMessage response;
            try
            {
                using var timeout = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(ConnectionTimeout));
                response = _httpClient.Send(request, timeout.Token);
            }
            catch (TaskCanceledException e)
            {
                throw new GcException(GcErrorCode.E_110004, e);
            }
            catch (HttpRequestException e)
            {
                throw new GcException(GcErrorCode.E_110001, e);
            }
            if (!response.IsSuccessStatusCode)
            {
                using var errorReader = new StreamReader(response.Content.ReadAsStream(), Encoding.UTF8);
                var message = errorReader.ReadToEnd();
                response.Dispose();
                throw new GcException(failure).AddInfo("StatusCode", (int)response.StatusCode).AddInfo("ProxyMessage", message);
            }
            var buffer = new MemoryStream();
            response.Content.ReadAsStream().CopyTo(buffer);
            response.Dispose();
            buffer.Position = 0;
            return buffer;
        }

        private static (List<(string Name, Type Type)> Columns, List<object[]> Rows) ReadAvro(Stream stream, GcErrorCode failure)
        {
            try
            {
                using var reader = DataFileReader<GenericRecord>.OpenReader(stream);
                var schema = (RecordSchema)reader.GetSchema();
                var columns = new List<(string Name, Type Type)>();
                var decoders = new List<Func<object, object>>();
                foreach (var field in schema.Fields)
                {
                    var name = Unquote(field.GetProperty(ProxyConstant.CustomColumn.COLUMN_NAME)) ?? field.Name;
                    var typeName = Unquote(field.GetProperty(ProxyConstant.CustomColumn.TARGET_TYPE));
                    var type = (typeName == null ? null : Type.GetType(typeName)) ?? typeof(object);
                    columns.Add((name, type));
                    // schema collections carry column data types as type names
                    decoders.Add(type == typeof(Type)
                        ? value => value == null ? DBNull.Value : Type.GetType((string)value) ?? typeof(object)
                        : Decoders.Decoder.CreateDecoder(type));
                }
                var rows = new List<object[]>();
                while (reader.HasNext())
                {
                    var record = reader.Next();
                    var row = new object[decoders.Count];
                    for (int i = 0; i < row.Length; i++)
                    {
                        row[i] = decoders[i](record.GetValue(i));
                    }
                    rows.Add(row);
                }
                return (columns, rows);
            }
            catch (AvroException e)
            {
                throw new GcException(failure, e);
            }
        }

        private static string Unquote(string jsonValue)
        {
            return jsonValue == null ? null : JsonConvert.DeserializeObject<string>(jsonValue);
        }

        private string GetConnectionStringItem(string key)
        {
            var builder = new DbConnectionStringBuilder();
            try
            {
                builder.ConnectionString = _connectionString ?? string.Empty;
            }
            catch (ArgumentException)
            {
                // not a key=value string (a JDBC URL, for example)
                return null;
            }
            return builder.TryGetValue(key, out var value) ? value?.ToString() : null;
        }
    }
}

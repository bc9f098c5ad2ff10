/*
 * Exposes a memory database as an ADO.NET DbConnection that holds query settings rather than a
 * live link. Setting the connection string parses its key/value pairs into the _memorydbQuery
 * model. Open only checks that a string is set and copies the provider's authorization header onto
 * HttpClient. CreateDbCommand passes that same model instance and this connection to a
 * MemorydbCommand.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Net.Http;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Dataset.AnalysisPluginInteraction.MemorydbInteraction
{
    internal class MemorydbConnection : DbConnection
    {
        /// <summary>
        /// Source of the authorization header applied in Open; when it is null, no header is set.
        /// </summary>
        public IMemoryDbProvider MemoryDbProvider { get; internal set; }
        /// <summary>
        /// Only Open and Close change this value.
        /// </summary>
        private ConnectionState _state = ConnectionState.Closed;

        /// <summary>
        /// 附带授权认证Header
        /// </summary>
        public HttpClient HttpClient { get; internal set; } = new HttpClient();
        /// <summary>
        /// One model lives per connection, and every command from CreateDbCommand gets this same
        /// reference. Sql starts empty, and the connection string never sets it.
        /// </summary>
        public MemorydbQueryModel _memorydbQuery = new MemorydbQueryModel()
        {
            DatasourceId = string.Empty,
            QueryEntities = new(),
            LocalEntities = new(),
            SessionId = string.Empty,
            Sql = string.Empty,
            Token = string.Empty,
            EntityParameters = new(),
            SqlParameters = new()
        };
        public MemorydbConnection() : base()
        {
        }
        public MemorydbConnection(string connectionString, IMemoryDbProvider memoryDbProvider) : base()
        {
            ConnectionString = connectionString;
            MemoryDbProvider = memoryDbProvider;
            ParseConnectionString();
        }

        private string _connectionString;
        /// <summary>
        /// Assigning a non-empty string parses it at once and overwrites the model fields. A null
        /// or empty string is stored without parsing, and Open later rejects it.
        /// </summary>
        public override string ConnectionString
        {
            get => _connectionString;
            set
            {
                _connectionString = value;
                if (!string.IsNullOrEmpty(value))
                {
                    ParseConnectionString();
                }
            }
        }
        public override string Database => throw new System.NotImplementedException();
        public override string DataSource => throw new System.NotImplementedException();

        public override string ServerVersion => null;
        public override void ChangeDatabase(string databaseName) => throw new System.NotImplementedException();
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw new System.NotImplementedException();
        public override ConnectionState State => _state;
        /// <summary>
        /// Throws GcException with ClientConnectionStringNotSet when no string is set; no request
        /// is made here.
        /// </summary>
        public override void Open()
        {
            if(string.IsNullOrEmpty(ConnectionString))
            {
                throw new GcException(GcErrorCode.ClientConnectionStringNotSet);
            }
            SetupAuthentication();
            _state = ConnectionState.Open;
        }
        public override void Close() => _state = ConnectionState.Closed;
        protected override DbCommand CreateDbCommand() => new MemorydbCommand(this, _memorydbQuery);

        /// <summary>
        /// 设置 DSF 的鉴权请求头
        /// </summary>
        private void SetupAuthentication()
        {
            // When the provider or its header is null, whatever Authorization header HttpClient
            // already has is kept. Otherwise the header is replaced for all later requests from
            // this client.
            if(MemoryDbProvider != null && MemoryDbProvider.AuthenticationHeaderValue != null)
            {
                HttpClient.DefaultRequestHeaders.Authorization = MemoryDbProvider.AuthenticationHeaderValue;
            }
        }

        /// <summary>
        /// 解析连接字符串
        /// </summary>
        private void ParseConnectionString()
        {
            // DbConnectionStringBuilder splits key=value; pairs with case-insensitive keys, and
            // the keys are the model's property names, e.g.
            // DatasourceId=ds1;SessionId=s1;Token=t;QueryEntities='[{"OriginalName":"A","DbName":"a","RowLimit":100}]'.
            // A JSON value that contains ';' or '=' must be quoted so the builder keeps it whole.
            DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder();
            connectionStringBuilder.ConnectionString = ConnectionString;
            connectionStringBuilder.TryGetValue(nameof(_memorydbQuery.DatasourceId), out object datasourceId);
            connectionStringBuilder.TryGetValue(nameof(_memorydbQuery.SessionId), out object sessionId);
            connectionStringBuilder.TryGetValue(nameof(_memorydbQuery.Token), out object token);
            connectionStringBuilder.TryGetValue(nameof(_memorydbQuery.QueryEntities), out object queryEntities);
            connectionStringBuilder.TryGetValue(nameof(_memorydbQuery.LocalEntities), out object localEntities);
            connectionStringBuilder.TryGetValue(nameof(_memorydbQuery.SqlParameters), out object sqlParameters);
            connectionStringBuilder.TryGetValue(nameof(_memorydbQuery.EntityParameters), out object entityParameters);
            // DatasourceId, SessionId, Token and QueryEntities are read without a null check. A
            // string lacking any of these keys ends in a NullReferenceException here.
            _memorydbQuery.DatasourceId = datasourceId.ToString();
            _memorydbQuery.SessionId = sessionId.ToString();
            _memorydbQuery.Token = token.ToString();
            _memorydbQuery.QueryEntities = JsonConvert.DeserializeObject<List<MemorydbQueryModel.QueryEntity>>(queryEntities.ToString());
            // The last three keys are optional. When a key is absent, the field keeps its previous
            // value, which on a fresh connection is the empty collection from the initializer.
            if (localEntities != null)
            {
                _memorydbQuery.LocalEntities = JsonConvert.DeserializeObject<List<MemorydbQueryModel.QueryEntity>>(localEntities.ToString());
            }
            if (sqlParameters != null)
            {
                _memorydbQuery.SqlParameters = JsonConvert.DeserializeObject<List<object>>(sqlParameters.ToString());
            }
            if (entityParameters != null)
            {
                _memorydbQuery.EntityParameters = JsonConvert.DeserializeObject<Dictionary<string, List<MemorydbQueryModel.EntityParameter>>>(entityParameters.ToString());
            }
        }
    }
}

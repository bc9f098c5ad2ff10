using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Net.Http;
using System.Text;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using Grapecity.Enterprise.Server.Services;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Dataset.AnalysisPluginInteraction.MemorydbInteraction
{
    /// <summary>
    /// Sends the connection's query model, with the command text as its SQL and the command's
    /// parameter values as its SQL parameters, to the MemoryDB service and reads the rows it answers
    /// in the same Avro layout as its streaming query.
    /// </summary>
    internal class MemorydbCommand : DbCommand
    {
        private readonly MemorydbConnection _connection;
        private readonly MemorydbQueryModel _query;
        private readonly GCDbParameterCollection _parameters = new GCDbParameterCollection();

        public MemorydbCommand(MemorydbConnection connection, MemorydbQueryModel query)
        {
            _connection = connection;
            _query = query;
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override System.Data.CommandType CommandType { get; set; } = System.Data.CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get => _connection; set => throw new NotSupportedException(); }
        protected override DbParameterCollection DbParameterCollection => _parameters;
        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel()
        {
        }

        public override int ExecuteNonQuery() => throw new NotSupportedException("The MemoryDB connection only queries.");

        public override object ExecuteScalar()
        {
            using var reader = ExecuteReader();
            return reader.Read() ? reader.GetValue(0) : null;
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter() => new GCDbParameter();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            _query.Sql = CommandText;
            if (_parameters.Count > 0)
            {
                _query.SqlParameters = _parameters.Cast<DbParameter>().Select(p => p.Value).ToList();
            }
            using var post = new HttpRequestMessage(HttpMethod.Post, _connection.MemoryDbProvider.MemoryDbProxyUri + "/api/memorydb/query")
            {
                Content = new StringContent(JsonConvert.SerializeObject(_query), Encoding.UTF8, "application/json")
            };
            using var response = _connection.HttpClient.Send(post);
            response.EnsureSuccessStatusCode();
            return DuckDbOperationProviderService.ConvertToProxiedDataReader(response.Content.ReadAsStream());
        }
    }
}

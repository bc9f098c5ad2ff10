/*
 * Holds Elasticsearch connection settings parsed from a connection string. On Open, it builds a
 * NEST client and checks cluster health before reporting itself open. Commands created from it
 * read that client when they run, and the transactions it begins are objects whose Commit and
 * Rollback do nothing. Close only marks the state closed; the client built by the last Open stays
 * in place.
 */
using System;
using System.Data;
using System.Data.Common;
using Nest;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL.Impl;
using Elasticsearch.Net;

namespace GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL.Internal
{
    public sealed class ElasticSearchDSLConnection : DbConnection
    {

        private ConnectionState _state = ConnectionState.Closed;

        private string _connectionString = null;
        private ConnectionSettings _esClientSettings = null;
        private ElasticClient _esClient;

        /// <summary>
        /// This is set in Open before the health check, so it is null until Open is first called.
        /// </summary>
        internal ElasticClient EsClient => _esClient;

        public ElasticSearchDSLConnection()
        {
        }

        public ElasticSearchDSLConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return _connectionString; }
            // Both fields are cleared before parsing. If parsing throws, no settings from an
            // earlier string remain, and Open then reports the connection string as not set.
            set
            {
                _connectionString = null;
                _esClientSettings = null;
                _esClientSettings = ParseConnectionString(value);
                _connectionString = value;
            }
        }

        private static ConnectionSettings ParseConnectionString(string connectionString)
        {
            try
            {

                var gcConnectionStringBuilder = new GCConnectionStringBuilder(connectionString);

                var hostName = gcConnectionStringBuilder.GetItem("hostname");
                var port = gcConnectionStringBuilder.GetItem("port");
                var userName = gcConnectionStringBuilder.GetItem("username");
                var password = gcConnectionStringBuilder.GetItem("password");
                
                var settings = new ConnectionSettings(new SingleNodeConnectionPool(new Uri(hostName.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? hostName + ":" + port : "http://" + hostName + ":" + port)), new ElasticSearchDSLConnectionWithCert());
                
                if (!string.IsNullOrEmpty(userName))
                {
                    settings.BasicAuthentication(userName, password);
                }

                return settings;
            }
            catch
            {
                throw new GcException(GcErrorCode.DSLException);
            }
        }



        public override string Database
        {
            get { return string.Empty; }
        }

        public override string DataSource
        {
            get { return string.Empty; }
        }

        public override string ServerVersion
        {
            get { return string.Empty; }
        }

        public override ConnectionState State
        {
            get { return _state; }
        }

        public override void ChangeDatabase(string databaseName)
        {
        }

        public override void Close()
        {
            _state = ConnectionState.Closed;
        }

        /// <summary>
        /// Calling Open on an open connection does nothing. Otherwise each Open builds a new client
        /// and calls the cluster health API. An invalid response or a red cluster fails the open,
        /// while yellow and green are accepted.
        /// </summary>
        public override void Open()
        {
            if (_state == ConnectionState.Open) return;

            if (_connectionString == null || _esClientSettings == null)
            {
                throw new GcException(GcErrorCode.ClientConnectionStringNotSet);
            }

            try
            {
                _esClient = new ElasticClient(_esClientSettings);
                var clusterHealthResponse = _esClient.Cluster.Health();
                if (!clusterHealthResponse.IsValid)
                {
                    throw new GcException(GcErrorCode.ClientConnectionError)
                        .AddInfo("ServerError", clusterHealthResponse.ServerError?.ToString());
                }


                if (clusterHealthResponse.Status == Health.Red)
                {
                    throw new GcException(GcErrorCode.ClientConnectionError)
                        .AddInfo("Health", clusterHealthResponse.Status.ToString());
                }

                _state = ConnectionState.Open;
            }
            catch (GcException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new GcException(GcErrorCode.ClientConnectionError, innerException: ex);
            }
        }
        protected override DbCommand CreateDbCommand()
        {
            // The command takes the connection's client again when it runs, so a command created
            // before Open works once the connection is open.
            return new ElasticSearchDSLCommand(this, _esClient);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new EmptyDbTransaction(isolationLevel, this);
        }
    }

    /// <summary>
    /// Commit and Rollback do nothing, so work done inside such a transaction is neither grouped
    /// nor undone.
    /// </summary>
    internal sealed class EmptyDbTransaction : DbTransaction
    {
        private readonly IsolationLevel _isolationLevel = System.Data.IsolationLevel.ReadCommitted;
        private readonly DbConnection _dbConnection;

        public override IsolationLevel IsolationLevel
        {
            get { return _isolationLevel; }
        }

        protected override DbConnection DbConnection
        {
            get { return _dbConnection; }
        }

        public EmptyDbTransaction(IsolationLevel isolationLevel, DbConnection dbConnection)
        {
        }

        public override void Commit()
        {
        }

        public override void Rollback()
        {
        }
    }
}

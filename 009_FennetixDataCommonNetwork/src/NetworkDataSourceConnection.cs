/*
 * Implements an ADO.NET connection and command pair for data fetched over the network rather than
 * from a database server. The connection keeps only a connection string and an open/closed flag.
 * Derived classes supply the request timeout, the parsing of a response stream into source tables,
 * and schema lookup. On execution, the nested command picks a loader from the connection string,
 * gathers data source parameters, downloads the response, hands it to the derived connection to
 * build tables, and runs the command text as a SELECT over those tables in memory. Transactions,
 * database switching, cancellation and non-query execution throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using GrapeCity.Enterprise.Data.DataSource.Extension;

namespace Fennetix.Data.Common.Network
{
    /// <summary>
    /// 为数据引擎 网络数据源基类
    /// </summary>
    public abstract class NetworkDataSourceConnection : DbConnection
    {
        private string _connectionString;
        /// <summary>
        /// Starts as Closed, the zero value of ConnectionState, so a fresh instance accepts a
        /// connection string; Open and Close are the only writers.
        /// </summary>
        private ConnectionState _state;
        public NetworkDataSourceConnection()
        {
        }

        public NetworkDataSourceConnection(string connectionString)
        {
            // Goes through the guarded setter, which succeeds because the state is still Closed;
            // the virtual OnConnectionStringChanged therefore runs before any derived constructor
            // body has executed.
            ConnectionString = connectionString;
        }

        /// <inheritdoc/>
        protected sealed override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        protected sealed override bool CanRaiseEvents => throw new NotSupportedException();

        /// <inheritdoc/>
        public sealed override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public sealed override int ConnectionTimeout => 0;

        /// <inheritdoc/>
        public sealed override string ConnectionString
        {
            get => _connectionString;
            set
            {
                // Reassigning is rejected while Open; after Close the string can be replaced
                // again.
                if (State != ConnectionState.Closed)
                {
                    throw new GcException(GcErrorCode.SetConnectionStringOnOpenedConnection);
                }

                _connectionString = value;
                // Called after the field is stored, so ConnectionString already returns the new
                // value inside the hook.
                OnConnectionStringChanged(value);
            }
        }

        /// <inheritdoc/>
        public sealed override string Database => throw new NotSupportedException();

        /// <inheritdoc/>
        public sealed override string DataSource => throw new NotSupportedException();

        /// <inheritdoc/>
        protected sealed override DbProviderFactory DbProviderFactory => throw new NotSupportedException();

        /// <inheritdoc/>
        public sealed override void EnlistTransaction(System.Transactions.Transaction transaction)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public sealed override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <inheritdoc/>
        protected sealed override object GetService(Type service)
        {
            return base.GetService(service);
        }

        /// <inheritdoc/>
        public sealed override object InitializeLifetimeService()
        {
            return base.InitializeLifetimeService();
        }

        /// <inheritdoc/>
        public sealed override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        /// <inheritdoc/>
        protected sealed override void OnStateChange(StateChangeEventArgs stateChange)
        {
            base.OnStateChange(stateChange);
        }

        /// <inheritdoc/>
        public sealed override string ToString()
        {
            return base.ToString();
        }

        /// <inheritdoc/>
        public sealed override string ServerVersion => null;

        /// <inheritdoc/>
        public sealed override ISite Site
        {
            get => base.Site;
            set => base.Site = value;
        }

        /// <inheritdoc/>
        public sealed override ConnectionState State => _state;

        /// <inheritdoc/>
        public sealed override event StateChangeEventHandler StateChange;

        /// <inheritdoc/>
        public sealed override Task OpenAsync(CancellationToken cancellationToken)
        {
            // The base DbConnection.OpenAsync calls Open synchronously and returns a completed
            // task, or a faulted one if Open throws.
            return base.OpenAsync(cancellationToken);
        }

        /// <inheritdoc/>
        public sealed override void Open()
        {
            // Open makes no network request and only requires a non-empty connection string, so a
            // bad address surfaces later when a command executes.
            if (string.IsNullOrEmpty(ConnectionString))
            {
                throw new GcException(GcErrorCode.InvalidDataSource);
            }

            _state = ConnectionState.Open;
        }

        /// <inheritdoc/>
        public sealed override void Close()
        {
            // Only the state changes; nothing is held to release, and calling Close twice is
            // harmless.
            _state = ConnectionState.Closed;
        }

        /// <inheritdoc/>
        protected sealed override DbCommand CreateDbCommand()
        {
            // The command stays bound to this connection and reads its connection string at
            // execution time, not at creation.
            return new NetworkDataSourceCommand(this);
        }

        /// <summary>
        /// Empty by default; override to parse or cache settings from the new string.
        /// </summary>
        protected virtual void OnConnectionStringChanged(string newConnectionString)
        {

        }

        /// <inheritdoc/>
        public sealed override DataTable GetSchema()
        {
            return GetSchema(null);
        }

        /// <inheritdoc/>
        public sealed override DataTable GetSchema(string collectionName)
        {
            return GetSchema(collectionName, null);
        }

        /// <inheritdoc/>
        public sealed override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            // All three GetSchema overloads funnel here, so schema queries require Open; a null
            // collection name and null restrictions reach GetSchemaImpl unchanged.
            if (State != ConnectionState.Open)
            {
                throw new GcException(GcErrorCode.ConnectionClosed);
            }

            return GetSchemaImpl(collectionName, restrictionValues);
        }

        /// <summary>
        /// Null means no limit; commands copy it as whole seconds, e.g. 90.7 s becomes 90 and null
        /// becomes 0.
        /// </summary>
        public abstract TimeSpan? RequestTimeout { get; }

        /// <summary>
        /// 预处理Api返回的数据
        /// </summary>
        public abstract IEnumerable<SourceTable> PrepareQuerySourceData(Stream responseStream);

        protected abstract DataTable GetSchemaImpl(string collectionName, string[] restrictionValues);

        internal sealed class NetworkDataSourceCommand : DbCommand
        {
            #region Fields and Properties

            private readonly NetworkDataSourceConnection _connection;
            private readonly GCDbParameterCollection _parameterCollection = new GCDbParameterCollection();

            /// <summary>
            /// Set for the duration of ExecuteDbDataReader and cleared in finally, so it blocks
            /// re-entry only while a call runs, including after a failure, not while a returned
            /// reader is still being read.
            /// </summary>
            private bool _inExecuting = false;

            #endregion

            public NetworkDataSourceCommand(NetworkDataSourceConnection connection)
            {
                _connection = connection;
                // Read once here; later changes to RequestTimeout don't reach this command, but
                // CommandTimeout can still be set directly.
                this.CommandTimeout = (int)connection.RequestTimeout.GetValueOrDefault(TimeSpan.Zero).TotalSeconds;
            }

            protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
            {
                if (_inExecuting)
                {
                    throw new GcException(GcErrorCode.ReaderStillOpen);
                }
                _inExecuting = true;
                try
                {
                    // The loader is chosen from the connection string; anything that isn't a
                    // NetSourceLoader is rejected.
                    var loader = SourceLoaderProvider.GetLoader(_connection.ConnectionString) as NetSourceLoader;
                    if(loader == null)
                    {
                        throw new GcException(GcErrorCode.NotNetworkDataSource);
                    }
                    // Zero or negative means no timeout and is passed to the loader as null; 30
                    // becomes a 30-second span.
                    var commandTimeout = this.CommandTimeout <= 0
                        ? (TimeSpan?)null
                        : TimeSpan.FromSeconds(this.CommandTimeout);
                    var parameter = new Dictionary<string, string>();
                    // Data source parameters are collected only when the loader reports that the
                    // connection string uses them; otherwise the loader gets an empty dictionary.
                    if (loader.HasDataSourceParameters(_connection.ConnectionString))
                    {
                        foreach (var item in Parameters)
                        {
                            if (item is GCDbParameter p && p.IsDataSourceParameter)
                            {
                                try
                                {
                                    // The leading '@' is stripped, so '@city' and 'city' share one
                                    // key; a null value is sent as an empty string.
                                    parameter.Add(p.ParameterName.TrimStart('@'), p.Value?.ToString() ?? "");
                                }
                                catch
                                {
                                    // Dictionary.Add throws on a repeated key, e.g. '@id' and 'id'
                                    // both become 'id'; that failure is reported with the trimmed
                                    // name.
                                    throw new GcException(GcErrorCode.DuplicateDataSourceParameterName).AddInfo("DuplicateDataSourceParameterName", p.ParameterName.TrimStart('@'));
                                }
                            }
                        }
                    }
                    // The loader's stream and the memory buffer are both disposed when this method
                    // returns.
                    using (var stream = loader.LoadWithParameters(_connection.ConnectionString, parameter, commandTimeout))
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            // The whole response is buffered so PrepareQuerySourceData receives a
                            // seekable stream; rewinding is needed because CopyTo leaves the
                            // position at the end.
                            stream.CopyTo(memoryStream);
                            memoryStream.Position = 0;
                            var sourceTables = _connection.PrepareQuerySourceData(memoryStream);
                            // A table with no columns stops the query; a table with columns but no
                            // rows passes.
                            if (sourceTables.Any(r => !r.Columns.Any()))
                            {
                                throw new GcException(GcErrorCode.CanotProcessEmptyData);
                            }
                            var executor = new MemorySqlExecutor(sourceTables);
                            // CommandText is parsed as a SELECT and run over the in-memory tables;
                            // every parameter, including the data source ones already sent to the
                            // loader, is also handed to the executor.
                            var queryStatement = new GcSqlParser().Parse(CommandText) as SelectStatement;
                            var parameters = Parameters.Cast<DbParameter>().ToList();
                            var reader = executor.Execute(queryStatement, parameters);
                            return reader.ToDbDataReader();
                        }
                    }
                }
                finally
                {
                    _inExecuting = false;
                }
            }

            /// <summary>
            /// The collection is created with the command and kept for its lifetime.
            /// </summary>
            protected override DbParameterCollection DbParameterCollection => _parameterCollection;

            protected override DbParameter CreateDbParameter()
            {
                return new GCDbParameter();
            }

            public override int CommandTimeout { get; set; }

            /// <summary>
            /// Hides the base Connection with a read-only view of the bound connection.
            /// </summary>
            public DbConnection Connection => DbConnection;

            protected override DbConnection DbConnection
            {
                get => _connection;
                // The command stays on the connection that created it; assignments are ignored.
                set { }
            }

            public override void Cancel()
            {
                throw new NotSupportedException();
            }

            public override CommandType CommandType
            {
                // Always Text; this setter and the ones below accept values and discard them.
                get => CommandType.Text;
                set { }
            }

            public override bool DesignTimeVisible
            {
                get => false;
                set { }
            }

            /// <summary>
            /// Nothing to prepare, since CommandText is parsed again on each execution.
            /// </summary>
            public override void Prepare()
            {

            }

            public override string CommandText { get; set; }

            protected override DbTransaction DbTransaction
            {
                get => null;
                set { }
            }

            public override UpdateRowSource UpdatedRowSource
            {
                get => UpdateRowSource.None;
                set { }
            }

            public override object ExecuteScalar()
            {
                // The reader is disposed after the first column of the first row is taken; an
                // empty result returns null.
                using (var reader = ExecuteDbDataReader(CommandBehavior.Default))
                {
                    return reader.Read() ? reader[0] : null;
                }
            }

            public override int ExecuteNonQuery()
            {
                throw new NotSupportedException();
            }
        }
    }
}

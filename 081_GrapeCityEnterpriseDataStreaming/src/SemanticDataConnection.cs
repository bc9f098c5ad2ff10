/*
 * Holds the settings that SemanticDataCommand uses to reach the server; no network connection is
 * kept. Open parses the connection string with DbConnectionStringBuilder and reads Host,
 * AccessToken and DataSourceId through GetConfig plus an optional Revision, then marks the state
 * Open. Close only changes the state. Commands from CreateDbCommand are bound to this instance and
 * read its properties each time they build a request.
 */
using System;
using System.Data;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.Streaming.Client
{
    public sealed class SemanticDataConnection : DbConnection
    {
        private string _connectionString;
        /// <summary>
        /// Starts as ConnectionState.Closed, the enum's default value.
        /// </summary>
        private ConnectionState _connectionState;

        /// <summary>
        /// This and the next three properties are null until Open parses the connection string.
        /// </summary>
        internal string DataSourceId { get; private set; }

        internal int? Revision { get; private set; }

        internal string Host { get; private set; }

        internal string AccessToken { get; private set; }

        #region Constructors

        public SemanticDataConnection() { }

        public SemanticDataConnection(string connectionString)
        {
            _connectionString = connectionString;
        }
        #endregion

        /// <summary>
        /// A new string takes effect only at the next Open, which parses it again.
        /// </summary>
        public override string ConnectionString
        {
            get
            {
                return _connectionString;
            }
            set
            {
                _connectionString = value;
            }
        }

        public override ConnectionState State
        {
            get
            {
                return _connectionState;
            }
        }

        public override void Close()
        {
            _connectionState = ConnectionState.Closed;
        }

        public override void Open()
        {
            // A null or empty string throws before any parsing.
            if (string.IsNullOrEmpty(_connectionString))
            {
                throw new InvalidOperationException($"Connection string can not be null or empty.");
            }
            var builder = new DbConnectionStringBuilder
            {
                ConnectionString = _connectionString
            };
            Host = builder.GetConfig("Host", true, true);
            AccessToken = builder.GetConfig("AccessToken", true, true);
            DataSourceId = builder.GetConfig("DataSourceId", true, true);

            // Revision is optional: when absent or empty it is null. Otherwise it must
            // be an integer of 0 or more, e.g. "3" is accepted and "-1" or "x" throw.
            Revision = null;
            if (builder.TryGetValue("Revision", out var value) && !string.IsNullOrEmpty(value as string))
            {
                if (int.TryParse(value as string, out int intValue) && intValue >= 0)
                {
                    Revision = intValue;
                }
                else
                {
                    throw new InvalidOperationException($"'Revision' value must be an non-negative integer.");
                }
            }

            // Reached only when every value parsed; a bad Revision throws with the state
            // unchanged, though Host, AccessToken and DataSourceId are already updated.
            _connectionState = ConnectionState.Open;
        }

        protected override DbCommand CreateDbCommand()
        {
            // The new command is bound to this connection, whose parsed values it reads when
            // executing.
            return new SemanticDataCommand(this);
        }

        #region Unsupported or NotImplemented

        /// <summary>
        /// Members in this region have no meaning for this provider and always throw
        /// NotSupportedException.
        /// </summary>
        public override string Database
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string DataSource
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string ServerVersion
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}

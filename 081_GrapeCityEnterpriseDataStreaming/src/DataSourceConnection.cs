using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.Enterprise.Data.Streaming.Client
{
    /// <summary>
    /// DataSource connection
    /// </summary>
    public sealed class DataSourceConnection : DbConnection
    {
        private string _connectionString;
        private ConnectionState _connectionState;

        /// <summary>
        /// DataSourceId, Revision, Host and AccessToken are set only by Open. Revision stays null
        /// when the key is absent or empty.
        /// </summary>
        internal string DataSourceId { get; private set; }
        internal int? Revision { get; private set; }
        internal string Host { get; private set; }
        internal string AccessToken { get; private set; }
        /// <summary>
        /// Starts empty so that commands see no connection parameters when the string has no
        /// Parameters key.
        /// </summary>
        internal List<DataSource.Parameter> Parameters { get; private set; } = new List<DataSource.Parameter>();

        /// <summary>
        /// Initializes a new instance of <see cref="DataSourceConnection"/>
        /// </summary>
        public DataSourceConnection()
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="DataSourceConnection"/>
        /// </summary>
        public DataSourceConnection(string connectionString) => _connectionString = connectionString;

        #region Properties

        /// <summary>
        /// Gets or sets the string used to connect to a data source.
        /// </summary>
        /// <returns>
        /// The string used to open the connection.
        /// </returns>
        public override string ConnectionString {
            get => _connectionString;
            set => _connectionString = value;
        }

        /// <summary>
        /// Gets the current state of the connection.
        /// </summary>
        /// <returns>
        /// One of the <see cref="T:System.Data.ConnectionState"/> values.
        /// </returns>
        public override ConnectionState State => _connectionState;

        #endregion


        /// <summary>
        /// Closes the connection to the database.
        /// </summary>
        public override void Close()
        {
            // Only the state changes. The values read by Open stay in place.
            _connectionState = ConnectionState.Closed;
        }

        /// <summary>
        /// Opens a database connection with the property settings specified by the <see
        /// cref="P:System.Data.Common.DbConnection.ConnectionString"/>.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// The ConnectionString property was not set.
        /// </exception>
        public override void Open()
        {
            // The connection string is checked only here, not when ConnectionString is assigned.
            if (string.IsNullOrEmpty(_connectionString))
            {
                throw new InvalidOperationException("Connection string can not be null or empty.");
            }

            // Host, AccessToken and DataSourceId are all required and must be non-empty. A missing
            // or empty key throws ArgumentException.
            var connectionStringBuilder = new DbConnectionStringBuilder() { ConnectionString = _connectionString };
            Host = connectionStringBuilder.GetConfig("Host", true, true);
            AccessToken = connectionStringBuilder.GetConfig("AccessToken", true, true);
            DataSourceId = connectionStringBuilder.GetConfig("DataSourceId", true, true);

            // Optional, and an empty value counts as absent. When present it must be an int of at
            // least 0, as in "Revision=3".
            if (connectionStringBuilder.TryGetValue("Revision", out object revisionObj) && !string.IsNullOrEmpty(revisionObj as string))
            {
                if (int.TryParse(revisionObj as string, out int result) && result >= 0)
                {
                    Revision = result;
                }
                else
                {
                    throw new InvalidOperationException("'Revision' value must be an non-negative integer.");
                }
            }

            Parameters.Clear();
            if (connectionStringBuilder.TryGetValue("Parameters", out object parametersObj) && !string.IsNullOrEmpty(parametersObj as string))
            {
                // The value must be a JSON array of string arrays, for example
                // [["p1","1"],["p2","x"]].
                var paramsList = JsonConvert.DeserializeObject<List<string[]>>(parametersObj as string);
                // Only the first two elements of each inner array are used. An inner array shorter
                // than two throws. Values are kept as raw strings.
                var paramsArr = paramsList.Select(p => new DataSource.Parameter() { Name = p[0], Value = p[1] }).ToArray();
                Parameters.AddRange(paramsArr);
            }

            // Marked open only after every key parses. No request is made here.
            _connectionState = ConnectionState.Open;
        }

        /// <summary>
        /// Creates a new instance of a <see cref="T:System.Data.Common.DbCommand"/> object.
        /// </summary>
        /// <returns>
        /// A <see cref="DataSourceCommand"/> object.
        /// </returns>
        protected override DbCommand CreateDbCommand() => new DataSourceCommand(this);

        #region Not Supported

        /// <summary>
        /// Gets the name of the current database after a connection is opened, or the database name specified in the
        /// connection string before the connection is opened.
        /// </summary>
        /// <returns>
        /// Not support.
        /// </returns>
        public override string Database => throw new NotSupportedException();

        /// <summary>
        /// Gets the name of the database server to which to connect.
        /// </summary>
        /// <returns>
        /// Not support.
        /// </returns>
        public override string DataSource => throw new NotSupportedException();

        /// <summary>
        /// Gets a string that contains the version of the database server to which the client is connected.
        /// </summary>
        /// <returns>
        /// Not support.
        /// </returns>
        public override string ServerVersion => throw new NotSupportedException();

        /// <summary>
        /// Changes the current database for an open <see cref="T:System.Data.Common.DbConnection" />.
        /// </summary>
        /// <param name="databaseName">The name of the database to use in place of the current database.</param>
        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();

        /// <summary>
        /// Begins a database transaction with the specified <see cref="T:System.Data.IsolationLevel"/> value.
        /// </summary>
        /// <param name="isolationLevel">The isolation level under which the transaction should run.</param>
        /// <returns>
        /// An object representing the new transaction.
        /// </returns>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw new NotSupportedException();

        #endregion
    }
}

using System;
using System.Data;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.Streaming.Client
{
    /// <summary>
    /// Dataset connection
    /// </summary>
    public sealed class DatasetConnection : DbConnection
    {
        private string _connectionString;
        private ConnectionState _connectionState;

        /// <summary>
        /// Host and AccessToken stay null until Open succeeds, and commands read them at execution
        /// time.
        /// </summary>
        internal string Host { get; private set; }
        internal string AccessToken { get; private set; }


        /// <summary>
        /// Initializes a new instance of <see cref="DatasetConnection"/>
        /// </summary>
        public DatasetConnection()
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="DatasetConnection"/>
        /// </summary>
        public DatasetConnection(string connectionString) => _connectionString = connectionString;

        #region Properties

        /// <summary>
        /// Gets or sets the string used to connect to a data source.
        /// </summary>
        /// <returns>
        /// The string used to open the connection.
        /// </returns>
        public override string ConnectionString {
            get => _connectionString;
            // A changed string has no effect until Open is called again.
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
            // Only the state changes. Host and AccessToken keep their last values, and there is no
            // socket to release.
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

            // Host and AccessToken are both required and must be non-empty, as in
            // "Host=...;AccessToken=...". A missing or empty key throws ArgumentException.
            var connectionStringBuilder = new DbConnectionStringBuilder() { ConnectionString = _connectionString };
            Host = connectionStringBuilder.GetConfig("Host", true, true);
            AccessToken = connectionStringBuilder.GetConfig("AccessToken", true, true);

            // Marked open only after both keys validate. No request is made, so Open succeeds even
            // if the host is unreachable.
            _connectionState = ConnectionState.Open;
        }

        /// <summary>
        /// Creates a new instance of a <see cref="T:System.Data.Common.DbCommand"/> object.
        /// </summary>
        /// <returns>
        /// A <see cref="DatasetCommand"/> object.
        /// </returns>
        protected override DbCommand CreateDbCommand() => new DatasetCommand(this);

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

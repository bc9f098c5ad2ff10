/*
 * Wraps an ADO.NET DbConnection together with the DataProviderFactory it belongs to. It forwards
 * connection properties and lifecycle calls to the native object and exposes that object through
 * UnderlayingConnection so commands can attach to it. Transactions and commands it creates are
 * wrapped in this library's DbTransaction and DbCommand, and schema queries are answered by a
 * schema provider the factory creates.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.DataModel.SemanticModeling.RelationalModel
{
    public sealed class DbConnection : IRelationalDbConnection
    {
        private readonly System.Data.Common.DbConnection _connection;
        private readonly DataProviderFactory _factory;

        /// <summary>
        /// Neither argument is checked. A null factory surfaces only when CreateCommand passes it
        /// to DbCommand, which throws ArgumentNullException.
        /// </summary>
        public DbConnection(System.Data.Common.DbConnection connection, DataProviderFactory factory)
        {
            _connection = connection;
            _factory = factory;
        }

        public System.Data.Common.DbConnection UnderlayingConnection
        {
            get
            {
                return _connection;
            }
        }

        #region IDbConnection implementation

        public String ConnectionString
        {
            get
            {
                return _connection.ConnectionString;
            }

            set
            {
                _connection.ConnectionString = value;
            }
        }

        public Int32 ConnectionTimeout
        {
            get
            {
                return _connection.ConnectionTimeout;
            }
        }

        public ConnectionState State
        {
            get
            {
                // The native ConnectionState is converted to the library's enum on each read.
                return _connection.State.Convert();
            }
        }

        public String DataSource
        {
            get
            {
                return _connection.DataSource;
            }
        }

        public String Database
        {
            get
            {
                return _connection.Database;
            }
        }

        public String ServerVersion
        {
            get
            {
                // ADO.NET throws when ServerVersion is read in an unusable state, for example on a
                // connection that is not open. Here that failure becomes a warning trace and an
                // empty string.
                try
                {
                    return _connection.ServerVersion;
                }
                catch (Exception e)
                {
                    DiagContext.Engine.TraceWarning("Retrieving server version for {0} native connection failed. Original error message: {1}", _connection.GetType().Name, e.Message);
                    return String.Empty;
                }
            }
        }

        public IDbTransaction BeginTransaction()
        {
            // Unlike CreateCommand, the new transaction is not linked to any command; it has to be
            // assigned to each command that should run inside it.
            return new DbTransaction(UnderlayingConnection.BeginTransaction());
        }

        public void Close()
        {
            _connection.Close();
        }

        public IDbCommand CreateCommand()
        {
            // The command starts with no transaction, even if one was begun on this connection.
            return new DbCommand(UnderlayingConnection.CreateCommand(), null, _factory);
        }

        public void Open()
        {
            _connection.Open();
        }

        #endregion

        #region IDataConnection implementation

        public IEnumerable<SchemaItem> GetDataSourceSchema(SchemaType schemaType)
        {
            // A fresh schema provider is created for each call, and it works on the native
            // connection.
            return _factory.CreateSchemaProvider().GetSchema(_connection, schemaType);
        }

        public IEnumerable<SchemaItem> GetDataSourceSchema(SchemaType schemaType, ISchemaFilter filter)
        {
            return _factory.CreateSchemaProvider().GetSchema(_connection, schemaType, filter);
        }

        #endregion

        public void Dispose()
        {
            _connection.Dispose();
        }
    }
}

/*
 * Wraps an ADO.NET DbCommand behind the library's IDbCommand and keeps the wrapper connection and
 * transaction next to the native ones they stand for. The Connection and Transaction setters
 * accept only the relational wrappers and copy their native objects onto the command.
 * ExecuteReader hands the native reader to the DataProviderFactory, which returns the library's
 * reader. Enum-valued properties are translated through Convert in both directions.
 */
using System;
using System.Data.Common;
using GrapeCity.DataModel.SemanticModeling.Data;

namespace GrapeCity.DataModel.SemanticModeling.RelationalModel
{
    public sealed class DbCommand : IDbCommand
    {
        private readonly System.Data.Common.DbCommand _command;
        private readonly DataProviderFactory _factory;
        private readonly DataParameterCollection _parameters;

        /// <summary>
        /// Stays null until the Connection setter runs, even when the native command already has a
        /// connection, as it does when created by DbConnection.CreateCommand.
        /// </summary>
        private IRelationalDbConnection _connection;
        private IRelationalDbTransaction _transaction;

        /// <summary>
        /// transaction may be null; command and factory may not.
        /// </summary>
        public DbCommand(System.Data.Common.DbCommand command, RelationalModel.DbTransaction transaction,  DataProviderFactory factory)
        {
             if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }


            _command = command;
            _transaction = transaction;
            _factory = factory;


            // A non-null transaction is copied onto the native command straight away, so the
            // command runs inside it without a later Transaction assignment.
            if(_transaction!=null)
                _command.Transaction = _transaction.UnderlayingTransaction;

            // Built once over the native parameter collection; Parameters returns this same object
            // on every call.
            _parameters = new DataParameterCollection(_command.Parameters);
        }

        public String CommandText
        {
            get
            {
                return _command.CommandText;
            }

            set
            {
                _command.CommandText = value;
            }
        }

        public Int32 CommandTimeout
        {
            get
            {
                return _command.CommandTimeout;
            }

            set
            {
                _command.CommandTimeout = value;
            }
        }

        public CommandType CommandType
        {
            get
            {
                return _command.CommandType.Convert();
            }

            set
            {
                _command.CommandType = value.Convert();
            }
        }

        public IDbConnection Connection
        {
            get
            {
                return _connection;
            }

            set
            {
                // Any other kind of connection is rejected, because only IRelationalDbConnection
                // exposes the native connection the command needs. A null value fails this cast
                // too and gets the same ArgumentException.
                var relationalDbConnection = value as IRelationalDbConnection;

                if (relationalDbConnection == null)
                {
                    throw new ArgumentException("Connection must implement IRelationalDbConnection interface.");
                }

                _connection = relationalDbConnection;
                _command.Connection = _connection.UnderlayingConnection;
            }
        }

        public IDbTransaction Transaction
        {
            get
            {
                return _transaction;
            }

            set
            {
                // Same rule as Connection: only an IRelationalDbTransaction can be assigned, and
                // null is rejected.
                var relationalDbTransaction = value as IRelationalDbTransaction;

                if (relationalDbTransaction == null)
                {
                    throw new ArgumentException("Transaction must implement IRelationalDbTransaction interface.");
                }

                _transaction = relationalDbTransaction;
                _command.Transaction = _transaction.UnderlayingTransaction;
            }
        }

        public IDataParameterCollection Parameters
        {
            get
            {
                return _parameters;
            }
        }

        /// <summary>
        /// The parameter comes from the factory and is not added to Parameters, so the caller still
        /// has to add it.
        /// </summary>
        public IDataParameter CreateParameter()
        {
            return _factory.CreateParameter();
        }

        public void Cancel()
        {
            _command.Cancel();
        }

        public IDataReader ExecuteReader()
        {
            // Both ExecuteReader overloads pass the native reader through the factory, so every
            // result is wrapped by the provider that made this command.
            return _factory.CreateDataReader(_command.ExecuteReader());
        }

        public IDataReader ExecuteReader(CommandBehavior commandBehavior)
        {
            return _factory.CreateDataReader(_command.ExecuteReader(commandBehavior.Convert()));
        }

        public void Dispose()
        {
            // Only the native command is disposed. The connection and transaction references are
            // dropped but not disposed, and their owners must close them.
            _command.Dispose();
            _connection = null;
            _transaction = null;
        }
    }
}

/*
 * Runs parameterized SQL against a PostgreSQL database through Npgsql, using the storage
 * connection string read once when the helper is constructed. Each public call gets a fresh
 * connection and command from CreateCommand and opens the connection. It then binds the dictionary
 * entries as named parameters and logs the SQL text, without parameter values, at debug level.
 * Both objects are disposed before the call returns.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using Npgsql;
using Serilog;
using ServiceMonitor.Utils;

namespace ServiceMonitor.Services
{
    public class DefaultDBHelper : IDBHelper
    {
        private string ConnectionString { get; set; }

        /// <summary>
        /// Uses the server's storage database from the configuration, decoded when encrypted.
        /// </summary>
        public DefaultDBHelper()
        {
            ConnectionString = (string)ConfigManager.GetConfig("Services:Server:Storage:ConnectionString");
        }

        /// <summary>
        /// Returns the affected-row count reported by Npgsql. Any exception thrown after the
        /// connection opens, while binding or executing, is logged and swallowed, so the caller
        /// sees -1. A failure inside Open happens before the try block and propagates to the
        /// caller.
        /// </summary>
        public int ExecNonQuery(string commandSqlText, Dictionary<string, object>? args)
        {
            var (connection, command) = CreateCommand(commandSqlText);
            connection.Open();

            using (connection)
            using (command)
            {
                var res = -1;
                try
                {
                    if (args is not null)
                    {
                        foreach (var arg in args)
                        {
                            // Each key becomes a parameter name that the SQL text must reference;
                            // a null args binds nothing.
                            command.Parameters.AddWithValue(arg.Key, arg.Value);
                        }
                    }
                    Log.Debug(command.CommandText);

                    res = command.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    Log.Error(e, $"Execute non-query statement '{commandSqlText}' failed.");
                }

                return res;
            }
        }

        /// <summary>
        /// The reader is handed to action while the connection is still open, and the using blocks
        /// dispose the connection once action returns. Action must therefore read everything it
        /// needs before returning, for example by building a list rather than returning a lazy
        /// sequence. Unlike ExecNonQuery, errors propagate to the caller here.
        /// </summary>
        public T Query<T>(string commandSqlText, Dictionary<string, object>? args, Func<DbDataReader, T> action)
        {
            var (connection, command) = CreateCommand(commandSqlText);
            connection.Open();

            using (connection)
            using (command)
            {
                if (args is not null)
                {
                    foreach (var arg in args)
                    {
                        command.Parameters.AddWithValue(arg.Key, arg.Value);
                    }
                }

                if (action is not null)
                {
                    Log.Debug(command.CommandText);
                    return action(command.ExecuteReader());
                }
                else
                {
                    throw new ArgumentNullException("action should not be null.");
                }

            }
        }

        /// <summary>
        /// connectionString overrides the configured one when given; both public methods pass none.
        /// </summary>
        private (NpgsqlConnection connection, NpgsqlCommand command) CreateCommand(string commandSqlText, string? connectionString = null)
        {
            var connection = new NpgsqlConnection(connectionString ?? this.ConnectionString);
            var command = new NpgsqlCommand(commandSqlText, connection);
            return (connection, command);
        }

    }
}

/*
 * Wraps an ADO.NET DbConnection behind the data model's relational connection interface, and most
 * members pass straight through to the wrapped connection. Commands and transactions come back
 * wrapped in the model's DbCommand and DbTransaction types. Schema requests go through a schema
 * provider that is newly created, on each call, from the factory given to the constructor.
 * ServerVersion is worked out lazily from the current database's compatibility level and then
 * cached for the life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using DbConnection = System.Data.Common.DbConnection;

namespace GrapeCity.DataModel.DataProviders.MSSQL
{
  internal sealed class MsSqlConnection : IRelationalDbConnection, IDbConnection, IDisposable
  {
    /// <summary>
    /// The wrapped connection; Close and Dispose act on it directly, so disposing this wrapper
    /// disposes it too.
    /// </summary>
    private readonly DbConnection _connection;
    /// <summary>
    /// Supplies schema providers and is handed to every command created here.
    /// </summary>
    private readonly DataProviderFactory _factory;
    /// <summary>
    /// Null until ServerVersion is first read; a resolved "unknown" is cached as well, so a failed
    /// lookup is not retried.
    /// </summary>
    private string _serverVersion;

    public MsSqlConnection(DbConnection connection, DataProviderFactory factory)
    {
      this._connection = connection;
      this._factory = factory;
    }

    public DbConnection UnderlayingConnection
    {
      get
      {
        return this._connection;
      }
    }

    public string ConnectionString
    {
      set
      {
        this._connection.ConnectionString = value;
      }
      get
      {
        return this._connection.ConnectionString;
      }
    }

    public int ConnectionTimeout
    {
      get
      {
        return this._connection.ConnectionTimeout;
      }
    }

    public ConnectionState State
    {
      get
      {
        return this._connection.State.Convert();
      }
    }

    public string DataSource
    {
      get
      {
        return this._connection.DataSource;
      }
    }

    public string Database
    {
      get
      {
        return this._connection.Database;
      }
    }

    public string ServerVersion
    {
      get
      {
        if (this._serverVersion == null)
        {
          // Resolve returns a non-null string on every path, so this query runs at most once per
          // instance, and it may briefly open the connection.
          this._serverVersion = MsSqlConnection.CompatibilityResolver.Resolve(this._connection);
        }
        return this._serverVersion;
      }
    }

    public IDbTransaction BeginTransaction()
    {
      return new SemanticModeling.RelationalModel.DbTransaction(this.UnderlayingConnection.BeginTransaction());
    }

    public void Close()
    {
      this._connection.Close();
    }

    public IDbCommand CreateCommand()
    {
      return new SemanticModeling.RelationalModel.DbCommand(this.UnderlayingConnection.CreateCommand(), null, this._factory);
    }

    public void Open()
    {
      this._connection.Open();
    }

    public IEnumerable<SchemaItem> GetDataSourceSchema(SchemaType schemaType)
    {
      // Each call builds a new schema provider from the factory; none is kept between calls.
      return this._factory.CreateSchemaProvider().GetSchema(this._connection, schemaType);
    }

    public IEnumerable<SchemaItem> GetDataSourceSchema(SchemaType schemaType, ISchemaFilter filter)
    {
      return this._factory.CreateSchemaProvider().GetSchema(this._connection, schemaType, filter);
    }

    public void Dispose()
    {
      this._connection.Dispose();
    }

    /// <summary>
    /// Maps the current database's compatibility level to one of the MsSqlServerVersion strings.
    /// </summary>
    private static class CompatibilityResolver
    {
      private const string CompatibilityLevel = "compatibility_level";

      public static string Resolve(System.Data.IDbConnection connection)
      {
        if (connection == null)
          return "unknown";
        // Records whether this method opened the connection, so the finally block closes only a
        // connection it opened and leaves one that was already open as it was.
        bool flag = false;
        try
        {
          if (connection.State != System.Data.ConnectionState.Open)
          {
            connection.Open();
            flag = true;
          }
          using (System.Data.IDbCommand command = connection.CreateCommand())
          {
            // sp_helpdb with a database name returns one row for that database, and that row
            // includes the compatibility_level column.
            command.CommandText = "EXEC sp_helpdb @dbname";
            System.Data.IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = "@dbname";
            parameter.Value = connection.Database;
            command.Parameters.Add(parameter);
            using (System.Data.IDataReader reader = command.ExecuteReader())
            {
              // No row for the database means the version cannot be told.
              if (!reader.Read())
                return "unknown";
              int ordinal = reader.GetOrdinal("compatibility_level");
              // For example, a level of 100 gives "MSSQL2008", and any level not listed, such as
              // 120, gives "unknown".
              switch (Convert.ToInt32(reader.GetValue(ordinal)))
              {
                case 80:
                  return "MSSQL2000";
                case 90:
                  return "MSSQL2005";
                case 100:
                  return "MSSQL2008";
                case 110:
                  return "MSSQL2012";
                default:
                  return "unknown";
              }
            }
          }
        }
        catch
        {
          // Any failure, whether in opening, running the query or finding the column, becomes
          // "unknown" instead of an exception.
          return "unknown";
        }
        finally
        {
          if (flag)
            connection.Close();
        }
      }
    }

    /// <summary>
    /// These values match the strings Resolve returns, but Resolve writes them as literals, so a
    /// change here must also be made there.
    /// </summary>
    internal static class MsSqlServerVersion
    {
      public const string Unknown = "unknown";
      public const string Server2000 = "MSSQL2000";
      public const string Server2005 = "MSSQL2005";
      public const string Server2008 = "MSSQL2008";
      public const string Server2012 = "MSSQL2012";
    }
  }
}

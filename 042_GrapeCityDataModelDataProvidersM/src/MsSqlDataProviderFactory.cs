/*
 * Provider factory for SQL Server, built on the SqlClientFactory singleton from
 * Microsoft.Data.SqlClient. Each Create method returns a new object. Connections and parameters
 * are wrapped in this assembly's MsSql types, so callers only see the model's interfaces.
 */
using System;
using System.Data.Common;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using Microsoft.Data.SqlClient;
using DbConnection = System.Data.Common.DbConnection;

namespace GrapeCity.DataModel.DataProviders.MSSQL
{
  public sealed class MsSqlDataProviderFactory : DataProviderFactory
  {
    public override string Name
    {
      get
      {
        return "SQLCLIENT";
      }
    }

    public override SyntaxProvider CreateSyntaxProvider()
    {
      return new MsSqlSyntaxProvider();
    }

    public override StatisticsProvider CreateStatisticsProvider()
    {
      // The statistics provider gets its own newly made syntax provider, not a shared one.
      return new MsSqlStatisticsProvider(this.CreateSyntaxProvider());
    }

    public override SchemaProvider CreateSchemaProvider()
    {
      return new MsSqlSchemaProvider();
    }

    public override DbProviderFactory CreateDbProviderFactory()
    {
      return SqlClientFactory.Instance;
    }

    public override IDbConnection CreateConnection(string connectionString)
    {
      DbConnection connection = this.CreateDbProviderFactory().CreateConnection();
      // DbProviderFactory.CreateConnection may return null, and that case is reported as an
      // invalid operation.
      if (connection == null)
        throw new InvalidOperationException();
      connection.ConnectionString = connectionString;
      // Passing this factory lets the connection build its commands and schema providers from the
      // same source.
      return new MsSqlConnection(connection, this);
    }

    public override IRelationalDataParameter CreateParameter()
    {
      return new MsSqlDataParameter(this.CreateDbProviderFactory().CreateParameter());
    }
  }
}

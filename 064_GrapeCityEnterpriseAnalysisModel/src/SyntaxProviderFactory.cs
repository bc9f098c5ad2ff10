/*
 * Chooses the SQL dialect object for a provider name by comparing it, without regard to case,
 * against a fixed list, and returns a new instance on each call. SQLSERVER and SQLCLIENT both give
 * the SQL Server provider, while Postgres, SQLite, Oracle, MySQL, Hive, Json and MonetDB each map
 * to their own. A name that matches nothing throws NotSupportedException naming it. A null name
 * throws NullReferenceException at the first Equals call.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using System;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo
{
    public static class SyntaxProviderFactory
    {
        public static SyntaxProvider GetSyntaxProvider(String providerName)
        {
            if (providerName.Equals("SQLSERVER", StringComparison.OrdinalIgnoreCase))
            {
                return new SqlServer.SqlServerSyntaxProvider();
            }
            if (providerName.Equals("ORACLE", StringComparison.OrdinalIgnoreCase))
            {
                return new Oracle.OracleSyntaxProvider();
            }
            if (providerName.Equals("MYSQL", StringComparison.OrdinalIgnoreCase))
            {
                return new MySql.MySqlSyntaxProvider();
            }
            if (providerName.Equals("Postgres", StringComparison.OrdinalIgnoreCase))
            {
                return new PostgreSql.PostgreSqlSyntaxProvider();
            }
            if (providerName.Equals("SQLITE", StringComparison.OrdinalIgnoreCase))
            {
                return new SqLite.SqLiteSyntaxProvider();
            }
            if (providerName.Equals("SQLCLIENT", StringComparison.OrdinalIgnoreCase))
            {
                return new SqlServer.SqlServerSyntaxProvider();
            }
            if (providerName.Equals("Hive", StringComparison.OrdinalIgnoreCase))
            {
                return new Hive.HiveSyntaxProvider();
            }
            if (providerName.Equals("Json", StringComparison.OrdinalIgnoreCase))
            {
                return new WebJson.WebJsonSyntaxProvider();
            }
            if (providerName.Equals("MonetDB", StringComparison.OrdinalIgnoreCase))
            {
                return new MonetDB.MonetDBSyntaxProvider();
            }
            throw new NotSupportedException($"SyntaxProvider on provider {providerName} was not found.");
        }
    }
}

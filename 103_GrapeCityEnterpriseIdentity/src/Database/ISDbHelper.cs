using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

namespace GrapeCity.Enterprise.Identity.Database
{
    /// <summary>
    /// Reads the identity database settings ("IdentityServer:StorageType", "IdentityServer:ConnectionString").
    /// </summary>
    public static class ISDbConfigurationExtensions
    {
        /// <summary>
        /// The configured database provider; PostgreSQL when none is set.
        /// </summary>
        public static ISDbProviders GetDefaultISDbProvider(this IConfiguration config)
        {
            var storageType = config["IdentityServer:StorageType"];
            if (string.IsNullOrWhiteSpace(storageType))
            {
                return ISDbProviders.Postgres;
            }

            if (Enum.TryParse(storageType, true, out ISDbProviders provider))
            {
                return provider;
            }

            switch (storageType.Trim().ToLowerInvariant())
            {
                case "postgresql":
                case "pgsql":
                    return ISDbProviders.Postgres;
                case "mssql":
                case "sql_server":
                    return ISDbProviders.SqlServer;
                case "mariadb":
                    return ISDbProviders.MySql;
                default:
                    throw new Exception("Unknown database provider detected.");
            }
        }
    }

    /// <summary>
    /// Makes stand-alone identity database contexts, outside of the request scope, from configuration.
    /// </summary>
    public class ISDbHelper
    {
        private readonly IConfiguration _config;

        public ISDbHelper(IConfiguration config)
        {
            _config = config;
        }

        /// <summary>
        /// A new context on the configured database; the caller disposes it.
        /// </summary>
        public ISDbContext GetISDbContext()
        {
            var connectionString = _config["IdentityServer:ConnectionString"];
            switch (_config.GetDefaultISDbProvider())
            {
                case ISDbProviders.Postgres:
                    return new PostgresISDbContext(new DbContextOptionsBuilder<PostgresISDbContext>()
                        .UseNpgsql(connectionString, o => o.UseQuerySplittingBehavior(QuerySplittingBehavior.SplitQuery)).Options);
                case ISDbProviders.SqlServer:
                    return new SqlServerISDbContext(new DbContextOptionsBuilder<SqlServerISDbContext>()
                        .UseSqlServer(connectionString, o => o.UseQuerySplittingBehavior(QuerySplittingBehavior.SplitQuery)).Options);
                case ISDbProviders.MySql:
                    return new MySqlISDbContext(new DbContextOptionsBuilder<MySqlISDbContext>()
                        .UseMySql(connectionString, ServerVersion.AutoDetect(connectionString), o => o.UseQuerySplittingBehavior(QuerySplittingBehavior.SplitQuery)).Options);
                case ISDbProviders.Oracle:
                    return new OracleISDbContext(new DbContextOptionsBuilder<OracleISDbContext>()
                        .UseOracle(connectionString, o => o.UseQuerySplittingBehavior(QuerySplittingBehavior.SplitQuery)).Options);
                default:
                    throw new Exception("Unknown database provider detected.");
            }
        }
    }
}

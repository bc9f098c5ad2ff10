/*
 * Creates a relational database from a storage type and connection string when it does not exist
 * yet. CreateDatabase builds a short-lived nested DbContext whose OnConfiguring picks the EF Core
 * provider for that type. It then asks that context's IRelationalDatabaseCreator whether the
 * database exists, and calls EnsureCreated only if it does not.
 */
using System;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;

namespace Grapecity.Enterprise.Server
{
    class DatabaseCreator
    {
        public static void CreateDatabase(StorageEngineDatabaseType databaseType, string connectionString)
        {
            // The context is disposed when CreateDatabase returns; it exists only to carry the
            // provider configuration.
            using var databaseCreatorDbContext = new DatabaseCreatorDbContext(databaseType, connectionString);
            // Resolving this service runs OnConfiguring, so an unsupported database type throws
            // NotSupportedException here rather than in the constructor.
            var databaseCreator = databaseCreatorDbContext.GetService<IRelationalDatabaseCreator>();
            if (databaseCreator.Exists() == false)
            {
                databaseCreator.EnsureCreated();
            }
        }
        private class DatabaseCreatorDbContext : DbContext
        {
            private readonly StorageEngineDatabaseType _databaseType;
            private readonly string _connectionString;
            public DatabaseCreatorDbContext(StorageEngineDatabaseType databaseType, string connectionString)
            {
                _databaseType = databaseType;
                _connectionString = connectionString;
            }

            protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
            {
                switch (_databaseType)
                {
                    case StorageEngineDatabaseType.Postgres:
                        optionsBuilder.UseNpgsql(_connectionString);
                        break;
                    case StorageEngineDatabaseType.SqlServer:
                        optionsBuilder.UseSqlServer(_connectionString);
                        break;
                    case StorageEngineDatabaseType.MySql:
                        // ServerVersion.AutoDetect connects with the same connection string to
                        // read the server version, so a MySQL server must be reachable while the
                        // context is being configured.
                        optionsBuilder.UseMySql(_connectionString, ServerVersion.AutoDetect(_connectionString));
                        break;
                    case StorageEngineDatabaseType.Oracle:
                        optionsBuilder.UseOracle(_connectionString);
                        break;
                    case StorageEngineDatabaseType.Kingbase:
                        optionsBuilder.UseKdbndp(_connectionString);
                        break;
                    default:
                        throw new NotSupportedException("Unsupported database type.");
                }
                base.OnConfiguring(optionsBuilder);
            }
        }
    }

}

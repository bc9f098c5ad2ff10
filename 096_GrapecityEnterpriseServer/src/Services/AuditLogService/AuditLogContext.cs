/*
 * Entity Framework Core context that stores audit records in one of four database engines, chosen
 * by the database type and connection string given to the constructor. OnConfiguring picks the
 * provider when the context is first used. OnModelCreating maps each record type to its own table
 * and flattens its Info object into that table.
 */
using System;
using Microsoft.EntityFrameworkCore;

namespace Grapecity.Enterprise.Server.Services.AuditLogService
{
    internal class AuditLogContext : DbContext
    {
        /// <summary>
        /// Read by OnConfiguring; any value outside the four handled cases makes configuration
        /// throw NotSupportedException.
        /// </summary>
        private readonly AuditLogDatabaseType _databaseType;
        private readonly string _connectionString;
        internal DbSet<RequestInfoEntity> RequestInfos { get; set; }
        internal DbSet<SemanticAttributeInfoEntity> SemanticAttributeInfos { get; set; }
        internal DbSet<ServiceInfoEntity> ServiceInfos { get; set; }
        public AuditLogContext(AuditLogDatabaseType databaseType, string connectionString)
        {
            _databaseType = databaseType;
            _connectionString = connectionString;
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Sensitive data logging is off so parameter values stay out of EF Core logs and
            // exception messages.
            optionsBuilder.EnableSensitiveDataLogging(false);
            switch (_databaseType)
            {
                case AuditLogDatabaseType.SqlServer:
                    optionsBuilder.UseSqlServer(_connectionString);
                    break;
                case AuditLogDatabaseType.Postgres:
                    optionsBuilder.UseNpgsql(_connectionString);
                    break;
                case AuditLogDatabaseType.MySql:
                    // AutoDetect opens a connection with the same string to read the server
                    // version, so the MySQL server must be reachable when the context is
                    // configured.
                    optionsBuilder.UseMySql(_connectionString, ServerVersion.AutoDetect(_connectionString));
                    break;
                case AuditLogDatabaseType.Oracle:
                    optionsBuilder.UseOracle(_connectionString);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Info is stored as owned columns in the cyravexRequestInfos table, with a non-unique
            // index on RequestID.
            modelBuilder.Entity<RequestInfoEntity>()
                .OwnsOne(r => r.Info)
                .HasIndex(info => info.RequestID).IsUnique(false);

            modelBuilder.Entity<SemanticAttributeInfoEntity>()
                .OwnsOne(s => s.Info);

            modelBuilder.Entity<ServiceInfoEntity>()
                .OwnsOne(s => s.Info);

            // Each entity is keyed on the GUID string ID set by AuditLogEntityBase; the owned Info
            // types mapped above share these tables rather than getting tables of their own.
            modelBuilder.Entity<RequestInfoEntity>().ToTable("cyravexRequestInfos").HasKey(r => r.ID);
            modelBuilder.Entity<SemanticAttributeInfoEntity>().ToTable("cyravexSemanticAttributeInfos").HasKey(s => s.ID);
            modelBuilder.Entity<ServiceInfoEntity>().ToTable("cyravexServiceInfos").HasKey(s => s.ID);
        }
    }
}

/*
 * Entity Framework Core context for SysVersion rows, configured through the injected database
 * options builder. Version is the primary key and is never generated by the database, so each row
 * must carry its own migration version.
 */
using GrapeCity.Enterprise.Storage.Databases;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Storage.Servicing.InternalMigration
{
    internal class SysVersionDbContext : DbContext, IModelCacheKeyProvider
    {
        private readonly IDatabaseOptionsBuilder _databaseBuilder;

        public SysVersionDbContext(IDatabaseOptionsBuilder databaseBuilder)
        {
            _databaseBuilder = databaseBuilder;
        }

        /// <summary>
        /// Returns the type itself as a constant key, the same for every instance of this context.
        /// </summary>
        public object ModelCacheKey => typeof(SysVersionDbContext);

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            _databaseBuilder.UseDatabase(optionsBuilder);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<SysVersion>().HasKey(s => s.Version);
            modelBuilder.Entity<SysVersion>().Property(s => s.Version).ValueGeneratedNever();
        }
    }
}

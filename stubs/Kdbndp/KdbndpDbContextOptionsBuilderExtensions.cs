// Stand-in for the KingbaseES EF Core provider's UseKdbndp (vendor package, which no package registry
// serves): KingbaseES speaks the PostgreSQL protocol, so the options are handed on to Npgsql's
// EF Core provider with the same connection string.
namespace Microsoft.EntityFrameworkCore
{
    public static class KdbndpDbContextOptionsBuilderExtensions
    {
        public static DbContextOptionsBuilder UseKdbndp(this DbContextOptionsBuilder optionsBuilder, string connectionString)
        {
            return optionsBuilder.UseNpgsql(connectionString);
        }
    }
}

using System.Data.Common;
using GrapeCity.Enterprise.Storage;
using Kdbndp;
using Microsoft.Extensions.Configuration;

namespace Grapecity.Enterprise.Server.Services.DistributedCache.Database.Kingbase
{
    public class KingbaseDistributedCache : DatabaseDistributedCache
    {
        private static readonly KingbaseQueries Queries = new KingbaseQueries();

        public KingbaseDistributedCache(string connectionString, DatabaseCacheOptions options, IConfiguration configuration)
            : base(connectionString, options, configuration, Queries)
        {
        }

        public override StorageEngineDatabaseType StorageEngineType => StorageEngineDatabaseType.Kingbase;

        protected override DbConnection CreateConnection() => new KdbndpConnection(ConnectionString);

        protected override void CreateSchemaObjects(DbConnection connection)
        {
            using var command = Command(connection, Queries.CreateSetCacheFunction);
            command.ExecuteNonQuery();
        }
    }
}

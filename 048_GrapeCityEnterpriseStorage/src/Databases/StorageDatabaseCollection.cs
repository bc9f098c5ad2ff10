using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Storage.Databases
{
    /// <summary>
    /// 获取项目中所支持的数据库接口
    /// </summary>
    internal static class StorageDatabaseCollection
    {
        /// <summary>
        /// Filled once in the static constructor and only read afterwards, so it is not changed
        /// after type initialization.
        /// </summary>
        private static Dictionary<StorageEngineDatabaseType, IStorageDatabase> _collection;

        static StorageDatabaseCollection()
        {
            _collection = new Dictionary<StorageEngineDatabaseType, IStorageDatabase>();
            // SQLServer数据库
            _collection[StorageEngineDatabaseType.SqlServer] = new SQLServerDatabase();

            // Oracle 数据库
            _collection[StorageEngineDatabaseType.Oracle] = new OracleDatabase();

            // 达梦数据库: no EF Core provider for DM is available to this build, so DM is left
            // unregistered and GetDatabaseDescription refuses it as unsupported.

            // MySQL 数据库
            _collection[StorageEngineDatabaseType.MySql] = new MySQLDatabase();

            // Kingbase 数据库
            _collection[StorageEngineDatabaseType.Kingbase] = new KingbaseDatabase();

            // Registering the same key again overwrites the earlier entry, so each engine type
            // keeps one shared adapter instance.
            _collection[StorageEngineDatabaseType.Postgres] = new PostgresDatabase();
        }

        /// <summary>
        /// Returns a shared instance. Kingbase resolves here, but it throws once a context or
        /// connection is opened.
        /// </summary>
        public static IStorageDatabase GetDatabaseDescription(StorageEngineDatabaseType type)
        {
            if (!_collection.TryGetValue(type, out var dbProvider))
            {
                // Database types that have no entry here fail here, before any connection is
                // attempted.
                throw new DatabaseUnsupportedException(type.ToString());
            }

            return dbProvider;
        }

    }
}

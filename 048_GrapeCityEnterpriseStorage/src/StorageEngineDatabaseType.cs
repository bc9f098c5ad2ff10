/*
 * Supported database backends, with explicit values; the value 4 is unused.
 */
namespace GrapeCity.Enterprise.Storage
{
    public enum StorageEngineDatabaseType
    {
        SqlServer = 0,
        Oracle = 1,
        MySql = 2,
        Postgres = 3,
        Kingbase = 5,
        DM = 6,
    }
}

using GrapeCity.Enterprise.Data.DataSource.MySql;

namespace GrapeCity.Enterprise.Data.DataSource.MariaDB
{
    /// <summary>
    /// MariaDB speaks the MySQL protocol, so the MySQL connection serves it under its own provider
    /// name.
    /// </summary>
    [Common.Provider.ProviderInfoAttribute(typeof(MariaDBProviderInfo))]
    public class GcMariaDBConnection : GcMySqlConnection
    {
        public GcMariaDBConnection() : base()
        {
        }

        public GcMariaDBConnection(string connectionString) : base(connectionString)
        {
        }
    }
}

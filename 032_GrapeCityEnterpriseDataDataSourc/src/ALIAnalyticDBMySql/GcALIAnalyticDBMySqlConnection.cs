using GrapeCity.Enterprise.Data.DataSource.MySql;

namespace GrapeCity.Enterprise.Data.DataSource.ALIAnalyticDBMySql
{
    /// <summary>
    /// AnalyticDB for MySQL is reached over the MySQL protocol; the provider info in the MySQL
    /// provider describes its dialect.
    /// </summary>
    [Common.Provider.ProviderInfoAttribute(typeof(ALIAnalyticDBMySqlProviderInfo))]
    public class GcALIAnalyticDBMySqlConnection : GcMySqlConnection
    {
        public GcALIAnalyticDBMySqlConnection() : base()
        {
        }

        public GcALIAnalyticDBMySqlConnection(string connectionString) : base(connectionString)
        {
        }
    }
}

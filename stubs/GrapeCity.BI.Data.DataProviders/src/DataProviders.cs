// Stand-in for GrapeCity.BI.Data.DataProviders (the maker's report data-provider layer, not
// served): provider names resolve to the ADO.NET providers this code base builds against, or to
// factories registered with DbProviderFactories.
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace GrapeCity.BI.Data.DataProviders
{
    /// <summary>
    /// How a report data source's connection is set up for one provider.
    /// </summary>
    public interface IDbConnectionAdapter
    {
        bool IsCredentialsSupported { get; }

        bool IsSetMultiValueParameterSupported { get; }

        bool IsSetConnectionStringSupported { get; }

        void SetMultiValueParameter(DbCommand command, string parameterName, object[] value);

        void SetCredentials(DbConnection connection, string userName, string password);

        void SetConnectionString(DbConnection connection, string connectionString);
    }

    public class DataProvidersFactory
    {
        private static readonly Dictionary<string, DbProviderFactory> KnownProviders = new(StringComparer.OrdinalIgnoreCase)
        {
            ["Npgsql"] = Npgsql.NpgsqlFactory.Instance,
            ["MySqlConnector"] = MySqlConnector.MySqlConnectorFactory.Instance,
            ["Microsoft.Data.SqlClient"] = Microsoft.Data.SqlClient.SqlClientFactory.Instance,
            ["Oracle.ManagedDataAccess.Client"] = Oracle.ManagedDataAccess.Client.OracleClientFactory.Instance,
            ["System.Data.SQLite"] = System.Data.SQLite.SQLiteFactory.Instance,
            ["System.Data.Odbc"] = System.Data.Odbc.OdbcFactory.Instance,
        };

        /// <summary>
        /// A provider this code base builds against, or one registered with DbProviderFactories,
        /// under that invariant name; else null.
        /// </summary>
        public virtual DbProviderFactory GetFactory(string dataProviderName)
        {
            return KnownProviders.TryGetValue(dataProviderName, out var factory)
                || DbProviderFactories.TryGetFactory(dataProviderName, out factory) ? factory : null;
        }

        /// <summary>
        /// Providers without an adapter of their own take the connection string as it is.
        /// </summary>
        public virtual IDbConnectionAdapter GetAdapter(string name)
        {
            return null;
        }
    }

    public class LoginPasswordCredentials
    {
        public LoginPasswordCredentials(string login, string password)
        {
            Login = login;
            Password = password;
        }

        public string Login { get; }

        public string Password { get; }
    }
}

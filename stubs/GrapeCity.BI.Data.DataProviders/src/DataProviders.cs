// Stand-in for GrapeCity.BI.Data.DataProviders (the maker's report data-provider layer, not
// served): provider names resolve to ADO.NET factories registered with DbProviderFactories.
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
        /// <summary>
        /// A provider registered with DbProviderFactories under that invariant name, else null.
        /// </summary>
        public virtual DbProviderFactory GetFactory(string dataProviderName)
        {
            return DbProviderFactories.TryGetFactory(dataProviderName, out var factory) ? factory : null;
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

using System.Net.Http.Headers;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;

namespace Grapecity.Enterprise.Server.Dataset.Utils
{
    /// <summary>
    /// Opens a connection of the provider to find whether the connection string works. Proxied
    /// providers reach the proxy service through the connection the provider manager creates for
    /// them (the proxy address and header given here are the ones that connection uses).
    /// </summary>
    internal static class ConnectionTester
    {
        public const string NoConfigedDatabase = "NoConfigedDatabase";

        /// <summary>
        /// Returns the server version of the opened connection, or "NoConfigedDatabase" when the
        /// connection opens without a database selected. A failure to open throws.
        /// </summary>
        public static async Task<string> TryToConnectAsync(string provider, string connectionString, IProviderManager providerManager, string proxyUri, AuthenticationHeaderValue authenticationHeaderValue)
        {
            var (connection, _) = providerManager.CreateConnection(provider, connectionString);
            using (connection)
            {
                await connection.OpenAsync();
                if (string.IsNullOrEmpty(connection.Database))
                {
                    return NoConfigedDatabase;
                }
                return connection.ServerVersion;
            }
        }
    }
}

/*
 * Enumerates two OAuth 2.0 grant types, each under two names.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.Authentication
{
    /// <summary>
    /// https://tools.ietf.org/html/rfc6749#section-4.1.1
    /// </summary>
    public enum GrantType
    {
        password,
        client_credentials,
        /// <summary>
        /// Aliases share values, so Password == password.
        /// </summary>
        Password = password,
        ClientCredentials = client_credentials
    }
}

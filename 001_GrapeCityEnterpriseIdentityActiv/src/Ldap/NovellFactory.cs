/*
 * Supplies ILdapConnection instances backed by the Novell LDAP library, each wrapping its own
 * underlying connection with optional SSL.
 */
using Novell.Directory.Ldap;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap
{
    internal sealed class NovellFactory : ILdapConnectionFactory
    {
        public ILdapConnection Create(bool useSSL)
        {
            return new NovellConnection(useSSL);
        }

        private sealed class NovellConnection : ILdapConnection, IDisposable
        {
            private readonly LdapConnection _connection;

            /// <summary>
            /// Used only with SSL: the server certificate is accepted only when the TLS stack
            /// reports no policy errors, so name or chain problems fail the handshake.
            /// </summary>
            private bool MyCertValidationCallback(object sender, X509Certificate certificate,
                                            X509Chain chain, SslPolicyErrors sslPolicyErrors)
            {
                if (sslPolicyErrors == SslPolicyErrors.None)
                    return true;
                else
                    return false;
            }

            public NovellConnection(bool useSSL)
            {
                _connection = new LdapConnection();
                // SSL is fixed at construction, before Connect, so one instance cannot switch
                // modes.
                _connection.SecureSocketLayer = useSSL;
                if (useSSL)
                    _connection.UserDefinedServerCertValidationDelegate += new Novell.Directory.Ldap.RemoteCertificateValidationCallback(MyCertValidationCallback);
            }

            public void Connect(string host, int port)
            {
                // Thin pass-through; exceptions from the library reach the caller, where
                // LdapProvider logs them.
                _connection.Connect(host, port);
            }

            public void Bind(string dn, string password)
            {
                _connection.Bind(dn, password);
            }

            public SearchResponse Search(SearchRequest request)
            {
                return _connection.Search(request);
            }

            public void Dispose()
            {
                // Disposing disconnects; LdapProvider.Release relies on this to close short-lived
                // bind connections.
                _connection.Disconnect();
            }
        }
    }
}

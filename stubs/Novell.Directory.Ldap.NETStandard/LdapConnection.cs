// Stand-in for Novell.Directory.Ldap.NETStandard (not served): LdapConnection with the members the
// AD/OpenLDAP security provider calls; the work is handed on to System.DirectoryServices.Protocols.
using System;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Protocols = System.DirectoryServices.Protocols;

namespace Novell.Directory.Ldap
{
    public delegate bool RemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors);

    public class LdapConnection : IDisposable
    {
        public const int SCOPE_BASE = 0;
        public const int SCOPE_ONE = 1;
        public const int SCOPE_SUB = 2;

        private Protocols.LdapConnection _connection;

        public bool SecureSocketLayer { get; set; }

        public event RemoteCertificateValidationCallback UserDefinedServerCertValidationDelegate;

        public bool Connected => _connection != null;

        public void Connect(string host, int port)
        {
            _connection?.Dispose();
            var connection = new Protocols.LdapConnection(new Protocols.LdapDirectoryIdentifier(host, port), null, Protocols.AuthType.Basic);
            connection.SessionOptions.ProtocolVersion = 3;
            if (SecureSocketLayer)
            {
                connection.SessionOptions.SecureSocketLayer = true;
                // On Linux the OpenLDAP client library checks the server certificate itself
                // (strictly, by default) and takes no callback.
                if (UserDefinedServerCertValidationDelegate != null && OperatingSystem.IsWindows())
                    connection.SessionOptions.VerifyServerCertificate = (c, cert) => VerifyCertificate(c, host, cert);
            }
            _connection = connection;
        }

        private bool VerifyCertificate(object sender, string host, X509Certificate certificate)
        {
            using var cert = new X509Certificate2(certificate);
            using var chain = new X509Chain();
            var errors = SslPolicyErrors.None;
            if (!chain.Build(cert))
                errors |= SslPolicyErrors.RemoteCertificateChainErrors;
            if (!cert.MatchesHostname(host))
                errors |= SslPolicyErrors.RemoteCertificateNameMismatch;
            return UserDefinedServerCertValidationDelegate(sender, cert, chain, errors);
        }

        public void Bind(string dn, string passwd)
        {
            if (_connection == null)
                throw new LdapException("Not connected.", LdapException.CONNECT_ERROR);
            try
            {
                _connection.Bind(new NetworkCredential(dn ?? string.Empty, passwd ?? string.Empty));
            }
            catch (Protocols.LdapException e)
            {
                throw new LdapException(e.Message, e.ErrorCode, e);
            }
        }

        public LdapSearchResults Search(string @base, int scope, string filter, string[] attrs, bool typesOnly, LdapSearchConstraints cons)
        {
            if (_connection == null)
                throw new LdapException("Not connected.", LdapException.CONNECT_ERROR);
            cons ??= new LdapSearchConstraints();
            _connection.SessionOptions.ReferralChasing = cons.ReferralFollowing ? Protocols.ReferralChasingOptions.All : Protocols.ReferralChasingOptions.None;
            var request = new Protocols.SearchRequest(@base, filter, (Protocols.SearchScope)scope, attrs)
            {
                TypesOnly = typesOnly,
                Aliases = (Protocols.DereferenceAlias)cons.Dereference
            };
            try
            {
                var response = (Protocols.SearchResponse)_connection.SendRequest(request);
                return new LdapSearchResults(response.Entries.Cast<Protocols.SearchResultEntry>().Select(ToEntry));
            }
            catch (Protocols.DirectoryOperationException e)
            {
                throw new LdapException(e.Message, (int)(e.Response?.ResultCode ?? Protocols.ResultCode.Other), e);
            }
            catch (Protocols.LdapException e)
            {
                throw new LdapException(e.Message, e.ErrorCode, e);
            }
        }

        private static LdapEntry ToEntry(Protocols.SearchResultEntry entry)
        {
            var set = new LdapAttributeSet();
            foreach (Protocols.DirectoryAttribute attribute in entry.Attributes.Values)
            {
                var values = (byte[][])attribute.GetValues(typeof(byte[]));
                set.Add(new LdapAttribute(attribute.Name, values));
            }
            return new LdapEntry(entry.DistinguishedName, set);
        }

        public void Disconnect()
        {
            _connection?.Dispose();
            _connection = null;
        }

        public void Dispose()
        {
            Disconnect();
        }
    }

    public class LdapSearchConstraints
    {
        public bool ReferralFollowing { get; set; }

        public int Dereference { get; set; }
    }

    public enum AliasDereferencingOption
    {
        Never = 0,
        Searching = 1,
        Finding = 2,
        Always = 3
    }
}

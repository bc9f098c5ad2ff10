/*
 * Looks up directory users over LDAP and can check their passwords. Initialize parses the host
 * URI, opens a long-lived connection, binds it with service credentials and then hands itself to
 * the search facility, so Initialize must run before any lookup. GetUserData searches the subtree
 * under the URI's path for the user and turns the first entry into a UserInfo. It checks the
 * password on a separate short-lived connection, then runs the group search on the long-lived one.
 * The search facility supplies filters, attribute lists and group handling; the factory supplies
 * connections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap
{
    internal sealed class LdapProvider : ILdapProvider
    {
        internal const string DefaultGroupNameAttribute = "cn";

        private readonly SearchFacilityBase _searchFacility;
        private readonly ILdapConnectionFactory _factory;

        private string _host;
        private Uri _hostUri;
        /// <summary>
        /// Long-lived connection opened by Initialize; Search and group searches use it, while
        /// password checks open their own short-lived connections.
        /// </summary>
        private ILdapConnection _connection;

        public string GroupNameAttribute
        {
            get { return DefaultGroupNameAttribute; }
        }

        /// <summary>
        /// Uses the Novell-based factory when no factory is given.
        /// </summary>
        public LdapProvider(SearchFacilityBase searchFacility)
            : this(searchFacility, new NovellFactory())
        {
        }

        public LdapProvider(SearchFacilityBase searchFacility, ILdapConnectionFactory factory)
        {
            if (searchFacility == null)
            {
                throw new ArgumentNullException("searchFacility");
            }

            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            _searchFacility = searchFacility;
            _factory = factory;
        }

        private void ConnectToHost(string host)
        {
            _host = host;

            try
            {
                _connection = _factory.Create(_searchFacility.Settings.UseSSL);
                _hostUri = new Uri(_host);
                _connection.Connect(Host, Port);
            }
            catch (Exception ex)
            {
                var message = "Unable to connect to server '" + host + "'.";

                Logger.Exception(ex, message);
            }
        }

        public void Initialize(string host)
        {
            ConnectToHost(host);
            // The facility is initialized last because it receives this provider and may search
            // through the connection just opened.
            _searchFacility.Initialize(this);
        }

        public void Initialize(string host, string username, string password)
        {
            ConnectToHost(host);

            try
            {
                _connection.Bind(username, password);
            }
            catch (Exception ex)
            {
                var message = "Bind user '" + username + "' failed.";

                Logger.Exception(ex, message);

                // Rethrowing stops Initialize before the search facility is set up on an unbound
                // connection.
                throw;
            }

            _searchFacility.Initialize(this);
        }

        public void Dispose()
        {
            _connection = null;
        }

        private string Host
        {
            get { return _hostUri.Host; }
        }

        private int Port
        {
            get { return _hostUri.Port; }
        }

        internal string DomainDn
        {
            get
            {
                var result = _hostUri.AbsolutePath;

                return string.IsNullOrEmpty(result) ? "" : result.TrimStart('/');
            }
        }

        private ILdapConnection Bind(string username, string password)
        {
            // Empty credentials are refused before any network call; an LDAP simple bind with an
            // empty password counts as unauthenticated and can succeed, which would otherwise pass
            // a password check.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                Logger.Information("User name and password can not be empty.");

                return null;
            }

            ILdapConnection connection = null;

            try
            {
                connection = _factory.Create(_searchFacility.Settings.UseSSL);
                connection.Connect(Host, Port);
                connection.Bind(username, password);

                return connection;
            }
            catch (Exception ex)
            {
                var message = "Unable to bind to server '" + Host + "' with supplied credentials.";

                Logger.Exception(ex, message);
                // A connection that connected but failed to bind is disconnected before null is
                // returned.
                Release(connection);
            }

            return null;
        }

        private bool CanBind(string username, string password)
        {
            var connection = Bind(username, password);
            // Release does nothing for null, so a failed bind needs no special case; the result
            // only says whether the bind worked.
            Release(connection);

            return connection != null;
        }

        private static void Release(ILdapConnection connection)
        {
            // Only connections that implement IDisposable are disposed; the Novell connection
            // disconnects in Dispose.
            var disposable = connection as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        internal SearchResponse Search(SearchRequest request)
        {
            return _connection.Search(request);
        }

        public UserData GetUserData(string username, string password, bool validatePassword, params string[] attributes)
        {
            try
            {
                var response = FindUser(username, attributes);

                if (response == null)
                {
                    Logger.Error("Find user failed, user '" + username + "' does not exist.");

                    return null;
                }

                // Only the first match is used if the filter finds several entries.
                var responseEntry = response.Entries.FirstOrDefault();
                if (responseEntry == null)
                {
                    Logger.Error("Find user entry failed, user '" + username + "' does not exist.");

                    return null;
                }

                var user = _searchFacility.MakeUserInfo(responseEntry, attributes);
                if (user == null)
                {
                    Logger.Error("Get the information of user '" + username + "' failed.");

                    return null;
                }

                // The password is checked by binding as the DN the search found, not as the name
                // typed in.
                if (validatePassword && !this.CanBind(user.Dn, password))
                {
                    Logger.Error("Bind user '" + username + "' with password failed.");

                    return null;
                }

                IEnumerable<string> memberOf = null;

                var request = _searchFacility.GroupSearchStrategy.CreateRequest(DomainDn, user, attributes);
                if (request != null)
                {
                    // The group search runs on the provider's bound connection, because the user's
                    // validation connection has already been released.
                    memberOf = _searchFacility.GroupSearchStrategy.ProcessResponse(user, _connection.Search(request));
                }

                // A null group result becomes an empty array, so the member list passed on is
                // never null.
                return new UserData(username, user.Properties, memberOf == null ? new string[0] : memberOf.ToArray());
            }
            catch (Exception ex)
            {
                var message = "Unable to get user data";

                // Any exception during the lookup is logged and becomes a null result, the same as
                // a missing user.
                Logger.Exception(ex, message);
            }

            return null;
        }

        private SearchResponse Search(string filter, params string[] attributes)
        {
            // Searches the whole subtree below the domain DN taken from the host URI path.
            var request = new SearchRequest(DomainDn, filter, SearchScope.Subtree, attributes);

            return _connection.Search(request);
        }

        private SearchResponse FindUser(string username, params string[] attributes)
        {
            // Requested attributes are merged with the facility's own attributes and the user name
            // attribute before searching.
            return Search(_searchFacility.BuildUserFilter(username),
                          _searchFacility.BuildUserAttributes(attributes).ToArray());
        }
    }
}

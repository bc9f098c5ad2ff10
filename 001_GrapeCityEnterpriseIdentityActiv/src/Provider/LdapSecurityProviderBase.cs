/*
 * Authenticates users against an LDAP directory and serves tokens, user descriptors, contexts,
 * roles and groups for them through ISecurityProvider. GenerateTokenAsync checks the password over
 * LDAP and issues a SecurityTicket. Every token-based method then resolves user data through
 * GetUserDataByToken, which tries the data embedded in the ticket first, then the shared
 * UserDataCache, then a fresh LDAP lookup. The constructor connects to the server at once, so a
 * bad configuration fails at construction. Subclasses supply only ProviderName.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;
using GrapeCity.Enterprise.Identity.SecurityProvider;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider
{
	internal abstract class LdapSecurityProviderBase : ISecurityProvider
	{
		private readonly LdapSettings _settings;
		private readonly ILdapProvider _ldapProvider;
		/// <summary>
		/// Identity map of every LDAP attribute name to request, compared ignoring case. Its keys
		/// are what GetUserData asks the server for, and its values are exposed as SupportedKeys.
		/// </summary>
		private readonly Dictionary<string, string> _attributeMap;
		/// <summary>
		/// Holds user data for tokens whose ticket could not carry it, and for data fetched on a
		/// token's first lookup.
		/// </summary>
		private readonly UserDataCache _userDataCache = new UserDataCache();

		/// <summary>
		/// Built lazily on the first GetAdminContext call and reused afterwards.
		/// </summary>
		private UserContextImpl _adminContext;

		protected LdapSecurityProviderBase(LdapSettings settings, SearchFacilityBase facility)
			: this(settings, new LdapProvider(facility))
		{
		}

		protected LdapSecurityProviderBase(LdapSettings settings, ILdapProvider ldapProvider)
		{
			if (settings == null)
				throw new ArgumentNullException(nameof(settings));
			if (ldapProvider == null)
				throw new ArgumentNullException(nameof(ldapProvider));
			_settings = settings;
			_ldapProvider = ldapProvider;
			// Distinct is required because ToDictionary throws on duplicate keys. With the
			// defaults, the name and display-name attributes are both "cn", so the map starts as
			// {cn, memberOf}. The indexer assignment below then tolerates repeats among the
			// context attributes.
			_attributeMap = new[] { settings.UserNameAttribute, settings.UserFriendlyNameAttribute, settings.UserRoleAttribute }.Distinct(StringComparer.InvariantCultureIgnoreCase)
				.ToDictionary(x => x, x => x, StringComparer.InvariantCultureIgnoreCase);
			foreach (var x in settings.UserContextAttributes)
				_attributeMap[x] = x;
			// Runs last so that the settings are already stored; any connection failure aborts
			// construction.
			Initialize(_settings);
		}

		public abstract string ProviderName { get; }

		public IEnumerable<string> SupportedKeys => _attributeMap.Values.ToArray();

		private void Initialize(LdapSettings settings)
		{
			try
			{
				// 连接 LDAP 检查配置是否正确。
				_ldapProvider.Initialize(settings.ServerUrl, settings.RootUser, settings.RootUserPassword);
			}
			catch (Exception ex)
			{
				var message = $"Unable to connect to host '{settings.ServerUrl}' with user '{settings.RootUser}'";
				Logger.Exception(ex, message);
				// Logs the failure and rethrows it as ProviderException with the original error as
				// the inner exception, so callers see one exception type for connection failures.
				throw new ProviderException(message, ex);
			}
		}

		public IExternalUserContext GetAdminContext()
		{
			if (_adminContext == null)
				_adminContext = GetAdminContextImpl();
			// Callers receive a clone, never the cached instance itself.
			return _adminContext.Clone();
		}

		internal UserData GetUserDataByToken(string token)
		{
			// An unparsable token yields null, which every caller treats as an unknown user.
			var ticket = SecurityTicket.Parse(token);
			if (ticket == null)
				return null;

			// 票据中带了详细用户信息，直接使用，无需再查询用户信息。
			// 票据不带有详细用户信息主要考虑到票据长度超出浏览器所规定的限制常量，这样将导致浏览器无法正常获取到票据信息。
			if (ticket.UserData != null)
				return ticket.UserData;

			// 如果缓存中有用户信息，那么直接使用，无需再查询用户信息。
			var cachedData = _userDataCache.Get(token);
			if (cachedData != null)
				return cachedData;
			// Looks the user up by name only, without a password check, because the token already
			// stands for a successful login. A failed lookup is not cached, so the next call
			// retries it.
			var data = GetUserData(ticket.UserName, null, false);
			if (data != null)
				_userDataCache.Add(token, data);
			return data;
		}

		/// <summary>
		/// Any exception from the LDAP provider, including a rejected password when
		/// validatePassword is true, is swallowed and reported as null.
		/// </summary>
		private UserData GetUserData(string username, string password, bool validatePassword)
		{
			try
			{
				return _ldapProvider.GetUserData(username, password, validatePassword, _attributeMap.Keys.ToArray());
			}
			catch
			{
				return null;
			}
		}

		private UserContextImpl GetAdminContextImpl()
		{
			// When the root user cannot be read, falls back to a context with every supported key
			// set to an empty string.
			var data = GetUserData(_settings.RootUser, null, false);
			if (data != null)
				return ToUserContext(data);
			return GetDefaultAdminContext();
		}

		private UserContextImpl GetDefaultAdminContext()
		{
			var attributes = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
			foreach (var key in SupportedKeys)
				attributes.Add(key, "");
			return new UserContextImpl(attributes);
		}

		private UserContextImpl ToUserContext(UserData userData)
		{
			var attributes = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
			// Only the configured context attributes are copied; any the user lacks become empty
			// strings.
			foreach (var key in _settings.UserContextAttributes)
			{
				var value = userData.GetAttribute(key) ?? "";
				// 因为共通组件有验证 key 是否重复的功能，所以这里忽略属性名重复的属性。
				attributes.Add(key, value);
			}

			return new UserContextImpl(attributes);
		}

		public Task<string> GenerateTokenAsync(string username, string password, object customizedParam = null)
		{
			// The argument checks run inside Task.Run, so an empty name or password surfaces as a
			// faulted task when awaited, not as a synchronous throw.
			return Task.Run(() =>
			{
				if (string.IsNullOrEmpty(username))
					throw new ArgumentNullException(nameof(username));
				if (string.IsNullOrEmpty(password))
					throw new ArgumentNullException(nameof(password));
				var userData = GetUserData(username, password, true);
				// Null means the credentials were rejected or the lookup failed.
				if (userData == null)
					return null;
				
				var token = SecurityTicket.Create(username, userData, out var hasUserData);
				if (!hasUserData)
				{
					// password 可能包含一些非法字符，这是有可能会导致 UserData 创建失败。
					// 遇到这种情况时忽略 password 字段，避免用户无法登录报表工具
					_userDataCache.Add(token, userData);
				}
				return token;
			});
		}

		public Task<bool> ValidateTokenAsync(string token)
		{
			// Only checks that the ticket parses; the directory is not contacted.
			return Task.Run(() => SecurityTicket.Parse(token) != null);
		}

		public Task<IExternalUserContext> GetUserContextAsync(string token)
		{
			return Task.Run(() =>
			{
				var data = GetUserDataByToken(token);
				if (data != null)
				{
					IExternalUserContext result = ToUserContext(data);
					return result;
				}

				return null;
			});
		}

		public Task<IExternalUserDescriptor> GetUserDescriptorAsync(string token)
		{
			return Task.Run(() =>
			{
				var data = GetUserDataByToken(token);
				if (data == null)
				{
					Logger.Information("Get user data by token failed.");
					return null;
				}
				var nameAttr = _settings.UserNameAttribute;
				var name = data.GetAttribute(nameAttr);
				if (string.IsNullOrEmpty(name))
				{
					Logger.Information("Get user name attribute '" + nameAttr + "' failed.");
					return null;
				}
				var friendlyName = data.GetAttribute(_settings.UserFriendlyNameAttribute);
				// The display name falls back to the user name when the display attribute is
				// blank, so a user "jdoe" without one is described as ("jdoe", "jdoe").
				return (IExternalUserDescriptor)new DefaultExternalUserDescriptor(name, string.IsNullOrWhiteSpace(friendlyName) ? name : friendlyName, ProviderName);
			});
		}

		Task ISecurityProvider.DisposeTokenAsync(string token)
		{
			// Only drops the cached data; a ticket that embeds its user data still resolves
			// afterwards.
			return Task.Run(() => _userDataCache.Remove(token));
		}

		/// <summary>
		/// Turns group DNs into role names. Each DN is split on commas, trimmed components starting
		/// with DC are dropped, and the text after the first '=' of each remaining component is
		/// kept. For "CN=Sales,OU=Groups,DC=corp,DC=local" this yields "Sales" and "Groups".
		/// Duplicates across all groups are removed ignoring case.
		/// </summary>
		private string[] ExtractRolesFromGroups(IEnumerable<string> groups)
		{
			var excludedNames = new[] { "DC" };
			var splitter = ',';
			var result = new List<string>();

			foreach (var group in groups)
			{
				var items = group.Split(splitter).Where(p =>
				{
					var item = p.Trim();
					return excludedNames.Any(n => !item.StartsWith(n, StringComparison.OrdinalIgnoreCase));
				});

				result = result.Concat(items.Select(p =>
				{
					var index = p.IndexOf('=');
					// When a component has no '=', IndexOf returns -1 and the whole component is
					// kept.
					return p.Substring(index + 1);
				})).ToList();
			}

			var roles = result.Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
			Logger.Debug("Extracted roles: " + string.Join(", ", roles));
			return roles;
		}

		public Task<string[]> GetUserRolesAsync(string token)
		{
			return Task.Run(() =>
			{
				List<string> roles = new List<string>();
				var data = GetUserDataByToken(token);

				if (data != null)
				{
					// With the default "memberOf" role attribute, roles come from the user's group
					// DNs; any other attribute is read as a comma-separated list of role names.
					if (_settings.UserRoleAttribute.Equals("memberOf", StringComparison.OrdinalIgnoreCase))
					{
						roles = ExtractRolesFromGroups(data.Groups).ToList();
					}
					else
					{
						roles = data.Attributes[_settings.UserRoleAttribute]
							.Split(',')
							.Select(r => r.Trim())
							.Where(r => !string.IsNullOrEmpty(r))
							.ToList();
					}

					// Membership in any configured admin group, compared ignoring case, adds the
					// fixed role "administrator".
					if (_settings.AdminGroupsAttribute.Any(g => roles.Contains(g, StringComparer.OrdinalIgnoreCase)))
					{
						roles.Add("administrator");
					}
				}

				// An unresolved token yields an empty array rather than null.
				var result = roles.Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
				Logger.Debug("Get user roles: " + string.Join(", ", result));
				return result;
			});
		}

		/// <summary>
		/// The explicit interface implementations forward to the public methods of the same name.
		/// </summary>
		Task<IExternalUserDescriptor> ISecurityProvider.GetUserDescriptorAsync(string token)
		{
			return GetUserDescriptorAsync(token);
		}

		Task<IExternalUserContext> ISecurityProvider.GetUserContextAsync(string token)
		{
			return GetUserContextAsync(token);
		}

		public Task<string[]> GetUserOrganizationsAsync(string token)
		{
			return Task.Run(() =>
			{
				var data = GetUserDataByToken(token);
				// Null when the token cannot be resolved.
				return data?.Groups;
			});
		}
	}
}

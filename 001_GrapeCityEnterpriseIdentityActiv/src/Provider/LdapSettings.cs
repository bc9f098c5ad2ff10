using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider
{
	/// <summary>
	/// 表示基于 LDAP 协议的配置。
	/// </summary>
	internal abstract class LdapSettings
	{
		internal const string PropertyServerUrl = "Server URL";
		internal const string PropertyUserName = "User Name";
		internal const string PropertyUserFriendlyName = "User Display Name";
		internal const string PropertyUserGroup = "User Group";
		internal const string PropertyUserRole = "User Role";
		internal const string PropertyUserContext = "User Context";
		internal const string PropertyAdminUser = "Admin User";
		internal const string PropertyAdminPassword = "Admin Password";
		internal const string PropertyAdminGroups = "Admin Groups";
		internal const string PropertyUseSSL = "Use SSL/TLS";

		/// <summary>
		/// Searched again on the first access of each property, so the sequence is enumerated more
		/// than once.
		/// </summary>
		private readonly IEnumerable<ConfigurationItem> _settings;
		private string _serverUrl;
		private string _rootUser;
		private string _rootUserPassword;
		private string _userNameAttr;
		private string _userFriendlyNameAttr;
		private string _userGroupAttr;
		private string _userRoleAttr;
		private List<string> _adminGroupsAttr;
		private List<string> _userContextAttrs;
		private bool? _useSSL;

		protected LdapSettings(IEnumerable<ConfigurationItem> settings)
		{
			_settings = settings;
		}

		protected string GetSetting(string key, string defaultValue)
		{
			// Takes the first item whose name matches ignoring case; a later item with the same
			// name is never seen.
			var item = _settings.FirstOrDefault(s => s.Name.Equals(key, StringComparison.InvariantCultureIgnoreCase));
			// The default applies only when the item is missing or its value is null; an empty
			// value is returned as an empty string.
			if (item != null && item.Value != null)
			{
				return item.Value.ToString();
			}
			return defaultValue;
		}

		protected string GetRequiredSetting(string key)
		{
			var value = GetSetting(key, null);
			// Empty counts as missing, so a blank value fails just like an absent one.
			if (string.IsNullOrEmpty(value))
			{
				var message = "Setting '" + key + "' is required.";
				Logger.Error(message);
				throw new ProviderException(message);
			}
			return value;
		}

		/// <summary>
		/// 获取或 LDAP 服务器的完整 URL 地址。
		/// </summary>
		public string ServerUrl
		{
			get
			{
				if (_serverUrl == null)
				{
					_serverUrl = GetRequiredSetting(PropertyServerUrl).Trim();
					if (!Uri.TryCreate(_serverUrl, UriKind.RelativeOrAbsolute, out var uri))
					{
						var message = "Invalid server url '" + _serverUrl + "'.";
						Logger.Error(message);
						throw new ProviderException(message);
					}
					if (!uri.IsAbsoluteUri)
					{
						_serverUrl = "LDAP://" + _serverUrl;
					}
					else if (!_serverUrl.StartsWith("LDAP://", StringComparison.InvariantCultureIgnoreCase))
					{
						var message = $"Host setting '{_serverUrl}' is invalid. Only 'LDAP://' scheme is supported for now.";
						Logger.Error(message);
						throw new NotSupportedException(message);
					}
					_serverUrl = "LDAP://" + _serverUrl.Substring("LDAP://".Length);
				}
				return _serverUrl;
			}
		}

		/// <summary>
		/// 环境配置检查及工具初始化的时候使用。
		/// </summary>
		public string RootUser
		{
			get
			{
				if (string.IsNullOrEmpty(_rootUser))
				{
					_rootUser = GetRequiredSetting(PropertyAdminUser);
				}
				return _rootUser;
			}
		}

		public string RootUserPassword
		{
			get
			{
				if (string.IsNullOrEmpty(_rootUserPassword))
				{
					_rootUserPassword = GetRequiredSetting(PropertyAdminPassword);
				}
				return _rootUserPassword;
			}
		}

		public virtual string UserNameAttribute
		{
			get
			{
				// The cache is keyed on emptiness, so a setting configured as empty is fetched
				// again on every access rather than cached.
				if (string.IsNullOrEmpty(_userNameAttr))
				{
					_userNameAttr = GetSetting(PropertyUserName, "cn");
				}
				return _userNameAttr;
			}
		}

		public virtual string UserFriendlyNameAttribute
		{
			get
			{
				if (string.IsNullOrEmpty(_userFriendlyNameAttr))
				{
					_userFriendlyNameAttr = GetSetting(PropertyUserFriendlyName, "cn");
				}
				return _userFriendlyNameAttr;
			}
		}

		public virtual string UserGroupAttribute
		{
			get
			{
				if (string.IsNullOrEmpty(_userGroupAttr))
				{
					_userGroupAttr = GetSetting(PropertyUserGroup, "groupOfUniqueNames");
				}
				return _userGroupAttr;
			}
		}

		public virtual string UserRoleAttribute
		{
			get
			{
				if (string.IsNullOrEmpty(_userRoleAttr))
				{
					_userRoleAttr = GetSetting(PropertyUserRole, "memberOf");
				}
				return _userRoleAttr;
			}
		}

		public virtual IEnumerable<string> AdminGroupsAttribute
		{
			get
			{
				if (_adminGroupsAttr == null)
				{
					// Optional; the value is split on commas or semicolons and each entry trimmed,
					// so "Domain Admins; Ops" gives two groups. An absent setting gives an empty
					// list.
					var value = GetSetting(PropertyAdminGroups, string.Empty);
					_adminGroupsAttr = value.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
						.Select(s => s.Trim())
						.ToList();
				}
				return _adminGroupsAttr;
			}
		}

		public virtual IEnumerable<string> UserContextAttributes
		{
			get
			{
				if (_userContextAttrs == null)
				{
					var value = GetSetting(PropertyUserContext, "");
					// Same splitting as the admin groups, but entries left blank after trimming
					// are also dropped.
					_userContextAttrs = value.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
						.Select(c => c.Trim())
						.Where(c => !string.IsNullOrEmpty(c))
						.ToList();
				}

				return _userContextAttrs;
			}
		}

		public virtual bool UseSSL
		{
			get
			{
				if (_useSSL == null)
				{
					// The setting must be present, yet any value that bool.TryParse rejects, such
					// as "yes", reads as false.
					var useSSL = GetRequiredSetting(PropertyUseSSL);
					if (bool.TryParse(useSSL, out var result))
					{
						_useSSL = result;
					}
					else
					{
						_useSSL = false;
					}
				}
				return _useSSL.Value;
			}
		}
	}
}

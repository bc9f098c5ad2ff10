/*
 * Extends IConfiguration with value lookups that can take a user's auth token or claims, and with
 * a registry of keys treated as tenant-level settings.
 */
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System.Security.Claims;

namespace Grapecity.Enterprise.Server.Services
{
    public interface IConfigurationService : IConfiguration
    {
        /// <summary>
        /// 返回配置值
        /// </summary>
        /// <param name="key">配置项所对应的key值</param>
        /// <param name="authToken">用户的Authtoken</param>
        /// <returns>配置值</returns>
        string GetTheValidKey(string key, string authToken = null, IEnumerable<Claim> userClaims = null);


        /// <summary>
        /// Looks a value up by a plugin key and a settings group key instead of a single key.
        /// </summary>
        string GetTheValidKey(string pluginKey, string settingsGroupKey, string authToken = null, IEnumerable<Claim> userClaims = null);


        bool IsTenantConfiguration(string key);
        void AddTenantConfigurations(IEnumerable<string> keys);
    }
}

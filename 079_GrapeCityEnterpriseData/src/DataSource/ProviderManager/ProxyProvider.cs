/*
 * Holds the settings for reaching a proxy service over HTTP: a base URI that defaults to a local
 * port, an authentication header, and a replaceable liveness check.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;

namespace GrapeCity.Enterprise.Data.DataSource.ProviderManager
{
    public class ProxyProvider : IProxyProvider
    {
        public string ProxyUri { get; set; } = "http://localhost:42005";

        public Func<bool> FuncCheckIsAlive { get; set; } = () => true;

        public AuthenticationHeaderValue AuthenticationHeaderValue { get; set; } = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"java_service:PASSWORD_PLACEHOLDER")));

        /// <summary>
        /// Delegates to FuncCheckIsAlive, which reports alive unless a caller replaces it.
        /// </summary>
        public bool IsAlive()
        {
            return FuncCheckIsAlive();
        }
    }
}

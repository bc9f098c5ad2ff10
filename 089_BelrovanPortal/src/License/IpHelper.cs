using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Belrovan.Portal.License
{
    /// <summary>
    /// Ip HelperImp
    /// </summary>
    public static class IpHelper
    {
        private static ConcurrentDictionary<string, string> _localAddress = new ConcurrentDictionary<string, string>();
        private const string UniqueLocalAddress = "127.0.0.1";

        /// <summary>
        /// Convert Ip to IpKey 
        /// </summary>
        /// <param name="ip">The Ip address</param>
        /// <returns>
        /// <para>If Ip(v4,v6,MappedV6OfV4,Local Host,Loop Back) In UniqueLocalAddress,return the UniqueLocalAddress.</para>
        /// <para>Otherwise,return the ip itself.</para>
        /// </returns>
        public static string GetKeyOfIp(IPAddress ip)
        {
            var strIp = ip.ToString();
            if (_localAddress.ContainsKey(strIp))
                return UniqueLocalAddress;

            return strIp;
        }

        /// <summary>
        /// static constructor of IpHelper 
        /// </summary>
        static IpHelper()
        {
            try
            {
                var hostEntry = Dns.GetHostEntry(Dns.GetHostName());
                _localAddress = new ConcurrentDictionary<string, string>(
                    hostEntry.AddressList.Union(new[] { IPAddress.IPv6Loopback, IPAddress.Loopback })
                        .Select(s =>
                            s.AddressFamily == AddressFamily.InterNetwork
                                ? new[] { s, s.MapToIPv6() }
                                : new[] { s })
                        .SelectMany(s => s)
                        .Select(s => s.ToString())
                        .Distinct()
                        .Select(s => KeyValuePair.Create(s, default(string))));
            }
            catch (Exception ex)
            {
                _localAddress.TryAdd(IPAddress.IPv6Loopback.ToString(), string.Empty);
                _localAddress.TryAdd(IPAddress.Loopback.ToString(), string.Empty);

                Log.Error("IpHelper ctr" + ex.Message + "exception type: " + ex.GetType().FullName);
            }
        }
    }
}

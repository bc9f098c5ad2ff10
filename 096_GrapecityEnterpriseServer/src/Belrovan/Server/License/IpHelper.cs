/*
 * Turns an IP address into a key: any address of this machine becomes one fixed loopback string,
 * and any other address keeps its own text. The set of local addresses is filled once, when the
 * type first loads, and only its keys are ever read.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using Serilog;

namespace Belrovan.Server.License;

public static class IpHelper
{
  private const string UniqueLocalAddress = "127.0.0.1";
    
  private static ConcurrentDictionary<string, string> _localAddress =  InitLocalAddress();

  private static ConcurrentDictionary<string, string> InitLocalAddress()
  {
    var result = new ConcurrentDictionary<string, string>();

    try
    {
      var localhost = Dns.GetHostEntry(Dns.GetHostName());

      result = new ConcurrentDictionary<string, string>(localhost.AddressList
        .Union(new[] { IPAddress.IPv6Loopback, IPAddress.Loopback })
        .SelectMany(s => s.AddressFamily == AddressFamily.InterNetwork
          ? new [] { s, s.MapToIPv6() }
          : new [] { s })
        .Select(s => s.ToString())
        .Distinct()
        .Select(s => new KeyValuePair<string, string>(s, default)));
    }
    catch (Exception ex)
    {
      result.TryAdd(IPAddress.IPv6Loopback.ToString(), string.Empty);
      result.TryAdd(IPAddress.Loopback.ToString(), string.Empty);
      Log.Error(ex, "IpHelper InitLocalAddress fails");
    }

    return result;
  }
    
  public static string GetKeyOfIp(IPAddress ip)
  {
    var key = ip.ToString();
    
    return _localAddress.ContainsKey(key) ? UniqueLocalAddress : key;
  }
}

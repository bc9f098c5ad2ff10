/*
 * Lists the system time zones once per process, with IANA ids and offsets given as hours and
 * minutes, shared by every instance.
 */
using System.Runtime.InteropServices;
using TimeZoneConverter;

namespace Belrovan.Server.License;

public class ServerTimeZoneModel
{
  public string Id { get; set; }

  public string IanaId { get; set; }

  public string BaseOffset { get; set; }
}

public class ServerSupports 
{
  private static IReadOnlyCollection<ServerTimeZoneModel> GetServerTimeZones()
  {
    var isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

    return TimeZoneInfo.GetSystemTimeZones().Select(s =>
    {
      // IanaId is the converted id on Windows, or null when no mapping exists, and the system id
      // elsewhere. BaseOffset drops everything after the last colon, so 05:30:00 becomes 05:30.
      var result = new ServerTimeZoneModel()
      {
        Id = s.Id,
        IanaId = isWindows
                   ? TZConvert.TryWindowsToIana(s.Id, out var ianaTimeZone)
                     ? ianaTimeZone
                     : null
                   : s.Id,
        BaseOffset = ($"{s.BaseUtcOffset}").Substring(0, $"{s.BaseUtcOffset}".LastIndexOf(":"))
      };
      return result;
    }).ToList().AsReadOnly();
  }

  private static readonly IReadOnlyCollection<ServerTimeZoneModel> _serverTimeZones = GetServerTimeZones();

  public IEnumerable<ServerTimeZoneModel> ServerTimeZones => _serverTimeZones;
}

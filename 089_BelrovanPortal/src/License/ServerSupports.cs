using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Belrovan.Portal.License
{
    /// <summary>
    /// Server supports.
    /// </summary>
    public class ServerSupports
    {
        private static readonly IReadOnlyCollection<ServerTimeZoneModel> _serverTimeZones = GetServerTimeZones();

        private static IReadOnlyCollection<ServerTimeZoneModel> GetServerTimeZones()
        {
            bool isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
            return TimeZoneInfo.GetSystemTimeZones().Select(s => new ServerTimeZoneModel()
            {
                Id = s.Id,
                IanaId = isWindows ? (TimeZoneConverter.TZConvert.TryWindowsToIana(s.Id, out var ianaId) ? ianaId : null) : s.Id,
                BaseOffset = s.BaseUtcOffset.ToString().Substring(0, s.BaseUtcOffset.ToString().LastIndexOf(":"))
            }).ToList().AsReadOnly();
        }

        /// <summary>
        /// Gets the time zones.
        /// </summary>
        /// <returns>server time zones.</returns>
        public IEnumerable<ServerTimeZoneModel> ServerTimeZones => _serverTimeZones;
    }

    /// <summary>
    /// Server time zone model.
    /// </summary>
    public class ServerTimeZoneModel
    {
        /// <summary>
        /// Gets or sets the ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the IANA ID.
        /// </summary>
        public string IanaId { get; set; }

        /// <summary>
        /// Gets or sets the base offset.
        /// </summary>
        public string BaseOffset { get; set; }
    }
}

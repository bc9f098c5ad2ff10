/*
 * Cache settings plus the user's permissions. The copying constructor takes the four cache values
 * from a CachingPayload and adds the two change-permission flags and the separate CacheEnabled
 * flag. Enums serialize as their names, as in CachingPayload.
 */
using System.Text.Json.Serialization;

namespace Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching
{
    public class ReportCachingSettings
    {
        public bool ReportCacheEnabled { get; set; }

        public int Value { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public CachingInterval Interval { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public CachingType Type { get; set; }

        public bool AllowUserToChangeExpiry { get; set; }

        public bool AllowUserToChangeType { get; set; }

        /// <summary>
        /// Separate from ReportCacheEnabled: this value comes from a constructor argument, not from
        /// the payload.
        /// </summary>
        public bool CacheEnabled { get; set; }

        public ReportCachingSettings()
        {
        }

        /// <summary>
        /// Every flag ends up false and every other value at its default. It needs no payload.
        /// </summary>
        public static ReportCachingSettings MakeUnchangeableCachingSettings()
        {
            return new ReportCachingSettings
            {
                CacheEnabled = false
            };
        }

        /// <summary>
        /// payload must not be null. Only value-type fields are copied, so later changes to the
        /// payload don't affect these settings.
        /// </summary>
        public ReportCachingSettings(CachingPayload payload, bool allowUserToChangeExpiry, bool allowUserToChangeType, bool cacheEnabled)
        {
            this.ReportCacheEnabled = payload.ReportCacheEnabled;
            this.Value = payload.Value;
            this.Interval = payload.Interval;
            this.Type = payload.Type;
            this.AllowUserToChangeExpiry = allowUserToChangeExpiry;
            this.AllowUserToChangeType = allowUserToChangeType;
            this.CacheEnabled = cacheEnabled;
        }
    }
}

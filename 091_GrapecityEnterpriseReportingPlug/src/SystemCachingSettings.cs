using System.Text.Json.Serialization;

namespace Grapecity.Enterprise.Reporting.Plugin
{
    /// <summary>
    /// The system-wide caching settings (JSON under reports:reporting:cachingSettings); they bound
    /// what a report's own caching settings may change.
    /// </summary>
    public class SystemCachingSettings
    {
        public bool Enabled { get; set; }

        public bool AllowUserToChangeExpiry { get; set; }

        public bool AllowUserToChangeType { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public CachingType Type { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public CachingInterval Interval { get; set; }

        public int Value { get; set; }
    }
}

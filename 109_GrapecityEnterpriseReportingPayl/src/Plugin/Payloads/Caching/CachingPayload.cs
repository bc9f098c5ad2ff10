/*
 * Cache settings made of an enabled flag and a Value counted in units of Interval. The JSON
 * attributes write Interval and Type as enum names rather than numbers.
 */
namespace Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching
{
    using System.Text.Json.Serialization;

    public class CachingPayload
    {
        public bool ReportCacheEnabled { get; set; }

        public int Value { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public CachingInterval Interval { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public CachingType Type { get; set; }

        /// <summary>
        /// This is the only constructor, so System.Text.Json binds JSON fields to these parameters
        /// by their matching property names.
        /// </summary>
        public CachingPayload(bool reportCacheEnabled, int value, CachingInterval interval, CachingType type)
        {
            this.ReportCacheEnabled = reportCacheEnabled;
            this.Value = value;
            this.Interval = interval;
            this.Type = type;
        }
    }
}

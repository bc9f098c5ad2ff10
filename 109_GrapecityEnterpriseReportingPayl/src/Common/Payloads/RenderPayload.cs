/*
 * A render request that carries an array of values per parameter name, with dates read and written
 * by ReportParametersDateJsonConverter, and a flag asking for the cache to be refreshed.
 */
namespace Grapecity.Enterprise.ReportingPayloads.Common.Payloads
{
    using System.Collections.Generic;
    using System.Text.Json.Serialization;

    public class RenderPayload : RenderPayloadBase
    {
        public RenderPayload()
        {
            // Starts empty rather than null, so values can be added at once.
            this.Parameters = new Dictionary<string, object[]>();
        }

        [JsonConverter(typeof(ReportParametersDateJsonConverter))]
        public Dictionary<string, object[]> Parameters { get; set; }

        public bool CacheRefreshIsRequired { get; set; }
    }
}

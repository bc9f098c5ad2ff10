/*
 * Requery payloads share a base of parameter values, with dates handled by
 * ReportParametersDateJsonConverter, and a claims string. One form asks with a string list; the
 * other uses a map from dataset name to fields, plus function sources keyed by Language.
 */
namespace Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Reports
{
    using Grapecity.Enterprise.ReportingPayloads.Common.Payloads;
    using System.Collections.Generic;
    using global::ReportingPayloads.Worker;

    public class RequeryParametersPayload : RequeryParametersPayloadBase
    {
        public string[] Request { get; set; }
    }

    public class RequeryParametersValuesPayload : RequeryParametersPayloadBase
    {
        public Dictionary<string, QueryFields> Request { get; set; }
        public IDictionary<Language, string> UserFunctions { get; set; }
    }

    /// <summary>
    /// Same shape as the plugin's QueryFields, but a separate type in this namespace. Converting
    /// between the two means copying Fields.
    /// </summary>
    public class QueryFields
    {
        public string[] Fields { get; set; }
    }

    public class RequeryParametersPayloadBase
    {
        [System.Text.Json.Serialization.JsonConverter(typeof(ReportParametersDateJsonConverter))]
        public Dictionary<string, object[]> Values { get; set; }
        public string AllowedClaims { get; set; }
    }
}

/*
 * A parameter validation request: current values per parameter name with dates handled by
 * ReportParametersDateJsonConverter, a string list in Request, and a claims string.
 */
namespace Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Reports
{
    using System.Collections.Generic;
    using System.Text.Json.Serialization;
    using Common.Payloads;

    public class ParameterValidationRequest
    {

        [System.Text.Json.Serialization.JsonConverter(typeof(ReportParametersDateJsonConverter))]
        public Dictionary<string, object[]> Values { get; set; }

        public string[] Request { get; set; }


        public string AllowedClaims { get; set; }
    }
}

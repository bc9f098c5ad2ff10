/*
 * A variant of the validation request in which Request maps each dataset name to a QueryFields
 * holding the wanted field names, instead of a plain string array. Values use the same date
 * converter as the basic request.
 */
namespace Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Reports
{
    using Common.Payloads;
    using System.Collections.Generic;
    public class QueryFields
    {
        /// <summary>
        /// Dataset fields
        /// </summary>
        public string[] Fields { get; set; }
    }

    public class ParameterValidationRequest2
    {

        [System.Text.Json.Serialization.JsonConverter(typeof(ReportParametersDateJsonConverter))]
        public Dictionary<string, object[]> Values { get; set; }

        /// <summary>
        /// Dataset names 
        /// </summary>
        public Dictionary<string, QueryFields> Request { get; set; }

        public string AllowedClaims { get; set; }
    }

}

/*
 * Turns GraphQL render input lists into a RenderPayload, and declares the snapshot input type with
 * InteractiveActions and Settings fields.
 */
using Grapecity.Enterprise.ReportingPayloads.Common.Payloads;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi
{
    public class RenderPayloadInputDTO
    {
        public List<string> InteractiveActions { get; set; }
        public List<MultiValueDictionaryItemDTO> Parameters { get; set; }
        public List<DictionaryItemDTO> Settings { get; set; }
        
        /// <summary>
        /// Each null list becomes an empty collection. Each parameter becomes an object array under
        /// its Key, or, when SelectAll is set, a single anonymous object whose Value is
        /// "$selectAll". Duplicate keys in Parameters or Settings make ToDictionary throw
        /// ArgumentException.
        /// </summary>
        public RenderPayload Parse()
        {
            return new RenderPayload()
            {
                InteractiveActions = InteractiveActions?.ToArray() ?? new string[] { },
                Parameters = Parameters?.ToDictionary(di => di.Key, di => di.SelectAll ? new[] { new { Value = "$selectAll" } } : di.Value.ToArray<object>()) ?? new Dictionary<string, object[]>(),
                Settings = Settings?.ToDictionary(di => di.Key, di => di.Value) ?? new Dictionary<string, string>(),
            };
        }
    }

    public class RenderSnapshotPayloadInput : global::GraphQL.Types.InputObjectGraphType
    {
        public RenderSnapshotPayloadInput()
        {
            Name = "RenderSnapshotPayloadInput";
            Field<global::GraphQL.Types.ListGraphType<global::GraphQL.Types.StringGraphType>>("InteractiveActions");
            Field<global::GraphQL.Types.ListGraphType<PublicApi.DictionaryItem>>("Settings");
        }
    }

}

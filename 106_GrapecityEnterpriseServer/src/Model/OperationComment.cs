/*
 * Pairs an action type with string key-value content and renders the pair as JSON through
 * ToString.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace Grapecity.Enterprise.Server.Model
{
    public class OperationComment
    {
        public string ActionType { get; set; }

        public Dictionary<string, string> Content { get; set; }

        public override string ToString()
        {
            // Camel case names the properties actionType and content.
            return JsonSerializer.Serialize(this, new JsonSerializerOptions() { PropertyNamingPolicy = JsonNamingPolicy.CamelCase });
        }        
    }
}

using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Grapecity.Enterprise.Reporting.Plugin.Services;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;

namespace Belrovan.Server.Controllers
{
    public static class CustomContentImpl
    {
        /// <summary>
        /// Adds the stored user functions to a worker payload as "UserFunctions" (one source per
        /// language, keyed by the worker's Language names), the shape the worker's export and
        /// render payloads read. An empty payload is sent as an empty object; with no user function
        /// service the payload is otherwise left as it is.
        /// </summary>
        public static Task<string> InjectCustomContentAsync(IConfiguration settings, IMemoryCache memoryCache, string authToken, string payload, IUserFunctionService userFunctionService)
        {
            // The worker reads every job's payload as a JSON object.
            if (string.IsNullOrWhiteSpace(payload))
            {
                payload = "{}";
            }
            if (userFunctionService == null)
            {
                return Task.FromResult(payload);
            }

            var root = JsonNode.Parse(payload) as JsonObject;
            if (root == null)
            {
                return Task.FromResult(payload);
            }

            var userFunctions = new JsonObject();
            foreach (var function in userFunctionService.Get().Where(f => !string.IsNullOrWhiteSpace(f.SourceCode)))
            {
                var language = function.Language == Grapecity.Enterprise.Reporting.Plugin.Collections.Language.CSharp
                    ? global::ReportingPayloads.Worker.Language.C_Sharp
                    : global::ReportingPayloads.Worker.Language.VB;
                userFunctions[language.ToString()] = function.SourceCode;
            }
            root["UserFunctions"] = userFunctions;
            return Task.FromResult(root.ToJsonString());
        }
    }
}

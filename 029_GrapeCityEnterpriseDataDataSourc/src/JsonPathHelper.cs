using System.Collections.Generic;
using System.IO;
using System.Text;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Json
{
    /// <summary>
    /// Selects the tokens a JSON path matches. The document is read at once; the path is applied
    /// only when the result is enumerated, so a bad path surfaces there as a JsonException.
    /// </summary>
    internal static class JsonPathHelper
    {
        public static IEnumerable<JToken> SelectJsonTokens(Stream stream, string jsonPath)
        {
            JToken root;
            try
            {
                using (var sr = new StreamReader(stream, Encoding.UTF8))
                using (var reader = new JsonTextReader(sr))
                {
                    root = JToken.Load(reader, new JsonLoadSettings
                    {
                        CommentHandling = CommentHandling.Ignore,
                        LineInfoHandling = LineInfoHandling.Ignore
                    });
                }
            }
            catch (JsonException ex)
            {
                throw new GcException(GcErrorCode.InvalidJsonText, ex);
            }

            return GetJTokensFromJTokenByJSONPath(root, jsonPath);
        }

        public static IEnumerable<JToken> SelectJsonTokensFromJsonString(string json, string jsonPath)
        {
            return GetJTokensFromJTokenByJSONPath(JToken.Parse(json), jsonPath);
        }

        public static IEnumerable<JToken> GetJTokensFromJTokenByJSONPath(JToken root, string jsonPath)
        {
            foreach (var token in root.SelectTokens(jsonPath))
            {
                yield return token;
            }
        }
    }
}

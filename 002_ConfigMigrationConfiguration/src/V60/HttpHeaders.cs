/*
 * Holds extra HTTP headers as name-value pairs, written only when at least one exists, and passes
 * them on as environment variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConfigMigration.Configuration.V60
{
    public class HttpHeaders: IConfigNode
    {
        /// <summary>
        /// HTTP头内容
        /// </summary>
        public Dictionary<string, string> Headers { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return Headers != null && Headers.Count > 0;
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new HttpHeaders()
            {
                Headers = Headers == null ? null : Headers.ToDictionary(o => o.Key, o => o.Value, StringComparer.OrdinalIgnoreCase)
            };
        }

        public void MakeEnvironments(Dictionary<string, string> environmentVariables)
        {
            if (Headers == null)
            {
                return;
            }

            foreach (var pair in Headers)
            {
                // Each header becomes the key ExtraHttpHeaders:Name, overwriting any existing
                // entry with that key.
                environmentVariables[$"ExtraHttpHeaders:{pair.Key}"] = pair.Value;
            }
        }
    }
}

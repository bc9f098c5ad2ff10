/*
 * Cross-origin settings holding two string lists, copied from V50 on migration and written out
 * only when either list has entries.
 */
using System.Collections.Generic;
using System.Linq;

namespace ConfigMigration.Configuration.V51
{
    public class Cors : IConfigNode
    {
        public List<string> AllowedOrigins { get; set; }

        public List<string> ExposedHeaders { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode != null)
            {
                // A non-null node of any other type makes this cast throw InvalidCastException.
                var node = (V50.Cors)prevNode;
                AllowedOrigins = node?.AllowedOrigins;
                ExposedHeaders = node?.ExposedHeaders;
                return this;
            }
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return (AllowedOrigins != null && AllowedOrigins.Any()) || (ExposedHeaders != null && ExposedHeaders.Any());
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            // The lists are passed by reference, so the simplified copy shares them with this
            // instance.
            return new Cors
            {
                AllowedOrigins = AllowedOrigins,
                ExposedHeaders = ExposedHeaders,
            };
        }
    }
}

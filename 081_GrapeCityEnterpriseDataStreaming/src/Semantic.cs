/*
 * Request body model that SemanticDataCommand fills from the connection, query text and
 * parameters, then serializes to JSON and posts to the server.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.Streaming.Client
{
    class Semantic
    {
        public string DatasourceId { get; set; }

        public int? Revision { get; set; }

        public string SemanticQuery { get; set; }

        public List<Parameter> Parameters { get; set; }

        internal class Parameter
        {
            public string Name { get; set; }

            public string Value { get; set; }
        }
    }
}

/*
 * Request shapes for three kinds of data query: a stored dataset, raw SQL against a datasource,
 * and a semantic query against a datasource. Each carries a target id, an optional revision and a
 * list of name/value parameters, all held as strings.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class DataEndpointQueryModel
    {
        public class DataSet
        {
            public string DatasetId { get; set; }

            /// <summary>
            /// Nullable, so the revision may be left unset.
            /// </summary>
            public int? Revision { get; set; }

            public int? PreviewRows { get; set; }

            public List<Parameter> Parameters { get; set; }

            /// <summary>
            /// Each of the three kinds declares its own Parameter type. They are separate types
            /// despite having the same shape, so a parameter list cannot be shared between them.
            /// </summary>
            public class Parameter
            {
                public string Name { get; set; }
                public string Value { get; set; }
            }
        }

        public class DataSource
        {
            public string DatasourceId { get; set; }

            public int? Revision { get; set; }

            public string Sql { get; set; }

            public List<Parameter> Parameters { get; set; }

            public class Parameter
            {
                public string Name { get; set; }
                public string Value { get; set; }
            }
        }

        public class Semantic
        {
            public string DatasourceId { get; set; }

            public int? Revision { get; set; }

            public string SemanticQuery { get; set; }

            public List<Parameter> Parameters { get; set; }

            public class Parameter
            {
                public string Name { get; set; }
                public string Value { get; set; }
            }
        }

    }
}

using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.Streaming.Client
{
    /// <summary>
    /// DataSource model
    /// </summary>
    internal class DataSource
    {
        /// <summary>
        /// DataSourceId property
        /// </summary>
        public string DatasourceId { get; set; }

        /// <summary>
        /// Revision property
        /// </summary>
        public int? Revision { get; set; }

        /// <summary>
        /// Sql property
        /// </summary>
        public string Sql { get; set; }

        /// <summary>
        /// Parameters property
        /// </summary>
        public List<Parameter> Parameters { get; set; }

        /// <summary>
        /// Value is always sent as a string. Command parameters hold JSON text, while connection
        /// parameters hold the raw text from the connection string.
        /// </summary>
        internal class Parameter
        {
            /// <summary>
            /// Parameter name
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Parameter value
            /// </summary>
            public string Value { get; set; }
        }
    }
}

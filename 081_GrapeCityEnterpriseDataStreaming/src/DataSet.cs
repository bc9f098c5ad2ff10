using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.Streaming.Client
{
    /// <summary>
    /// Dataset model
    /// </summary>
    internal class DataSet
    {
        /// <summary>
        /// DatasetId property
        /// </summary>
        public string DatasetId { get; set; }

        /// <summary>
        /// Revision property
        /// </summary>
        public int? Revision { get; set; }

        /// <summary>
        /// PreviewRows property
        /// </summary>
        public int? PreviewRows { get; set; }

        /// <summary>
        /// Parameters property
        /// </summary>
        public List<Parameter> Parameters { get; set; }

        /// <summary>
        /// Name carries no leading '@'. Value holds the parameter's value as JSON text, so a string
        /// value arrives quoted.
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

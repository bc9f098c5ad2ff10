using System;

using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Querying
{
    /// <summary>
    /// Represents simple fields appear in a 'group by' clause.
    /// </summary>
    public class SimpleField : Field
    {
        /// <summary>
        /// Type and source are fixed at construction. Source is stored as given and may be null.
        /// </summary>
        private readonly DataType _type;
        private readonly string _source;

        public SimpleField(string name, DataType type, string source)
            : base(name)
        {
            _type = type;
            _source = source;
        }

        /// <summary>
        /// The data type of the field.
        /// </summary>
        public DataType Type
        {
            get { return _type; }
        }

        /// <summary>
        /// The source entity of this field. Null if not applicable or not available.
        /// </summary>
        public string Source
        {
            get { return _source; }
        }
    }
}

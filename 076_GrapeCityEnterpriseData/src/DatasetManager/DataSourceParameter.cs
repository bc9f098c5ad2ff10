/*
 * Holds a named parameter's value as text, with its data type, a multi-value flag with its
 * delimiter, and a table name.
 */
using GrapeCity.Enterprise.Data.Abstraction;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    public class DataSourceParameter
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public string DataType { get; set; }

        public bool IsMultivalued { get; set; }

        public string Delimiter { get; set; }

        public string TableName { get; set; }
    }
}

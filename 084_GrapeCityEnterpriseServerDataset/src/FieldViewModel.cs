/*
 * Describes one dataset field: source table and column, alias and descriptions, type information,
 * format and aggregation. IsContainTimeZone is nullable here, unlike the plain bool of the same
 * name on the schema column view.
 */
namespace Grapecity.Enterprise.Server.Dataset
{
    public class FieldViewModel
    {
        public string Table { get; set; }

        public string Column { get; set; }
        
        public string Alias { get; set; }

        public string Description { get; set; }

        public string DataType { get; set; }

        public string DataVizAIHint { get; set; }

        public string Format { get; set; }

        public string FieldType { get; set; }

        public string Aggregation { get; set; }

        public string RawType { get; set; }

        public string MSDescription { get; set; }

        public bool? IsContainTimeZone { get; set; }
    }
}

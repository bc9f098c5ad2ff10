/*
 * Describes one column by name, CLR type and nullability.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.Schema
{
    public class ColumnSchema
    {
        public string ColumnName { get; set; }
        public System.Type DataType { get; set; }
        public bool AllowNull { get; set; }
    }
}

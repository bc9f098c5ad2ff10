/*
 * Shapes for schema results: a tabular form of column names and untyped rows, and a JSON schema
 * form of tables holding typed columns. The table and column lists start empty rather than null,
 * so callers can add to them directly.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class GetSchemaDefinitionReturnModel
    {
        public string[] ColumnNames { get; set; }

        public List<object[]> Rows { get; set; }
    }

    public class JsonschemaDefinition
    {
        public List<JsonSchemaTable> Tables { get; set; } = new List<JsonSchemaTable>();
    }

    public class JsonSchemaTable
    {
        public string Name { get; set; }

        public List<JsonSchemaColumn> Columns { get; set; } = new List<JsonSchemaColumn>();
    }

    public class JsonSchemaColumn
    {
        public string ColumnName { get; set; }

        public string DataType { get; set; }

        public string TableName { get; set; }
    }
}

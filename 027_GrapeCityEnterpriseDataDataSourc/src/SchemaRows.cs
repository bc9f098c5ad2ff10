using System;

namespace GrapeCity.Enterprise.Data.DataSource.Excel
{
    /// <summary>
    /// A row of the unified "tables" schema (SchemaUnifierBase.CreateEmptyTableCollectionSchema);
    /// only its member names are used, to name the schema columns.
    /// </summary>
    internal class SchemaTable
    {
        public string TableSchema { get; set; }
        public string TableName { get; set; }
    }

    /// <summary>
    /// A row of the unified "columns" schema (SchemaUnifierBase.CreateEmptyColumnCollectionSchema);
    /// only its member names are used, to name the schema columns.
    /// </summary>
    internal class SchemaColumn
    {
        public string ColumnName { get; set; }
        public Type DataType { get; set; }
        public string TableSchema { get; set; }
        public string TableName { get; set; }
        public bool IsContainTimeZone { get; set; }
    }
}

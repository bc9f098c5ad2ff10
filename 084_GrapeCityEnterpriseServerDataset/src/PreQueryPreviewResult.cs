/*
 * Internal preview result of a pre-query: a list of tables, each with table and schema names,
 * column names and rows. Tables and Columns start as empty lists, but Rows stays null until
 * assigned.
 */
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    internal class PreQueryPreviewResult
    {
        public List<PreQueryPreviewResultTable> Tables { get; set; } = new List<PreQueryPreviewResultTable>();
    }

    internal class PreQueryPreviewResultTable
    {
        public string TableName { get; set; }

        public string SchemaName { get; set; }

        public List<PreQueryPreviewResultColumn> Columns { get; set; } = new List<PreQueryPreviewResultColumn>();

        public List<RowData> Rows { get; set; }
    }

    internal class PreQueryPreviewResultColumn
    {
        public string ColumnName { get; set; }
    }
}

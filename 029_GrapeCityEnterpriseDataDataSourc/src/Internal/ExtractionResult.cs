/*
 * Holds the output of a JSON extraction: ordered column descriptions giving name, position, CLR
 * type and source-type text, plus the rows as object arrays in that same column order.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Json.Internal
{
    internal class ExtractionResult
    {
        public IReadOnlyList<ExtractionResultColumn> Columns { get; set; }

        public IEnumerable<object[]> Rows { get; set; }
    }

    internal class ExtractionResultColumn
    {
        public string ColumnName { get; set; }

        public int Index { get; set; }

        public Type DataType { get; set; }

        public string DataTypeString { get; set; }
    }
}

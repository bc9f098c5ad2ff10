using System.Collections.Generic;

namespace GrapeCity.Enterprise.CotManager.Abstractions
{
    public class RowBasedData
    {
        /// <summary>
        /// Each row's values follow the order of Columns.
        /// </summary>
        public IEnumerable<object[]> Rows { get; set; }
        // columnHasNull: null means unknown, will be computed by cot-mgr
        public IReadOnlyList<(string columnName, CotColumnLogicalDataType dataType, bool? columnHasNull, CotColumnDataVizAIHint hint)> Columns { get; set; }
    }
}

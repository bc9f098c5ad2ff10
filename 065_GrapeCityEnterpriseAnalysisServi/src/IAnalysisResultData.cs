/*
 * Result data stored by column: the values of a column are read by its index.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public interface IAnalysisResultData
    {
        int ColumnCount { get; }
        IReadOnlyList<object> GetColumnData(int columnIndex);
    }
}

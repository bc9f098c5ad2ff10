using System.Collections.Generic;

namespace GrapeCity.Enterprise.AnalysisModel.Provider.Facade
{
    /// <summary>
    /// The rows a preview query returned; each row lists its values in the order of Columns.
    /// </summary>
    public interface IPreviewResult
    {
        IReadOnlyList<IColumnInfo> Columns { get; }

        IEnumerable<IEnumerable<object>> Rows { get; }
    }
}

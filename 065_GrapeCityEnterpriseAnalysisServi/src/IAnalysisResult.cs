/*
 * Analysis output keyed by model id, giving each model's data and its row count.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public interface IAnalysisResult
    {
        IReadOnlyList<string> GetModelIdList();
        IAnalysisResultData GetResultData(string modelId);
        int GetRowCount(string modelId);
    }
}

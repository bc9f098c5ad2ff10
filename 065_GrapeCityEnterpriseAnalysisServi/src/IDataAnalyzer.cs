/*
 * Runs an aggregation model for a dashboard and document, with optional configuration, and exposes
 * the row limit for a query.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public interface IDataAnalyzer
    {
        Task<IAnalysisResult> Analyze(string dashboardId, string docId, AggregationModel queryModel, IReadOnlyDictionary<string, object> config = null);
        long MaxQueryDataRows { get; }
    }
}

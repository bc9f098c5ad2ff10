using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// Queries incremental data for a parameter given decoded historic context values, returning
    /// results with their cleanup.
    /// </summary>
    public interface IIncrementalDataRetriever
    {
        (IResultProvider, ResourceCleanUp) QueryIncrementalData(FennetixQueryParameter parameter, object[] decodedHistoricContextValues);
    }
}

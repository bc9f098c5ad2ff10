using GrapeCity.Enterprise.CotManager.Abstractions;

namespace Grapecity.Enterprise.Server.Dataset.COT
{
    /// <summary>
    /// To be used by AnalysisServices requiring connection to AnalysisDatabse via other services like GrapeCity.Enterprise.CotManager.CotPlantformClient as
    /// connection infomation is dynamic for BELROVAN due to long running embedding mode.
    /// </summary>
    internal interface IAnalysisDbInfoProvider
    {
        /// <summary>
        /// Returns the database info currently in effect. Callers should fetch it per use rather
        /// than keep it.
        /// </summary>
        AnalysisDbInfo GetDbInfo();
    }
}

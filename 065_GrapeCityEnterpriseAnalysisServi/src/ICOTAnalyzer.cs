/*
 * An analyzer over COT entries that can also list them and fetch one entry's metadata. The factory
 * builds such an analyzer from claims.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public interface ICOTAnalyzer : IDataAnalyzer
    {
        Task<IReadOnlyList<ICOTEntryMeta>> ListEntries();
        Task<ICOTEntryMeta> GetEntryMeta(string datasetDocumentId);
    }

    public interface ICOTAnalyzerFactory
    {
        ICOTAnalyzer Create(IEnumerable<System.Security.Claims.Claim> claims);
    }
}

using System.Threading.Tasks;
using GrapeCity.Enterprise.CotManager.Abstractions;

namespace GrapeCity.Enterprise.CotManager
{
    /// <summary>
    /// Brings locally written data files to where the database node can read them, and removes
    /// them there afterwards.
    /// </summary>
    public interface ITempDataFileProcessor
    {
        Task<(string[] targetTempDataFiles, string transportId)> ProcessTempDataFile(AnalysisDbInfo dbInfo, string[] localTempDataFiles);

        Task OnPurgeTempDataFiles(AnalysisDbInfo dbInfo, string? transportId);
    }
}

using System.Threading.Tasks;
using GrapeCity.Enterprise.CotManager.Abstractions;

namespace GrapeCity.Enterprise.CotManager
{
    /// <summary>
    /// Runs the create/update/delete SQL of the COT manager against a database node.
    /// </summary>
    public interface ICUDSQLRedirector
    {
        Task Redirect(AnalysisDbInfo dbInfo, string sql, int maxRetryTimes);
    }
}

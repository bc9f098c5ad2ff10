using System.Collections.Generic;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Query.Interface
{
    /// <summary>
    /// Runs a DAX query against a data-model document for a user, filling the model's data-source
    /// parameters from the runtime parameters.
    /// </summary>
    public interface IDataModelQuery
    {
        Task<IQueryResult> DAXQueryAsync(string accessToken, string documentId, string query, int? rowLimit, Dictionary<string, string[]> runtimeParameters, bool throwOnMissParameter, IEnumerable<Claim> userClaims, CancellationToken cancellationToken);
    }
}

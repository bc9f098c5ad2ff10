using System.Collections.Generic;
using System.Security.Claims;

namespace GrapeCity.Enterprise.AnalysisModel.Provider.Facade
{
    /// <summary>
    /// Hands out the connector to customer data sources for a user, and the SQL helpers of one
    /// data-source provider.
    /// </summary>
    public interface IDataSourceBridgeFactory
    {
        IDataSourceBridge GetBridge(IEnumerable<Claim> userClaims);

        IDataSourceUtility GetUtility(string provider);
    }
}

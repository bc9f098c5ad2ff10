using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// Body of PUT batchRefreshCot: the datasets to refresh and, for multi-tenant cached datasets,
    /// which tenants to refresh each one for.
    /// </summary>
    public class BatchRefreshModel
    {
        public List<string> refreshDataSetIds { get; set; }

        public List<CotSearchEntryInfo> cotSearchEntryInfos { get; set; } = new List<CotSearchEntryInfo>();
    }

    public class CotSearchEntryInfo
    {
        public string datasetId { get; set; }

        public string tenantId { get; set; }
    }
}

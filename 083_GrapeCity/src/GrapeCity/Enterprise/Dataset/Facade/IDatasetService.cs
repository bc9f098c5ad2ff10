/*
 * Contract for dataset operations keyed by document id. It covers field formats, tenant-scoped
 * indexed data and its creation time, the multi-tenant flag, a per-user filter factory, and
 * execute permission.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using GrapeCity.Enterprise.Data.Abstraction;

namespace GrapeCity.Enterprise.Dataset.Facade
{
    public interface IDatasetService
    {
        List<(string name, string discription)> GetFieldFormats(string datasetDocumentId);

        /// <summary>
        /// Returns a bool, and the nullable time comes back through the out parameter.
        /// </summary>
        bool GetIndexedDataCreatedDateTime(string datasetDocumentId, string tenantId, out DateTime? createdDateTime);

        ColumnOrientedTable GetIndexedData(string datasetDocumentId, string tenantId);

        bool IsMultiTenantDataset(string datasetDocumentId);

        IUserContextFilterFactory GetUserContextFilterFactory(string datasetDocumentId);

        List<string> ValidateExecutePermission(string datasetDocumentId);
    }
}

/*
 * Builds the cache key for analysis results that belong to a dashboard. It combines the
 * dashboard's id and timestamp and the model document id with a hash of the query model (pivot and
 * table Ids left out), a hash of the extension settings, and the JSON-serialized user and
 * organization context values. The hashing steps match the ModelC key, so the same query model
 * gives the same QueryHash in both. The added dashboard fields keep the results of different
 * dashboards, or of an edited dashboard, apart.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.AnalysisService.Facade;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.ModelX;

/// <summary>
/// Every property takes part in the key, so two keys match only when all of them match.
/// </summary>
internal readonly struct ModelXAnalysisResultCacheKey
{
    public string DashboardId { get; }
    public long DashboardLastModified { get; }
    public string ModelDocumentId { get; }
    public string QueryHash { get; }
    public string ExtensionHash { get; }
    public string UserContextValues { get; }
    public string OrganizationContextValues { get; }

    public ModelXAnalysisResultCacheKey(string dashboardId, long dashboardLastModified,
        string modelDocumentId,
        AggregationModel queryModel,
        IReadOnlyDictionary<string, object> extensionInfo,
        string[]? userContextValues,
        string[]? organizationContextValue)
    {
        DashboardId = dashboardId;
        DashboardLastModified = dashboardLastModified;
        ModelDocumentId = modelDocumentId;
        QueryHash = ComputeQueryModelHash(queryModel);
        ExtensionHash = ComputeExtensionHash(extensionInfo);
        // Null and empty context arrays both become "[]".
        UserContextValues = JsonConvert.SerializeObject(userContextValues ?? new string[0]);
        OrganizationContextValues = JsonConvert.SerializeObject(organizationContextValue ?? new string[0]);
    }

    /// <summary>
    /// Compute hash for extension information
    /// </summary>
    private static string ComputeExtensionHash(IReadOnlyDictionary<string, object> extensionInfo)
    {
        // The parameter is not marked nullable, but a null still yields an empty hash instead of
        // throwing.
        if (extensionInfo == null)
        {
            return "";
        }
        using var md5 = MD5.Create();
        //Convert extensionInfo to json string
        var jsonString = JsonConvert.SerializeObject(extensionInfo);
        var infoBytes = Encoding.UTF8.GetBytes(jsonString);

        // The digest bytes are encoded as Base64 so that distinct digests give distinct strings.
        return Convert.ToBase64String(md5.ComputeHash(infoBytes));
    }

    /// <summary>
    /// Compute hash for queryModel
    /// </summary>
    private static string ComputeQueryModelHash(AggregationModel queryModel)
    {
        // Same steps as the ModelC key: Ids are collected (pivots first, then tables) and set to
        // null, the model is hashed, and the Ids are restored by one index in the same order. The
        // passed model stays changed until the method returns.
        var modelIdList = new List<string>();
        if (queryModel.Pivots != null)
        {
            foreach (var pivot in queryModel.Pivots)
            {
                modelIdList.Add(pivot.Id);
                pivot.Id = null!;
            }
        }

        // Clean "Id" of Tables
        if (queryModel.Tables != null)
        {
            foreach (var table in queryModel.Tables)
            {
                modelIdList.Add(table.Id);
                table.Id = null!;
            }
        }

        string modelMD5;
        using (var md5 = MD5.Create())
        {
            var jsonString = JsonConvert.SerializeObject(queryModel);
            var modelBytes = Encoding.UTF8.GetBytes(jsonString);

            modelMD5 = Convert.ToBase64String(md5.ComputeHash(modelBytes));
        }

        // Restore "Id" of Pivots and Tables
        var index = 0;
        if (queryModel.Pivots != null)
        {
            foreach (var pivot in queryModel.Pivots)
            {
                pivot.Id = modelIdList[index++];

            }
        }

        if (queryModel.Tables != null)
        {
            foreach (var table in queryModel.Tables)
            {
                table.Id = modelIdList[index++];
            }
        }
        return modelMD5;
    }
}

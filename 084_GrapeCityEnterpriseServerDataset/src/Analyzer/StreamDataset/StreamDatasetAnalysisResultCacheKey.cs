/*
 * Holds the parts of a streaming-dataset cache key: the dataset id, an MD5 hex hash of the
 * aggregation model's JSON, and an MD5 hex hash of the extension dictionary's JSON. Pivot and
 * table Ids are blanked before hashing, so models that differ only in those Ids give equal keys.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Grapecity.Enterprise.Server.Dataset.Analyzer.StreamDataset
{
    internal struct StreamDatasetAnalysisResultCacheKey
    {
        public string DatasetId { get; }

        public string QueryHash { get; }

        public string ExtensionHash { get; }

        public StreamDatasetAnalysisResultCacheKey(string datasetId, AggregationModel queryModel, IReadOnlyDictionary<string, object> extensionInfo)
        {
            DatasetId = datasetId;
            QueryHash = ComputeQueryModelHash(queryModel);
            ExtensionHash = ComputeExtensionHash(extensionInfo);
        }

        /// <summary>
        /// A null dictionary yields an empty string, which differs from the hash of an empty
        /// dictionary serialized as "{}".
        /// </summary>
        private static string ComputeExtensionHash(IReadOnlyDictionary<string, object> extensionInfo)
        {
            if (extensionInfo == null)
            {
                return string.Empty;
            }
            return ComputeHash(JsonConvert.SerializeObject(extensionInfo));
        }

        private static string ComputeHash(string content)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(content));
                // The 16-byte digest becomes 32 uppercase hex characters.
                return Convert.ToHexString(hash);
            }
        }

        /// <summary>
        /// Temporarily mutates the caller's model. Each pivot and table Id is saved and set to
        /// null, the model is hashed, and the Ids are written back. A null model throws at the
        /// first property access. If serialization throws, the Ids are left null.
        /// </summary>
        private static string ComputeQueryModelHash(AggregationModel queryModel)
        {
            // `Id` attributes of query models should be ignored here,
            // so they are stored, and restored finally.
            var modelIds = new List<string>();
            if (queryModel.Pivots != null)
            {
                foreach(var pmodel in queryModel.Pivots)
                {
                    modelIds.Add(pmodel.Id);
                    pmodel.Id = null;
                }
            }
            if (queryModel.Tables != null)
            {
                foreach(var model in queryModel.Tables)
                {
                    modelIds.Add(model.Id);
                    model.Id = null;
                }
            }
            var queryModelHash = ComputeHash(JsonConvert.SerializeObject(queryModel));
            // restore queryModel
            var mid = 0;
            if (queryModel.Pivots != null)
            {
                foreach (var pmodel in queryModel.Pivots)
                {
                    pmodel.Id = modelIds[mid++];
                }
            }
            if (queryModel.Tables != null)
            {
                foreach (var model in queryModel.Tables)
                {
                    model.Id = modelIds[mid++];
                }
            }
            return queryModelHash;
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Document = Grapecity.Enterprise.Server.Storage.Document;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    /// <summary>
    /// The data sources each dataset reads, by the current title of their documents.
    /// </summary>
    internal static class DatasetPushService
    {
        internal class DatasetReference
        {
            public string DatasetId { get; set; }
            public string DatasourceName { get; set; }
        }

        public static Dictionary<string, List<DatasetReference>> CollectReferenceDataSource(IStorageSession session, IEnumerable<string> datasetIds)
        {
            var map = new Dictionary<string, List<DatasetReference>>();
            foreach (var datasetId in datasetIds.Distinct())
            {
                var dataSources = session.GetAttachmentContent<Document, DataSetDocument>(datasetId)?.Query?.DataSources;
                if (dataSources == null)
                {
                    continue;
                }
                map[datasetId] = dataSources
                    .Select(ds => new DatasetReference { DatasetId = datasetId, DatasourceName = session.Fetch<Document>(ds.Id)?.Value.Title ?? ds.Name })
                    .ToList();
            }
            return map;
        }
    }
}

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    /// <summary>
    /// Reads the rows kept for a streaming dataset by the in-memory database service. Column types
    /// come from the stored model, as for push datasets.
    /// </summary>
    internal class StreamingDatasetDataProvider : DatasetDataProviderBase
    {
        private readonly IStreamingDatasetService _streamingDatasetService;
        private readonly IDatabaseOperationService _databaseOperationService;

        public StreamingDatasetDataProvider(IStreamingDatasetService streamingDatasetService, IDatabaseOperationService databaseOperationService)
        {
            _streamingDatasetService = streamingDatasetService;
            _databaseOperationService = databaseOperationService;
        }

        public override string DataProviderName => "StreamingDataset";

        protected override QueryType[] SupportedQueryTypes => new[] { QueryType.Tabular };

        public override async Task<QueryResultModel> GenerateAsync(GenerateInfo info, CancellationToken cancellationToken)
        {
            var streamingDatasetModel = await info.Session.GetAttachmentContentAsync<Document, StreamingDatasetModel>(info.DocumentId);
            if (streamingDatasetModel is null)
            {
                ThrowDocumentNotFound(info.DocumentTitle);
            }

            // A null or non-positive RowLimit reads every row.
            var rowCount = info.RowLimit is > 0 ? info.RowLimit.Value : -1;
            var (data, _) = await _streamingDatasetService.GetAllStreamingDatasetDataAsync(info.DocumentId, streamingDatasetModel, _databaseOperationService, rowCount);
            return new QueryResultModel
            {
                Columns = streamingDatasetModel.Columns.Select(c => new ColumnInfo { ColumnName = c.Name, DataType = GetTypeByTypeName(c.Type) }).ToArray(),
                Rows = new RowCollectionEnumerable(data, null)
            };
        }

        public override bool Match(Document doc)
        {
            if (base.Match(doc))
            {
                return doc.FileExt.TrimStart('.') == DatasetConstants.StreamingDatasetFileExtension;
            }
            return false;
        }

        private static Type GetTypeByTypeName(string typeName)
        {
            switch (typeName)
            {
                case "Number":
                case "Double":
                    return typeof(double);
                case "Boolean":
                    return typeof(bool);
                case "Date":
                case "DateTime":
                    return typeof(DateTime);
                default:
                    return typeof(string);
            }
        }
    }
}

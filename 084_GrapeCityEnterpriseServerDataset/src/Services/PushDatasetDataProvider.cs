/*
 * Serves tabular results for push dataset documents, whose rows are read through
 * IPushDatasetDatabaseAdapter rather than by running a datasource query. GenerateAsync reads the
 * push dataset model from the document attachment, asks the adapter for the data, and builds
 * column metadata from the model by mapping stored type names to CLR types. A positive row limit
 * is applied afterwards with Take.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Dataset;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using System.Linq;


namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal class PushDatasetDataProvider : DatasetDataProviderBase
    {
        private readonly IPushDatasetDatabaseAdapter _pushDatasetDatabaseAdapter;

        public PushDatasetDataProvider(IPushDatasetDatabaseAdapter pushDatasetDatabaseAdapter)
        {
            _pushDatasetDatabaseAdapter = pushDatasetDatabaseAdapter;
        }

        public override string DataProviderName => "PushDataset";
        protected override QueryType[] SupportedQueryTypes => new[] { QueryType.Tabular };

        public override async Task<QueryResultModel> GenerateAsync(GenerateInfo info,
            CancellationToken cancellationToken)
        {
            var pushDatasetModel =
                await info.Session.GetAttachmentContentAsync<Document, PushDatasetModel>(info.DocumentId);
            if (pushDatasetModel is null)
            {
                ThrowDocumentNotFound(info.DocumentTitle);
            }


            // The adapter is always called with -1 as its limit, and any row limit is applied
            // afterwards below.
            var (data, columns) = await _pushDatasetDatabaseAdapter.QueryDataAsync(info.DocumentId, pushDatasetModel, -1);

            // Only a positive RowLimit truncates the rows; null, zero or negative returns every
            // row, so a RowLimit of 0 does not mean an empty result.
            if (info.RowLimit is >0)
            {
                var qrm = new QueryResultModel
                {
                    Columns = pushDatasetModel.Columns.Select(p => new ColumnInfo { ColumnName = p.Name, DataType = GetTypeByTypeName(p.Type) }).ToArray(),
                }; 
                // No cleanup action is passed, and Take yields rows lazily, so at most RowLimit
                // rows are pulled from the wrapper.
                qrm.Rows = new RowCollectionEnumerable(data, null).Take(info.RowLimit.Value);
                return qrm;
            }
            return new QueryResultModel
            {
                Columns = pushDatasetModel.Columns.Select(p=> new ColumnInfo { ColumnName = p.Name, DataType = GetTypeByTypeName(p.Type) }).ToArray(),
                Rows = new RowCollectionEnumerable(data, null),
            };
        }

        /// <summary>
        /// Requires the base match and the push dataset extension, with any leading dot trimmed
        /// before comparing.
        /// </summary>
        public override  bool Match(Document doc)
        {
            if (base.Match(doc))
            {
                return doc.FileExt.TrimStart('.') == DatasetConstants.PushDatasetFileExtension;
            }

            return false;
        }

        /// <summary>
        /// Maps stored column type names case-sensitively; any unknown name, including null, falls
        /// back to string, so "Integer" would also be reported as string.
        /// </summary>
        private static Type GetTypeByTypeName(string typeName)
        {
            switch (typeName)
            {
                case "Text":
                {
                    return typeof(string);
                }
                case "Number"://兼容老版本。
                case "Double":
                {
                    return  typeof(Double);
                }
                case "Boolean":
                {
                    return  typeof(bool);
                }
                case "Date":
                case "DateTime":
                {
                    return  typeof(DateTime);
                }
                default:
                {
                    return  typeof(string);
                }
            }
        }
    }
}

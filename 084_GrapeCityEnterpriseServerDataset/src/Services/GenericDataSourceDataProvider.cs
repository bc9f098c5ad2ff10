using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Dataset.Model;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;
using QueryType = Grapecity.Enterprise.Server.Dataset.Model.QueryType;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    /// <summary>
    /// Runs a SQL query against the database of a data-source document, with the user's claims
    /// filling the connection string's context tokens. Each request parameter is passed to the
    /// command by name; a parameter with several values passes them all.
    /// </summary>
    internal class GenericDataSourceDataProvider : IResultSetDataProvider
    {
        public string DataProviderName => "DataSource";

        public DataProvider DataProvider => DataProvider.DataSource;

        public bool Match(Document doc) => doc.DocumentType == DataSourceConstants.DocumentType;

        public bool SupportQuery(QueryType queryType) => queryType == QueryType.SQL;

        public async Task<QueryResultModel> GenerateAsync(GenerateInfo info, CancellationToken cancellationToken)
        {
            var dataSourceDoc = await info.Session.GetAttachmentContentAsync<Document, DataSourceDocument>(info.DocumentId);
            if (dataSourceDoc is null)
            {
                throw new DatasetDataProviderBase.DatasetDataProviderException("Can't read specified data source document " + info.DocumentTitle);
            }
            cancellationToken.ThrowIfCancellationRequested();

            var providerFactory = info.Session.Services.GetRequiredService<IProviderManagerFactory>();
            var dataExtractionConfig = info.Session.Services.GetRequiredService<DataExtractionConfig>();
            var providerManager = new DataProviderManager(providerFactory, dataExtractionConfig, new UserContextProvider(info.UserClaims));
            var datasetManager = new DatasetManager(providerManager);

            var parameters = (info.Parameters ?? new Dictionary<string, string[]>())
                .Select(p => (p.Key, p.Value != null && p.Value.Length == 1 ? (object)p.Value[0] : p.Value, (Type)null, (string)null))
                .ToList();
            // 0 reads every row.
            var rowLimit = info.RowLimit is > 0 ? info.RowLimit.Value : 0;
            var (result, cleanUp) = datasetManager.PreviewDataBySql(dataSourceDoc.Provider, dataSourceDoc.ConnectionString, null, info.Query,
                GrapeCity.Enterprise.Data.Abstraction.QueryType.Text, rowLimit, parameters, null, null);
            return new QueryResultModel
            {
                Columns = result.GetColumns().Select(c => new ColumnInfo { ColumnName = c.Item1, DataType = c.Item2 }).ToArray(),
                Rows = new RowCollectionEnumerable(result.GetRows(), cleanUp)
            };
        }
    }
}

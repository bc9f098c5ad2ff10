/*
 * A source of result-set data. It exposes a name and a DataProvider kind, tests whether it matches
 * a storage document, tells which query languages it supports, and runs a query into a
 * QueryResultModel.
 */
using System.Threading.Tasks;
using System.Threading;
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Storage;
using IServiceProvider = System.IServiceProvider;
using CorrelationId;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal interface IResultSetDataProvider
    {
        string DataProviderName { get; }

        DataProvider DataProvider { get; }

        /// <summary>
        /// Match and DataProvider cover the same two inputs that
        /// IResultSetDataProviderFactory.GetDataProvider takes.
        /// </summary>
        bool Match(Document doc);

        /// <summary>
        /// Callers can check a QueryType here before calling GenerateAsync.
        /// </summary>
        bool SupportQuery(QueryType queryType);

        Task<QueryResultModel> GenerateAsync(
            GenerateInfo info, 
            CancellationToken cancellationToken);
    }
}

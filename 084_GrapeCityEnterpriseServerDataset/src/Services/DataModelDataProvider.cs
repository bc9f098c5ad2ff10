/*
 * Answers WAX queries on data model documents by passing the current request's Authorization
 * header and the request details to IDataModelQuery. It then reshapes the returned column tuples
 * into ColumnInfo and passes the rows through. The provider depends on being called within an HTTP
 * request, because the token is read from the live request headers.
 */
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Query.Interface;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace Grapecity.Enterprise.Server.Dataset.Services
{
    /// <summary>
    /// Data model result set provider, used by <see cref="DatasetService"/>
    /// </summary>
    internal class DataModelDataProvider : IResultSetDataProvider
    {
        public string DataProviderName { get; } = "DataModel";

        private readonly IHttpContextAccessor _httpContextAccessor;

        private readonly ILoggerFactory _loggerFactory;

        /// <summary>
        /// The constructor of <see cref="DataModelDataProvider"/>
        /// </summary>
        /// <param name="httpContextAccessor">The services will use for acquiring http-request-context</param>
        /// <param name="loggerFactory">The factory use to create a logger instance</param>
        public DataModelDataProvider(IHttpContextAccessor httpContextAccessor,
            ILoggerFactory loggerFactory)
        {
            _httpContextAccessor = httpContextAccessor;
            _loggerFactory = loggerFactory;
        }

        public DataProvider DataProvider => DataProvider.DataModel;

        public async Task<QueryResultModel> GenerateAsync(GenerateInfo info, CancellationToken cancellationToken)
        {
            // HttpContext must be present, so this only works inside a request; a missing or empty
            // header throws before any query is made.
            _httpContextAccessor.HttpContext.Request.Headers.TryGetValue("Authorization", out StringValues authToken);
            if (string.IsNullOrEmpty(authToken))
            {
                throw new DataModelDataProviderException("Unable to obtain authorization token from the currently requested user");
            }

            // The query service is resolved from the session's services on every call instead of
            // being injected.
            var dataModelQuery = info.Session.Services.GetRequiredService<IDataModelQuery>();
            // The header value is passed as it stands, and MissParameterHandle.Error becomes a
            // true flag, so any other handling mode passes false.
            var queryResult = await dataModelQuery.DAXQueryAsync(
                authToken,
                info.DocumentId,
                info.Query,
                info.RowLimit,
                info.Parameters,
                info.MissParameterHandle == MissParameterHandle.Error,
                info.UserClaims,
                cancellationToken);

            // Each column tuple maps Item1 to the name and Item2 to the type; the rows are handed
            // on without being read or buffered here.
            return new QueryResultModel
            {
                Columns = queryResult.Columns.Select(c => new ColumnInfo
                {
                    ColumnName = c.Item1,
                    DataType = c.Item2
                }).ToArray(),

                Rows = queryResult.Rows
            };
        }

        /// <summary>
        /// Both conditions must hold: the document type "smdsc" and the extension "modelx", with
        /// any leading dot removed.
        /// </summary>
        public bool Match(Document doc)
            => doc.DocumentType == "smdsc" && doc.FileExt.TrimStart('.') == "modelx";

        /// <summary>
        /// Only WAX is accepted, so a None query type is never routed to this provider.
        /// </summary>
        public bool SupportQuery(QueryType queryType)
            => queryType == QueryType.WAX;

        /// <summary>
        /// Defines the <see cref="DataModelDataProvider"/>'s exceptions
        /// </summary>
        protected class DataModelDataProviderException : Exception
        {
            public DataModelDataProviderException(string message, Exception innerException = null) : base(message, innerException)
            {
            }
        }
    }
}

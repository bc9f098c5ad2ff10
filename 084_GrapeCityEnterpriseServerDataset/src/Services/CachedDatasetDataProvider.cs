/*
 * Serves the rows of a cached dataset from the analysis database named in its cache search entry.
 * GenerateAsync loads the dataset document and its cached Dataset record, then works out which
 * tenant applies and finds the search entry for that dataset and tenant. A WAX query goes to the
 * COT analyzer. Any other query becomes a plain select over the cached table, with an optional
 * contextual-filter where clause and row limit. Both paths return an open connection and reader;
 * the reader is loaded into a SourceTable, and closing the connection is either handed to the row
 * enumerable or done at once if building the result fails.
 */
using Belrovan.CotManager.Facade;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.CotManager.Abstractions;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager;
using GrapeCity.Enterprise.Data.DataSource.MonetDB;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Implmentations;
using Grapecity.Enterprise.Server.Dataset;
using Grapecity.Enterprise.Server.Dataset.Analyzer.COT;
using Grapecity.Enterprise.Server.Dataset.Analyzer.Shared;
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Dataset.COT;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using QueryType = Grapecity.Enterprise.Server.Dataset.Model.QueryType;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    /// <summary>
    /// Dataset provider for cached documents; it talks to the analysis database through the cluster
    /// adapter and the provider registered under the key "MonetDB".
    /// </summary>
    internal class CachedDatasetDataProvider : DatasetDataProviderBase
    {
        private readonly ILoggerFactory _loggerFactory;
        private readonly IMonetDbClusterAdapter _monetDbClusterAdapter;
        private readonly IProviderManagerFactory _providerMgrFactory;

        public CachedDatasetDataProvider(
             IMonetDbClusterAdapter monetDbClusterAdapter,
             ILoggerFactory loggerFactory, 
             IProviderManagerFactory providerManagerFactory
             )
        {
            _loggerFactory = loggerFactory;
            _monetDbClusterAdapter = monetDbClusterAdapter;
            _providerMgrFactory = providerManagerFactory;
        }

        public override string DataProviderName => "CachedDataset";

        /// <summary>
        /// None selects the plain select path in GenerateAsync and WAX selects the analyzer path;
        /// SupportQuery in the base class answers from this array.
        /// </summary>
        protected override QueryType[] SupportedQueryTypes => new[]
        {
            QueryType.None,
            QueryType.WAX
        };


        /// <summary>
        /// Each check runs in order and throws before any connection opens, so a failure up to the
        /// SQL step leaves nothing to clean up.
        /// </summary>
        public override async Task<QueryResultModel> GenerateAsync(GenerateInfo info, CancellationToken cancellationToken)
        {
            var datasetDoc = await
                info
                .Session
                .GetAttachmentContentAsync<Document, DataSetDocument>(info.DocumentId);
 
            // ThrowDocumentNotFound always throws, so the code below only runs with a non-null
            // document.
            if (datasetDoc == null)
                ThrowDocumentNotFound(info.DocumentTitle);

            var datasetExtEnv = await info.Session.ReadCacheOrFetchAsync<Dataset>("DocId", info.DocumentId);
            if (datasetExtEnv == null)
                ThrowDocumentNotFound(info.DocumentTitle);

            // The tenant comes from the first "tenant$id" claim; a user without it gets null here.
            var currentTenantId = info.UserClaims
                .FirstOrDefault(c => c.Type == "tenant$id")
                ?.Value;
            if (datasetExtEnv.Value.IsMultiTenant && string.IsNullOrEmpty(currentTenantId))
            {
                throw new DatasetDataProviderException("Current user must belong to a dedicated organization to access COT data of a multi-tenant dataset.");
            }
            // Single-tenant datasets look up their entry with a null tenant, so all users share
            // one entry; multi-tenant datasets get one entry per tenant.
            var patchedTenantId = datasetExtEnv.Value.IsMultiTenant
                ? currentTenantId
                : null;

            var searchEntryEnv = await info.Session.ReadCacheOrFetchAsync<CotSearchEntry>("DatasetIdAndTenantId", info.DocumentId, patchedTenantId);
            if (searchEntryEnv == null)
                throw new DatasetDataProviderException("COT entry not found. DatasetId = " + info.DocumentId + ".");

            // Code 10002 marks an entry that exists but has no readable cache yet, which callers
            // can tell apart from other failures.
            if (!searchEntryEnv.Value.CanRead || searchEntryEnv.Value.CotKey == null)
                throw new DatasetDataProviderException(10002, "Unable to read valid cached data because data is being cached or cached data was unsuccessful.");

            // The connection info is fetched on both paths, but only the plain select path below
            // uses it.
            var monetDbInfo = await _monetDbClusterAdapter.Get("cyravex", searchEntryEnv.Value.CotKey);
            if (!_providerMgrFactory.LoadedProviders.TryGetValue("MonetDB", out var monetDbProviderInfo) ||
                monetDbProviderInfo == null)
            {
                throw new DatasetDataProviderException("Data Source Provider MonetDB is not registered.");
            }
            if (info.QueryType == QueryType.WAX && string.IsNullOrEmpty(info.Query))
            {
                throw new DatasetDataProviderException("Unable to execute empty WAX text.");
            }

            // conn is declared outside both branches so that the cleanup action and the catch
            // block can close whichever connection was opened.
            IDbConnection conn = null;
            IDataReader originalReader;
            if (info.QueryType == QueryType.WAX && !string.IsNullOrEmpty(info.Query))
            {
                var result = await QueryCotUsingWax(info);
                conn = result.connection;
                originalReader = result.reader;
            }
            else
            {
                var providerInfo = monetDbProviderInfo.ProviderInfo;
                var sqlBuilder = new StringBuilder();
                var schemaName = $"cyravex.\"{searchEntryEnv.Value.CotKey}\"";
                // Each field name of the document is quoted by the provider's function, and a null
                // result becomes an empty string; the columns are then joined with ", ".
                var cols = string.Join(", ",
                    datasetDoc.Fields.Select(f =>
                        providerInfo.FuncQuoteTableName(null, f.Name, null) ?? ""));

                sqlBuilder.Append($"select {cols} from {schemaName}");
                // Returns null when the dataset has no contextual filters, and then no where is
                // appended.
                var whereClause = GetTableWhereClause(datasetDoc, datasetExtEnv.Value.HasContextualFilters, info.UserClaims);
                if (!string.IsNullOrEmpty(whereClause))
                {
                    sqlBuilder.Append($" where {whereClause}");
                }

                // A null RowLimit makes the lifted comparison false, so null, 0 and negative
                // values all mean no limit; for example, 500 appends " limit 500".
                if (info.RowLimit > 0)
                {
                    sqlBuilder.Append($" limit {info.RowLimit}");
                }

                // Cancellation is only checked here, just before the connection opens; once the
                // query runs, it is no longer observed.
                cancellationToken.ThrowIfCancellationRequested();
                var (c, r) = QueryCOTData(sqlBuilder.ToString(),
                monetDbInfo);
                conn = c;
                originalReader = r;
            }

            try
            {
                // Wraps the raw reader for the "MonetDB" source, and the column schema below is
                // read through this wrapper.
                var reader = new ReaderConverter(originalReader, "MonetDB");

                // Reads the result from the wrapped reader into a table named "ResultTable".
                var dataTable = SourceTable.InitiateFromReader(reader, "ResultTable", null);

                // The cleanup action closes the connection only if it is still open; a failure
                // while closing is wrapped in a DatasetDataProviderException.
                var cleanup = new ResourceCleanUp();
                cleanup.Add(
                    () =>
                    {
                        if (conn != null && conn.State != ConnectionState.Closed)
                        {
                            try
                            {
                                conn.Close();
                            }
                            catch (Exception e)
                            {
                                throw new DatasetDataProviderException(
                                    "Failed disposing data connection.", e);
                            }
                        }
                    });

                // Column names and types come from the reader's schema, one per field index from 0
                // to FieldCount - 1.
                var result = new QueryResultModel
                {
                    Columns = Enumerable.Range(0, reader.FieldCount).Select(i => new ColumnInfo
                    {
                        ColumnName = reader.GetName(i),
                        DataType = reader.GetFieldType(i)
                    }).ToArray(),
                    Rows = new RowCollectionEnumerable(dataTable.Rows, cleanup)
                };

                return result;
            }
            catch
            {
                // If reading or wrapping fails, the connection is closed here instead of through
                // the cleanup, and the original exception is rethrown with its stack intact.
                if (conn != null && conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }

                throw;
            }
        }

        /// <summary>
        /// Resolves the analyzer factory from the session's services, creates an analyzer for the
        /// caller's claims and returns its open connection and reader for the document and WAX
        /// text.
        /// </summary>
        private async Task<(IDbConnection connection, IDataReader reader)> QueryCotUsingWax(GenerateInfo info)
        {
            var cotAnalyzerFactory = info.Session.Services.GetRequiredService<ICOTAnalyzerFactory>();
            var cotAnalyzer = cotAnalyzerFactory.Create(info.UserClaims) as COTAnalyzer;
            return await cotAnalyzer.Analyze(info.DocumentId, info.Query);
        }

        /// <summary>
        /// Narrows the base match: the file extension, with any leading dot removed, must equal
        /// DatasetConstants.FileExtensionWithCOT, so ".x" and "x" are treated alike.
        /// </summary>
        public override bool Match(Document doc)
            => base.Match(doc)
            && doc.FileExt.TrimStart('.') == DatasetConstants.FileExtensionWithCOT;

        /// <summary>
        /// Opens a new connection and runs the SQL; on success the caller owns both the connection
        /// and the reader.
        /// </summary>
        private static (DbConnection Connection, DbDataReader Reader) QueryCOTData(string sql,
            AnalysisDbInfo dbInfo)
        {
            var result = new GcMonetDBConnection(dbInfo.ConnectionString);

            try
            {
                result.Open();
            }
            catch (Exception ex)
            {
                // An open failure is wrapped, and the inner message is also copied into Data under
                // "InnerExceptionMessage".
                var resource = new DatasetDataProviderException(
                    "Failed to open connection against analysis database.", ex);
                resource.Data.Add("InnerExceptionMessage", ex.Message);
                throw resource;
            }
            
            try
            {
                var command = result.CreateCommand();
                command.CommandText = sql;
                var resultReader = command.ExecuteReader();
                return (result, resultReader);
            }
            catch (Exception e)
            {
                // If the command fails, the connection that was just opened is closed before the
                // wrapped exception is thrown, so it does not stay open.
                if (result.State != ConnectionState.Closed)
                {
                    result.Close();
                }

                var newException = new DatasetDataProviderException(
                    "Failed to execute command against analysis database.", e);
                newException.Data.Add("InnerExceptionMessage", e.Message);
                throw newException;
            }
        }

        /// <summary>
        /// A non-null hasContextualFilters is trusted as given; only null makes the detector scan
        /// the document, and with no filters the method returns null.
        /// </summary>
        private string GetTableWhereClause(DataSetDocument datasetDocument, bool? hasContextualFilters,
            IEnumerable<Claim> claims)
        {
            var filterExist = hasContextualFilters ?? new ContextualFilterDetector().HasContextualFilters(datasetDocument);

            if (filterExist)
            {
                try
                {
                    // The translator builds the SQL for the filters from a principal made of the
                    // caller's claims.
                    var generator = new ContextualFilterSQLTranslator(
                        datasetDocument,
                        _loggerFactory,
                        new ClaimsPrincipal(new ClaimsIdentity(claims)));
                    return generator.BuildFilterSQL();
                }
                catch (CotSQLGeneratorException e) when (e.ErrorCode == 30012)
                {
                    var newException = new DatasetDataProviderException(
                        "Specified property not found on current user-context in this dataset model.");
                    newException.Data.Add("Property", e.Data["Property"]);
                    throw newException;
                }
                catch (CotSQLGeneratorException e) when (e.ErrorCode == 30013)
                {
                    var newException = new DatasetDataProviderException(
                        "Specified property not found on current organization-context in this dataset model.");
                    newException.Data.Add("Property", e.Data["Property"]);
                    throw newException;
                }
                catch (CotSQLGeneratorException e) when (e.ErrorCode == 30014)
                {
                    var newException = new DatasetDataProviderException(
                        "The context value of context parameter {parameterName} can not be converted to data type {datatype}.");
                    newException.Data.Add("Parameter", e.Data["Parameter"]);
                    newException.Data.Add("DataType", e.Data["DataType"]);
                    throw newException;
                }
                catch (CotSQLGeneratorException e)
                    when (e.ErrorCode == 30015)
                {
                    // Code 30015 becomes a ContextParameterValueEmptyException, which keeps the
                    // generator exception as its inner exception.
                    var newException = new ContextParameterValueEmptyException("The context parameter value is null or empty.", e);
                    newException.Data.Add("Parameter", e.Data["Parameter"]);
                    newException.Data.Add("DataType", e.Data["DataType"]);
                    throw newException;
                }

            }

            return null;
        }
    }
}

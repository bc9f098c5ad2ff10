/*
 * Loads analysis model documents from storage, lists the model documents found in a storage
 * session opened for the current user, and runs queries against a model's embedded data source.
 * The raw-table and pivot Query overloads wrap their single model in an AggregationModel and
 * delegate to the aggregation overload. That overload reads and deserializes the document, builds
 * security and global filters, generates SQL with parameters, and runs each statement on one
 * shared connection, passing each reader to the caller's callback. Failures are turned into
 * DirectQueryServiceException with an error code.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Data.Common;
using Newtonsoft.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter;
using GrapeCity.Enterprise.Analysis.Modeling.Serialization;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.AnalysisModel.ProviderInfo;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using IFilter = GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions.IFilter;

namespace GrapeCity.Enterprise.Server.AnalysisModel.ExposedService
{
    internal sealed class DirectQueryServiceImpl : IDirectQueryService
    {
        /// <summary>
        /// Configuration key for the data point cap that is handed to
        /// JsonQueryModelBuilder.MaxDataPoint on every aggregation query.
        /// </summary>
        private const string MAX_DATA_POINTS_CONFIG_PATH = "dashboards:dashboardsConfiguration:maxAggregatedDataPoints";
        private const int DEFAULT_MAX_DATA_POINTS = 10000;
        private readonly IExecuteSession _executeSession;
        private readonly IDataSourceBridge _datasourceBridge;
        private readonly IContextValueProvider _contextValueProvider;
        private readonly ILoggerFactory _loggerFactory;
        private readonly ILogger _logger;

        /// <summary>
        /// Replaced on each aggregation query, and its Parameters are read right after Build in
        /// that same call, so the built filters and their parameters come from one builder.
        /// </summary>
        private SecurityFilterBuilder _filterBuilder;
        /// <summary>
        /// Stays 10000 unless configuration supplies a positive integer.
        /// </summary>
        private readonly int _maxDataPoints = DEFAULT_MAX_DATA_POINTS;

        public DirectQueryServiceImpl(IExecuteSession executeSession,
            IDataSourceBridge datasourceBridge,
            IContextValueProvider contextValuePorovider,
            IConfiguration configuration,
            ILoggerFactory loggerFactory)
        {
            this._executeSession = executeSession;
            this._datasourceBridge = datasourceBridge;
            this._contextValueProvider = contextValuePorovider;
            this._loggerFactory = loggerFactory;
            // Falls back to NullLogger when no factory is given, but _loggerFactory is still
            // stored as passed and handed on to the model context and builders.
            _logger = loggerFactory?.CreateLogger(GetType()) ?? NullLogger.Instance;
            var conf = configuration[MAX_DATA_POINTS_CONFIG_PATH];
            // A missing value, "abc", "0" or "-5" keeps 10000, while "5000" sets the cap to 5000.
            if (!string.IsNullOrEmpty(conf) && int.TryParse(conf, out var tempValue) && tempValue > 0)
            {
                _maxDataPoints = tempValue;
            }
        }

        /// <summary>
        /// Reads the document attachment as UTF-8 JSON, deserializes it to
        /// AnalysisDataModelDocument and returns the parsed model, or null when FromJObject yields
        /// null. Not-found, permission and JSON errors become DirectQueryServiceException with
        /// matching codes, and only the JSON case keeps the original as inner exception. Any other
        /// exception propagates unchanged.
        /// </summary>
        public IModel GetModelContent(string dataModelDocumentId)
        {
            try
            {
                using var stream = _executeSession.GetAttachmentContent<Grapecity.Enterprise.Server.Storage.Document>(dataModelDocumentId);
                using var sr = new StreamReader(stream, Encoding.UTF8);
                var json = sr.ReadToEnd();
                var document = JsonConvert.DeserializeObject<AnalysisDataModelDocument>(json);
                return DataAnalysisModelSerializer.FromJObject(document.DataAnalysisModel)?.Model;
            }
            catch (EntityNotFoundException ex)
            {
                throw new DirectQueryServiceException("Model not found.")
                {
                    ErrorCode = ErrorCode.ModelNotFound 
                };
            }
            catch(NoEntityPermissionException ex)
            {
                throw new DirectQueryServiceException("Access denied.")
                {
                    ErrorCode = ErrorCode.NoModelPermission
                };
            }
            catch (JsonException ex)
            {
                throw new DirectQueryServiceException("Failed to read model data from document.", ex) 
                { 
                    ErrorCode = ErrorCode.DocumentDeserializationFailure 
                };
            }
        }

        /// <summary>
        /// Accepts the extension with or without a leading dot. ToList runs the deferred query
        /// while the scoped session is still open, because the using declaration disposes the
        /// session when the method returns.
        /// </summary>
        public IEnumerable<IModelMeta> ListModels()
        {
            var factory = _executeSession.Services.GetRequiredService<IStorageSessionFactory>();
            using var scopeSession = factory.OpenSession(_executeSession.CurrentUser);
            const string modelFileExt = "modelx";
            var docs = scopeSession.Query<Grapecity.Enterprise.Server.Storage.Document>()
                .Where(d => d.Value.DocumentType == DocumentType.Model)
                .Where(d => d.Value.FileExt == modelFileExt || d.Value.FileExt == $".{modelFileExt}");
            return docs.Select(
                env => new DirectQueryBizModel.ModelMeta
                {
                    DocumentId = env.Id,
                    DocumentTitle = env.Value.Title,
                    LastUpdated = env.Modified
                })
                .ToList();
        }

        /// <summary>
        /// Wraps the raw model as the only table with no pivots, and adapts the callback so it
        /// ignores the model id that the aggregation overload supplies.
        /// </summary>
        public void Query(string dataModelDocumentId, RawModel rawQueryModel, FilterTree globalFilter, Action<IDataReader> consumeAction, ExtensionInfo extensionInfo = null)
        {
            var queryModel = new AggregationModel
            {
                Pivots = Array.Empty<PivotModel>(),
                Tables = new[] { rawQueryModel },
                Filters = globalFilter
            };
            Action<string, IDataReader> consumeReader = (modelId, reader) => consumeAction(reader);

            // extensionInfo is forwarded to the aggregation overload.
            Query(dataModelDocumentId, queryModel, consumeReader, extensionInfo);
        }

        /// <summary>
        /// Same wrapping as the raw-table overload, but the pivot is the only entry and the table
        /// list is empty.
        /// </summary>
        public void Query(string dataModelDocumentId, PivotModel pivotQueryModel, FilterTree globalFilter, Action<IDataReader> consumeAction, ExtensionInfo extentionInfo = null)
        {
            var queryModel = new AggregationModel
            {
                Pivots = new[] { pivotQueryModel },
                Tables = Array.Empty<RawModel>(),
                Filters = globalFilter
            };
            Action<string, IDataReader> consumeReader = (modelId, reader) => consumeAction(reader);

            // extentionInfo is forwarded to the aggregation overload.
            Query(dataModelDocumentId, queryModel, consumeReader, extentionInfo);
        }

        /// <summary>
        /// Works in a fixed order: validate the document, deserialize the model, build security
        /// filters, parse the global filter, generate every SQL statement, then open one connection
        /// and execute the statements in sequence. Each result goes to consumeAction together with
        /// its model id.
        /// </summary>
        public void Query(string dataModelDocumentId, AggregationModel queryModel, Action<string, IDataReader> consumeAction, ExtensionInfo extentionInfo = null)
        {
            try
            {
                Storage.Facade.Envelope<Grapecity.Enterprise.Server.Storage.Document> docEnv = this._executeSession.Get<Grapecity.Enterprise.Server.Storage.Document>(dataModelDocumentId);
                // TrimStart accepts both "modelx" and ".modelx", matching the filter in
                // ListModels. The exception thrown here is rethrown as is by the first catch
                // below.
                if (docEnv.Value.DocumentType != DocumentType.Model
                    || docEnv.Value.FileExt.TrimStart('.') != "modelx")
                    throw new DirectQueryServiceException("Specified document is not a Model document.")
                    {
                        ErrorCode = Enterprise.Server.AnalysisModel.InternalServices.ErrorCode.NotModelDocument
                    };
                IDataAnalysisModel analysisModel;
                IEmbeddedDataSource sourceDataSource;
                IPathFinder pathFinder;
                AnalysisModelContext analysisModelContext;
                IReadOnlyDictionary<string, IFilter> securityFilters;

                JsonQueryModelBuilder modelBuilder;
                ExpressionItem globalFilterExpression;
                IParameterCollection globalFilterParameterCollection;
                // Typed alias of Tuple.Create. In each tuple, Item1 is the model id, Item2 the
                // SQL, Item3 the reader wrapper and Item4 the query parameters.
                Func<string, string, Func<IDataReader, IDataReader>, IEnumerable<IQueryParameter>, Tuple<string, string, Func<IDataReader, IDataReader>, IEnumerable<IQueryParameter>>> createTuple = Tuple.Create;
                // The whole attachment is read into memory and the stream is closed before any
                // database work starts.
                using (var stream = _executeSession.GetAttachmentContent<Grapecity.Enterprise.Server.Storage.Document>(docEnv))
                using (var sr = new StreamReader(stream, Encoding.UTF8))
                {
                    var json = sr.ReadToEnd();
                    try
                    {
                        _logger.LogDebug("JSON length is: {0}", json.Length);
                        // A JSON failure here becomes DocumentDeserializationFailure and passes
                        // through the DirectQueryServiceException catch unchanged.
                        var document = JsonConvert.DeserializeObject<AnalysisDataModelDocument>(json);
                        analysisModel = DataAnalysisModelSerializer.FromJObject(document.DataAnalysisModel);
                    }
                    catch (JsonException ex)
                    {
                        throw new DirectQueryServiceException("Failed to read model data from document.", ex) 
                        { 
                            ErrorCode = ErrorCode.DocumentDeserializationFailure
                        };
                    }
                }

                // When the data source is not an IEmbeddedDataSource this is null, and the
                // dereference when creating the connection lands in the generic catch as
                // AnalysisServiceExecutionFailure.
                sourceDataSource = analysisModel.DataSource as IEmbeddedDataSource;
                pathFinder = ModelHelper.CreatePathFinder(analysisModel.Model);

                analysisModelContext = new AnalysisModelContext(analysisModel, pathFinder, _loggerFactory);
                _filterBuilder = new SecurityFilterBuilder(analysisModelContext);

                // Security filters are built from the model's own definitions, resolved with
                // values from the context value provider.
                securityFilters = _filterBuilder.Build(analysisModel.Model.SecurityFilters, _contextValueProvider);


                var executeEngine = new QueryModelActuator(analysisModelContext, _loggerFactory);
                modelBuilder = new JsonQueryModelBuilder(analysisModelContext, _loggerFactory) { MaxDataPoint = this._maxDataPoints };
                (globalFilterExpression, globalFilterParameterCollection) = modelBuilder.ParseGolbalFilter(queryModel.Filters);
                executeEngine.SetGlobalFilter(globalFilterExpression, globalFilterParameterCollection);
                executeEngine.SetSecurityFilter(securityFilters, _filterBuilder.Parameters);
                // ToList generates all statements before the connection opens, so a query
                // generation error stops the call before any SQL runs.
                var connectionParams = modelBuilder.Build(queryModel, extentionInfo)
                                    .Select(x => {
                                        var buildRes = executeEngine.BuildQueryModel(x.Table);
                                        return createTuple(x.ModelId, buildRes.Query, x.Handler, buildRes.Parameters);
                                    }).ToList();
                // Supplies the naming syntax that SetParameters uses for parameter names.
                var syntaxProvider = SyntaxProviderFactory.GetSyntaxProvider(analysisModelContext.Provider);
                // One connection serves every statement and is disposed when the method exits.
                using var conn = _datasourceBridge.CreateConnection(sourceDataSource.Provider, sourceDataSource.ConnectionString);
                conn.Open();
                foreach (var connectionParam in connectionParams)
                {
                    var sql = connectionParam.Item2;
                    var dbCommand = conn.CreateCommand();
                    dbCommand.CommandText = sql;
                    _logger.LogDebug("SQL is: {0}", dbCommand.CommandText);
                    SetParameters(dbCommand, connectionParam.Item4, syntaxProvider, sourceDataSource.Provider);
                    // The reader and its wrapper are disposed at the end of each iteration, after
                    // consumeAction returns, so the callback must finish reading inside the call.
                    using var dbReader = dbCommand.ExecuteReader();
                    using var consumeReader = connectionParam.Item3(dbReader);
                    consumeAction(connectionParam.Item1, consumeReader);
                }
            }
            catch (DirectQueryServiceException)
            {
                // Keeps errors already mapped above, such as the wrong document type or bad JSON,
                // from being rewrapped by the catch-all.
                throw;
            }
            catch (DirectQueryException ex) when (ex.ExceptionType == ExceptionType.Json)
            {
                var directQueryServiceException = new DirectQueryServiceException("Failed to generate query plan against json engine.", ex)
                {
                    ErrorCode = ErrorCode.JsonEngineExecutionFailure
                };
                throw directQueryServiceException;
            }
            catch (DirectQueryException ex) when (ex.ExceptionType == ExceptionType.Execution)
            {
                var directQueryServiceException = new DirectQueryServiceException("Failed to generate SQL against execution engine.", ex)
                {
                    ErrorCode = ErrorCode.ExecuteEngineExecutionFailure
                };
                throw directQueryServiceException;
            }
            catch (DirectQueryException ex) when (ex.ExceptionType == ExceptionType.DataProvider)
            {
                // Data provider errors keep their message and error code, and MaxQueryDataRows is
                // copied from the inner exception's Data for callers.
                var directQueryServiceException = new DirectQueryServiceException(ex.Message, ex)
                {
                    ErrorCode = ex.ErrorCode
                };
                directQueryServiceException.Data.Add("MaxQueryDataRows", ex.Data["MaxQueryDataRows"]);
                throw directQueryServiceException;
            } 
            catch (ContextNotFoundException ex)
            {
                var directQueryServiceException = new DirectQueryServiceException("Cannot find the value of the context " + ex.ContextName, ex)
                {
                    ErrorCode = ErrorCode.ContextNotFound
                };
                // The context name and type are exposed in Data, in addition to the name in the
                // message.
                directQueryServiceException.Data.Add("ContextName", ex.ContextName);
                directQueryServiceException.Data.Add("ContextType", ex.ContextType);
                throw directQueryServiceException;
            }
            catch (Exception ex)
            {
                // Any other failure, including null dereferences, is reported as
                // AnalysisServiceExecutionFailure with the original as inner exception.
                var directQueryServiceException = new DirectQueryServiceException(
                        "Failed to execute command against analysis service.", ex)
                {
                    ErrorCode = ErrorCode.AnalysisServiceExecutionFailure
                };
                throw directQueryServiceException;
            }
        }

        /// <summary>
        /// Adds one DbParameter per query parameter, naming it with the provider's syntax and
        /// converting its value for the target provider. It logs the value before and after
        /// conversion.
        /// </summary>
        private void SetParameters(DbCommand cmd, IEnumerable<IQueryParameter> Parameters, SyntaxProvider syntaxProvider, string provider)
        {
            foreach (var para in Parameters)
            {
                var cmdPara = cmd.CreateParameter();
                cmdPara.ParameterName = para.GetParameterName(syntaxProvider);
                // When TypeName is typeof(object), the value is converted from DataType alone, and
                // otherwise the declared type name is passed as well.
                cmdPara.Value = para.TypeName == typeof(object) ?
                    ParameterValueConverter.ConvertParameterValue(para.DataType, para.Value, provider) :
                    ParameterValueConverter.ConvertParameterValue(para.TypeName, para.DataType, para.Value, provider);
                cmd.Parameters.Add(cmdPara);
                _logger.LogDebug("OriginalParameter:  PName {0}, DataType {1}, TypeCode {2}, PValue {3}", cmdPara.ParameterName, para.DataType, para.TypeName, para.Value);
                _logger.LogDebug("Parameter:  PName {0}, DbType {1}, PValue {2}, Typeof(PValue) {3}", cmdPara.ParameterName, cmdPara.DbType, cmdPara.Value, cmdPara.Value.GetType().FullName);
            }
        }
    }
}

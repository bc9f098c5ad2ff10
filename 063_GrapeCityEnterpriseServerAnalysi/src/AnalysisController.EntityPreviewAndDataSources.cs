/*
 * Serves the analysis API endpoints for previewing an entity's rows, checking whether a data model
 * title is already taken, loading entity parameters of JSON data sources and validating a stored
 * model against its data sources, along with helpers that resolve data source descriptions. Every
 * action answers with Json, and failures are turned into a response by BuildResultOnException.
 * ReviseDataSourceInfo fills a DataSourceDocument-type view model in place with the provider,
 * connection string and version read from storage. PreviewEntityData calls it before
 * CheckDataSourceInfo, so the check and the later SQL building see the resolved values rather than
 * what the client sent.
 */
using Grapecity.Enterprise.Server.Storage;
using System.Linq;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Server.AnalysisModel.DataSourceModels;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using GrapeCity.Enterprise.Server.AnalysisModel.Extensions;
using Grapecity.Enterprise.Server.Utils;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using GrapeCity.Enterprise.AnalysisModel.ProviderInfo;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Extension;
using StoreDocument = Grapecity.Enterprise.Server.Storage.Document;
using Document = Grapecity.Enterprise.Server.Storage.Document;
using static GrapeCity.Enterprise.Server.AnalysisModel.ExposedService.MemorydbQueryModel;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    public partial class AnalysisController : NoCacheControllerBase<AnalysisController>
    {
        #region actions
        [HttpPost("/api/analysis/entity/preview")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public IActionResult PreviewEntityData([FromBody] PreviewEntityDataViewModel viewModel,
                                                [FromServices]IDataSourceBridgeFactory datasourceBridgeFactory,
                                                [FromServices] IDataSourceBridge datasourceBridge,
                                                [FromServices] IGeneratePreviewSQLService generatePreviewSQLService,
                                               [FromServices] IHttpContextAccessor httpContextAccessor,
                                                [FromServices]IStorageSession storageSession)
        {
            // The body must name an entity binding and at least one attribute, and every attribute
            // must have a non-empty binding expression, because each one becomes a select column
            // below.
            if (viewModel == null || viewModel.PreviewEntity == null || viewModel.PreviewEntity.EntityBinding == null || string.IsNullOrEmpty(viewModel.PreviewEntity.EntityBinding.Binding) || viewModel.PreviewEntity.AttributeBindings == null || viewModel.PreviewEntity.AttributeBindings.Length == 0
              || viewModel.PreviewEntity.AttributeBindings.Any(p => string.IsNullOrEmpty(p.Binding)))
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }
            EntityBindingViewModel entityInfo = viewModel.PreviewEntity.EntityBinding;
            if (entityInfo.BindingType == ViewModelEntityBindingType.LocalEntity)//此过程不检查本地实体 008707
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            bool hasFilters = false;
            if (viewModel.Filters != null && viewModel.Filters.Length > 0)
            {
                // Filters and their values are paired by position, so a body with 3 filters must
                // carry exactly 3 filter values.
                if (viewModel.FilterValues == null || viewModel.FilterValues.Length != viewModel.Filters.Length)
                {
                    return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
                }

                // A filter can only target a column being previewed: with attributes named A and
                // B, a filter whose SourceAttribute is C is rejected.
                HashSet<string> nameHash = viewModel.PreviewEntity.AttributeBindings.Select(p => p.Name).ToHashSet();
                if (viewModel.Filters.Any(p => string.IsNullOrEmpty(p.SourceAttribute) || !nameHash.Contains(p.SourceAttribute)))
                {
                    return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
                }

                hasFilters = true;
            }

            // The mapping configurations are discarded here; only the in-place update of provider,
            // connection string and version is needed.
            if (!ReviseDataSourceInfo(viewModel.DataSourceInfo, storageSession, out _, out var ex))
            {
                return Json(BuildResultOnException(ex));
            }

            if (!CheckDataSourceInfo(viewModel.DataSourceInfo, datasourceBridgeFactory, out ex))
            {
                return Json(BuildResultOnException(ex));
            }

            try
            {
                string sql = null;
                IList<(string, object, bool)> queryParameters = null;

                EntityBindingViewModel bindingObj = viewModel.PreviewEntity.EntityBinding;
                // Custom SQL bindings that start with "DP" go through DataProtector.TextDecode
                // first. The decoded text is written back into the view model, so the preview SQL
                // service called below receives the decoded form.
                if (bindingObj.BindingType == ViewModelEntityBindingType.CustomSQLTable && bindingObj.Binding.StartsWith("DP"))
                {
                    bindingObj.Binding = DataProtector.TextDecode(bindingObj.Binding);
                }

                // With filters, the service builds both the SQL and its parameter list. Without
                // filters, queryParameters stays null and a plain select is assembled here.
                if (hasFilters)
                {
                    (sql, queryParameters) = generatePreviewSQLService.Query(viewModel);
                }
                else
                {
                    IDataSourceUtility dsUtil = datasourceBridgeFactory.GetUtility(viewModel.DataSourceInfo.Provider);
                    // Each attribute becomes "binding as quotedName", with quoting left to the
                    // provider's utility. Bindings c1 and c2 named X and Y give "c1 as <X quoted>,
                    // c2 as <Y quoted>". A custom SQL binding is wrapped as a subquery aliased
                    // tmp; a table binding is selected from directly.
                    string outCols = string.Join(", ", viewModel.PreviewEntity.AttributeBindings.Select(p => p.Binding + " as " + dsUtil.QuoteName(p.Name)));
                    sql = bindingObj.BindingType == ViewModelEntityBindingType.CustomSQLTable ? $"select {outCols} from ({bindingObj.Binding}) tmp" : $"select {outCols} from {bindingObj.Binding}";
                }
                string provider = viewModel.DataSourceInfo.Provider;
                string connectionString = viewModel.DataSourceInfo.ConnectionString;
                int? rowLimit = viewModel.RowLimit;

                // JSON sources are not queried through their stored connection string. The
                // connection string is replaced with an in-memory database one built from the data
                // source document, the caller's token and the entity's parameters.
                if (provider.Equals("Json", StringComparison.OrdinalIgnoreCase))
                {
                    // Custom SQL entities are refused for JSON sources with error 98017 wrapped as
                    // a preview failure.
                    if (viewModel.PreviewEntity.EntityBinding.BindingType == ViewModelEntityBindingType.CustomSQLTable)
                    {
                        return Json(BuildResultOnException(AnalysisControllerException.PreviewEntityFailed(new AnalysisControllerException(98017))));
                    }
                    string token = string.Empty;
                    // The incoming Authorization header is passed along unchanged; when absent the
                    // token stays empty.
                    if (httpContextAccessor.HttpContext.Request.Headers.TryGetValue("Authorization", out var values))
                    {
                        token = values;
                    }
                    var originalName = viewModel.PreviewEntity.EntityBinding.Binding;
                    // The binding may arrive quoted: "\"Sales\"" becomes the DbName Sales, while
                    // OriginalName keeps the quotes.
                    var dbName = originalName.Trim('\"');

                    var queryEntities = new List<QueryEntity>
                    {
                        new QueryEntity()
                        {
                            DbName = dbName,
                            OriginalName = originalName,
                            RowLimit = rowLimit
                        }
                    };

                    // A parameter named Region is exposed as DataSourceParameter_Region. The list
                    // is null when the entity has no parameter collection, and it is keyed below
                    // by the unquoted entity name.
                    var entityParameters = viewModel.PreviewEntity.EntityParameterCollection?.EntityParameters?.Select(p => new EntityParameter
                    {
                        ParameterName = $"DataSourceParameter_{p.ParameterName}",
                        ParameterValue = p.LiteralValue,
                        ValueType = p.ValueType.ToString()
                    }).ToList();
                    var parameters = new Dictionary<string, List<EntityParameter>>()
                    {
                        {
                            dbName,
                            entityParameters
                        }
                    };
                    connectionString = GenerateMemoryDbConnectionSting(viewModel.DataSourceInfo.DocumentId, queryEntities, token, parameters);
                    // Without filters the select is rebuilt against the original, possibly quoted,
                    // binding name; filtered SQL from the service is kept as generated.
                    if (!hasFilters)
                    {
                        IDataSourceUtility dsUtil = datasourceBridgeFactory.GetUtility(viewModel.DataSourceInfo.Provider);
                        string outCols = string.Join(", ", viewModel.PreviewEntity.AttributeBindings.Select(p => p.Binding + " as " + dsUtil.QuoteName(p.Name)));
                        sql = $"select {outCols} from {originalName}";
                    }
                }

                // The row limit goes both into the memory database entity and into the preview
                // call.
                IPreviewResult previewResult = datasourceBridge.PreviewBySQL(provider, connectionString, sql, rowLimit, true, queryParameters);
                ModelingApiResponse response = new ModelingApiResponse
                {
                    Succeeded = true,
                    Result = new
                    {
                        Columns = previewResult.Columns.Select(p => p.Name),
                        Rows = previewResult.Rows
                    }
                };

                return Json(response);
            }
            catch (Exception ex1)
            {
                // Any failure during SQL generation or the preview query itself is reported as a
                // preview failure wrapping the original exception.
                return Json(BuildResultOnException(AnalysisControllerException.PreviewEntityFailed(ex1)));
            }
        }


        [HttpPost("/api/analysis/NameExist")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> NameExist([FromBody] ValidateNameRequestViewModel model, [FromServices]IStorageSession session)
        {
            if (model == null || string.IsNullOrEmpty(model.Name))
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            // Candidates are data model documents whose extension is either modelx or the
            // DOT_DATA_MODEL_DOC_EXT value.
            var query = session.Query<Document>().Where(d => d.Value.DocumentType == DATA_MODEL_DOC_TYPE).Where(d => d.Value.FileExt == "modelx" || d.Value.FileExt == DOT_DATA_MODEL_DOC_EXT);
            // When an Id is given, that document is excluded, so renaming a model to its own
            // current title is not reported as a clash.
            if (!string.IsNullOrEmpty(model.Id)) query = query.Where(d => d.Id != model.Id);
            // The title comparison lowercases both sides, so Sales and SALES count as the same
            // name.
            query = query.Where(d => d.Value.Title.ToLower() == model.Name.ToLower());

            bool existing = await session.AsAsync(query).AnyAsync();
            return Json(existing);
        }

        [HttpPost("/api/analysis/entity/parameters")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public IActionResult LoadEntityParameters([FromBody] string datasourceId, [FromServices]IStorageSession storageSession, [FromServices] IDataSourceBridge datasourceBridge)
        {
            var entityParameters = new Dictionary<string, List<EntityParameterViewModel>>();
            DataSourceDocument theDocument = null;
            try
            {
                // A failure to read the data source document's attachment is reported as error
                // 98004 with the original exception attached.
                theDocument = storageSession.GetAttachmentContent<StoreDocument, DataSourceDocument>(datasourceId);
            }
            catch (Exception e)
            {
                return Json(BuildResultOnException(new AnalysisControllerException(98004, e)));
            }
            // Parameters are only looked up for JSON providers, matched case-insensitively through
            // ToUpper. Other providers get an empty dictionary.
            if (theDocument.Provider.ToUpper() == "JSON")
            {
                var parameters = datasourceBridge.GetEntityParameters(theDocument.Provider, theDocument.ConnectionString);
                // Entries whose parameter list is null keep a null value instead of an empty list.
                entityParameters = parameters.ToDictionary(k => k.Key, k => k.Value?.Select(p => p.ToEntityParameterViewModel()).ToList());
            }
            var responseData = new ModelingApiResponse
            {
                Succeeded = true,
                Result = new { EntityParameters = entityParameters },
            };

            return Json(responseData);
        }

        [HttpPost("/api/analysis/datasources/validate")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public async Task<IActionResult> ValidateDataSources([FromBody] ValidateDataSourcesRequestViewModel viewModel
                                                            , [FromServices]IStorageSession storageSession
                                                            , [FromServices]IDataSourceBridgeFactory datasourceBridgeFactory
                                                            , [FromServices] IDataSourceBridge datasourceBridge
                                                            , [FromServices] ILoggerFactory loggerFactory)
        {
            if (viewModel == null || string.IsNullOrEmpty(viewModel.DocumentId))
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            try
            {
                // The stored model is read from the document's attachment, and the comparer checks
                // it against the data sources it uses. Its list of invalid objects is returned as
                // an array.
                IDataAnalysisModel modelContent = await storageSession.GetAttachmentContentAsync<StoreDocument, IDataAnalysisModel>(viewModel.DocumentId);
                var comparer = new DatabaseSchemaModelSchemaComparer(datasourceBridgeFactory, datasourceBridge, storageSession, loggerFactory);
                List<InvalidModelObj> invalidObjs = comparer.Validate(modelContent);


                return Json(new ModelingApiResponse
                {
                    Succeeded = true,
                    Result = new ValidateDataSourcesResponseViewModel() { Invalids = invalidObjs.ToArray() },
                });

            }
            catch (Exception ex)
            {
                // Errors from loading the model or from the comparison are reported as a
                // validation failure wrapping the original exception.
                return Json(BuildResultOnException(AnalysisControllerException.ValidateDataSourcesFailed(ex)));
            }
        }
        #endregion

        /// <summary>
        /// Returns the query-text SQL and the pretreatment SQL for a local entity, both produced by
        /// the local entity generator of the provider's syntax provider. Any failure, including
        /// getting the syntax provider, is rethrown as error 98026 with the original as the inner
        /// exception.
        /// </summary>
        private static (string, string) GetLocalEntityQueryTextSql(string provider, ILocalEntity localEntity)
        {
            try
            {
                ILocalEntityGeneratorView localEntityGeneratorView = SyntaxProviderFactory.GetSyntaxProvider(provider).LocalEntityGenerator;
                return (localEntityGeneratorView.QueryTextSql(localEntity), localEntityGeneratorView.PretreatmentSql(localEntity));
            }
            catch (Exception ex)
            {
                throw new AnalysisControllerException(98026, ex);
            }
        }

        /// <summary>
        /// Builds a copy holding only the fields relevant to the data source type. A RealDataSource
        /// keeps connection string and provider, a DataSourceDocument keeps document id, version
        /// and provider, and any other type keeps only Type and Id.
        /// </summary>
        private static DataSourceInfoViewModel PruneDataSourceViewModel(DataSourceInfoViewModel dataSource)
        {
            var newDataSource = new DataSourceInfoViewModel { Type = dataSource.Type, Id = dataSource.Id };
            if (dataSource.Type == DataSourceType.RealDataSource)
            {
                newDataSource.ConnectionString = dataSource.ConnectionString;
                newDataSource.Provider = dataSource.Provider;
            }
            else if (dataSource.Type == DataSourceType.DataSourceDocument)
            {
                newDataSource.DocumentId = dataSource.DocumentId;
                newDataSource.DocumentVersion = dataSource.DocumentVersion;
                newDataSource.Provider = dataSource.Provider;
            }

            return newDataSource;
        }

        private static bool ReviseDataSourceInfo(DataSourceInfoViewModel dataSourceInfo, IStorageSession storageSession, out List<TableMappingInfo> mappingConfigs, out AnalysisControllerException ex)
        {
            mappingConfigs = null;
            // Only document-backed sources are resolved; other types return true with
            // mappingConfigs null and the view model untouched.
            if (dataSourceInfo.Type == DataSourceType.DataSourceDocument)
            {
                try
                {
                    // The envelope is fetched first because the document version lives on it, and
                    // the attachment content is then read from that same envelope.
                    Envelope<StoreDocument> theDocument = storageSession.Fetch<StoreDocument>(dataSourceInfo.DocumentId);
                    DataSourceDocument dsDocObj =
                        storageSession.GetAttachmentContent<StoreDocument, DataSourceDocument>(theDocument);
                    // The view model is only changed once both reads have succeeded, so a failure
                    // leaves it as it was.
                    dataSourceInfo.Provider = dsDocObj.Provider;
                    dataSourceInfo.ConnectionString = dsDocObj.ConnectionString;
                    dataSourceInfo.DocumentVersion = theDocument.Version;
                    mappingConfigs = dsDocObj.MappingConfigs;
                }
                catch (Exception e)
                {
                    // Any storage or deserialization failure is reported as error 98004 carrying
                    // the original exception.
                    ex = new AnalysisControllerException(98004, e);
                    return false;
                }
            }
            ex = null;
            return true;
        }

        /// <summary>
        /// Resolves each entry in order and stops at the first failure. Entries before it stay
        /// revised, and mappingConfigs keeps whatever was gathered so far.
        /// </summary>
        private static bool ReviseDataSourceInfos(List<DataSourceInfoViewModel> dataSourceInfos, IStorageSession storageSession, out List<TableMappingInfo> mappingConfigs, out AnalysisControllerException ex)
        {
            mappingConfigs = null;
            foreach (var dataSourceInfo in dataSourceInfos)
            {
                if (!ReviseDataSourceInfo(dataSourceInfo, storageSession, out var mappings, out ex))
                {
                    return false;
                }

                // The list is only created once some document actually has mappings, so it stays
                // null when none do. Mappings from several documents are appended in input order.
                if (mappings != null)
                {
                    if (mappingConfigs == null)
                    {
                        mappingConfigs = new List<TableMappingInfo>();
                    }
                    mappingConfigs.AddRange(mappings);
                }

            }
            ex = null;
            return true;
        }
    }
}

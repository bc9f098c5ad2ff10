/*
 * Validates modeling input over HTTP and reports local-entity limits, always answering with a JSON
 * ModelingApiResponse, so failures come back inside the response body. Relation and
 * security-filter validation share one path: check the request body, call ReviseDataSourceInfo and
 * then CheckDataSourceInfo, build SQL, and run it through IDataSourceBridge.PreviewBySQL with a
 * one-row limit. For the Json provider, the connection string is first replaced by one from
 * GenerateMemoryDbConnectionSting, using the queried tables and the caller's Authorization header.
 * Local-entity validation does no query; it checks each submitted column against its declared data
 * type and fills in type, binding, uniqueness and nullability on the returned entity.
 */
#nullable enable

using GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.Server.AnalysisModel.DataSourceModels;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using static GrapeCity.Enterprise.Server.AnalysisModel.ExposedService.MemorydbQueryModel;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    /// <summary>
    /// 分析控制器
    /// </summary>
    public partial class AnalysisController : NoCacheControllerBase<AnalysisController>
    {
        #region api/analysis/relation/validate

        /// <summary>
        /// 验证关系定义
        /// </summary>
        /// <param name="viewModel">关系验证视图模型。</param>
        /// <param name="datasourceBridge">数据源桥接接口。</param>
        /// <param name="datasourceBridgeFactory">数据源桥接接口工厂接口。</param>
        /// <param name="httpContextAccessor">HTTP 上下文访问接口。</param>
        /// <param name="storageSession">v5的存储服务接口。</param>
        /// <returns>验证关系定义的结果；或 Bad Request 返回代码和详细信息。</returns>
        [HttpPost("/api/analysis/relation/validate")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public IActionResult ValidateRelation(
            [FromBody] ValidateRelationRequestViewModel viewModel,
            [FromServices] IDataSourceBridge datasourceBridge,
            [FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
            [FromServices] IHttpContextAccessor httpContextAccessor,
            [FromServices] IStorageSession storageSession)
        {
            #region 参数预判

            // 判断请求体内容
            if (viewModel == null
                || viewModel.SourceEntity == null
                || string.IsNullOrEmpty(viewModel.SourceEntity.Binding)
                || viewModel.SourceEntity.Attributes == null
                || viewModel.TargetEntity == null
                || string.IsNullOrEmpty(viewModel.TargetEntity.Binding)
                || viewModel.TargetEntity.Attributes == null)
            {
                // Both entities need a non-empty Binding and a non-null attribute list. An empty
                // attribute list still passes this check.
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            // 判断请求体中 relation 的属性是否满足验证条件
            if (viewModel.Relation == null
                || viewModel.Relation.SourceAttributes == null
                || viewModel.Relation.SourceAttributes.Count == 0
                || viewModel.Relation.TargetAttributes == null
                || viewModel.Relation.TargetAttributes.Count == 0
                || viewModel.Relation.SourceAttributes.Count != viewModel.Relation.TargetAttributes.Count
                || viewModel.Relation.SourceAttributes.Any(p => string.IsNullOrEmpty(p))
                || viewModel.Relation.TargetAttributes.Any(p => string.IsNullOrEmpty(p)))
            {
                // The relation must pair source and target attributes one-to-one. Counts must
                // match and no name may be null or empty, because the join condition below pairs
                // columns by position.
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            // Runs before CheckDataSourceInfo. On failure, the out exception becomes the response,
            // and no SQL is built or run.
            if (!ReviseDataSourceInfo(viewModel.DataSourceInfo, storageSession, out List<TableMappingInfo> tableMappings, out AnalysisControllerException ace))
            {
                return Json(BuildResultOnException(ace));
            }

            if (!CheckDataSourceInfo(viewModel.DataSourceInfo, datasourceBridgeFactory, out AnalysisControllerException ace2))
            {
                return Json(BuildResultOnException(ace2));
            }
            #endregion

            try
            {
                // The provider-specific utility lets BuildEntityPreviewSqlByViewModel produce, for
                // each side, a select statement, a prefix, and the column names to join on.
                var utility = datasourceBridgeFactory.GetUtility(viewModel.DataSourceInfo.Provider);

                (string leftSelect, string leftPrefix, string[] leftAttributes) = BuildEntityPreviewSqlByViewModel(utility, viewModel.SourceEntity, viewModel.Relation.SourceAttributes);
                (string rightSelect, string rightPrefix, string[] rightAttributes) = BuildEntityPreviewSqlByViewModel(utility, viewModel.TargetEntity, viewModel.Relation.TargetAttributes);

                // Pairs columns by index. For example, left ["x","y"] and right ["p","q"] give
                // "a.x = b.p and a.y = b.q". A right array shorter than the left throws here and
                // is reported through ValidateRelationFailed.
                string joinOn = string.Join(" and ", leftAttributes.Select((left, i) => "a." + left + " = b." + rightAttributes[i]));

                // Both prefixes go ahead of the whole statement. The query selects only a
                // constant, so it tests that the join between the two entities runs, not which
                // rows it returns.
                string sql = $"{leftPrefix} {rightPrefix} " +
                             $"select 1 as tmpcol from ({leftSelect}) a " +
                             $"inner join ({rightSelect}) b on {joinOn}";

                string provider = viewModel.DataSourceInfo.Provider;
                string connectionString = viewModel.DataSourceInfo.ConnectionString;
                // The same limit of one row applies to the preview call and to each entity loaded
                // for the Json provider.
                int rowLimit = 1;

                // 对Json数据源施加特殊处理
                if (provider.Equals("Json", StringComparison.OrdinalIgnoreCase))
                {
                    // Stays empty when the request has no Authorization header. If the header has
                    // several values, the StringValues conversion joins them with commas.
                    var authorization = string.Empty;
                    if (httpContextAccessor.HttpContext.Request.Headers.TryGetValue("Authorization", out var authValues))
                    {
                        authorization = authValues;
                    }

                    // Both sides are registered because the join reads two tables. DbName is the
                    // binding with surrounding double quotes trimmed, and OriginalName keeps the
                    // binding as written.
                    var queryEntities = new List<QueryEntity>
                    {
                        // 必须使用原表名，并且须施加引号
                        new QueryEntity() { DbName = viewModel.SourceEntity.Binding.Trim('"'), OriginalName = viewModel.SourceEntity.Binding, RowLimit = rowLimit },
                        new QueryEntity() { DbName = viewModel.TargetEntity.Binding.Trim('"'), OriginalName = viewModel.TargetEntity.Binding, RowLimit = rowLimit }
                    };
                    //由于涉及连表查询只能使用dbq模式。
                    connectionString = this.GenerateMemoryDbConnectionSting(viewModel.DataSourceInfo.DocumentId, queryEntities, authorization);
                }

                // Passes false and no filters, unlike security-filter validation. The returned
                // preview is not inspected; only an exception makes validation fail.
                datasourceBridge.PreviewBySQL(provider, connectionString, sql, rowLimit, false, null);

                // Success means only that the join SQL executed. A join that matches no rows still
                // succeeds.
                var result = new ModelingApiResponse()
                {
                    Succeeded = true
                };
                return Json(result);
            }
            catch (AnalysisControllerException ex)
            {
                // Controller exceptions raised while building or running the SQL are returned
                // unchanged, with their own error details.
                return Json(BuildResultOnException(ex));
            }
            catch (Exception ex)
            {
                // Any other failure, such as a provider or SQL error, is wrapped as a
                // relation-validation failure.
                return Json(BuildResultOnException(AnalysisControllerException.ValidateRelationFailed(ex)));
            }
        }

        #endregion  api/analysis/relation/validate

        #region api/analysis/configuration

        /// <summary>
        /// 获取数据分析API配置。
        /// </summary>
        /// <param name="configuration">IConfiguration 接口。</param>
        /// <returns> 返回 <see cref="AnalysisController"/> 相关配置。</returns>
        [HttpGet("/api/analysis/configuration")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public IActionResult AnalysisConfiguration([FromServices] IConfiguration configuration)
        {
            // Reports the row and column limits for local entities, read from configuration
            // through the same helpers that other endpoints use.
            var result = new AnalysisConfigurationResponseViewModel()
            {
                LocalEntityConfiguration = new LocalEntityconfigurationResponseViewModel()
                {
                    MaxRowCount = GetMaxRowCount(configuration),
                    MaxColumnCount = GetMaxColumnCount(configuration)
                }
            };

            ModelingApiResponse response = new ModelingApiResponse()
            {
                Succeeded = true,
                Result = result
            };
            return Json(response);
        }

        #endregion  api/analysis/configuration

        #region api/analysis/localentity/getfiledata

        /// <summary>
        /// 获取本地实体文件数据
        /// </summary>
        /// <param name="dataSource">数据源模型。</param>
        /// <param name="dataSourceBridge">数据源桥接接口。</param>
        /// <param name="datasourceBridgeFactory"> 数据源桥接接口工厂。</param>
        /// <param name="configuration">IConfiguration 接口。</param>
        /// <returns>获取本地实体文件数据的结果；或 Bad Request 返回代码和详细信息；或服务器内部错误返回代码和详细信息。</returns>
        [HttpPost("/api/analysis/localentity/getfiledata")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public IActionResult GetLocalEntityFileData(
            [FromBody] DataSourceInfoViewModel dataSource,
            [FromServices] IDataSourceBridge dataSourceBridge,
            [FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
            [FromServices] IConfiguration configuration)
        {
            // Only the two file-based providers named here are accepted, compared
            // case-insensitively. Every other provider gets a bad-request result.
            if (!dataSource.Provider.Equals("excel", StringComparison.OrdinalIgnoreCase)
                && !dataSource.Provider.Equals("csv", StringComparison.OrdinalIgnoreCase))
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }
            int maxRowCount = GetMaxRowCount(configuration);
            FileSchemaDefinition fileSchemaDefinition = new FileSchemaDefinition();
            try
            {
                // Reads the file's schema through the bridge. Any exception is passed straight to
                // BuildResultOnException instead of being wrapped in a controller-specific
                // failure.
                fileSchemaDefinition = GetSchemaDefinition(dataSource, dataSourceBridge);
            }
            catch (Exception e)
            {
                return Json(BuildResultOnException(e));
            }

            ModelingApiResponse result = new ModelingApiResponse()
            {
                Succeeded = true,
                Result = fileSchemaDefinition
            };

            return Json(result);
        }

        #endregion api/analysis/localentity/getfiledata

        #region api/analysis/localentity/validate

        /// <summary>
        /// 提交的本地实体数据校验
        /// </summary>
        /// <param name="viewModel">视图模型</param>
        /// <param name="datasourceBridgeFactory">数据源桥接接口工厂。</param>
        /// <returns>验证结果值。</returns>
        [HttpPost("/api/analysis/localentity/validate")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public IActionResult ValidateLocalData(
            [FromBody] ValidateLocalEntityDataRequestViewModel viewModel,
            [FromServices] IDataSourceBridgeFactory datasourceBridgeFactory)
        {
            // Converts the submitted entity into the response shape. Its attributes are updated in
            // place below and returned.
            var entity = ToValidateLocalEntityDataResponse(viewModel.Entity);
            var data = viewModel.DataPacket.Data;
            var utility = datasourceBridgeFactory.GetUtility(viewModel!.DataSourceInfo.Provider);
            // Resolves provider-specific naming, used below to turn each attribute name into a
            // fully qualified column binding.
            IDataSourceCharacter dataSourceCharacter = new DataSourceCharacterResolver(utility, viewModel.DataSourceInfo.Provider).Resolve();

            try
            {
                // Each inner array is one row, indexed by column. A row with fewer values than the
                // entity has attributes throws below and is reported as a validation failure.
                string[][] colsToArrays = data.Select(p => p.ToArray()).ToArray();
                LocalEntityValidationErrorCollection localEntityValidationErrorCollection = new LocalEntityValidationErrorCollection();
                for (int colIndex = 0; colIndex < entity.Attributes.Count; colIndex++)
                {
                    // Gathers the value at this column index from every row, giving the whole
                    // column for type checking.
                    string[] colArray = colsToArrays.Select(s => s[colIndex]).ToArray();

                    // A null type means the column's values do not fit the declared data type.
                    // Validation stops at the first such column, so the error collection holds a
                    // single name.
                    Type dataType = ValidateLocalEntityColumnData(entity.Attributes[colIndex].DataType, colArray);
                    if (dataType == null)
                    {
                        localEntityValidationErrorCollection.NameOfWrongColumns.Add(entity.Attributes[colIndex].Name);
                        return Json(new ModelingApiResponse()
                        {
                            Succeeded = false,
                            ErrorCode = 98025,
                            Result = localEntityValidationErrorCollection
                        });
                    }
                    else
                    {
                        // The attribute receives the CLR type name returned by the column check,
                        // which becomes its stored type.
                        entity.Attributes[colIndex].CLRDataTypeName = dataType.FullName;
                        entity.Attributes[colIndex].Binding = dataSourceCharacter.GetFullyQualifiedName(entity.Attributes[colIndex].Name);
                        // Uniqueness and nullability are worked out from the submitted values, so
                        // they describe only the data sent in this request.
                        entity.Attributes[colIndex].IsUnique = AreValuesDistinct(colArray, dataType);
                        entity.Attributes[colIndex].IsNullable = ContainsNullValue(colArray);
                    }
                }
            }
            catch (Exception e)
            {
                return Json(BuildResultOnException(AnalysisControllerException.ValidateLocalEntityFailed(e)));
            }

            // The annotated entity is wrapped in an anonymous object, so the result serializes
            // with an Entity property.
            return Json(new ModelingApiResponse()
            {
                Succeeded = true,
                Result = new
                {
                    Entity = entity
                }
            });
        }

        #endregion api/analysis/localentity/validate

        #region api/analysis/security-filters/validate

        /// <summary>
        /// 验证安全筛选器。
        /// </summary>
        /// <param name="viewModel">视图模型。</param>
        /// <param name="datasourceBridgeFactory">数据源桥接接口工厂。</param>
        /// <param name="datasourceBridge">数据源桥接接口。</param>
        /// <param name="generatePreviewSQLService">生成预览Sql服务。</param>
        /// <param name="storageSession">存储服务接口。</param>
        /// <param name="httpContextAccessor">HTTP 上下文访问接口。</param>
        /// <param name="compressor">压缩器。</param>
        /// <returns>验证安全筛选器的结果；或 Bad Request 返回代码和详细信息；或服务器内部错误返回代码和详细信息。</returns>
        [HttpPost("/api/analysis/security-filters/validate")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public IActionResult ValidateSecurityFilter([FromBody] PreviewEntityDataViewModel viewModel,
            [FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
            [FromServices] IDataSourceBridge datasourceBridge,
            [FromServices] IGeneratePreviewSQLService generatePreviewSQLService,
            [FromServices] IStorageSession storageSession,
            [FromServices] IHttpContextAccessor httpContextAccessor,
            [FromServices] ILocalEntityCompressor compressor)
        {
            #region 参数预判

            // 判断请求体内容
            if (viewModel == null
                || viewModel.PreviewEntity == null
                || viewModel.PreviewEntity.EntityBinding == null
                || string.IsNullOrEmpty(viewModel.PreviewEntity.EntityBinding.Binding)
                || viewModel.PreviewEntity.AttributeBindings == null
                || viewModel.PreviewEntity.AttributeBindings.Length == 0
                || viewModel.PreviewEntity.AttributeBindings.Any(p => string.IsNullOrEmpty(p.Binding)))
            {
                // The preview entity needs an entity binding and at least one attribute binding,
                // and every attribute binding must have a non-empty Binding.
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            // 判断安全筛选器
            if (viewModel.Filters == null
                || viewModel.FilterValues == null
                || viewModel.FilterValues.Length != viewModel.Filters!.Length
                || viewModel.Filters!.Length == 0)
            {
                // Filters and their values are paired by index, so both arrays must exist, have
                // equal length, and hold at least one entry.
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            // Collects the names of the preview attributes; duplicate names collapse into one
            // entry. The default string comparer makes the lookup below ordinal and
            // case-sensitive.
            HashSet<string> nameHash = viewModel.PreviewEntity.AttributeBindings.Select(p => p.Name).ToHashSet();

            // Every filter must name a source attribute that appears among the preview entity's
            // attribute bindings.
            if (viewModel.Filters.Any(p => string.IsNullOrEmpty(p.SourceAttribute) || !nameHash.Contains(p.SourceAttribute)))
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            // Same order as in relation validation: revise the data source info first, then check
            // it, and stop at the first failure.
            if (!ReviseDataSourceInfo(viewModel.DataSourceInfo, storageSession, out List<TableMappingInfo> tableMappings, out AnalysisControllerException ace))
            {
                return Json(BuildResultOnException(ace));
            }

            if (!CheckDataSourceInfo(viewModel.DataSourceInfo, datasourceBridgeFactory, out AnalysisControllerException ace2))
            {
                return Json(BuildResultOnException(ace2));
            }
            #endregion

            // BuildPreviewSql returns the preview SQL and a list of simple filters. Each filter
            // holds a column binding, its value and an isFact flag, and the list is handed to the
            // bridge together with the SQL.
            try
            {
                (string sql, IList<(string columnBinding, object filterValue, bool isFact)> simpleFilters) = BuildPreviewSql(
                    generatePreviewSQLService,
                    compressor,
                    viewModel);

                string provider = viewModel.DataSourceInfo.Provider;
                string connectionString = viewModel.DataSourceInfo.ConnectionString;
                int rowLimit = 1;

                // 对Json数据源施加特殊处理
                if (provider.Equals("Json", StringComparison.OrdinalIgnoreCase))
                {
                    var authorization = string.Empty;
                    if (httpContextAccessor.HttpContext.Request.Headers.TryGetValue("Authorization", out var authValues))
                    {
                        authorization = authValues;
                    }

                    // Only the preview entity is registered, because the filter query reads a
                    // single table. DbName is its binding with surrounding double quotes trimmed.
                    var queryEntities = new List<QueryEntity>();
                    //源表引用必须使用原表名，并且须施加引号
                    string dbname = viewModel.PreviewEntity.EntityBinding.Binding.Trim('"');

                    queryEntities.Add(new QueryEntity() { DbName = dbname, OriginalName = viewModel.PreviewEntity.EntityBinding.Binding, RowLimit = rowLimit });

                    connectionString = GenerateMemoryDbConnectionSting(viewModel.DataSourceInfo.DocumentId, queryEntities, authorization);
                }

                // Passes true with the simple filters, so the filter values go to the bridge
                // alongside the SQL. Any failure surfaces as an exception caught below.
                datasourceBridge.PreviewBySQL(provider, connectionString, sql, rowLimit, true, simpleFilters);

                var result = new ModelingApiResponse()
                {
                    Succeeded = true
                };
                return Json(result);
            }
            catch (AnalysisControllerException ex)
            {
                return Json(BuildResultOnException(ex));
            }
            catch (Exception ex)
            {
                // Failures other than controller exceptions are wrapped as security-filter
                // validation failures, in the same way as relation validation.
                return Json(BuildResultOnException(AnalysisControllerException.ValidateSecurityFilterFailed(ex)));
            }
        }

        #endregion api/analysis/security-filters/validate
    }
}

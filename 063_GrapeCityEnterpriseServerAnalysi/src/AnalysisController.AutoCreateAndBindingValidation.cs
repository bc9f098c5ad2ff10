/*
 * Four POST actions of the analysis controller handle model setup against a data source: they
 * auto-create a model, read column metadata for an entity binding, look up entity parameters, and
 * validate attribute bindings. The first three share a pipeline: reject a bad body, call
 * ReviseDataSourceInfo with the storage session, call CheckDataSourceInfo with the bridge factory,
 * then do the work inside a try/catch. Every failure on that path is turned by
 * BuildResultOnException into a ModelingApiResponse and returned through Json, so callers read
 * success or error from the response body rather than from the HTTP status.
 */
#nullable disable
using Grapecity.Enterprise.Server.Utils;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Builder;
using GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.Server.AnalysisModel.DataSourceModels;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions;
using GrapeCity.Enterprise.Server.AnalysisModel.ExposedService;
using static GrapeCity.Enterprise.Server.AnalysisModel.ExposedService.ModelViewBuilder;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    public partial class AnalysisController : NoCacheControllerBase<AnalysisController>
    {
        /// <summary>
        /// Auto create model by specific data source
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="datasourceBridge"></param>
        /// <param name="datasourceBridgeFactory"></param>
        /// <param name="configuration"></param>
        /// <param name="storageSession"></param>
        /// <param name="httpContextAccessor"></param>
        /// <param name="bindingValidatorFactory"></param>
        /// <returns></returns>
        [Microsoft.AspNetCore.Mvc.HttpPost("/api/analysis/autocreate")]
        [Microsoft.AspNetCore.Mvc.ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public IActionResult AutoCreateModel(
            [FromBody] AutoCreateModelRequestViewModel viewModel,
            [FromServices] IDataSourceBridge datasourceBridge,
            [FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
            [FromServices] IConfiguration configuration,
            [FromServices] IStorageSession storageSession,
            [FromServices] IHttpContextAccessor httpContextAccessor,
            [FromServices] IBindingValidatorFactory bindingValidatorFactory)
        {
            // Most branches assign this single result and fall through to the one return at the
            // end. The table-limit check is the only early return in this action.
            IActionResult result;
            if (viewModel == null)
            {
                // A missing or unparseable body binds as null and is rejected before any data
                // source work starts.
                result = Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }
            else if (!ReviseDataSourceInfo(viewModel.DataSourceInfo, storageSession, out List<TableMappingInfo> tableMappingInfos, out AnalysisControllerException revisionException))
            {
                // ReviseDataSourceInfo must succeed first, because it also yields
                // tableMappingInfos, which the name mapper needs further down. When it fails, its
                // out exception becomes the response.
                result = Json(BuildResultOnException(revisionException));
            }
            else
            {
                // This check runs only after revision, so it sees the data source info as
                // ReviseDataSourceInfo left it.
                if (!CheckDataSourceInfo(viewModel.DataSourceInfo, datasourceBridgeFactory, out AnalysisControllerException checkException))
                {
                    result = Json(BuildResultOnException(checkException));
                }
                else
                {
                    // A missing Options object or an unset flag both read as false.
                    var convertForeignKeysToRelations = viewModel.Options?.ConvertForeignKeysToRelations ?? false;
                    // Each requested name becomes a (Schema, Table) tuple. If Options or
                    // LimitedTableNames is null the result is null, and that null also skips the
                    // limit check below.
                    var limitedTableNames = viewModel.Options?.LimitedTableNames?.Select(n => (n.Schema, n.Table))?.ToArray();
                    //note:大于指定表格数量阈值，直接返回
                    var tableNameLimit = GetMaxTableViews(configuration);
                    // With a limit of 100, for example, 101 names are rejected while exactly 100
                    // pass. A request with no table list is never rejected here.
                    if (limitedTableNames != null && limitedTableNames.Length > tableNameLimit)
                    {
                        // The TooManyTableAndViews error carries the threshold as its "limit"
                        // argument and is wrapped as a CreateModelFailed error.
                        return Json(BuildResultOnException(
                                    AnalysisControllerException.CreateModelFailed(
                                        new AnalysisControllerException(AnalysisControllerException.ControllerErrorCodes.TooManyTableAndViews, "limit", tableNameLimit.ToString()))));
                    }
                    // Like the other option flags, this defaults to false when Options is absent.
                    var findRelatedTables = viewModel.Options?.FindRelatedTables ?? false;
                    // This carries only the provider and connection string into the model builder
                    // and the parameter lookup.
                    var embeddedDataSource = new EmbeddedDataSource
                    {
                        Provider = viewModel.DataSourceInfo.Provider,
                        ConnectionString = viewModel.DataSourceInfo.ConnectionString
                    };
                    var authorization = string.Empty;
                    if (httpContextAccessor.HttpContext.Request.Headers.TryGetValue("Authorization", out StringValues parameters))
                    {
                        authorization = parameters;
                    }
                    // The lookup runs outside the try block, so an exception thrown here leaves
                    // the action unhandled instead of becoming a CreateModelFailed response.
                    var entityParameters = datasourceBridge.GetEntityParameters(embeddedDataSource.Provider, embeddedDataSource.ConnectionString);
                    try
                    {
                        // The provider-specific utility is shared by the schema resolver and the
                        // character resolver. This keeps quoting and type handling consistent
                        // between them.
                        var dsUtil = datasourceBridgeFactory.GetUtility(viewModel.DataSourceInfo.Provider);
                        // The schema resolver receives the table filter, the
                        // foreign-key-to-relation flag and the related-tables flag. These three
                        // settings decide which tables and relations the generated model covers.
                        var schemaResolver = new DataSourceSchemaResolver(datasourceBridge,
                        limitedTableNames,
                        convertForeignKeysToRelations,
                        findRelatedTables,
                        _logger,
                        dsUtil,
                        bindingValidatorFactory);
                        // This resolver supplies the provider's type-inference behaviour to the
                        // builder.
                        var characterResolver = new DataSourceCharacterResolver(dsUtil, viewModel.DataSourceInfo.Provider);
                        // This mapper is built from the mapping infos produced by
                        // ReviseDataSourceInfo, which is why revision has to happen before this
                        // point.
                        var nameMapper = new DataSourceNameMapper(tableMappingInfos, embeddedDataSource.Provider);

                        var parameterMapper = new DataSourceParameterMapper(entityParameters);
                        // The auto builder composes the four pieces: schema, character, names and
                        // parameters. MapToModel then drives them in the order the builder needs.
                        var modelMapper = ModelBuilderFactory.GetAutoModelBuilder(schemaResolver, characterResolver, nameMapper, parameterMapper);
                        // The data source id ties the new model to its source, and ToModel
                        // converts the request's model type into the builder's own enum.
                        var dataModel = modelMapper.MapToModel(viewModel.DataSourceInfo.Id, embeddedDataSource, viewModel.Options.NotFilterUnsupported, viewModel.ModelType.ToModel());
                        //directquery不支持的数据类型是否保留
                        var response = new AutoCreateModelResponseViewModel
                        {
                            DataSource = PruneDataSourceViewModel(viewModel.DataSourceInfo),
                            Model = ModelViewModel.FromModel(dataModel.Model),
                        };

                        result = Json(new ModelingApiResponse
                        {
                            Succeeded = true,
                            Result = response,
                        });
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the resolvers, the builder or the view-model
                        // conversion comes back as a CreateModelFailed error.
                        result = Json(BuildResultOnException(AnalysisControllerException.CreateModelFailed(ex)));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Validate entity column binding
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="datasourceBridgeFactory"></param>
        /// <param name="datasourceBridge"></param>
        /// <param name="bindingValidatorFactory"></param>
        /// <param name="storageSession"></param>
        /// <returns></returns>
        [Microsoft.AspNetCore.Mvc.HttpPost("/api/analysis/entity/validate")]
        [Microsoft.AspNetCore.Mvc.ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public IActionResult ValidateEntityBinding(
             [FromBody] ValidateEntityBindingRequestViewModel viewModel,
             [FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
             [FromServices] IDataSourceBridge datasourceBridge,
             [FromServices] IStorageSession storageSession,
             [FromServices] IBindingValidatorFactory bindingValidatorFactory
            )
        {
            IActionResult result;
            // The binding text is required, so a null or empty Binding counts as a bad body just
            // like a missing EntityBinding.
            if (viewModel == null || viewModel.EntityBinding == null || string.IsNullOrEmpty(viewModel.EntityBinding.Binding))
            {
                result = Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }
            else if (viewModel.EntityBinding.BindingType == ViewModelEntityBindingType.LocalEntity)
            {
                result = Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }
            else if (!ReviseDataSourceInfo(viewModel.DataSourceInfo, storageSession, out List<TableMappingInfo> tableMappingInfos, out AnalysisControllerException revisionException))
            {
                result = Json(BuildResultOnException(revisionException));
            }
            else
            {
                if (!CheckDataSourceInfo(viewModel.DataSourceInfo, datasourceBridgeFactory, out AnalysisControllerException checkException))
                {
                    result = Json(BuildResultOnException(checkException));
                }
                else
                {
                    try
                    {
                        // The dsUtil instance is later used to quote every returned column name,
                        // so the Binding values in the response follow the provider's quoting
                        // rules.
                        var dsUtil = datasourceBridgeFactory.GetUtility(viewModel.DataSourceInfo.Provider);
                        var embeddedDataSource = new EmbeddedDataSource
                        {
                            ConnectionString = viewModel.DataSourceInfo.ConnectionString,
                            Provider = viewModel.DataSourceInfo.Provider
                        };
                        // The validator is disposed when the using block ends, on success and on
                        // exception alike.
                        using (var bindingValidator = bindingValidatorFactory.CreateValidator(embeddedDataSource))
                        {
                            // The character is resolved once and reused for every column's
                            // logical-type inference in both branches.
                            var character = new DataSourceCharacterResolver(dsUtil, viewModel.DataSourceInfo.Provider).Resolve();
                            var modelType = viewModel.ModelType;
                            // Custom SQL bindings get their columns from the shape of an actual
                            // query result. Table bindings get theirs from GetColumnInfos.
                            if (viewModel.EntityBinding.BindingType == ViewModelEntityBindingType.CustomSQLTable)
                            {
                                var bModel = viewModel.EntityBinding.Binding;
                                // Binding text that starts with "DP" is passed through
                                // DataProtector.TextDecode, so the plain SQL is what gets wrapped
                                // and validated.
                                if (bModel.StartsWith("DP"))
                                {
                                    bModel = DataProtector.TextDecode(bModel);
                                }
                                // Wrapping the SQL as a derived table lets any single select be
                                // previewed the same way. For example, "select a, b from t"
                                // becomes "select * from (select a, b from t) tmp".
                                var queryText = $@"select * from ({bModel}) tmp";
                                var data = datasourceBridge.PreviewBySQL(viewModel.DataSourceInfo.Provider, viewModel.DataSourceInfo.ConnectionString, queryText, nextMountRows: -1, tryTakeExtraRow: false, null);
                                // Column names and CLR types here come from the preview's result
                                // columns.
                                var columnInfos = data.Columns.ToList();
                                // If the entity as a whole fails validation, the response is not
                                // an error. Instead the columns are filtered one by one.
                                var valid = bindingValidator.ValidateEntity(new BindingStruct(bModel, viewModel.EntityBinding.BindingType == ViewModelEntityBindingType.CustomSQLTable), columnInfos.Select(c => c.Name), out var ex);
                                if (!valid)
                                {
                                    // Only columns whose quoted name passes ValidateAttribute
                                    // against the same SQL binding are kept. For example, with
                                    // columns a, b and c where only b fails, the response lists a
                                    // and c.
                                    columnInfos = columnInfos.Where(x => bindingValidator.ValidateAttribute(new BindingStruct(bModel, viewModel.EntityBinding.BindingType == ViewModelEntityBindingType.CustomSQLTable), new BindingStruct(dsUtil.QuoteName(x.Name)), null, out var _)).ToList();
                                }
                                // A preview result says nothing about uniqueness or nullability,
                                // so every column is reported as not unique and nullable. Type
                                // inference has only the reader field type and no supplement.
                                var response = columnInfos.Select(columnInfo =>
                                {
                                    var logicalType = character.InferLogicalDataType(columnInfo.ReaderFieldType, null);
                                    return new ColumnMetaResponseViewModel
                                    {
                                        Name = columnInfo.Name,
                                        Binding = dsUtil.QuoteName(columnInfo.Name),
                                        LogicalDataType = (AttributeLogicalDataType.SingleLineText.Equals(logicalType) && ViewModelModelType.DirectQuery.Equals(modelType))
                                                                        ? AttributeLogicalDataType.MultipleLinesText : logicalType,
                                        CLRDataTypeName = columnInfo.ReaderFieldType.FullName,
                                        IsUnique = false,
                                        IsNullable = true,
                                        IsHidden = false,
                                    };
                                });

                                // ToList runs the projection inside the try block, so a failure in
                                // type inference is caught below and never happens later during
                                // serialization.
                                result = Json(new ModelingApiResponse
                                {
                                    Succeeded = true,
                                    Result = response.ToList(),
                                });
                            }
                            else
                            {
                                // This reference points to the request's own view model, so the
                                // two assignments that follow change the incoming request object.
                                var entityBinding = viewModel.EntityBinding;
                                // Schema and Table are cleared so that whatever the client sent in
                                // them is not passed to GetColumnInfos. The lookup then relies on
                                // the binding itself.
                                entityBinding.Schema = null;
                                entityBinding.Table = null;
                                var columnInfos = this.GetColumnInfos(entityBinding, viewModel.DataSourceInfo, datasourceBridge, character, dsUtil);
                                // The same whole-entity check as the custom SQL branch, run
                                // against the column names returned by GetColumnInfos.
                                var valid = bindingValidator.ValidateEntity(new BindingStruct(entityBinding.Binding, entityBinding.BindingType == ViewModelEntityBindingType.CustomSQLTable), columnInfos.Select(c => c.ColumnName), out var ex);
                                if (!valid)
                                {
                                    // On failure, each column is kept only if its quoted name is
                                    // accepted as an attribute of this entity binding.
                                    columnInfos = columnInfos.Where(x => bindingValidator.ValidateAttribute(new BindingStruct(entityBinding.Binding, entityBinding.BindingType == ViewModelEntityBindingType.CustomSQLTable), new BindingStruct(dsUtil.QuoteName(x.ColumnName)), null, out var _)).ToList();
                                }
                                // Unlike the preview path, these columns carry a type supplement,
                                // uniqueness and nullability, so the response reflects the real
                                // schema metadata.
                                var response = columnInfos.Select(col =>
                                {
                                    var logicalType = character.InferLogicalDataType(col.DataType, col.TypeSupplement);
                                    return new ColumnMetaResponseViewModel
                                    {
                                        Name = col.ColumnName,
                                        Binding = dsUtil.QuoteName(col.ColumnName),
                                        LogicalDataType = (AttributeLogicalDataType.SingleLineText.Equals(logicalType) && ViewModelModelType.DirectQuery.Equals(modelType))
                                                                        ? AttributeLogicalDataType.MultipleLinesText : logicalType,
                                        CLRDataTypeName = col.DataType.FullName,
                                        IsUnique = col.IsUnique,
                                        IsNullable = col.IsNullable,
                                        IsHidden = false,

                                    };
                                });

                                // ToList again forces enumeration while still inside the
                                // try/catch.
                                result = Json(new ModelingApiResponse
                                {
                                    Succeeded = true,
                                    Result = response.ToList(),
                                });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors from the validator, the preview query or GetColumnInfos all come
                        // back as ValidateEntityFailed.
                        result = Json(BuildResultOnException(AnalysisControllerException.ValidateEntityFailed(ex)));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Get entity parameters
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="datasourceBridgeFactory"></param>
        /// <param name="datasourceBridge"></param>
        /// <param name="storageSession"></param>
        /// <param name="configuration"></param>
        /// <param name="httpContextAccessor"></param>
        /// <returns></returns>
        [Microsoft.AspNetCore.Mvc.HttpPost("/api/analysis/entity/parameter")]
        [Microsoft.AspNetCore.Mvc.ProducesResponseType(typeof(ModelingApiResponse), 200)]

        public IActionResult ValidateEntityParameter(
             [FromBody] ValidateEntityBindingRequestViewModel viewModel,
             [FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
             [FromServices] IDataSourceBridge datasourceBridge,
             [FromServices] IStorageSession storageSession,
             [FromServices] IConfiguration configuration,
             [FromServices] IHttpContextAccessor httpContextAccessor)
        {
            IActionResult result;
            // The validation is identical to ValidateEntityBinding: a non-empty binding is
            // required and local entities are refused.
            if (viewModel == null || viewModel.EntityBinding == null || string.IsNullOrEmpty(viewModel.EntityBinding.Binding))
            {
                result = Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }
            else if (viewModel.EntityBinding.BindingType == ViewModelEntityBindingType.LocalEntity)
            {
                result = Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }
            else if (!ReviseDataSourceInfo(viewModel.DataSourceInfo, storageSession, out List<TableMappingInfo> tableMappingInfos, out AnalysisControllerException revisionException))
            {
                result = Json(BuildResultOnException(revisionException));
            }
            else
            {
                if (!CheckDataSourceInfo(viewModel.DataSourceInfo, datasourceBridgeFactory, out AnalysisControllerException checkException))
                {
                    result = Json(BuildResultOnException(checkException));
                }
                else
                {
                    try
                    {
                        // The provider name is compared case-insensitively, so "json" and "JSON"
                        // both count.
                        var isJson = viewModel.DataSourceInfo.Provider.Equals("Json", StringComparison.OrdinalIgnoreCase);
                        // This empty list is what gets returned when the binding has no entry
                        // among the data source's entity parameters.
                        var realEntityParameters = new List<ExposedService.ModelViewBuilder.UsedEntityParameter> { };
                        {
                            // For any provider other than Json, the action succeeds with an empty
                            // list and never queries the bridge.
                            if (!isJson)
                            {
                                return Json(new ModelingApiResponse
                                {
                                    Succeeded = true,
                                    Result = new List<ExposedService.ModelViewBuilder.UsedEntityParameter> { }
                                });
                            }
                            var isCustomSQL = viewModel.EntityBinding.BindingType == ViewModelEntityBindingType.CustomSQLTable;
                            // isJson is always true at this point, so any custom SQL binding on a
                            // Json source is rejected.
                            if (isCustomSQL && isJson)
                            {
                                return Json(BuildResultOnException(AnalysisControllerException.ValidateEntityWithCustomSQLFailed(new AnalysisControllerException(98028))));
                            }
                            var authorization = string.Empty;
                            if (httpContextAccessor.HttpContext.Request.Headers.TryGetValue("Authorization", out StringValues parameters))
                            {
                                authorization = parameters;
                            }

                            // A binding starting with "DP" is decoded before the lookup, just as
                            // in ValidateEntityBinding.
                            var binding = viewModel.EntityBinding.Binding;
                            if (binding.StartsWith("DP"))
                            {
                                binding = DataProtector.TextDecode(binding);
                            }
                            // The bridge returns parameters keyed by entity name for the whole
                            // data source. Only one entry is then picked out.
                            var datasourceParameters = datasourceBridge.GetEntityParameters(viewModel.DataSourceInfo.Provider, viewModel.DataSourceInfo.ConnectionString);
                            // Double quotes are trimmed from both ends before the lookup, so
                            // "\"orders\"" and "orders" find the same entry.
                            if (datasourceParameters.TryGetValue(binding.Trim('\"'), out var entityParameters))
                            {
                                return Json(new ModelingApiResponse
                                {
                                    Succeeded = true,
                                    Result = entityParameters
                                });
                            }
                        }
                        // When nothing matched, the response is still a success, carrying the
                        // empty list.
                        result = Json(new ModelingApiResponse
                        {
                            Succeeded = true,
                            Result = realEntityParameters
                        });
                    }
                    catch (Exception ex)
                    {
                        // Failures in decoding or in the bridge lookup come back as
                        // ValidateEntityParameterFailed.
                        result = Json(BuildResultOnException(AnalysisControllerException.ValidateEntityParameterFailed(ex)));
                    }

                }
            }
            return result;
        }

        /// <summary>
        /// Validate attribute column binding
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="datasourceBridgeFactory"></param>
        /// <param name="datasourceBridge"></param>
        /// <param name="storageSession"></param>
        /// <param name="validatorFactory"></param>
        /// <param name="httpContextAccessor"></param>
        /// <returns></returns>
        [Microsoft.AspNetCore.Mvc.HttpPost("/api/analysis/attribute/validate")]
        [Microsoft.AspNetCore.Mvc.ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public IActionResult ValidateAttributeBinding(
           [FromBody] ValidateAttributeBindingRequestViewModel viewModel,
           [FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
           [FromServices] IDataSourceBridge datasourceBridge,
           [FromServices] IStorageSession storageSession,
           [FromServices] IHttpContextAccessor httpContextAccessor,
           [FromServices] IBindingValidatorFactory validatorFactory)
        {
            // All checking happens in the overload. This route passes false for its final
            // parameter.
            return ValidateAttributeBinding(viewModel, datasourceBridgeFactory, datasourceBridge, storageSession, httpContextAccessor, validatorFactory, false);
        }
    }
}

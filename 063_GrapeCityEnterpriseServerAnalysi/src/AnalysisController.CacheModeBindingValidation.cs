/*
 * Checks, for cache mode, an entity or attribute binding against a live data source and returns
 * either per-column metadata or the inferred type of one attribute. Both endpoints reject empty or
 * local-entity bindings, then call ReviseDataSourceInfo and CheckDataSourceInfo in that order
 * before touching the data source. Every failure comes back as a JSON ModelingApiResponse built by
 * BuildResultOnException, not as an HTTP error status. Inside the try block each request builds a
 * provider utility for quoting names, a character resolver that maps CLR types to logical types,
 * and a disposable binding validator over an embedded copy of the connection settings. Entity
 * checks either preview a custom SQL query or read table column info. Attribute checks either look
 * up one table column or preview a generated select whose last column is the attribute under test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Net;
using System.Net.Http;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.Server.AnalysisModel.DataSourceModels;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions;
using GrapeCity.Enterprise.Server.AnalysisModel.ExposedService;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Primitives;
using Microsoft.Extensions.Http;
using Microsoft.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    public partial class AnalysisController : NoCacheControllerBase<AnalysisController>
    {
        /// <summary>
        /// Returns metadata for every column an entity binding exposes, flagging the columns that
        /// cache mode cannot use.
        /// </summary>
        [HttpPost("/api/analysis/cachemode/entity/validate")]
        [ProducesResponseType(typeof(GrapeCity.Enterprise.Server.AnalysisModel.ViewModels.ModelingApiResponse), 200)]
        public IActionResult ValidateCacheModeEntityBinding(
            [FromBody] ValidateEntityBindingRequestViewModel viewModel,
            [FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
            [FromServices] IDataSourceBridge datasourceBridge,
            [FromServices] IStorageSession storageSession,
            [FromServices] IBindingValidatorFactory bindingValidatorFactory)
        {
            // A missing body, a missing binding or an empty binding string all give the same
            // bad-request result.
            if (viewModel == null || viewModel.EntityBinding == null || string.IsNullOrEmpty(viewModel.EntityBinding.Binding))
            {
                return Json(this.BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            // Local entities have no data source binding to check, so they are rejected with the
            // same bad-request error.
            if (viewModel.EntityBinding.BindingType == ViewModelEntityBindingType.LocalEntity)
            {
                return Json(this.BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            // ReviseDataSourceInfo runs on the same DataSourceInfo object before
            // CheckDataSourceInfo. Its first out value is discarded; only the success flag and the
            // exception are used.
            if (!ReviseDataSourceInfo(viewModel.DataSourceInfo, storageSession, out _,
                    out var exception))
            {
                return Json(this.BuildResultOnException(exception));
            }

            // On failure the exception set by CheckDataSourceInfo is returned as JSON and no data
            // source call is made.
            if (!CheckDataSourceInfo(viewModel.DataSourceInfo,
                    datasourceBridgeFactory, out exception))
            {
                return Json(this.BuildResultOnException(exception));
            }

            try
            {
                // The provider utility supplies QuoteName, so the bindings returned to the client
                // use that provider's quoting.
                var dsUtil = datasourceBridgeFactory.GetUtility(viewModel.DataSourceInfo.Provider);
                var embeddedDataSource = new EmbeddedDataSource
                {
                    ConnectionString = viewModel.DataSourceInfo.ConnectionString,
                    Provider = viewModel.DataSourceInfo.Provider
                };
                // The using declaration disposes the validator when the try block exits, whether
                // by either return or by an exception.
                using var bindingValidator = bindingValidatorFactory.CreateValidator(embeddedDataSource);
                var character = new DataSourceCharacterResolver(dsUtil, viewModel.DataSourceInfo.Provider).Resolve();
                if (viewModel.EntityBinding.BindingType == ViewModelEntityBindingType.CustomSQLTable)
                {
                    // validate whole entity
                    var bindingInfo = viewModel.EntityBinding.Binding;
                    // A binding that starts with "DP" is passed through DataProtector.TextDecode.
                    // The decoded text is then used for both the preview query and the validator.
                    if (bindingInfo.StartsWith("DP"))
                    {
                        bindingInfo = Grapecity.Enterprise.Server.Utils.DataProtector.TextDecode(bindingInfo);
                    }

                    // Wrapping the SQL in a derived table aliased tmp lets any select act as a row
                    // source. For example, "select a, b from t" becomes "select * from (select a,
                    // b from t) tmp".
                    var entityQuery = $"select * from ({bindingInfo}) tmp";
                    // Only the Columns of the preview result are read here; the rows are not used.
                    var previewResult = datasourceBridge.PreviewBySQL(viewModel.DataSourceInfo.Provider,
                        viewModel.DataSourceInfo.ConnectionString, entityQuery, -1);
                    var columns = previewResult.Columns.ToList();
                    // Each column is checked as a plain quoted column of the custom SQL entity
                    // with no target type. In this branch the entity flag is always true. Columns
                    // the validator rejects are collected so they can be flagged below.
                    var unsupportedColumns = columns.Where(x => !bindingValidator.ValidateAttribute(
                        new BindingStruct(bindingInfo,
                            viewModel.EntityBinding.BindingType ==
                            ViewModelEntityBindingType.CustomSQLTable), new BindingStruct(
                            dsUtil.QuoteName(x.Name), false), null, out _)).ToList();

                    // A preview gives no uniqueness or nullability facts, so every column is
                    // reported as non-unique and nullable. Type inference gets a null supplement.
                    var selectedColsMetaViewModel = columns
                        .Select(columnInfo =>
                        {
                            var logicalType =
                                character.InferLogicalDataType(columnInfo.ReaderFieldType,
                                    null);
                            // A column is unsupported if its inferred type is TypeNotSupported or
                            // CommandParameterOrNotSupported, or if the validator rejected it.
                            // Contains compares the same column objects taken from the columns
                            // list.
                            return new ColumnMetaResponseViewModel
                            {
                                Name = columnInfo.Name,
                                Binding = dsUtil.QuoteName(columnInfo.Name),
                                LogicalDataType = logicalType,
                                CLRDataTypeName = columnInfo.ReaderFieldType.FullName,
                                IsUnique = false,
                                IsNullable = true,
                                IsHidden = false,
                                IsUnsupported = AttributeLogicalDataType.TypeNotSupported
                                                    .Equals(logicalType) || AttributeLogicalDataType
                                                    .CommandParameterOrNotSupported
                                                    .Equals(logicalType) ||
                                                unsupportedColumns.Contains(columnInfo)
                            };
                        })
                        .ToList();

                    // Succeeded is true even when some columns are unsupported; the per-column
                    // IsUnsupported flags carry that result.
                    var validateResult = new GrapeCity.Enterprise.Server.AnalysisModel.ViewModels.ModelingApiResponse
                    {
                        Succeeded = true,
                        Result = selectedColsMetaViewModel
                    };
                    return Json(validateResult);
                }

                // Table, view and any other non-local, non-custom bindings reach this point.
                // Schema and Table sent in the request are cleared before the column lookup.
                viewModel.EntityBinding.Schema = null;
                viewModel.EntityBinding.Table = null;
                var columnInfos =
                    this.GetColumnInfos(viewModel.EntityBinding, viewModel.DataSourceInfo,
                        datasourceBridge,
                        character, dsUtil);
                // This is the same per-column validator check as in the custom SQL branch. Here
                // the entity flag always evaluates to false, because CustomSQLTable returned
                // earlier.
                var tableColumnUnsupportedColumns = columnInfos.Where(x =>
                    !bindingValidator.ValidateAttribute(new BindingStruct(
                            viewModel.EntityBinding.Binding,
                            viewModel.EntityBinding.BindingType ==
                            ViewModelEntityBindingType.CustomSQLTable),
                        new BindingStruct(dsUtil.QuoteName(x.ColumnName), false),
                        null, out _)).ToList();

                // Unlike the preview path, table columns carry real uniqueness, nullability and a
                // type supplement into inference.
                var tableColumnMetaList = columnInfos.Select(col =>
                    {
                        var logicalType = character.InferLogicalDataType(col.DataType,
                            col.TypeSupplement);

                        var viewModell = new ColumnMetaResponseViewModel
                        {
                            Name = col.ColumnName,
                            Binding = dsUtil.QuoteName(col.ColumnName),
                            LogicalDataType = logicalType,
                            CLRDataTypeName = col.DataType.FullName,
                            IsUnique = col.IsUnique,
                            IsNullable = col.IsNullable,
                            IsHidden = false,
                            IsUnsupported = AttributeLogicalDataType.TypeNotSupported
                                                .Equals(logicalType) || AttributeLogicalDataType
                                                .CommandParameterOrNotSupported.Equals(logicalType) ||
                                            tableColumnUnsupportedColumns.Contains(col)
                        };
                        return viewModell;
                    })
                    .ToList();

                // As above, success is reported with the unsupported flags set per column.
                var validateResultt = new GrapeCity.Enterprise.Server.AnalysisModel.ViewModels.ModelingApiResponse
                {
                    Succeeded = true,
                    Result = tableColumnMetaList
                };
                return Json(validateResultt);
            }

            catch (Exception ex)
            {
                // Any exception from metadata lookup, preview or validation is wrapped as
                // ValidateEntityFailed.
                return Json(this.BuildResultOnException(AnalysisControllerException.ValidateEntityFailed(ex)));
            }
        }

        /// <summary>
        /// Public cache-mode entry point. It passes validateForCacheMode as true, which turns on
        /// the unsupported-type rejections in the shared implementation.
        /// </summary>
        [HttpPost("/api/analysis/cachemode/attribute/validate")]
        [ProducesResponseType(typeof(GrapeCity.Enterprise.Server.AnalysisModel.ViewModels.ModelingApiResponse), 200)]
        public IActionResult ValidateCacheModeAttributeBinding(
            [FromBody] ValidateAttributeBindingRequestViewModel viewModel,
            [FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
            [FromServices] IDataSourceBridge datasourceBridge,
            [FromServices] IStorageSession storageSession,
            [FromServices] IHttpContextAccessor httpContextAccessor,
            [FromServices] IBindingValidatorFactory validatorFactory)
        {
            return ValidateAttributeBinding(viewModel, datasourceBridgeFactory, datasourceBridge, storageSession,
                httpContextAccessor, validatorFactory, true);
        }

        /// <summary>
        /// Shared attribute check. When validateForCacheMode is true, it also throws if the
        /// inferred logical type is TypeNotSupported.
        /// </summary>
        private IActionResult ValidateAttributeBinding(ValidateAttributeBindingRequestViewModel viewModel,
            IDataSourceBridgeFactory datasourceBridgeFactory, IDataSourceBridge datasourceBridge,
            IStorageSession storageSession,
            IHttpContextAccessor httpContextAccessor, IBindingValidatorFactory validatorFactory,
            bool validateForCacheMode)
        {
            // Both the entity binding and the attribute binding must be present and non-empty.
            if (viewModel == null || viewModel.EntityBinding == null ||
                string.IsNullOrEmpty(viewModel.EntityBinding.Binding) ||
                viewModel.AttributeBinding == null || string.IsNullOrEmpty(viewModel.AttributeBinding.Binding))
            {
                return Json(this.BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            if (viewModel.EntityBinding.BindingType == ViewModelEntityBindingType.LocalEntity)
            {
                return Json(this.BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            if (!ReviseDataSourceInfo(viewModel.DataSourceInfo, storageSession, out _,
                    out var exception))
            {
                return Json(this.BuildResultOnException(exception));
            }

            if (!CheckDataSourceInfo(viewModel.DataSourceInfo,
                    datasourceBridgeFactory, out exception))
            {
                return Json(this.BuildResultOnException(exception));
            }

            try
            {
                var dsUtil =
                    datasourceBridgeFactory.GetUtility(viewModel.DataSourceInfo.Provider);
                var character = new DataSourceCharacterResolver(dsUtil,
                    viewModel.DataSourceInfo.Provider).Resolve();
                var embeddedDataSource = new EmbeddedDataSource
                {
                    ConnectionString = viewModel.DataSourceInfo.ConnectionString,
                    Provider = viewModel.DataSourceInfo.Provider
                };
                using var validator = validatorFactory.CreateValidator(embeddedDataSource);

                // Records whether the client asked for an explicit data type, which then overrides
                // the column's own CLR type in the result.
                var specifiedType = viewModel.AttributeBinding.DataType.HasValue;

                // A plain column of a table or view is checked against schema metadata, without
                // previewing the attribute.
                if (viewModel.EntityBinding.BindingType == ViewModelEntityBindingType.TableOrView &&
                    viewModel.AttributeBinding.BindingType == ViewModelAttributeBindingType
                        .DatabaseTableColumn)
                {
                    var columnInfos =
                        this.GetColumnInfos(viewModel.EntityBinding, viewModel.DataSourceInfo,
                            datasourceBridge,
                            character, dsUtil);
                    // The match requires the quoted column name to equal the attribute binding
                    // exactly, so an unquoted or differently quoted binding finds no column.
                    var columnInfo = columnInfos.FirstOrDefault(col =>
                        dsUtil.QuoteName(col.ColumnName) == viewModel.AttributeBinding.Binding);
                    if (columnInfo == null)
                    {
                        // This exception carries table and column values for its message. The
                        // catch below wraps it in ValidateAttributeFailed.
                        throw new AnalysisControllerException(98021,
                            new Dictionary<string, string>
                                {
                                    { "table", viewModel.EntityBinding.Binding },
                                    { "column", viewModel.AttributeBinding.Binding }
                                },
                            null);
                    }

                    // Only TypeNotSupported is rejected here. The entity endpoint also treats
                    // CommandParameterOrNotSupported as unsupported.
                    if (validateForCacheMode && AttributeLogicalDataType.TypeNotSupported.Equals(
                            character.InferLogicalDataType(columnInfo.DataType,
                                columnInfo.TypeSupplement)))
                    {
                        throw AnalysisControllerException.IsUnsupportedDataType();
                    }

                    Type t = null;
                    if (specifiedType)
                    {
                        // GetCLRType maps the requested type, converted with ToModel, to a CLR
                        // type. A null result means no mapping exists, and typeEx explains why.
                        t = validator.GetCLRType(viewModel.AttributeBinding.DataType.Value.ToModel(), out var typeEx);
                        if (t == null)
                        {
                            throw AnalysisControllerException.ValidateAttributeFailed(typeEx);
                        }
                    }

                    // Both bindings are passed as non-expressions. A null t means no target type
                    // is enforced.
                    var validateResult = validator.ValidateAttribute(
                        new BindingStruct(viewModel.EntityBinding.Binding,
                            false),
                        new BindingStruct(viewModel.AttributeBinding.Binding,
                            false), t, out var ex3);
                    if (!validateResult)
                    {
                        throw AnalysisControllerException.ValidateAttributeFailed(ex3);
                    }

                    // validate mutiple columns to check whether the selected column in whole query
                    var isMutiple = viewModel.OtherAttributeBindings?.Length > 0
                                    && viewModel.OtherAttributeBindings.All(p =>
                                        p.BindingType == ViewModelAttributeBindingType
                                            .PrimitiveSQLExpression);
                    // This is true only when other bindings exist and every one of them is a
                    // PrimitiveSQLExpression. A null array gives false through the
                    // null-conditional check.
                    if (isMutiple)
                    {
                        // Bindings are aliased col0, col1 and so on, with the current attribute
                        // last. For example, expressions e1 and e2 plus column c give "e1 as col0,
                        // e2 as col1, c as col2". The query runs with a limit of 1 and its result
                        // is discarded; only an exception from the data source matters.
                        var mutipleColumns = string.Join(", ",
                            viewModel.OtherAttributeBindings.Concat(new[]
                                {
                                    viewModel.AttributeBinding
                                })
                                .Select((p, index) => $"{p.Binding} as col{index}"));
                        var query = $"select {mutipleColumns} from {viewModel.EntityBinding.Binding}";
                        datasourceBridge.PreviewBySQL(viewModel.DataSourceInfo.Provider,
                            viewModel.DataSourceInfo.ConnectionString, query, 1);
                    }

                    // An explicitly requested type wins over the column's own data type.
                    var type = t != null ? t : columnInfo.DataType;
                    var validResult = new GrapeCity.Enterprise.Server.AnalysisModel.ViewModels.ModelingApiResponse
                    {
                        Succeeded = true,
                        Result = new
                        {
                            LogicalType = character.InferLogicalDataType(type,
                                columnInfo.TypeSupplement),
                            ClrType = type.FullName
                        }
                    };
                    return Json(validResult);
                }

                // All other cases arrive here: custom SQL entities and non-column attributes.
                // Every other binding is included whatever its type, and null is treated as empty.
                // The attribute goes last so that Columns.Last() below refers to it.
                var previewSql = string.Join(", ", (viewModel.OtherAttributeBindings ?? Enumerable.Empty<AttributeBindingViewModel>())
                        .Concat(new[]
                        {
                            viewModel.AttributeBinding
                        })
                        .Select((p, index) => $"{p.Binding} as col{index}"));
                // Custom SQL is wrapped as a tmp derived table. Any other entity binding is used
                // directly as the FROM target.
                var builtQery =
                    viewModel.EntityBinding.BindingType == ViewModelEntityBindingType.CustomSQLTable
                        ? $"select {previewSql} from ({viewModel.EntityBinding.Binding}) tmp"
                        : $"select {previewSql} from {viewModel.EntityBinding.Binding}";

                var endpoint = viewModel.DataSourceInfo.Provider;
                var builtConnStr = viewModel.DataSourceInfo.ConnectionString;

                int rowLimit = 1;
                // For the Json provider with a non-custom entity, the request's connection string
                // is replaced with one built by GenerateMemoryDbConnectionSting. It uses the
                // document id, a single query entity and the caller's Authorization header.
                if (endpoint.Equals("Json", StringComparison.OrdinalIgnoreCase)
                    && !(viewModel.EntityBinding.BindingType == ViewModelEntityBindingType.CustomSQLTable))
                {
                    // If the request has no Authorization header, the token stays empty.
                    string token = string.Empty;
                    if (httpContextAccessor.HttpContext.Request.Headers.TryGetValue(HeaderNames.Authorization, out StringValues value))
                    {
                        token = value;
                    }
                    var entities = new List<MemorydbQueryModel.QueryEntity>();
                    // DbName is the binding with surrounding double quotes trimmed; OriginalName
                    // keeps the binding as sent. RowLimit matches the preview limit of 1.
                    entities.Add(new MemorydbQueryModel.QueryEntity() { DbName = viewModel.EntityBinding.Binding.Trim('"'), OriginalName = viewModel.EntityBinding.Binding, RowLimit = rowLimit });
                    builtConnStr = GenerateMemoryDbConnectionSting(
                        viewModel.DataSourceInfo.DocumentId, entities, token, null);
                }
                var result = datasourceBridge.PreviewBySQL(endpoint, builtConnStr, builtQery, rowLimit);
                // The last column is the attribute under test, because it was appended after all
                // other bindings.
                var meta = result.Columns.Last();
                if (validateForCacheMode && AttributeLogicalDataType.TypeNotSupported.Equals(
                        character.InferLogicalDataType(meta.ReaderFieldType,
                            null)))
                {
                    throw AnalysisControllerException.IsUnsupportedDataType();
                }

                Type targetType = null;
                var specifiedTypeByUser = viewModel.AttributeBinding.DataType.HasValue;
                if (specifiedTypeByUser)
                {
                    targetType = validator.GetCLRType(viewModel.AttributeBinding.DataType.Value.ToModel(), out var typeEx);
                    if (targetType == null)
                    {
                        throw AnalysisControllerException.ValidateAttributeFailed(typeEx);
                    }
                }

                // Unlike the table-column path, these flags reflect the real binding kinds: custom
                // SQL for the entity and a primitive SQL expression for the attribute.
                var validateResult2 = validator.ValidateAttribute(
                    new BindingStruct(viewModel.EntityBinding.Binding,
                        viewModel.EntityBinding.BindingType == ViewModelEntityBindingType.CustomSQLTable),
                    new BindingStruct(viewModel.AttributeBinding.Binding,
                        viewModel.AttributeBinding.BindingType ==
                        ViewModelAttributeBindingType.PrimitiveSQLExpression),
                    targetType, out var ex2);
                if (!validateResult2)
                {
                    throw AnalysisControllerException.ValidateAttributeFailed(ex2);
                }

                // An explicit type wins over the previewed field type. Inference gets a null
                // supplement because a preview supplies none.
                var type2 = targetType != null ? targetType : meta.ReaderFieldType;
                var validResult2 = new GrapeCity.Enterprise.Server.AnalysisModel.ViewModels.ModelingApiResponse
                {
                    Succeeded = true,
                    Result = new
                    {
                        LogicalType = character.InferLogicalDataType(type2, null),
                        ClrType = type2.FullName
                    }
                };
                return Json(validResult2);

            }
            catch (Exception ex)
            {
                // Every exception is wrapped as ValidateAttributeFailed, including the
                // unsupported-type and column-not-found exceptions thrown above.
                return Json(
                    this.BuildResultOnException(AnalysisControllerException.ValidateAttributeFailed(ex)));
            }
        }
    }
}

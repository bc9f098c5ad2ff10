/*
 * Validates a posted analysis model in two stages and answers with a ModelingApiResponse in every
 * case. First, it builds the model from the request parts, deserializes it and checks its
 * integrity. Second, it compares the document versions of the request's SQL data sources with
 * those in storage. When the caller asks for it, or a document is missing or changed, it then
 * checks every non-incremental entity against the database. Table and column metadata is loaded
 * once per data source and reused by later entities of the same source, while other entities are
 * checked by running a test query. Wrong entity and attribute ids are collected and returned
 * together under error code 98006.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Serialization;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Server.AnalysisModel.DataSourceModels;
using Microsoft.AspNetCore.Mvc;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;
using GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    public partial class AnalysisController : NoCacheControllerBase<AnalysisController>
    {
        [HttpPost("/api/analysis/validate")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public IActionResult ValidateModel(
            [FromBody] ValidateModelRequestViewModel viewModel,
            [FromServices] IDataSourceBridge datasourceBridge,
            [FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
            [FromServices] IStorageSession storageSession,
            [FromServices] ILocalEntityCompressor compressor)
        {
            // A missing body or model is rejected before any storage or database access.
            if (viewModel == null || viewModel.Model == null)
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));

            IDataAnalysisModel model;
            try
            {
                // Assembles the model JSON from the request's parts, including incremental
                // entities and calculated expressions. Any failure here, in deserialization or in
                // the integrity check is turned into an error response by the catch below.
                var modelObject = GetDataSourceModelObject(viewModel.ModelType, viewModel.DataSourceInfos, viewModel.Model, null, viewModel.IncrementalEntities, viewModel.CalculatedExpressions, compressor);
                model = DataAnalysisModelSerializer.FromJObject(modelObject);
                model.ValidateIntegrity();
            }
            catch (Exception ex)
            {
                return Json(BuildResultOnException(ex));
            }

            // Set when any SQL data source refers to a document that no longer exists on the
            // server, or whose stored version differs from the one the client sent. For example,
            // the client sends version 3 while storage holds 4, so the flag is set.
            bool flagDocIdNotFoundOrDocChange = false;
            Dictionary<string, int>? id2Version = null;
            // Only SqlDataSource entries take part in the version comparison; other data source
            // types never set the flag.
            var dsInfos = viewModel.DataSourceInfos?.Where(ds => ds.Type == DataSourceType.SqlDataSource).ToList();
            if (dsInfos != null && dsInfos.Count > 0)
            {
                var dsIds = dsInfos.Select(p => p.DocumentId).ToArray();
                var docOnServer = storageSession.Query<Grapecity.Enterprise.Server.Storage.Document>().Where(p => dsIds.Contains(p.Id));
                // Maps document id to stored version, so a document absent from storage is
                // detected by the failed lookup below.
                id2Version = docOnServer.Select(p => new { DocumentId = p.Id, DocumentVersion = p.Version }).AsEnumerable().ToDictionary(p => p.DocumentId, p => p.DocumentVersion);
                foreach (var ds in dsInfos)
                {
                    if (!id2Version.TryGetValue(ds.DocumentId, out var version) || version != ds.DocumentVersion)
                    {
                        flagDocIdNotFoundOrDocChange = true;
                        break;
                    }
                }
            }

            // A stale or missing document forces database validation even when ValidateOnDatabase
            // is false. DataSourceInfos must be non-null because each entity's data source is
            // looked up in it.
            bool flagMustValidateOnDatabase = (viewModel.ValidateOnDatabase || flagDocIdNotFoundOrDocChange) && viewModel.DataSourceInfos != null;

            if (flagMustValidateOnDatabase)
            {
                try
                {
                    var errors = new DatabaseValidationErrorCollection();
                    // When a test query fails with one of these codes, the exception is rethrown
                    // instead of being recorded for the entity. The outer catch then reports the
                    // whole validation as failed.
                    var errCodesIgnoredWhileTestExecuteOnDb = new HashSet<int>() { 93001, 93003, 93004, 93005, 93006, 93007 };

                    // DS ID -> Table Name -> Column Name -> ColumnInfo
                    var cachedDsId2MetadataMap = new Dictionary<string, Dictionary<string, Dictionary<string, ColumnInfo>>>();

                    // 2. 检查属性绑定的表、列在数据库端是否存在，类型是否及格
                    foreach (var entity in model.Model.Entities)
                    {
                        // Incremental entities are not bound to the database, so they are not
                        // checked.
                        if (entity.BindingType == EntityBindingType.Incremental)
                            continue;

                        // First throws when no data source matches the entity's owner. That
                        // exception ends in the outer catch as ValidateModelFailed.
                        var dataSourceInfo = viewModel.DataSourceInfos.First(ds => ds.Id == entity.OwnerDataSource.Id);

                        // 检查是否需要更新表结构信息
                        if (!cachedDsId2MetadataMap.TryGetValue(dataSourceInfo.Id, out var metadataOfDs))
                        {
                            // Runs only the first time a data source id is met; either failing
                            // check ends the request with its error.
                            if (!ReviseDataSourceInfo(dataSourceInfo, storageSession, out var pelJsonInfo, out var error))
                            {
                                return Json(BuildResultOnException(error));
                            }
                            if (!CheckDataSourceInfo(dataSourceInfo, datasourceBridgeFactory, out var error2))
                            {
                                return Json(BuildResultOnException(error2));
                            }

                            var utility = datasourceBridgeFactory.GetUtility(dataSourceInfo.Provider);
                            var provider2 = new DataSourceCharacterResolver(utility, dataSourceInfo.Provider).Resolve();

                            // 查询所有表的列信息
                            var tableEntities = model.Model.Entities.Where(e => e.OwnerDataSource.Id == dataSourceInfo.Id && e.BindingType == EntityBindingType.Table && e.Attributes.Any(attr => attr.BindingType == AttributeBindingType.Column)).ToList();
                            // Keys are fully qualified table names, and inner keys are quoted
                            // column names, both using DefaultComparer. Only table-bound entities
                            // with at least one column-bound attribute need this metadata. When
                            // there are none, an empty map is still cached so the source is not
                            // queried again.
                            metadataOfDs = new Dictionary<string, Dictionary<string, ColumnInfo>>(DefaultComparer);
                            if (tableEntities.Any())
                            {
                                var tableFullName2SchemaName = new Dictionary<string, (string, string)>(DefaultComparer);
                                var tables = datasourceBridge.ListTables(dataSourceInfo.Provider, dataSourceInfo.ConnectionString);
                                var views = datasourceBridge.ListViews(dataSourceInfo.Provider, dataSourceInfo.ConnectionString);
                                // Tables and views are merged into one map; a view with the same
                                // qualified name as a table overwrites that entry.
                                foreach (DataRow row in tables.Rows)
                                {
                                    var name = row["TableName"].ToString();
                                    var schema = row["TableSchema"]?.ToString();
                                    var fullName = utility.GetFullyQualifiedName(schema, name);
                                    tableFullName2SchemaName[fullName] = (schema, name);
                                }
                                foreach (DataRow row in views.Rows)
                                {
                                    var name = row["TableName"].ToString();
                                    var schema = row["TableSchema"]?.ToString();
                                    var fullName = utility.GetFullyQualifiedName(schema, name);
                                    tableFullName2SchemaName[fullName] = (schema, name);
                                }

                                var requiredTables = new HashSet<(string?, string)>();
                                // An entity's Binding must equal the name GetFullyQualifiedName
                                // produces. Entities whose binding is not found add no table to
                                // the column query and are flagged later.
                                foreach (var entity2 in tableEntities)
                                {
                                    if (tableFullName2SchemaName.TryGetValue(entity2.Binding, out var schemaName))
                                    {
                                        requiredTables.Add(schemaName);
                                    }
                                }

                                var allColumns = ListColumns(datasourceBridge, dataSourceInfo, requiredTables.ToArray());
                                foreach (var col in allColumns)
                                {
                                    var providerTableFullName = utility.GetFullyQualifiedName(col.TableSchema, col.TableName);
                                    if (!metadataOfDs.TryGetValue(providerTableFullName, out var metadataOfTable))
                                    {
                                        metadataOfTable = new Dictionary<string, ColumnInfo>(DefaultComparer);
                                        metadataOfDs.Add(providerTableFullName, metadataOfTable);
                                    }
                                    // Columns are stored under their quoted name, so attribute
                                    // bindings are compared in quoted form.
                                    metadataOfTable[utility.QuoteName(col.ColumnName)] = col;
                                }
                            }
                            cachedDsId2MetadataMap[dataSourceInfo.Id] = metadataOfDs;
                        }

                        // Table entities whose attributes are all column-bound are checked from
                        // metadata alone, with no query run. All is true for an empty attribute
                        // list, so such an entity only needs its table to exist.
                        if (entity.BindingType == EntityBindingType.Table && entity.Attributes.All(attr => attr.BindingType == AttributeBindingType.Column))
                        {
                            if (metadataOfDs.TryGetValue(entity.Binding, out var metadataOfTable))
                            {
                                foreach (var attr in entity.Attributes)
                                {
                                    if (metadataOfTable.TryGetValue(attr.Binding, out var colInfo))
                                    {
                                        // RawTool models only require the column to exist. Other
                                        // models also require the same CLR type; for example,
                                        // System.Int32 against a System.Int64 column flags the
                                        // attribute.
                                        if (model.Type != ModelType.RawTool && attr.CLRDataTypeName != colInfo.DataType.FullName)
                                        {
                                            errors.IdOfWrongAttributes.Add(attr.Id);
                                        }
                                    }
                                    else
                                    {
                                        errors.IdOfWrongAttributes.Add(attr.Id);
                                    }
                                }
                            }
                            else
                            {
                                errors.IdOfWrongEntities.Add(entity.Id);
                            }
                        }
                        else
                        {
                            // Other entities (non-table bindings, or tables mixing column-bound
                            // and other attributes) are checked by running CreateTestSQL's
                            // statement through PreviewBySQL.
                            IPreviewResult r = null;
                            try
                            {
                                r = datasourceBridge.PreviewBySQL(dataSourceInfo.Provider, dataSourceInfo.ConnectionString, CreateTestSQL(entity), 1, false);
                            }
                            catch (Exception ex)
                            {
                                // The exception type is matched by its name string, and its error
                                // code is read from the Data entry.
                                if (ex.GetType().Name == "DataProviderServiceException")
                                {
                                    var error = ex.Data["_errCode"].ToString();
                                    if (int.TryParse(error, out var errCode) && errCodesIgnoredWhileTestExecuteOnDb.Contains(errCode))
                                    {
                                        throw;
                                    }
                                }
                                // Any other failure is recorded as an inner error and the entity
                                // as wrong, and the loop moves on to the next entity.
                                errors.InnerErrors.Add((InnerError)ex);
                                errors.IdOfWrongEntities.Add(entity.Id);
                                continue;
                            }

                            // For table entities that have some column-bound attributes, the table
                            // must appear in the metadata; otherwise the entity is flagged. For
                            // non-table entities the empty dictionary is never read.
                            bool useRegularQuery = entity.BindingType == EntityBindingType.Table;
                            bool flagContainsAttributeWithBindingTypeColumn = entity.Attributes.Any(attr => attr.BindingType == AttributeBindingType.Column);
                            var metadataOfTable = new Dictionary<string, ColumnInfo>(DefaultComparer);
                            if (useRegularQuery && flagContainsAttributeWithBindingTypeColumn)
                            {
                                if (!metadataOfDs.TryGetValue(entity.Binding, out metadataOfTable))
                                {
                                    errors.IdOfWrongEntities.Add(entity.Id);
                                    continue;
                                }
                            }

                            var previewColumns = r.Columns;

                            // An entity without attributes passes once its test query has run.
                            if (!entity.Attributes.Any())
                            {
                                continue;
                            }

                            // Preview columns and attributes are paired by position, so the test
                            // query's column order must match the attribute order.
                            for (var j = 0; j < previewColumns.Count; j++)
                            {
                                // Column-bound attributes of a table entity are typed from the
                                // database metadata; every other attribute is typed from the field
                                // type of its preview column.
                                if (useRegularQuery && entity.Attributes[j].BindingType == AttributeBindingType.Column)
                                {
                                    if (metadataOfTable.TryGetValue(entity.Attributes[j].Binding, out var columnInfoInDatabase))
                                    {
                                        if (model.Type != ModelType.RawTool && entity.Attributes[j].CLRDataTypeName != columnInfoInDatabase.DataType.FullName)
                                        {
                                            errors.IdOfWrongAttributes.Add(entity.Attributes[j].Id);
                                        }
                                    }
                                    else
                                    {
                                        errors.IdOfWrongAttributes.Add(entity.Attributes[j].Id);
                                    }
                                }
                                else
                                {
                                    if (model.Type != ModelType.RawTool && entity.Attributes[j].CLRDataTypeName != previewColumns[j].ReaderFieldType.FullName)
                                    {
                                        errors.IdOfWrongAttributes.Add(entity.Attributes[j].Id);
                                    }
                                }
                            }
                        }
                    }

                    // All collected ids are returned together with code 98006, rather than
                    // stopping at the first wrong entity.
                    if (errors.IdOfWrongAttributes.Any() || errors.IdOfWrongEntities.Any())
                    {
                        return Json(new ModelingApiResponse
                        {
                            Succeeded = false,
                            ErrorCode = 98006,
                            ErrorDataDict = new Dictionary<string, string>(),
                            Result = errors
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions in the database stage, including the rethrown ignored codes, are
                    // wrapped as ValidateModelFailed.
                    return Json(BuildResultOnException(AnalysisControllerException.ValidateModelFailed(ex)));
                }
            }

            // Reached when database validation was not needed or found nothing wrong.
            return Json(new ModelingApiResponse
            {
                Succeeded = true
            });
        }
    }
}

/*
 * Helper routines for the analysis controller. They check data source descriptions and read table
 * and column metadata through a data source bridge. They also shape designer view models into the
 * JSON data model, pack and unpack local entity packets, and build SQL text for tests and
 * previews. Column lookup runs ExtractTableMeta to resolve a schema and table, then ListColumns to
 * map the provider's column rows into ColumnInfo records. Errors from several layers pass through
 * BuildAnalysisControllerException, so BuildResultOnException can return one error code with its
 * data. Some helpers rewrite the view model they are given, and callers see those changes
 * afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using Grapecity.Enterprise.Server.Utils;
using GrapeCity.Enterprise.Analysis.Modeling;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions;
using GrapeCity.Enterprise.Server.AnalysisModel.ExposedService;
using static GrapeCity.Enterprise.Server.AnalysisModel.ExposedService.MemorydbQueryModel;
using GrapeCity.Enterprise.Server.AnalysisModel.Extensions;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    /// <summary>
    /// Controller for handling DataModel requests.
    /// </summary>
    public partial class AnalysisController : NoCacheControllerBase<AnalysisController>
    {
        /// <summary>
        /// Resolves the schema and table that an entity binding points at. The search runs only
        /// when both Schema and Table are empty. It checks tables first, then views, and takes the
        /// first row whose binding matches either the provider's fully qualified form or the
        /// utility's. For example, a binding naming schema sales and table orders yields (sales,
        /// orders). When Schema or Table is set, the stored pair is returned with no lookup.
        /// </summary>
        private static (string, string) ExtractTableMeta(EntityBindingViewModel entityBinding, DataSourceInfoViewModel dataSourceInfo, IDataSourceBridge datasourceBridge, IDataSourceCharacter character, IDataSourceUtility dsUtil)
        {
            if (string.IsNullOrEmpty(entityBinding.Schema) && string.IsNullOrEmpty(entityBinding.Table))
            {
                // Tables are listed with the source's own provider and connection string, and each
                // row is projected so both binding forms can be compared.
                var tables = datasourceBridge.ListTables(dataSourceInfo.Provider, dataSourceInfo.ConnectionString);
                TableNameViewModel table = tables.Rows.Cast<DataRow>()
                .Select(dr =>
                {
                    string table = dr["TableName"].ToString();
                    // The ?. only guards a null reference; a DBNull schema still becomes an empty
                    // string through ToString.
                    string schema = dr["TableSchema"]?.ToString();
                    return new TableNameViewModel
                    {
                        Table = table,
                        Schema = schema,
                        Binding = character.GetFullyQualifiedSchemaAndTableName(schema, table)
                    };
                })
                .FirstOrDefault(p => p.Binding == entityBinding.Binding || dsUtil.GetFullyQualifiedName(p.Schema, p.Table) == entityBinding.Binding);
                // Views are listed only when no table matched, so a table wins over a view with
                // the same binding.
                if (table == null)
                {
                    var views = datasourceBridge.ListViews(dataSourceInfo.Provider, dataSourceInfo.ConnectionString);
                    table = views.Rows.Cast<DataRow>()
                             .Select(dr =>
                             {
                                 string table = dr["TableName"].ToString();
                                 string schema = dr["TableSchema"]?.ToString();
                                 return new TableNameViewModel
                                 {
                                     Table = table,
                                     Schema = schema,
                                     Binding = character.GetFullyQualifiedSchemaAndTableName(schema, table)
                                 };
                             })
                             .FirstOrDefault(p => p.Binding == entityBinding.Binding || dsUtil.GetFullyQualifiedName(p.Schema, p.Table) == entityBinding.Binding);
                }
                if (table == null)
                {
                    // Neither tables nor views matched, so the binding text goes into the error
                    // data under the key binding.
                    throw new AnalysisControllerException(ErrorCode.NotFoundResource, "binding", entityBinding.Binding);
                }
                return (table.Schema, table.Table);
            }
            else
            {
                return (entityBinding.Schema, entityBinding.Table);
            }
        }

        /// <summary>
        /// Lists the columns of the one table or view the binding resolves to. The set holds
        /// exactly that single (schema, table) restriction, and lookup errors from ExtractTableMeta
        /// propagate to the caller.
        /// </summary>
        private IEnumerable<ColumnInfo> GetColumnInfos(EntityBindingViewModel entityBinding, DataSourceInfoViewModel dataSourceInfo, IDataSourceBridge datasourceBridge, IDataSourceCharacter character, IDataSourceUtility dsUtil)
        {
            HashSet<(string, string)> restricitons = new HashSet<(string, string)>();

            restricitons.Add(ExtractTableMeta(entityBinding, dataSourceInfo, datasourceBridge, character, dsUtil));


            return ListColumns(datasourceBridge, dataSourceInfo, restricitons.ToArray());
        }

        /// <summary>
        /// Maps the bridge's column schema rows into ColumnInfo records. A null restriction array
        /// is passed through to the bridge, while an empty one returns no columns without touching
        /// the data source. The projection is deferred, so each row is converted only when the
        /// caller enumerates the result.
        /// </summary>
        private static IEnumerable<ColumnInfo> ListColumns(IDataSourceBridge datasourceBridge, DataSourceInfoViewModel dataSourceInfo, (string schema, string table)[] restricitons)
        {
            bool hasSubType = false;
            if (restricitons != null && restricitons.Length == 0)
            {
                return Enumerable.Empty<ColumnInfo>();
            }
            var listColumns = datasourceBridge.ListColumns(dataSourceInfo.Provider, dataSourceInfo.ConnectionString, restricitons);
            // TypeSupplement is optional in the schema table; when it is absent, every column gets
            // an empty supplement.
            hasSubType = listColumns.Columns.Contains("TypeSupplement");
            IEnumerable<ColumnInfo> results = listColumns.Rows
                              .Cast<DataRow>()
                              .Select(dr =>
                              {
                                  string subtype = string.Empty;
                                  if (hasSubType)
                                  {
                                      subtype = dr["TypeSupplement"]?.ToString();
                                  }
                                  // Nullability counts only when the provider exposes a nullable
                                  // column (or the unified schema's NotNull). Otherwise every column
                                  // is reported as not nullable.
                                  var iscolumnNullable = listColumns.Columns.Contains("IsNullable") || listColumns.Columns.Contains("IS_NULLABLE") || listColumns.Columns.Contains("NotNull");
                                  // Uses the first nullability source present. IS_NULLABLE "YES"
                                  // gives true. NotNull false is inverted to true, whose text
                                  // "True" passes bool.TryParse, and a DBNull NotNull also becomes
                                  // true. A DBNull IsNullable has empty text and gives false.
                                  var isnullable = listColumns.Columns.Contains("IsNullable") ? dr["IsNullable"] : listColumns.Columns.Contains("IS_NULLABLE") ? dr["IS_NULLABLE"] : iscolumnNullable ? !(dr["NotNull"] as bool? ?? false) : null;
                                  return new ColumnInfo
                                  {
                                      ColumnName = dr["ColumnName"].ToString(),
                                      DataType = dr["DataType"] as Type,
                                      TypeSupplement = subtype,
                                      TableName = dr["TableName"].ToString(),
                                      TableSchema = dr["TableSchema"].ToString(),
                                      IsNullable = iscolumnNullable && (isnullable == null ? true : isnullable.ToString().ToLower() == "yes" || isnullable.ToString() == "1" || bool.TryParse(isnullable.ToString(), out var parsed) && parsed),
                                      IsUnique = listColumns.Columns.Contains("IsUnique") ? dr["IsUnique"] is true : false, //only sqlserver provider have IsUnique column .it will get false on other database provider
                                  };
                              });
            return results;
        }

        /// <summary>
        /// 数据源校验 返回错误码.
        /// </summary>
        /// <param name="dataSourceInfo">数据源信息.</param>
        /// <param name="ex">错误码.</param>
        /// <returns>数据源校验结果.</returns>
        private static bool CheckDataSourceInfo(DataSourceInfoViewModel dataSourceInfo, IDataSourceBridgeFactory bridgeFactory, out AnalysisControllerException ex)
        {
            // The out exception is set on every path. A missing description fails with
            // RequiredParamsMissing.
            if (dataSourceInfo == null)
            {
                ex = new AnalysisControllerException(ErrorCode.RequiredParamsMissing);
                return false;
            }

            // Database sources need both a connection string and a provider, and document-backed
            // entity sources need a document id; other types skip these checks.
            if (dataSourceInfo.Type == DataSourceType.Database && (string.IsNullOrEmpty(dataSourceInfo.ConnectionString) || string.IsNullOrEmpty(dataSourceInfo.Provider)))
            {
                ex = new AnalysisControllerException(ErrorCode.RequiredParamsMissing);
                return false;
            }

            if (dataSourceInfo.Type == DataSourceType.DataEntity && string.IsNullOrEmpty(dataSourceInfo.DocumentId))
            {
                ex = new AnalysisControllerException(ErrorCode.RequiredParamsMissing);
                return false;
            }

            try
            {
                // The returned utility is discarded. The call only shows that the provider name
                // resolves, and any exception becomes ProviderTypeNotFound carrying the provider
                // name and message.
                var dataSourceBridge = bridgeFactory.GetUtility(dataSourceInfo.Provider);
            }
            catch (Exception e)
            {
                ex = new AnalysisControllerException(ErrorCode.ProviderTypeNotFound, "provider", dataSourceInfo.Provider, "exmsg", e.Message, e);
                return false;
            }

            ex = null;
            return true;
        }

        /// <summary>
        /// 数据源校验 返回错误码.
        /// </summary>
        /// <param name="dataSourceInfos">数据源信息.</param>
        /// <param name="ex">错误码.</param>
        /// <returns>数据源校验结果.</returns>
        private static bool CheckDataSourceInfos(List<DataSourceInfoViewModel> dataSourceInfos, IDataSourceBridgeFactory bridgeFactory, out AnalysisControllerException ex)
        {
            if (dataSourceInfos == null)
            {
                ex = new AnalysisControllerException(ErrorCode.RequiredParamsMissing);
                return false;
            }

            // Checking stops at the first invalid entry and returns its error; an empty list
            // passes.
            foreach (var dataSourceInfo in dataSourceInfos)
            {
                if (!CheckDataSourceInfo(dataSourceInfo, bridgeFactory, out ex))
                {
                    return false;
                }
            }

            ex = null;
            return true;
        }

        /// <summary>
        /// Turns any exception into a failed response. Each Data key is converted with ToString,
        /// null values stay null, and the inner exception is cast to InnerError.
        /// </summary>
        private ModelingApiResponse BuildResultOnException(Exception capturedException)
        {
            var ace = BuildAnalysisControllerException(capturedException);
            var dataDict = ace.Data.Keys.Cast<object>().ToDictionary(k => k.ToString(), k => ace.Data[k]?.ToString());
            var result = new ModelingApiResponse
            {
                Succeeded = false,
                ErrorCode = ace.ErrorCode,
                ErrorDataDict = dataDict,
                InnerError = (InnerError)ace.InnerException
            };
            return result;
        }

        /// <summary>
        /// Maps exceptions onto AnalysisControllerException, testing the branches in the order
        /// shown so the first match sets the code. Provider service exceptions are recognized by
        /// type name only and must carry a parsable integer in Data["_errCode"], or int.Parse
        /// throws. Task exceptions keep their own code with the message under exmsg. Anything
        /// unrecognized becomes UnexpectedException with its message.
        /// </summary>
        private static AnalysisControllerException BuildAnalysisControllerException(Exception capturedException)
        {
            AnalysisControllerException ace;
            if (capturedException is AnalysisControllerException)
            {
                ace = capturedException as AnalysisControllerException;
            }
            else if (capturedException.GetType().Name== "DataProviderServiceException")
            {
                int errCode = int.Parse(capturedException.Data["_errCode"].ToString());
                ace = new AnalysisControllerException(errCode, capturedException);
            }
            else if (capturedException is IntegrityValidationException ive)
            {
                ace = new AnalysisControllerException(ive.ErrorCode, ive);
            }
            else if (capturedException is GrapeCity.Enterprise.Storage.Facade.Exceptions.StorageException se)
            {
                ace = new AnalysisControllerException(se.ErrorCode, se);
            }
            else if (capturedException is TaskException taskException)
            {
                ace = new AnalysisControllerException(taskException.ErrorCode, "exmsg", taskException.Message, null);
            }
            else
            {
                ace = new AnalysisControllerException(ErrorCode.UnexpectedException, "exmsg", capturedException.Message, null);
            }

            return ace;
        }

        /// <summary>
        /// 解压本地本地缓存表JSON数据.
        /// </summary>
        /// <param name="jObj">本地缓存表JSON数据<see cref="DataPacketViewModel"/>.</param>
        /// <returns>本地缓存表.</returns>
        private static List<DataPacketViewModel> DecompressLocalEntity(JToken jObj, ILocalEntityCompressor compressor)
        {
            List<DataPacketViewModel> results = new List<DataPacketViewModel>();
            // A null token yields an empty list rather than an error.
            if (jObj == null)
            {
                return results;
            }

            var packetModels = jObj.ToObject<List<DataPacketModel>>();
            // Each packet's Data goes through the compressor, while Id, EntityId and the
            // IsZipCompressed flag are copied as stored; output order follows input order.
            foreach (var item in packetModels)
            {
                DataPacketViewModel packetModel = new DataPacketViewModel();
                packetModel.Id = item.Id;
                packetModel.EntityId = item.EntityId;
                packetModel.Data = compressor.DecompressLocalEntityData(item.Data);
                packetModel.IsZipCompressed = item.IsZipCompressed;
                results.Add(packetModel);
            }

            return results;
        }

        /// <summary>
        /// 测试执行完成压缩本地表数据.
        /// </summary>
        /// <param name="packetViewModel">本地表ViewModel.</param>
        /// <returns>本地表Model.</returns>
        private static List<DataPacketModel> CompressLocalEntityData(string provider, List<EntityViewModel> entities, List<DataPacketViewModel> packetViewModel, ILocalEntityCompressor compressor)
        {
            var results = new List<DataPacketModel>();
            if (packetViewModel == null)
            {
                return results;
            }

            // Every packet is compressed and flagged IsZipCompressed true whatever its incoming
            // flag, so DecompressLocalEntity can read it back; order follows the input list.
            for (int i = 0; i < packetViewModel.Count; i++)
            {
                var model = new DataPacketModel
                {
                    Id = packetViewModel[i].Id,
                    EntityId = packetViewModel[i].EntityId,
                    Data = compressor.CompressLocalEntityData(packetViewModel[i].Data),
                    IsZipCompressed = true,
                };

                results.Add(model);
            }

            return results;
        }

        /// <summary>
        /// Builds the JSON data model: a DataSources array, the serialized model, local packets,
        /// the model type, incremental entities and calculated expressions. dataSources must hold
        /// at least one entry unless the type is CacheMode, because First() supplies the provider
        /// for packet compression; cache mode stores an empty packet list instead.
        /// </summary>
        private static JObject GetDataSourceModelObject(ViewModelModelType modelType, List<DataSourceInfoViewModel> dataSources, ModelViewModel viewModel, List<DataPacketViewModel> packetsViewModel, List<IncrementalEntityViewModel> IncrementalEntities, List<CalculatedExpressionViewModel> calculatedExpressions, ILocalEntityCompressor compressor)
        {
            JObject dataModel;
            JArray dataSourceArray = new JArray();
            foreach (var item in dataSources)
            {
                // An entity source with a document id is stored by document id and version. Every
                // other source, including an entity source with no id, is stored by connection
                // string and provider.
                if (item.Type == DataSourceType.DataEntity && !string.IsNullOrWhiteSpace(item.DocumentId))
                {
                    dataSourceArray.Add(JObject.FromObject(new { item.Id, ConnectionInfo = JObject.FromObject(new { item.DocumentId, DocumentVersion = item.DocumentVersion }), Type = item.Type.ToString() }));
                }
                else
                {
                    dataSourceArray.Add(JObject.FromObject(new { item.Id, ConnectionInfo = JObject.FromObject(new { item.ConnectionString, item.Provider }), Type = item.Type.ToString() }));
                }
            }

            // Custom SQL bindings starting with DP are decoded in place, so the caller's view
            // model also holds the decoded text after this call.
            foreach (var entity in viewModel.Entities)
            {
                if (entity.BindingType == ViewModelEntityBindingType.CustomSQLTable && entity.Binding.StartsWith("DP"))
                {
                    entity.Binding = DataProtector.TextDecode(entity.Binding);
                }
            }

            // DataAnalysisModelSerializer reads "Type" and the model's own enumerations, some numbered
            // unlike the designer's.
            var model = JObject.FromObject(viewModel);
            // Zip pairs JSON tokens with view attributes by position, which relies on
            // serialization keeping entity and attribute order; each enum is written as the
            // model's integer.
            foreach (var (attribute, view) in model.SelectTokens("Entities[*].Attributes[*]").Zip(viewModel.Entities.SelectMany(e => e.Attributes)))
            {
                attribute["DataType"] = (int)view.DataType.ToModel();
                attribute["BindingType"] = (int)view.BindingType.ToModel();
            }
            // A null filter list pairs with nothing, so no filter token is rewritten.
            foreach (var (filter, view) in model.SelectTokens("SecurityFilters[*]").Zip(viewModel.SecurityFilters ?? new List<SecurityFilterViewModel>()))
            {
                filter["Operator"] = (int)view.Operator.ToModel();
            }
            dataModel = JObject.FromObject(new
            {
                DataSources = dataSourceArray,
                Model = model,
                local_packets = modelType == ViewModelModelType.CacheMode ? new List<DataPacketModel>() : CompressLocalEntityData(dataSources.First().Provider, viewModel.Entities, packetsViewModel, compressor),
                Type = modelType.ToModel(),
                IncrementalEntities = IncrementalEntities,
                CalculatedExpressions = calculatedExpressions
            });
            return dataModel;
        }

        /// <summary>
        /// Builds a connection string for queries through the memory database service. Each call
        /// gets a fresh GUID session id. The entity list and parameter dictionary are stored as
        /// JSON text, and a missing dictionary serializes as null. DbConnectionStringBuilder quotes
        /// values as needed, so JSON containing semicolons or equals signs stays inside one value.
        /// </summary>
        private string GenerateMemoryDbConnectionSting(string documentId, List<MemorydbQueryModel.QueryEntity> bindingList, string token, Dictionary<string, List<MemorydbQueryModel.EntityParameter>> entityParamDic = null)
        {
            var sessionId = Guid.NewGuid().ToString();
            var bindingtables = JsonConvert.SerializeObject(bindingList);
            var entityparams = JsonConvert.SerializeObject(entityParamDic);
            DbConnectionStringBuilder costomStringBuilder = new DbConnectionStringBuilder
            {
                      { "queryMode", "memorydbSerivce" },
                      { "datasourceId", documentId },
                      { "sessionId", sessionId },
                      { "token", token },
                      { "queryEntities", bindingtables },
                      { "entityParameters", entityparams },
            };
            return costomStringBuilder.ToString();
        }

        /// <summary>
        /// Infers a type for each value of a column against the target logical type. Any value that
        /// cannot be inferred makes the result null, and so does an empty row. Otherwise the last
        /// inferred type wins, except that Int16 after Double is skipped. So the inferences Double,
        /// Int16 keep Double, and Int16, Double also end as Double.
        /// </summary>
        private static Type ValidateLocalEntityColumnData(ViewModelAttributeLogicalDataType targetType, IEnumerable<string> row)
        {
            Type dataType = null;
            foreach (var item in row)
            {
                var inferedType = TypeInfer.Infer(item, targetType);
                if (inferedType == null)
                {
                    return null;
                }

                if (inferedType == typeof(Int16) && dataType == typeof(double))
                {
                    continue;
                }

                dataType = inferedType;
            }

            return dataType;
        }
        // 用于测试sql合法性，外部传入的binding可能有参数，有参数的不能直接执行
        private static string CreateTestSQL(IEntity entity)
        {
            // Selects each binding under a positional alias. Bindings a and b over table T give
            // "select a as tmp0, b as tmp1 from T". With no attributes, the list is "1 as tmp1".
            // Any non-table binding becomes a derived table, "from (binding) tmptable".
            StringBuilder tmpSql = new StringBuilder("select ");
            if (entity.Attributes.Any())
            {
                for (int i = 0; i < entity.Attributes.Count; i++)
                {
                    var attribute = entity.Attributes[i];
                    tmpSql.Append(attribute.Binding).Append(" as ").Append("tmp" + i);
                    if (i < entity.Attributes.Count - 1)
                    {
                        tmpSql.Append(", ");
                    }
                    else
                    {
                        tmpSql.Append(" ");
                    }
                }
            }
            else
            {
                tmpSql.Append("1 as tmp1 ");
            }

            tmpSql.Append("from ");
            if (entity.BindingType == EntityBindingType.Table)
            {
                tmpSql.Append(entity.Binding);
            }
            else
            {
                tmpSql.Append("(").Append(entity.Binding).Append(")").Append(" tmptable");
            }

            return tmpSql.ToString();
        }

        /// <summary>
        /// Check If Value is DateTime or DateTimeOffset, and round it to the nearest second.
        /// </summary>
        /// <param name="value">value.</param>
        /// <returns>Handled Date Time.</returns>
        private static object RoundIfIsDatetimeValue(object value)
        {
            // One second is 10,000,000 ticks. A remainder over half a second rounds up, and
            // anything else, including exactly half, rounds down. So 6,000,000 adds 4,000,000
            // ticks, and 5,000,000 subtracts 5,000,000. For DateTime, rounding up is skipped when
            // it would reach DateTime.MaxValue, so the value is truncated instead.
            long maxDateTime = DateTime.MaxValue.Ticks;
            const long halfTick = 10000000 / 2;
            if (value is DateTime dateTime)
            {
                var remain = dateTime.Ticks % 10000000;
                var diff = 10000000 - remain;
                if (remain > halfTick && dateTime.Ticks + diff < maxDateTime)
                {
                    return dateTime.AddTicks(diff);
                }
                else
                {
                    return dateTime.AddTicks(0 - remain);
                }
            }
            else if (value is DateTimeOffset dateTimeOffset)
            {
                // Uses the same half-second rule as the DateTime branch.
                var remain = dateTimeOffset.Ticks % 10000000;
                long diff;
                if (remain > halfTick)
                {
                    diff = 10000000 - remain;
                }
                else
                {
                    diff = 0 - remain;
                }

                return dateTimeOffset.AddTicks(diff);
            }
            else
            {
                // Values that are not dates pass through untouched.
                return value;
            }
        }

        /// <summary>
        /// read configuration.
        /// </summary>
        /// <returns>LocalEntityMaxColumnCount in configuration.</returns>
        private static int GetMaxColumnCount(IConfiguration configuration)
        {
            // Blank, non-numeric or below-5 settings fall back to 14; for example "3" gives 14 and
            // "20" gives 20.
            var conf = configuration["DataModeling:LocalEntityMaxColumnCount"];
            if (!string.IsNullOrWhiteSpace(conf) && int.TryParse(conf, out var value) && value >= 5)
            {
                return value;
            }

            return 14;
        }

        /// <summary>
        /// read configuration.
        /// </summary>
        /// <returns>LocalEntityMaxRowCount in configuration.</returns>
        private static int GetMaxRowCount(IConfiguration configuration)
        {
            // Falls back to 2000 unless the setting parses to 1 or more.
            var conf = configuration["DataModeling:LocalEntityMaxRowCount"];
            if (!string.IsNullOrWhiteSpace(conf) && int.TryParse(conf, out var value) && value >= 1)
            {
                return value;
            }

            return 2000;
        }

        /// <summary>
        /// Gets the schema definition from a DataSource.
        /// </summary>
        /// <param name="dataSource">DataSource provide to.</param>
        /// <returns>schema definition.</returns>
        private static FileSchemaDefinition GetSchemaDefinition(DataSourceInfoViewModel dataSource, IDataSourceBridge dataSourceBridge)
        {
            // Reads every table of a local entity connection into a schema definition with column
            // names, type names and all row values. The using block disposes the connection
            // whether reading succeeds or throws.
            FileSchemaDefinition fileSchema = new FileSchemaDefinition();
            var tables = fileSchema.Tables;
            using (var conn = dataSourceBridge.CreateLocalEntityConnection(dataSource.Provider, dataSource.ConnectionString))
            {
                try
                {
                    conn.Open();
                }
                catch (Exception e) when (e.Data?.Contains("_gcErrorCode") ?? false)
                {
                    Exception newException = new Exception(e.Message);
                    var convertData = e.Data.ToDictionary();
                    foreach (var item in convertData)
                    {
                        if (item.Key.Equals("_gcErrorCode"))
                        {
                            if (item.Value != null && item.Value.ToString().StartsWith("E_"))
                            {
                                int errorCode;
                                errorCode = int.TryParse(item.Value.ToString().Substring(2), out errorCode) ? errorCode : ErrorCode.UnexpectedException;
                                newException.Data["_errorCode"] = errorCode;
                            }
                        }
                        else
                        {
                            newException.Data[item.Key] = item.Value;
                        }
                    };

                    throw new AnalysisControllerException(ErrorCode.DataSourceConnectionNotAvailable, newException);
                }

                DataTable tableSchema = conn.GetSchema();
                DataTable columnSchema = conn.GetSchema("columns");
                List<DataColumn> columns = new List<DataColumn>();
                Dictionary<string, List<DataColumn>> columnInfoDic = new Dictionary<string, List<DataColumn>>();
                foreach (DataColumn dataColumn in columnSchema.Columns)
                {
                    columns.Add(dataColumn);
                }

                // Column rows are grouped by the value at index 4, which is later matched against
                // each table's name; index 0 supplies the column name and index 1 its Type.
                foreach (DataRow dataRow in columnSchema.Rows)
                {
                    List<DataColumn> tableColumns;
                    columnInfoDic.TryGetValue(dataRow.ItemArray[4] as string, out tableColumns);
                    if (tableColumns == null)
                    {
                        tableColumns = new List<DataColumn>();
                        columnInfoDic.Add(dataRow.ItemArray[4] as string, tableColumns);
                    }

                    tableColumns.Add(new DataColumn(dataRow.ItemArray[0] as string, (Type)dataRow.ItemArray[1]));
                }

                foreach (DataRow dataRow in tableSchema.Rows)
                {
                    FileTableSchemaDefinition tableSchemaDefinition = new FileTableSchemaDefinition();
                    var tableName = dataRow.ItemArray[0] as string;
                    tableSchemaDefinition.TableName = tableName;
                    List<DataColumn> currentTableColumns;
                    columnInfoDic.TryGetValue(tableName, out currentTableColumns);
                    foreach (var clmn in currentTableColumns)
                    {
                        FileColumnSchemaDefinition columnDef = new FileColumnSchemaDefinition();
                        columnDef.ColumnName = clmn.ColumnName;
                        // Double columns are reported as Number, and other types keep their CLR
                        // type name.
                        columnDef.DataType = "Double".Equals(clmn.DataType.Name) ? "Number" : clmn.DataType.Name;
                        tableSchemaDefinition.Columns.Add(columnDef);
                    }

                    tables.Add(tableSchemaDefinition);
                    var createTableQueryCommand = conn.CreateCommand();
                    // The name is bracket-quoted with each ] doubled, so a table named a]b is read
                    // as [a]]b].
                    createTableQueryCommand.CommandText = "select * from [" + tableName?.Replace("]", "]]") + "]";
                    var reader = createTableQueryCommand.ExecuteReader();
                    var fieldCount = reader.FieldCount;
                    while (reader.Read())
                    {
                        FileRowDataDefinition row = new FileRowDataDefinition();
                        for (int i = 0; i < fieldCount; i++)
                        {
                            var readerValue = reader.GetValue(i);
                            // Each value is rounded to the nearest second before it is stored.
                            row.Data.Add(RoundIfIsDatetimeValue(readerValue));
                        }

                        tableSchemaDefinition.Rows.Add(row);
                    }
                }
            }

            return fileSchema;
        }

        private static readonly string DOT_DATA_MODEL_DOC_EXT = ".modelx";

        /// <summary>
        /// read configuration.
        /// </summary>
        /// <returns>MaxTableViews in configuration.</returns>
        private static int GetMaxTableViews(IConfiguration configuration)
        {
            // Falls back to 200 unless the setting parses to 1 or more.
            var conf = configuration["DataModeling:MaxTableViews"];
            if (!string.IsNullOrEmpty(conf) && int.TryParse(conf, out var value) && value >= 1)
            {
                return value;
            }

            return 200;
        }

        internal static ValidateLocalEntityDataResponseViewModel ToValidateLocalEntityDataResponse(EntityViewModel entity)
        {
            return new ValidateLocalEntityDataResponseViewModel
            {
                Id = entity.Id,
                Name = entity.Name,
                Binding = entity.Binding,
                BindingType = entity.BindingType,
                Attributes = entity.Attributes,
                IsHidden = entity.IsHidden,
                DataSourceId = entity.DataSourceId
            };
        }

        /// <summary>
        /// Converts each value to the given type and stops at the first repeat. With Int32, "1" and
        /// "01" both become 1, so the result is false. Nulls count as a value, so two nulls are a
        /// duplicate. A value that cannot be converted makes Convert.ChangeType throw.
        /// </summary>
        internal static bool AreValuesDistinct(IEnumerable<string> data, Type type)
        {
            HashSet<object> hash = new HashSet<object>();
            return data.All(p => p == null ? hash.Add(null) : hash.Add(Convert.ChangeType(p, type)));
        }

        internal static bool ContainsNullValue(IEnumerable<string> data)
        {
            // True as soon as any entry is null; an empty sequence gives false.
            return data.Any(d => d == null);
        }

        /// <summary>
        /// The select of the given attributes (by id) of an entity bound to a table or custom SQL,
        /// each under its quoted name; the prefix is the SQL that must run before it (none for these
        /// bindings). Local entities hold no data here, so they cannot be joined.
        /// </summary>
        private static (string, string, string[]) BuildEntityPreviewSqlByViewModel(IDataSourceUtility dsUtil, EntityViewModel entity, List<string> attributeIds)
        {
            // Attributes follow the order of attributeIds, and an unknown id throws
            // NotFoundResource with that id. For example, binding amt named Amount over table
            // orders gives "select amt as" plus the quoted Amount, "from orders".
            var attributes = attributeIds.Select(id => entity.Attributes.FirstOrDefault(a => a.Id == id)
                ?? throw new AnalysisControllerException(ErrorCode.NotFoundResource, "binding", id)).ToList();
            var columns = attributes.Select(a => dsUtil.QuoteName(a.Name)).ToArray();
            var outCols = string.Join(", ", attributes.Select((a, i) => a.Binding + " as " + columns[i]));
            var binding = entity.Binding;
            switch (entity.BindingType)
            {
                case ViewModelEntityBindingType.DatabaseTable:
                    return ($"select {outCols} from {binding}", string.Empty, columns);
                case ViewModelEntityBindingType.CustomSQLTable:
                    if (binding.StartsWith("DP"))
                    {
                        binding = DataProtector.TextDecode(binding);
                    }
                    return ($"select {outCols} from ({binding}) tmp", string.Empty, columns);
                default:
                    throw new InvalidOperationException($"Entity binding type {entity.BindingType} cannot be joined.");
            }
        }

        /// <summary>
        /// Cache tables keep a marker value (one per column) where the source held null; those
        /// markers become null again. Boolean columns are compared by text, as their marker "2"
        /// may come back as a number.
        /// </summary>
        private static IEnumerable<object[]> TransferDefaultValueToNull(IEnumerable<IEnumerable<object>> rows, object[] nullMarkers, bool[] isBooleanMarkers)
        {
            // Markers are matched by column position, so both arrays must cover every column of
            // each row. For example, a Boolean column with marker "2" and value 2 compares "2"
            // with "2" and yields null. Nothing is evaluated until the caller enumerates.
            return rows.Select(row => row.Select((value, i) =>
                (isBooleanMarkers[i] ? Convert.ToString(value) == Convert.ToString(nullMarkers[i]) : Equals(value, nullMarkers[i])) ? null : value).ToArray());
        }

        /// <summary>
        /// Returns the SQL text and parameter list from the preview service. For a local entity,
        /// its query SQL replaces the binding and the type becomes custom SQL, so the service
        /// builds on it as custom SQL. Its text-value SQL is placed before the preview SQL, each on
        /// its own line. The caller's view model keeps this rewrite.
        /// </summary>
        internal static (string, IList<(string, object, bool)>) BuildPreviewSql(IGeneratePreviewSQLService generatePreviewSQLService, ILocalEntityCompressor compressor, PreviewEntityDataViewModel viewModel)
        {
            StringBuilder textValueBuilder = new StringBuilder();
            if (viewModel.PreviewEntity.EntityBinding.BindingType == ViewModelEntityBindingType.LocalEntity)
            {
                var (sql, textValueSql) = GetLocalEntityQueryTextSql(viewModel.DataSourceInfo.Provider, viewModel.PreviewEntity.ToLocalEntity());
                textValueBuilder.AppendLine(textValueSql);
                viewModel.PreviewEntity.EntityBinding.Binding = sql; // 将sql 替换掉本地表的Binding
                viewModel.PreviewEntity.EntityBinding.BindingType = ViewModelEntityBindingType.CustomSQLTable;
            }

            var (sqlValue, paramValues) = generatePreviewSQLService.Query(viewModel);
            textValueBuilder.AppendLine(sqlValue);
            return (textValueBuilder.ToString(), paramValues);
        }

        private partial class ColumnInfo
        {
            /// <summary>
            /// Holds one column row as ListColumns fills it: nullability and uniqueness are already
            /// reduced to booleans, and TypeSupplement is empty when the provider gives none.
            /// </summary>
            public string ColumnName { get; set; }

            public Type DataType { get; set; }

            public string TableSchema { get; set; }

            public string TableName { get; set; }

            public bool IsNullable { get; set; }
            public bool IsUnique { get; set; }
            public string TypeSupplement { get; set; }
        }
    }
}

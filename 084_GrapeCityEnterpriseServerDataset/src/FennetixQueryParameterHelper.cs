/*
 * Builds the parameter object a dataset query runs with, and rewrites table names between mapped
 * display names and real names. The public CreateQueryParameterAsync overloads chain together. The
 * id overload loads the dataset content. The user overload revises parameter values and checks the
 * referenced data sources. The last overload converts the parameters and collects each source's
 * provider, name, connection string and mapping configs. DatasetModelConverterWithDisplayName
 * later edits that result's dataset document in place, sending every table name through
 * GetRealTableName and ReplaceTableName.
 */
using System.Linq.Expressions;
using System.Security.Claims;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager;
using Grapecity.Enterprise.Server.Dataset.Helper;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Dataset;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// Holds no state; the converter methods change the objects handed to them in place.
    /// </summary>
    internal static class FennetixQueryParameterHelper
    {
        /// <summary>
        /// Used when only the dataset document id is known: the dataset content is read as that
        /// document's attachment, and all other arguments are passed on unchanged.
        /// </summary>
        public static async Task<FennetixQueryParameter> CreateQueryParameterAsync(ClaimsPrincipal user,
            IStorageSession docSession, string datasetDocId, bool optimizeSql,
            IReadOnlyList<DatasetParameterValue> parameterValues = null,
            bool ignoreUserContext = true)
        {
            var datasetDoc =
                await docSession.GetAttachmentContentAsync<Document, DataSetDocument>(datasetDocId);

            return await CreateQueryParameterAsync(user, docSession, datasetDoc, optimizeSql, parameterValues, ignoreUserContext);
        }

        /// <summary>
        /// Validates before building: parameter values are revised against the dataset's parameter
        /// definitions, and every referenced data source must be permitted and present, or a
        /// DatasetPluginException ends the call.
        /// </summary>
        public static async Task<FennetixQueryParameter> CreateQueryParameterAsync(ClaimsPrincipal user,
            IStorageSession docSession, DataSetDocument datasetDoc, bool optimizeSql,
            IReadOnlyList<DatasetParameterValue> parameterValues = null,
            bool ignoreUserContext = true)
        {
            // Multi-value parameter names are used twice: for revision here, and later so that a
            // single value for such a parameter still becomes an array.
            var multiValueParameterNames =
            datasetDoc.Query.QueryParameters.Where(pDef => pDef.IsMultivalue).Select(pDef => pDef.Name).ToList();

            // The revision service comes from the session's service provider; GetRequiredService
            // throws if none is registered.
            var revisedParameterValues = docSession.Services.GetRequiredService<IOperativeDatasetService>()
                .ReviseParameterValues(user, parameterValues, datasetDoc.Query.QueryParameters, multiValueParameterNames,
                    ignoreUserContext);

            List<string> datasourceIds = datasetDoc.Query.DataSources.Select(source => source.Id).ToList();
            // Permission is checked before existence, so when some sources are denied and others
            // are missing, only the access-denied error is raised.
            var (noPermissionDocs, notFoundDocIds) = await docSession.DocumentReferenceCheckerAsync(datasourceIds);

            if (noPermissionDocs.Any())
            {
                // string.Join turns null entries or missing titles into empty names in the list
                // instead of failing.
                var docNames = string.Join(", ", noPermissionDocs.Select(no => no?.Value?.Title)); //无权限的数据源名单
                Dictionary<string, string> context = new Dictionary<string, string>
                {
                    ["datasourceName"] = docNames
                };
                throw new DatasetPluginException("err_DataSourceAccessDenied", "Data source access denied.",
                    context);
            }

            if (notFoundDocIds.Any())
            {
                throw new DatasetPluginException("err_DataSourceNotFound", "Data source not found.",
                    new Dictionary<string, string>
                    {
                        ["datasourceId"] = string.Join(", ", notFoundDocIds)
                    });
            }

            // From here on only the revised values are used, not the caller's originals.
            return await CreateQueryParameterAsync(docSession, datasetDoc, optimizeSql, revisedParameterValues, multiValueParameterNames);
        }


        /// <summary>
        /// Does no revision or reference check of its own. Data source infos are added in the order
        /// the dataset lists its sources.
        /// </summary>
        public static async Task<FennetixQueryParameter> CreateQueryParameterAsync(IStorageSession docSession,
            DataSetDocument datasetDoc, bool optimizeSql,
            IReadOnlyList<DatasetParameterValue> revisedParameterValues, IReadOnlyList<string> multiValueParameterNames)
        {
            var result = new FennetixQueryParameter
            {
                DataSetDocument = datasetDoc,
                DataSourceInfos = new List<DataSourceInfo>(),

                Parameters = ConvertParameter(revisedParameterValues, multiValueParameterNames),
                OptimizeSql = optimizeSql,
            };

            foreach (var ds in datasetDoc.Query.DataSources)
            {
                try
                {
                    var source = await docSession.GetAttachmentContentAsync<Document, DataSourceDocument>(ds.Id);

                    result.DataSourceInfos.Add(new DataSourceInfo
                    {
                        Id = ds.Id,
                        Provider = source.Provider,
                        Name = source.Name,
                        ConnectionString = source.ConnectionString,
                        MappingConfigs = source.MappingConfigs,
                    });
                }
                catch
                {
                    // Any failure while reading a source's content, whatever its cause, is
                    // reported as access denied. The title for the message is read under the local
                    // admin identity, and the impersonated session is disposed as the throw leaves
                    // the using block.
                    using (var ss = docSession.Impersonate(Users.LocalAdmin))
                    {
                        var datasourceEnv = await ss.GetAsync<Document>(ds.Id);
                        Dictionary<string, string> context = new Dictionary<string, string>
                        {
                            ["datasourceName"] = datasourceEnv.Value.Title
                        };
                        throw new DatasetPluginException("err_DataSourceAccessDenied", "Data source access denied.", context);
                    }
                }
            }

            return result;
        }

        

        /// <summary>
        /// Rewrites table names across the dataset model in place. When displayToReal is true,
        /// display names become real names, quoted where the provider needs it; when false, they
        /// map back. It returns early when there are no data source infos or any of them is null,
        /// and it does nothing unless at least one source has mapping configs.
        /// </summary>
        public static void DatasetModelConverterWithDisplayName(this FennetixQueryParameter result, bool displayToReal = true)
        {
            DataSetDocument datasetDocument = result.DataSetDocument;
            TableQuery firstTable = datasetDocument.Query.CommandModel.FirstTable;
            var joinModel = datasetDocument.Query.CommandModel.JoinRelations;
            var groupFields = datasetDocument.GroupFields;
            List<DataSourceInfo> datasourceInfos = result.DataSourceInfos?.ToList();
            if (datasourceInfos == null || datasourceInfos.Count == 0 ||
                datasourceInfos.Any(dscInfo => dscInfo == null))
                return;
            if (datasourceInfos.Any(info => info.MappingConfigs != null))
            {
                // Only these field types carry a table name to rewrite; other fields are left as
                // they are.
                var fieldInfos = datasetDocument.Fields.Where(s => s.FieldType
                    is "Normal"
                    or "Aggregation"
                    or "SqlExpression");
                foreach (var field in fieldInfos)
                {
                    // '+' is turned into a space and the name trimmed only for parsing;
                    // ReplaceTableName edits the untouched original, so any surrounding text is
                    // kept.
                    string tableName = field.TableName.Replace('+', ' ').Trim();
                    var (fullTableName, table, isChange) = GetRealTableName(tableName, datasourceInfos, displayToReal);
                    if (isChange)
                    {
                        field.TableName = ReplaceTableName(field.TableName, fullTableName, table);
                    }
                }
                // 修改GroupFields中映射名
                var groupField = groupFields.Where(gp => gp.FieldType == "Normal");
                foreach (var gf in groupField)
                {
                    var (fullTableName, table, isChange) = GetRealTableName(gf.TableName, datasourceInfos, displayToReal);
                    if (isChange)
                    {
                        gf.TableName = ReplaceTableName(gf.TableName, fullTableName, table);
                    }
                }
                // 修改Tables中名称
                if (firstTable.UnionType != GrapeCity.Enterprise.Data.Abstraction.UnionType.None)
                {
                    string fullTableName = firstTable.TableName.Replace('+', ' ').Trim();
                    var (fullName, table, isChange) =
                        GetRealTableName(fullTableName, datasourceInfos, displayToReal);
                    if (isChange)
                    {
                        firstTable.TableName = ReplaceTableName(firstTable.TableName, fullName, table);
                    }

                    GenerateUnionInfo(firstTable, datasourceInfos, displayToReal);
                }
                else
                {
                    var (fullTableName, table, isChange) =
                        GetRealTableName(firstTable.TableName, datasourceInfos, displayToReal);
                    if (isChange)
                    {
                        firstTable.TableName = ReplaceTableName(firstTable.TableName, fullTableName, table);
                    }
                }
                // 修改JoinTable中名称
                foreach (var joinTable in joinModel)
                {
                    // When a join's right table has no data source id, the id is taken from its
                    // parsed table name.
                    var datasourceId = joinTable.RightTable.DataSourceId;

                    if (string.IsNullOrEmpty(datasourceId))
                    {
                        string tableName = joinTable.RightTable.TableName.Replace('+', ' ').Trim();
                        if (GenerationHelper.TryParseModelTableName(tableName, out _, out var id, out _))
                        {
                            datasourceId = id;
                        }
                    }

                    var datasourceInfo =
                        datasourceInfos.Where(d => d.Id == datasourceId).FirstOrDefault();

                    // The right table name is rewritten only when its own source has mapping
                    // configs. Condition columns below go through GetRealTableName regardless, and
                    // that method looks up each name's own source.
                    if (datasourceInfo.MappingConfigs?.Count > 0)
                    {
                        string tableName = joinTable.RightTable.TableName.Replace('+', ' ').Trim();
                        var (fullTableName, table, isChange) =
                            GetRealTableName(tableName, datasourceInfos, displayToReal);
                        if (isChange)
                        {
                            joinTable.RightTable.TableName =
                                ReplaceTableName(joinTable.RightTable.TableName, fullTableName, table);
                        }
                    }

                    // 修改Condition中的表名

                    foreach (var condition in joinTable.Conditions)
                    {
                        // Both sides of every condition are rewritten independently, each with its
                        // own change flag.
                        string leftFullTableName = condition.LeftColumn.TableName.Replace('+', ' ').Trim();
                        var (leftTableFullName, leftTable, isChange) =
                            GetRealTableName(leftFullTableName, datasourceInfos, displayToReal);
                        if (isChange)
                        {
                            condition.LeftColumn.TableName =
                                ReplaceTableName(condition.LeftColumn.TableName, leftTableFullName, leftTable);
                        }

                        string rightFullTableName = condition.RightColumn.TableName.Replace('+', ' ').Trim();
                        var (rightTableFullName, rightTable, isChange1) =
                            GetRealTableName(rightFullTableName, datasourceInfos, displayToReal);
                        if (isChange1)
                        {
                            condition.RightColumn.TableName =
                                ReplaceTableName(condition.RightColumn.TableName, rightTableFullName, rightTable);
                        }
                    }

                    // A union right table also gets its union map keys and sub-table names
                    // rewritten.
                    if (joinTable.RightTable.UnionType != GrapeCity.Enterprise.Data.Abstraction.UnionType.None)
                    {
                        GenerateUnionInfo(joinTable.RightTable, datasourceInfos, displayToReal);
                    }

                }
            }
        }

        /// <summary>
        /// Rebuilds UnionMap with keys renamed to mapped table names, then rewrites each sub-table
        /// name. Keys are copied into a list first because RenameUnionMapKey removes and adds
        /// entries on the same dictionary, which would break a direct loop over dic.Keys.
        /// </summary>
        private static void GenerateUnionInfo(TableQuery tableQuery, List<DataSourceInfo> datasourceInfos,
            bool displayToReal)
        {
            //1.处理unionMap中包含的表名称
            var unionMapList = new List<Dictionary<string, string>>();
            foreach (var dic in tableQuery.UnionMap)
            {
                var childDic = new Dictionary<string, string>();
                var keyList = new List<string>(dic.Keys);
                foreach (var key in keyList)
                {
                    // Keys are full names. Here every occurrence of the parsed name in a key is
                    // replaced, whereas ReplaceTableName changes only the first.
                    var (fullTableName, table, isChange) = GetRealTableName(key, datasourceInfos, displayToReal);
                    if (isChange)
                    {
                        var newKey = key.Replace(fullTableName, table);
                        var value = dic[key];
                        childDic = RenameUnionMapKey(dic, key, newKey);
                    }
                    else
                    {
                        childDic = dic;
                    }
                }

                unionMapList.Add(childDic);
            }

            // Non-empty entries in the new list are the original dictionaries, renamed in place;
            // an empty entry becomes a new empty dictionary.
            tableQuery.UnionMap = unionMapList;

            //2.处理子查询表名称
            foreach (var table in tableQuery.Tables)
            {
                var (fullTableName, table2, isChange) =
                    GetRealTableName(table.TableName, datasourceInfos, displayToReal);
                if (isChange)
                {
                    table.TableName = ReplaceTableName(table.TableName, fullTableName, table2);
                }
            }
        }

        /// <summary>
        /// Moves the value from fromKey to toKey on the same dictionary and returns that
        /// dictionary. A missing fromKey throws KeyNotFoundException, and an existing toKey is
        /// overwritten.
        /// </summary>
        private static Dictionary<TKey, TValue> RenameUnionMapKey<TKey, TValue>(Dictionary<TKey, TValue> dic,
            TKey fromKey, TKey toKey)
        {
            TValue value = dic[fromKey];
            dic.Remove(fromKey);
            dic[toKey] = value;
            return dic;
        }

        /// <summary>
        /// 在名称映射场景下，将表名转换为实际的表名
        /// </summary>
        /// <param name="fullTableName"></param>
        /// <param name="datasourceInfos"></param>
        /// <param name="displayToReal"></param>
        /// <returns></returns>
        private static (string fullTableName, string tableName, bool isChange) GetRealTableName(string fullTableName,
            List<DataSourceInfo> datasourceInfos, bool displayToReal)
        {
            // Returns the parsed table name rather than the input full name, plus the replacement
            // and a flag. If parsing fails, the source has no mappings, or no entry matches, it
            // returns an empty replacement and false.
            bool isChange = false;
            if (GenerationHelper.TryParseModelTableName(fullTableName, out var tableName, out var datasourceId, out _))
            {
                var datasourceInfo = datasourceInfos.Where(d => d.Id == datasourceId).FirstOrDefault();
                // Providers in this list get unquoted name parts; the provider name is compared
                // ignoring case.
                var notNeedQuote = new[] {"CSV", "XML", "MongoDB", "SQLite", "OData", "ElasticSearch", "ElasticSearchDSL", "GBase8a"}.Contains(datasourceInfo.Provider, StringComparer.OrdinalIgnoreCase);  //这些不需要引号
                var mappingConfigs = datasourceInfo.MappingConfigs;
                if (mappingConfigs != null)
                {
                    if (!string.IsNullOrEmpty(tableName))
                    {
                        string[] names = tableName.Split('.');
                        // Brackets are stripped from each part, so '[dbo].[Orders]' is matched as
                        // 'dbo.Orders'.
                        var nameNotQuoted = string.Join('.', names.Select(f => f.Trim('[', ']'))); //表名可能是[xxx].[xxx]格式的
                        // An entry matches when the name equals its display name, or its original
                        // name when no display name is set, or its original name in any case. The
                        // comparison is case-sensitive, and the first match wins.
                        var mapping = mappingConfigs.Find(c =>
                            (string.IsNullOrEmpty(c.TableDisplayName)
                                ? c.TableOriginalName
                                : c.TableDisplayName).Equals(nameNotQuoted) || c.TableOriginalName.Equals(nameNotQuoted));
                        if (mapping != null)
                        {
                            string realTableName = string.Empty;
                            if (displayToReal)
                            {
                                // Example: original 'dbo.Orders' becomes '[dbo].[Orders]' for a
                                // bracket-quoting provider, and stays 'dbo.Orders' for CSV.
                                realTableName = string.Join('.', mapping.TableOriginalName.Split('.').Select(f => notNeedQuote ? f : "[" + f + "]"));
                                isChange = true;
                            }
                            else
                            {
                                // When mapping back and the entry has no display name, nothing is
                                // replaced.
                                if (string.IsNullOrEmpty(mapping.TableDisplayName))
                                {
                                    isChange = false;
                                }
                                else
                                {
                                    realTableName = mapping.TableOriginalName;
                                    if (!notNeedQuote)
                                    {
                                        realTableName = string.Join('.', mapping.TableOriginalName.Split('.').Select(f => notNeedQuote ? f : "[" + f + "]"));
                                    }

                                    isChange = true;
                                }

                                // In this direction the returned replacement is always the
                                // mapping's display name.
                                realTableName = mapping.TableDisplayName;
                            }
                            return (tableName, realTableName, isChange);
                        }
                    }
                }
            }

            return (tableName, "", isChange);
        }

        /// <summary>
        /// Returns null when no values are given, so the result's Parameters can be null.
        /// Parameters whose value list is null are left out. A single value for a multi-value
        /// parameter (names matched ignoring case) is wrapped in a one-element array. Any other
        /// lone DateTime loses its milliseconds. Lists of zero or more than one value become
        /// arrays. A duplicate name throws from Dictionary.Add.
        /// </summary>
        private static Dictionary<string, object> ConvertParameter(
            IReadOnlyList<DatasetParameterValue> parameterValues, IReadOnlyList<string> multiValueParameterNames)
        {
            Dictionary<string, object> result = null;
            if (parameterValues != null)
            {
                result = new Dictionary<string, object>();
                foreach (var pv in parameterValues)
                {
                    if (pv.Value != null)
                    {
                        if (pv.Value.Count == 1)
                        {
                            if (multiValueParameterNames.Contains(pv.Name, StringComparer.InvariantCultureIgnoreCase))
                            {
                                result.Add(pv.Name, new object[] { pv.Value[0] });
                            }
                            else
                            {
                                if (pv.Value[0] is DateTime dt)
                                {
                                    var timeStr = TrimDateTimeMilliseconds(dt);
                                    result.Add(pv.Name, timeStr);
                                }
                                else
                                {
                                    result.Add(pv.Name, pv.Value[0]);
                                }
                            }
                        }
                        else
                        {
                            result.Add(pv.Name, pv.Value.ToArray());
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps Kind and drops all sub-second ticks; for example, 10:15:30.250 becomes
        /// 10:15:30.000.
        /// </summary>
        private static DateTime TrimDateTimeMilliseconds(DateTime dt) =>
            new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, 0, dt.Kind);

        /// <summary>
        /// Replaces only the first occurrence, found with culture-sensitive IndexOf; when search is
        /// absent, the text comes back unchanged.
        /// </summary>
        private static string ReplaceTableName(string text, string search, string replace)
        {
            int index = text.IndexOf(search);
            if (index < 0)
                return text;
            return text.Substring(0, index) + replace + text.Substring(index + search.Length);
        }
    }
}

/*
 * Serves tabular query results for dataset documents whose extension matches
 * DatasetConstants.FileExtension, by running the dataset's query directly against its datasources.
 * GenerateAsync loads the dataset document and confirms that every referenced datasource document
 * can be opened through an execute session. It then turns runtime input, claims and defaults into
 * typed parameter values, checks field references and parameters, and hands the prepared query to
 * a DatasetManager built for that call. Parameter strings go through ConvertParameterValue inside
 * ValidateAndFillParameterValues and are then revised by the injected dataset service. Rows are
 * returned wrapped together with the cleanup action from the query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Dataset.Model;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager;
using static GrapeCity.Enterprise.Data.DatasetManager.DatasetModelValidators;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using Grapecity.Enterprise.Server.Dataset;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Microsoft.Extensions.DependencyInjection;
using QueryType = Grapecity.Enterprise.Server.Dataset.Model.QueryType;

namespace Grapecity.Enterprise.Server.Dataset.Services
{

    /// <summary>
    /// Holds only injected services and no per-request state, so each GenerateAsync call builds its
    /// own execute session, parameter list and DatasetManager.
    /// </summary>
    internal class DirectDatasetDataProvider : DatasetDataProviderBase
    {
        /// <summary>
        /// Builds the validator chain that GenerateAsync uses once per call to check field
        /// references and parameters.
        /// </summary>
        private readonly IDatasetModelValidatorFactory _modelValidatorFactory;
        /// <summary>
        /// Used only to revise the converted parameter list, with the request's claims wrapped as
        /// the principal.
        /// </summary>
        private readonly IOperativeDatasetService _datasetService;
        private readonly ILogger _logger;

        public DirectDatasetDataProvider(ILogger<DirectDatasetDataProvider> logger, IOperativeDatasetService datasetService, IDatasetModelValidatorFactory modelValidatorFactory)
        {
            _datasetService = datasetService;
            _logger = logger;
            _modelValidatorFactory = modelValidatorFactory;
        }


        public override string DataProviderName => "DirectDataset";


        #region Data Query
        /// <summary>
        /// Only Tabular is listed, so this provider declares no other query type.
        /// </summary>
        protected override QueryType[] SupportedQueryTypes => new[] { QueryType.Tabular };

        
        public override async Task<QueryResultModel> GenerateAsync(GenerateInfo info, CancellationToken cancellationToken)
        {
            // Reads the dataset definition from the document's attachment; a null result is
            // reported through ThrowDocumentNotFound using the document title.
            var datasetDoc = await info.Session.GetAttachmentContentAsync<Document, DataSetDocument>(info.DocumentId);
            if (datasetDoc is null)
            {
                ThrowDocumentNotFound(info.DocumentTitle);
            }

            // Reuses the caller's session when it already is an execute session; otherwise it
            // opens one for the same user, and that session belongs to this method.
            var exec = info.Session is IExecuteSession existingExecSession
                ? existingExecSession
                : info.Session.SessionFactory.OpenExecuteSession(info.Session.CurrentUser);

            // Loading the referenced datasources throws DatasetDataProviderException if any of
            // them is missing, unreadable or forbidden, and this happens before any parameter is
            // processed.
            try
            {
                await GetReferenceDatasourceDocumentsAsync(datasetDoc, exec);
            }
            finally
            {
                // Only a session opened here is disposed; the caller's session stays open because
                // it is used again below for parameters and services.
                if (!ReferenceEquals(exec, info.Session))
                {
                    (exec as IDisposable)?.Dispose();
                }
            }

            // The last argument decides whether a missing user-input value falls back to its
            // default instead of throwing.
            var parameterValues = ValidateAndFillParameterValues(
                datasetDoc.Query.QueryParameters,
                info.Parameters,
                info.UserClaims,
                info.MissParameterHandle == MissParameterHandle.Default);

            // The names of multivalue parameters are passed separately so the helper knows which
            // values are lists.
            var queryParameter = await FennetixQueryParameterHelper.CreateQueryParameterAsync(info.Session, datasetDoc, true,
                parameterValues, datasetDoc.Query.QueryParameters.Where(p => p.IsMultivalue).Select(p => p.Name).ToList());
            //转换parameter的值为script支持的“UniqueName”的值
            FennetixQueryParameterHelper.DatasetModelConverterWithDisplayName(queryParameter, true);

            // Two checks run, field references and parameters, against the datasource infos
            // collected into the query parameter.
            var validator = _modelValidatorFactory
                .Build(ctx => ctx.AddValidationItem<CheckFieldReferencesValidator>()
                    .AddValidationItem<CheckParametersValidator>());
            // 数据验证
            var validationResults = validator.Validate(new DatasetModelValidatorContext
            {
                DatasetDoc = datasetDoc,
                DatasourceInfoList = queryParameter.DataSourceInfos.ToList()
            });

            // Warnings are ignored, and only the first non-warning result is thrown, with its
            // variables copied into Exception.Data; for example, results [warning, error A, error
            // B] throw A.
            if (validationResults.Any(r => !r.IsWarning))
            {
                var error = validationResults.First(r => !r.IsWarning);
                var variables = error.Variables;
                var exception = new DatasetDataProviderException(error.Message);
                if (variables != null)
                {
                    foreach (var v in variables)
                    {
                        // Exception.Data.Add throws ArgumentException if two variables share a
                        // key.
                        exception.Data.Add(v.Key, v.Value);
                    }
                }

                throw exception;
            }

            // Cancellation is checked once, after all document reads and validation and before the
            // query runs; QueryData itself receives no token.
            cancellationToken.ThrowIfCancellationRequested();


            // The provider manager is rebuilt on each call from the session's services and a
            // UserContextProvider over this request's claims.
            var providerFactory = info.Session.Services.GetRequiredService<IProviderManagerFactory>();
            var dataExtractionConfig = info.Session.Services.GetRequiredService<DataExtractionConfig>();
            var userContextProvider = new UserContextProvider(info.UserClaims);
            var providerManager = new DataProviderManager(providerFactory, dataExtractionConfig, userContextProvider);
            var datasetManaget = new DatasetManager(providerManager);


            // QueryData returns the result together with a cleanup action; RowLimit is handed over
            // unchanged.
            var(result, cleanUp) = datasetManaget.QueryData(queryParameter, info.RowLimit);

            // The cleanup action is not called here but passed with the rows, so
            // RowCollectionEnumerable decides when it runs.
            var wrappedData = new RowCollectionEnumerable(result.GetRows(), cleanUp);
            return new QueryResultModel
            {
                Columns = result.GetColumns().Select(c => new ColumnInfo {ColumnName = c.Item1,DataType = c.Item2}).ToArray(),
                Rows = wrappedData
            };
        }

        #endregion

        /// <summary>
        /// Both the base match and the dataset extension are required; the leading dot is trimmed
        /// so ".ext" and "ext" compare equal.
        /// </summary>
        public override bool Match(Document doc)
        {
            if (base.Match(doc))
            {
                return doc.FileExt.TrimStart('.') == DatasetConstants.FileExtension;
            }

            return false;
        }


        /// <summary>
        /// 通过document中的数据库列表关系，获得ds文件引用的数据源类型，依次返回相应的数据源文件内容，形式为{id, Document}.
        /// </summary>
        /// <param name="datasetDoc"></param>
        /// <param name="executeSession"></param>
        /// <returns></returns>
        private async Task<IReadOnlyDictionary<string, DataSourceDocument>> GetReferenceDatasourceDocumentsAsync(
            DataSetDocument datasetDoc, IExecuteSession executeSession)
        {
            // Results are keyed by datasource id, and the ids are deduplicated first, so Add on
            // this dictionary never meets a duplicate key.
            var datasourceDocDict = new Dictionary<string, DataSourceDocument>();
            // 过滤出数据源id 
            var dsIdList = new HashSet<string>();
            //获取所有自定义SQL表数据源
            if (datasetDoc.CustomSqlTables != null && datasetDoc.CustomSqlTables.Any())
            {
                foreach (var customSqlTable in datasetDoc.CustomSqlTables)
                {
                    dsIdList.Add(customSqlTable.DataSourceId);
                }
            }

            //获取所有查询数据源
            foreach (var ds in datasetDoc.Query.DataSources)
            {
                dsIdList.Add(ds.Id);
            }

            // For example, custom SQL tables on ids A and B plus query datasources A and C cause
            // three fetches: A, B and C.
            foreach (var dsId in dsIdList)
            {
                Revision<Document> dsDocEnvelope = null;
                // The title stays empty if Value.Title throws after the envelope was fetched, and
                // that empty title then appears in the unreadable-datasource message.
                var datasourceName = string.Empty;
                try
                {
                    dsDocEnvelope = await executeSession.GetAsync<Document>(dsId, null);
                    datasourceName = dsDocEnvelope.Value.Title;
                }
                catch (InvalidOperationException ex)
                {
                    // Only the message is carried over; the original exception is not kept as an
                    // inner exception.
                    throw new DatasetDataProviderException(ex.Message);
                }
                catch (NoEntityPermissionException)
                {
                    // The user cannot read the document, so its title is fetched through an
                    // admin-impersonated session only to name it in the message.
                    datasourceName = await GetDocumentTitleAsync(executeSession, dsId);
                    throw new DatasetDataProviderException($"You have not enough permission to access reference datasource '{datasourceName}'");
                }
                catch (Exception ex)
                {
                    // Other failures are only logged, and the null check below turns them into a
                    // not-found error.
                    _logger.LogError(ex, $"Get Datasource {dsId} error.");
                }

                if (dsDocEnvelope is null)
                {
                    throw new DatasetDataProviderException($"Reference datasource document with id '{dsId}' is not found.");
                }

                DataSourceDocument dsDoc = null;
                try
                {
                    // Content read failures are logged and then reported below as an unreadable
                    // datasource, named by its title.
                    dsDoc = await executeSession.GetAttachmentContentAsync<Document, DataSourceDocument>(dsDocEnvelope);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, $"Deserialize Datasource {dsId} error.");
                }

                if (dsDoc is null)
                {
                    throw new DatasetDataProviderException($"Can't read specified datasource document '{datasourceName}'.");
                }

                datasourceDocDict.Add(dsId, dsDoc);
                dsDocEnvelope = null;
                dsDoc = null;
            }

            return datasourceDocDict;
        }

        /// <summary>
        /// Adds one entry per definition of the three known parameter types, in definition order;
        /// definitions of any other type get no entry before revision.
        /// </summary>
        private IReadOnlyList<DatasetParameterValue> ValidateAndFillParameterValues(
            IReadOnlyList<DataSetQueryParameter> queryParameters, IReadOnlyDictionary<string, string[]> runtimeParameters, IEnumerable<Claim> userClaims, bool useDefaultIsMissing)
        {
            var parameters = new List<DatasetParameterValue>();
            foreach (var parameterDef in queryParameters)
            {
                if (parameterDef.ParameterType.Equals("User Context", StringComparison.OrdinalIgnoreCase))
                {
                    // A user-context parameter only needs a claim whose type equals
                    // ParameterValue, ignoring case; its value is left null here and passed on to
                    // ReviseParameterValues.
                    var claimValues = userClaims.Where(c => c.Type.Equals(parameterDef.ParameterValue, StringComparison.InvariantCultureIgnoreCase));
                    if (!claimValues.Any())
                    {
                        throw new DatasetDataProviderException(
                            $"Command parameter {parameterDef.Name} (from user-context) is required.");
                    }

                    parameters.Add(new DatasetParameterValue { Name = parameterDef.Name, Value = null });
                }
                else if (parameterDef.ParameterType.Equals("Organization Context", StringComparison.OrdinalIgnoreCase))
                {
                    // Organization-context claim types carry a "tenant$" prefix, so a
                    // ParameterValue of "dept" matches a claim of type "Tenant$Dept".
                    var claimValues = userClaims.Where(c => c.Type.Equals("tenant$" + parameterDef.ParameterValue, StringComparison.InvariantCultureIgnoreCase));
                    if (!claimValues.Any())
                    {
                        throw new DatasetDataProviderException(
                            $"Command parameter {parameterDef.Name} (from organization-context) is required.");
                    }

                    parameters.Add(new DatasetParameterValue { Name = parameterDef.Name, Value = null });
                }
                else if (parameterDef.ParameterType.Equals("User Input", StringComparison.OrdinalIgnoreCase))
                {
                    List<object> value = null;
                    // A supplied key always wins over the default, and if its array is null the
                    // value stays null; each string is converted to the declared type, so
                    // ["1","2"] for Integer becomes [1, 2].
                    if (runtimeParameters.TryGetValue(parameterDef.Name, out var stringParameterValue))
                    {
                        if (stringParameterValue is not null)
                        {
                            value = new List<object>();
                            foreach (var str in stringParameterValue)
                            {
                                var o = ConvertParameterValue(parameterDef.Name, str, parameterDef.DataType);
                                value.Add(o);
                            }
                        }
                    }
                    else
                    {
                        // When the default fallback is allowed, a null default leaves the value
                        // null instead of throwing.
                        if (useDefaultIsMissing)
                        {
                            if (parameterDef.ParameterDefaultValue is not null)
                            {
                                value = new List<object>();
                                string[] valueDefaultList = null;
                          
                                // Multivalue defaults are stored as a JSON string array such as
                                // ["1","2"], while a single-value default is taken as one literal.
                                if (parameterDef.IsMultivalue)
                                {
                                    valueDefaultList =
                                        JsonConvert.DeserializeObject<string[]>(parameterDef.ParameterDefaultValue);
                                }
                                else
                                {
                                    valueDefaultList = new[] { parameterDef.ParameterDefaultValue };
                                }

                                foreach (var cp in valueDefaultList)
                                {
                                    var vp = ConvertParameterValue(parameterDef.Name, cp, parameterDef.DataType);
                                    value.Add(vp);
                                }                            
                            }
                        }
                        else
                        {
                            // Without the default fallback, an absent user-input key is an error
                            // even when a default exists.
                            throw new DatasetDataProviderException(
                                $"Command parameter {parameterDef.Name} (from user-input) is required.");
                        }
                    }

                    parameters.Add(new DatasetParameterValue { Name = parameterDef.Name, Value = value });
                }
            }

            // The claims are wrapped in a new principal for the revision step, which also receives
            // the multivalue names; its result is what GenerateAsync uses.
            return _datasetService.ReviseParameterValues(new ClaimsPrincipal(new ClaimsIdentity(userClaims)), parameters,
                queryParameters, queryParameters.Where(p => p.IsMultivalue).Select(p => p.Name).ToList(), false);
        }

        /// <summary>
        /// Reads only a document's title, through a session impersonating the local admin, so it
        /// works where the current user lacks permission. With a version it queries revisions by
        /// RefId and Version, otherwise the current document by Id, and if nothing matches it
        /// returns null.
        /// </summary>
        private static async Task<string> GetDocumentTitleAsync(IStorageSession storageSession, string documentId,
            int? version = null)
        {
            var adminSession = storageSession.Impersonate(Users.LocalAdmin);
            try
            {
                if (version.HasValue)
                {
                    return await
                        adminSession.QueryRevision<Document>().Where(d => d.RefId == documentId && d.Version == version.Value).Select(d => d.Value.Title)
                            .AsAsync(adminSession).FirstOrDefaultAsync();
                }
                else
                {
                    return await adminSession.Query<Document>().Where(d => d.Id == documentId)
                        .Select(d => d.Value.Title).AsAsync(adminSession).FirstOrDefaultAsync();
                }
            }
            finally
            {
                // The impersonated session is disposed on every path, including when the query
                // throws.
                adminSession?.Dispose();
            }
        }

        /// <summary>
        /// 值的类型转换
        /// </summary>
        /// <param name="paraName">参数名</param>
        /// <param name="str">待转换的值</param>
        /// <param name="dataType">目标类型</param>
        /// <returns></returns>
        private static object ConvertParameterValue(string paraName, string str, string dataType)
        {
            // Type names match exactly and case-sensitively, and an unknown type returns the
            // string unchanged.
            switch (dataType)
            {
                case "Integer":
                {
                    // int.TryParse rejects "1.5" and anything outside the Int32 range, and both
                    // raise the format error.
                    if (!int.TryParse(str, out var num))
                    {
                        throw NewFormatException();
                    }

                    return num;
                }
                case "Float":
                case "Number":
                {
                    // Float and Number both become double, parsed with the current culture.
                    if (!double.TryParse(str, out var num))
                    {
                        throw NewFormatException();
                    }

                    return num;
                }

                case "String":
                {
                    // For String, a null value becomes an empty string.
                    return str ?? string.Empty;
                }

                case "DateTime":
                case "Date":
                {
                    // Date and DateTime both yield a DateTime parsed with the current culture.
                    if (!DateTime.TryParse(str, out var num))
                    {
                        throw NewFormatException();
                    }

                    return num;
                }

                case "Boolean":
                {
                    // bool.TryParse accepts only "true" or "false", ignoring case and surrounding
                    // whitespace, so "1" or "yes" fail.
                    if (!bool.TryParse(str, out var b))
                    {
                        throw NewFormatException();
                    }

                    return b;
                }
                case "Guid":
                {
                    if (!Guid.TryParse(str, out var g))
                    {
                        throw NewFormatException();
                    }

                    return g;
                }
                default:
                {
                    return str;
                }
            }

            // Builds the error for a failed parse: a non-empty value gets code 100026 with the
            // key, parameter type, data type and value in Data, while null or empty input gets
            // only code 100017.
            ParameterFormatException NewFormatException()
            {
                if (!string.IsNullOrEmpty(str))
                {
                    var ex = new ParameterFormatException(100026,
                        $"The literal value '{str}' of constant parameter '{paraName}' can not be converted to data type {dataType}.");
                    ex.Data.Add(
                        "key", paraName);
                    ex.Data.Add(
                        "ptype", "$t(dataset:UserInput)");
                    ex.Data.Add(
                        "dtype", $"$t(dataset:{dataType})");
                    ex.Data.Add(
                        "value", str);
                    return ex;
                }

                return new ParameterFormatException(100017);
            }
        }

    }
}

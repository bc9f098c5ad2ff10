/*
 * Registers the dataset services with dependency injection and implements the service that saves
 * dataset documents and reads their rows. AddDatasetService and AddPushDatasetService register
 * singletons. The nested DatasetService uses the caller's storage session for its writes: the
 * document and its attachment, a Dataset extension record, a reference to each data source, and
 * tags. ReviseParameterValues turns constant, user-context, organization-context and user-input
 * parameters into typed values. GetDatasetRecordAsync picks a path from the file extension.
 * Streaming and push datasets ask their own services; other datasets go through
 * GetCacheOrDirectDatasetRecordAsync, which validates the model, queries directly or through the
 * cache provider, and shapes rows in GetPreviewData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Extension;
using System.Security.Claims;
using System.Linq.Expressions;
using System.Linq;
using System.Collections.Concurrent;
using System.Data.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using System.Threading;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using GrapeCity.Enterprise.Storage.Facade;
using Belrovan.CotManager.Facade;
using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Implmentations;
using StackExchange.Redis;
using CorrelationId;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.SemanticModelDataProvider.Extensibility;
using Microsoft.Extensions.Hosting;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Data.Streaming.Host;
using Microsoft.Extensions.Configuration;
using Grapecity.Enterprise.Scheduler.Facade;
using static Grapecity.Enterprise.Server.Dataset.DatasetQuery;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    /// <summary>
    /// Holds the registration extension methods and the nested DatasetService that they and the
    /// rest of the dataset code resolve.
    /// </summary>
    internal static class DatasetServiceCollectionExtension
    {


        /// <summary>
        /// DatasetService is registered as one shared instance. It keeps no per-call state, and
        /// every session, user and provider it needs comes in as a method argument.
        /// </summary>
        public static IServiceCollection AddDatasetService(this IServiceCollection services)
        {
            return services.AddSingleton<IOperativeDatasetService, DatasetService>();
        }

        public static IServiceCollection AddPushDatasetService(this IServiceCollection services, Func<IServiceProvider, string> tempDataFileDirectory = null, Func<IServiceProvider, int> writeFileBufferSize = null)
        {
            // The configuration factory runs when the configuration is first resolved. With no
            // buffer-size delegate, the buffer is 8<<20 = 8,388,608 bytes (8 MiB). With no
            // directory delegate, null is passed as the directory.
            return services.AddSingleton<IPushDatasetManagerConf>((IServiceProvider provider) => new PushDatasetManagerConf(tempDataFileDirectory?.Invoke(provider), 10, writeFileBufferSize?.Invoke(provider) ?? (8<<20)))
                .AddSingleton<ITempDirectoryProvider, TempDirectoryProvider>()
                .AddSingleton<IPushDatasetService, PushDatasetService>()
                .AddSingleton<IPushDatasetDatabaseAdapter, PushDatasetDatabaseAdapterImpl>();
        }

        /// <summary>
        /// Implements the storage side of datasets (add, update, delete of the extension record)
        /// and the read side (parameter revision, record queries, row formatting).
        /// </summary>
        class DatasetService : IOperativeDatasetService
        {
            /// <summary>
            /// Built from the factory with a null-conditional call, so it is null when no logger
            /// factory is supplied.
            /// </summary>
            private readonly ILogger _logger;
            /// <summary>
            /// Used only when an extension record is deleted, to remove the indexed data for that
            /// document first.
            /// </summary>
            private readonly Tasks.IDatasetTaskManager _taskMgr;
            public DatasetService(Tasks.IDatasetTaskManager taskMgr, ILoggerFactory loggerFactory)
            {
                _logger = loggerFactory?.CreateLogger<DatasetService>();
                _taskMgr = taskMgr;
            }


            /// <summary>
            /// The steps run in this order. Work out the incremental-update flag, upload the
            /// attachment, and add the document. Then load the referenced data sources and fail if
            /// any is missing. Then add the Dataset extension record, one reference per data
            /// source, and the tags. The returned envelope is the newly added document.
            /// </summary>
            public async Task<Envelope<Storage.Document>> AddDatasetAsync(IStorageSession session, DataSetDocument document, IReadOnlyList<string> tags, string comment, string description = null)
            {
                // This single result goes into both the document Meta string and the Dataset
                // record, so the two agree.
                var supportIncreUpdate = session.Services.GetRequiredService<IIncrementalUpdatableDatasetChecker>().SupportIncrementalUpdate(document);
                // Meta takes the form "<key>=True;" or "<key>=False;", because a bool formats as
                // True or False. An indexed dataset gets the extension that carries the indexed
                // marker.
                var model = new Storage.Document()
                {
                    Title = document.Name,
                    Description = description,
                    FileExt = document.Indexed ? DatasetConstants.FileExtensionWithCOT : DatasetConstants.FileExtension,
                    DocumentType = DatasetConstants.DocumentType,
                    IsResource = false,
                    Meta =$"{DatasetConstants.Meta_SupportIncrementalUpdate}={supportIncreUpdate};",
                };

                // The attachment id from the upload is passed to AddAsync, so the upload must come
                // first.
                var attachmentId = await session.UploadAttachmentAsync<Storage.Document, DataSetDocument>(document);
                var docEnv = await session.AddAsync<Storage.Document>(model, attachmentId, comment);
                // Ids are taken from the document's query as they are, so a data source listed
                // twice appears twice here.
                var dsIds = document.Query.DataSources.Select(ds => ds.Id).ToList();
                // Each stored document is paired with its DataSource record by DocId, keeping only
                // the multi-tenant and user-context flags. A document that has no DataSource
                // record drops out of the join here.
                var dss = await session.Query<Storage.Document>().Where(d => dsIds.Contains(d.Id))
                    .Join(session.Query<DataSource>(), d => d.Id, s => s.Value.DocId, (d, s) => new { d, UseMultiTenant = s.Value.UseMultiTenant, UseUserContext = s.Value.UseUserContext }).AsAsync(session).ToListAsync();
                // Except compares the requested ids with those the join found. Only the first
                // missing id is reported, including ids that exist as documents but have no
                // DataSource record.
                var notFoundDsId = dsIds.Except(dss.Select(ds => ds.d.Id)).FirstOrDefault();
                if (notFoundDsId != null)
                {
                    throw new EntityNotFoundException<Storage.Document>(notFoundDsId);
                }

                // The set merges tenant tokens from all connection strings, so a token used by
                // several data sources is stored once.
                var tenantContextPropertyHashset = new HashSet<string>();
                // This loop reads each data source's attachment by id. A repeated id is read
                // again, but its tokens add nothing new to the set.
                foreach (var dsId in dsIds)
                {
                    DataSourceDocument datasourceDoc = await session.GetAttachmentContentAsync<Storage.Document, DataSourceDocument>(dsId);
                    string connectionString = datasourceDoc.ConnectionString;
                    var contextProperties = Utils.ConnectionStringChecker.GetTenantContextTokens(connectionString);
                    foreach(var prop in contextProperties)
                    {
                        tenantContextPropertyHashset.Add(prop);
                    }
                }
                // Sorting gives a stable order. For example, tokens {region, dept} and {dept}
                // become "dept;region".
                var tenantContextProperties = tenantContextPropertyHashset.OrderBy(s => s).ToArray();
                // IsMultiTenant is true when any joined data source has UseMultiTenant set. With
                // no data sources, Any returns false.
                var dataset = new Dataset()
                {
                    DocId = docEnv.Id,
                    Indexed = document.Indexed,
                    IsMultiTenant = dss.Any(ds => ds.UseMultiTenant),
                    SupportIncreUpdate = supportIncreUpdate,
                    HasContextualFilters = new ContextualFilterDetector().HasContextualFilters(document),
                    TenantContextProperties= string.Join(";",tenantContextProperties)
                };
                await session.AddAsync<Dataset>(dataset);
                // Each reference records the data source version and the dataset version at save
                // time. The join can yield a row per matching DataSource record, so each such row
                // adds one reference.
                foreach (var ds in dss)
                {
                    await session.AddAsync<DocumentReference>(new DocumentReference()
                    {
                        DocumentId = docEnv.Id,
                        RefId = ds.d.Id,
                        RefVersion = ds.d.Version,
                        DocumentVersion = docEnv.Version,
                        ResourceType = ds.d.Value.DocumentType,
                        ResourceName = ds.d.Value.Title
                    });
                }

                // A null or empty tag list adds nothing. Each listed tag, duplicates included,
                // becomes its own DocumentTag row.
                if (tags?.Any() ?? false)
                {
                    foreach (var tag in tags)
                    {
                        var docTag = new DocumentTag
                        {
                            DocumentId = docEnv.Id,
                            TagId = tag
                        };
                        await session.AddAsync(docTag);
                    }
                }
                _logger.LogDebug($"Dataset document added: {document.Name}");
                return docEnv;
            }

            /// <summary>
            /// Reloads the data sources named in dataSourceInfos, then rewrites the title, Meta and
            /// extension and uploads the new attachment. It then adds a reference per data source
            /// against the new version. The Dataset extension record is refreshed only when the
            /// document is indexed; otherwise that record keeps its earlier values.
            /// </summary>
            public async Task<Envelope<Storage.Document>> UpdateDatasetAsync(IStorageSession session, Envelope<Storage.Document> docEnv, DataSetDocument document, IReadOnlyList<DataSourceInfo> dataSourceInfos, string comment)
            {
                // Distinct ensures a data source listed several times is loaded and referenced
                // only once.
                var dataSourceIds = dataSourceInfos.Select(s => s.Id).Distinct().ToList();
                var dataSources = new List<Revision<Storage.Document>>();
                foreach (var dsid in dataSourceIds)
                {
                    var dataSourceDoc = await session.GetDatasourceAsync(dsid);
                    dataSources.Add(dataSourceDoc);
                }

                var supportIncreUpdate = session.Services.GetRequiredService<IIncrementalUpdatableDatasetChecker>().SupportIncrementalUpdate(document);

                // These fields are set on the envelope before UpdateAsync so that they are saved
                // together with the new attachment.
                docEnv.Value.Title = document.Name;
                docEnv.Value.Meta = $"{DatasetConstants.Meta_SupportIncrementalUpdate}={supportIncreUpdate};";
                docEnv.Value.FileExt = document.Indexed ? DatasetConstants.FileExtensionWithCOT : DatasetConstants.FileExtension;

                var attachmentId = session.UploadAttachment<Storage.Document, DataSetDocument>(document);
                // docEnv is replaced by the returned envelope, so the references below carry the
                // updated document version.
                docEnv = await session.UpdateAsync(docEnv, attachmentId, comment);
                foreach (var ds in dataSources)
                {
                    await session.AddAsync<DocumentReference>(new DocumentReference()
                    {
                        DocumentId = docEnv.Id,
                        RefId = ds.RefId,
                        RefVersion = ds.Version,
                        DocumentVersion = docEnv.Version,
                        ResourceType = ds.Value.DocumentType,
                        ResourceName = ds.Value.Title
                    });
                }
                if(document.Indexed)
                {
                    var tenantContextPropertyHashset = new HashSet<string>();
                    // This uses the synchronous attachment read inside ForEach. The tokens are
                    // merged and sorted the same way as in AddDatasetAsync, for example
                    // "dept;region".
                    dataSourceIds.ForEach((dsId) =>
                    {
                        DataSourceDocument datasourceDoc = session.GetAttachmentContent<Storage.Document, DataSourceDocument>(dsId);
                        string connectionString = datasourceDoc.ConnectionString;
                        var contextProperties = Utils.ConnectionStringChecker.GetTenantContextTokens(connectionString);
                        foreach (var prop in contextProperties)
                        {
                            tenantContextPropertyHashset.Add(prop);
                        }
                    });
                    var tenantContextProperties = tenantContextPropertyHashset.OrderBy(s => s).ToArray();
                    // The extension record is looked up by its DocId field, not by its own id.
                    var dataset = await session.ReadCacheOrFetchAsync<Dataset>("DocId", docEnv.Id);
                    var value = dataset.Value;
                    // Multi-tenancy is recomputed from the DataSource records directly: it is true
                    // when any listed data source has UseMultiTenant set.
                    var isMultiTenant = await session.Query<DataSource>().AsAsync(session).AnyAsync(ds => dataSourceIds.Contains(ds.Value.DocId) && ds.Value.UseMultiTenant);
                    value.IsMultiTenant = isMultiTenant;
                    value.Indexed = document.Indexed;
                    dataset.Value.SupportIncreUpdate = supportIncreUpdate;
                    dataset.Value.TenantContextProperties = string.Join(";", tenantContextProperties);
                    dataset.Value.HasContextualFilters = new ContextualFilterDetector().HasContextualFilters(document);
                    await session.UpdateAsync(dataset);
                }
                return docEnv;
            }
            /// <summary>
            /// The indexed data is removed through the task manager before the extension record. If
            /// no extension record exists, only the first step takes effect.
            /// </summary>
            public async Task DeleteDatasetExtensionAsync(IStorageSession session, string docId)
            {
                await this._taskMgr.DeleteCotAsync(docId, session);
                var dstExtEnv = await session.ReadCacheOrFetchAsync<Dataset>("DocId", docId);
                if(dstExtEnv != null)
                    await session.DeleteAsync(dstExtEnv);
            }




            /// <summary>
            /// Builds the final parameter list. Constant parameters always come from the document's
            /// default values. The runtime-driven branch runs only when both lists are non-empty
            /// and ignoreUserContext is false; the default true sends callers to the second branch.
            /// In that branch, user-context and organization-context values come from the user's
            /// claims, and user input is converted to its declared type.
            /// </summary>
            public IReadOnlyList<DatasetParameterValue> ReviseParameterValues(
                ClaimsPrincipal user,
                IReadOnlyList<DatasetParameterValue> runtimeParameters,
                IReadOnlyList<DataSetQueryParameter> dsDocParameters,
                IReadOnlyList<string> multiValueParameters,
                bool ignoreUserContext = true)
            {
                var parameterValues = new List<DatasetParameterValue>();
                // Each constant's default text is parsed to its DataType, and a bad value throws.
                // So one malformed constant fails the whole call, whichever branch runs. A null
                // dsDocParameters gives an empty list.
                var constantValue = dsDocParameters?.Where(p => p.ParameterType == DatasetConstants.QueryParameterTypes.Constant)
                    .Select(cp => new DatasetParameterValue { Name = cp.Name, Value = new List<object> { ConvertConstantParameterValue(cp.Name, cp.ParameterDefaultValue, cp.DataType) } })
                    .ToList() ?? new List<DatasetParameterValue> { };

                var qparameterValues = constantValue;
                // case: remote mode; client runtime has values
                if (runtimeParameters != null && runtimeParameters.Any() && dsDocParameters != null && dsDocParameters.Any() && !ignoreUserContext)
                {

                    foreach (var runtimeParameter in runtimeParameters)
                    {
                        // The name match here is case-sensitive. A runtime parameter with no
                        // matching document parameter gives a null ParameterType and falls to the
                        // default case.
                        var dsDocParameter = dsDocParameters.FirstOrDefault(q => q.Name == runtimeParameter.Name);

                        // A parameter counts as multi-value only when its name is in the list.
                        // Otherwise FixUserContextValues rejects claim lists with more than one
                        // value.
                        var isMultiValueParameter = multiValueParameters != null && multiValueParameters.Any() && multiValueParameters.Contains(runtimeParameter.Name);
                        switch (dsDocParameter?.ParameterType)
                        {
                            case DatasetConstants.QueryParameterTypes.UserContext:
                                List<string> claimValues;
                                // The parameter value "role" in any letter case reads the role
                                // claims, with the tenant prefix removed by GetUserRoles.
                                if (dsDocParameter.ParameterValue.Equals("role", StringComparison.OrdinalIgnoreCase))
                                {
                                    claimValues = GetUserRoles(user);
                                }
                                else
                                {
                                    // Claim types are matched ignoring case. With no matching
                                    // claim the list is empty and the parameter gets an empty
                                    // value, not an error.
                                    claimValues = user.Claims.Where(c => c.Type.Equals(dsDocParameter.ParameterValue, StringComparison.OrdinalIgnoreCase)).Select(c => c.GetClaimValue()).ToList();
                                }
                                var claimValue = FixUserContextValues(claimValues, dsDocParameter.DataType, nameof(DatasetConstants.QueryParameterTypes.UserContext), dsDocParameter.ParameterValue,
                                    isMultiValueParameter);
                                parameterValues.Add(new DatasetParameterValue { Name = runtimeParameter.Name, Value = claimValue });
                                break;
                            case DatasetConstants.QueryParameterTypes.OrgnizationContext:
                                // Organization properties are looked up as claims whose type is
                                // the tenant prefix followed by the property name, compared
                                // ignoring case.
                                var orgValues = user.Claims.Where(c => c.Type.Equals($"{DatasetConstants.UserClaims.TenantProRefix}{dsDocParameter.ParameterValue}", StringComparison.OrdinalIgnoreCase))
                                        .Select(c => c.GetClaimValue()).ToList();

                                // Unlike user context, a missing organization claim is an error,
                                // and the property name is passed in the error details.
                                if (orgValues.Count == 0)
                                {
                                    var errorDic = new Dictionary<string, string> { { "propertyName", dsDocParameter.ParameterValue } };
                                    throw new DatasetPluginException("err_UserNotInOrgnization", "User does not belong to organization.", errorDic);
                                }
                                var orgValue = FixUserContextValues(orgValues, dsDocParameter.DataType, "OrganizationContext", dsDocParameter.ParameterValue,
                                    isMultiValueParameter);
                                parameterValues.Add(new DatasetParameterValue { Name = runtimeParameter.Name, Value = orgValue });
                                break;
                            case DatasetConstants.QueryParameterTypes.UserInput:
                                parameterValues.Add(new DatasetParameterValue
                                {
                                    Name = runtimeParameter.Name,
                                    Value = runtimeParameter.Value?.Select(s => ConvertRuntimeInputParameterValue(dsDocParameter.Name, s, dsDocParameter.DataType)).ToList()
                                });
                                break;
                            default:
                                // This skips constants, which are added from qparameterValues
                                // below, and runtime names the document does not define.
                                continue;
                        }
                    }
                    // Constants are appended after the runtime-driven values. A runtime entry with
                    // a constant's name was skipped above, so the name does not appear twice.
                    parameterValues.AddRange(qparameterValues); //if use All docparameters,IsConstant has no sense;
                }
                else
                {
                    // Constants go in first, so the duplicate check below keeps a runtime value
                    // from replacing a constant of the same name.
                    parameterValues.AddRange(qparameterValues);
                    // case: local mode, client runtime does not have values && some document parameters have default value
                    if (runtimeParameters != null && runtimeParameters.Any())
                    {
                        foreach (var runtimeParameter in runtimeParameters)
                        {
                            // Here names are compared ignoring case, unlike the exact match in the
                            // other branch.
                            if (!parameterValues.Any(v => v.Name.Equals(runtimeParameter.Name, StringComparison.OrdinalIgnoreCase)))
                            {
                                var dsDocParameter = dsDocParameters?.FirstOrDefault(q => q.Name == runtimeParameter.Name);

                                // When the document defines the parameter, its values are
                                // converted to the declared type. An undefined name keeps its
                                // runtime values as given.
                                parameterValues.Add(new DatasetParameterValue
                                {
                                    Name = runtimeParameter.Name,
                                    Value = dsDocParameter == null ? runtimeParameter.Value: runtimeParameter.Value?.Select(s => ConvertRuntimeInputParameterValue(dsDocParameter.Name, s, dsDocParameter.DataType)).ToList()
                                });
                            }
                        }
                    }
                }
                return parameterValues;
            }

            /// <summary>
            /// Returns the user's role claim values. Any value that begins with the user's tenant
            /// id followed by "$" has that prefix removed.
            /// </summary>
            private static List<string> GetUserRoles(ClaimsPrincipal user)
            {
                var roles = user.Claims.Where(c => c.Type.Equals(DatasetConstants.UserClaims.Role, StringComparison.OrdinalIgnoreCase)).Select(p => p.GetClaimValue());
                var tenantId = user.Claims.FirstOrDefault(c => c.Type == DatasetConstants.UserClaims.TenantId).GetClaimValue();
                if (string.IsNullOrEmpty(tenantId))
                {
                    return roles.ToList();
                }

                // With tenant id "t1", "t1$admin" becomes "admin", while "admin" and "t2$admin"
                // are left unchanged.
                return roles.Select(p => p.StartsWith(tenantId + "$") ? p.Substring(tenantId.Length + 1) : p).ToList();
            }

            /// <summary>
            /// Checks the number of values, then converts each claim string to dataType. The local
            /// helper throws only for a non-empty string that fails to parse. A null or empty
            /// string falls back to the type default: 0, 0.0, DateTime.MinValue, false or
            /// Guid.Empty.
            /// </summary>
            private static List<object> FixUserContextValues(IReadOnlyList<string> claimValues, string dataType, string parameterType, string claimKey, bool isMultiValueParameter)
            {
                // More than one value is rejected unless the parameter is multi-value. An empty
                // list passes and yields an empty result.
                if (claimValues.Count > 1 && !isMultiValueParameter)
                {
                    ParameterFormatException notSupportedMultipleValueException = new ParameterFormatException((int)ReturnErrors.NotSupportConstantMultipleValue,
                        $"The '{claimKey}' has more than 1 values but it is a single {dataType} value on {parameterType}.");
                    // These Data entries are later copied into the error context by
                    // GetCacheOrDirectDatasetRecordAsync. ptype and dtype are wrapped as
                    // "$t(dataset:...)" keys.
                    notSupportedMultipleValueException.Data.Add("key", claimKey);
                    notSupportedMultipleValueException.Data.Add("ptype", "$t(dataset:" + parameterType + ")");
                    notSupportedMultipleValueException.Data.Add("dtype", "$t(dataset:" + dataType + ")");
                    throw notSupportedMultipleValueException;
                }

                // For an Integer claim, "42" gives 42, "" gives 0, and "abc" throws a
                // ParameterFormatException.
                return claimValues.Select(value => ConvertTypedClaimValue(value)).ToList();

                object ConvertTypedClaimValue(string str)
                {
                    switch (dataType)
                    {
                        case DatasetConstants.ConstantDataType.Integer:
                            if (int.TryParse(str, out var qInt)) { return qInt; }
                            newFormatException(); return 0;
                        case DatasetConstants.ConstantDataType.Float:
                        // Float and Number both parse to double. TryParse follows the current
                        // culture, so the decimal separator depends on it.
                        case DatasetConstants.ConstantDataType.Number: //VALIDATOR: float token
                            if (double.TryParse(str, out var qFloat)) { return qFloat; }
                            newFormatException(); return 0.0;
                        case DatasetConstants.ConstantDataType.String:
                            return str;
                        case DatasetConstants.ConstantDataType.DateTime:
                            if (DateTime.TryParse(str, out var qDateTime)) { return qDateTime; }
                            newFormatException(); return DateTime.MinValue;
                        case DatasetConstants.ConstantDataType.Date:
                            if (DateTime.TryParse(str, out var qDate)) { return qDate; }
                            newFormatException(); return DateTime.MinValue;
                        case DatasetConstants.ConstantDataType.Boolean:
                            if (Boolean.TryParse(str, out var qBool)) { return qBool; }
                            newFormatException(); return false;
                        case DatasetConstants.ConstantDataType.Guid:
                            if (Guid.TryParse(str, out var qGuid)) { return qGuid; }
                            newFormatException(); return default(Guid);
                        default:
                            // Unknown data types return the claim string unchanged.
                            return str; //now ignores the type
                    }

                    // Returns without throwing for null or empty input, which lets the caller
                    // return its type default.
                    void newFormatException()
                    {
                        if (!string.IsNullOrEmpty(str))
                        {
                            ParameterFormatException formatException = new ParameterFormatException((int)ReturnErrors.ParseUserContextValueFailed,
                            $"The '{claimKey}' with the value of '{str}' on {parameterType} is an invalid {dataType} value.");
                            formatException.Data.Add("key", claimKey);
                            formatException.Data.Add("ptype", "$t(dataset:" + parameterType + ")");
                            formatException.Data.Add("dtype", "$t(dataset:" + dataType + ")");
                            formatException.Data.Add("value", str);
                            throw formatException;
                        }
                    }
                }
            }

            /// <summary>
            /// Parses a constant's stored default text to its declared type. Unlike the claim
            /// conversion, any parse failure throws. Non-empty text gets a detailed error that
            /// names the parameter and value; null or empty text gets the UserInputParameterNull
            /// error. For example, Integer "12" gives 12, while Boolean "yes" fails because bool
            /// parsing accepts only true or false.
            /// </summary>
            private static object ConvertConstantParameterValue(string paraName, string str, string dataType)
            {
                switch (dataType)
                {
                    case DatasetConstants.ConstantDataType.Integer:
                        if (int.TryParse(str, out var qInt)) { return qInt; }
                        throw newFormatException();
                    case DatasetConstants.ConstantDataType.Float:
                    case DatasetConstants.ConstantDataType.Number: //VALIDATOR: float token
                        if (double.TryParse(str, out var qFloat)) { return qFloat; }
                        throw newFormatException();
                    case DatasetConstants.ConstantDataType.String:
                        // A null string constant becomes an empty string, so string constants are
                        // never null.
                        return str ?? string.Empty;
                    case DatasetConstants.ConstantDataType.DateTime:
                    // Date and DateTime share one parse, so a Date constant keeps any time part in
                    // its text.
                    case DatasetConstants.ConstantDataType.Date:
                        if (DateTime.TryParse(str, out var qDateTime)) { return qDateTime; }
                        throw newFormatException();
                    case DatasetConstants.ConstantDataType.Boolean:
                        if (Boolean.TryParse(str, out var qBool)) { return qBool; }
                        throw newFormatException();
                    case DatasetConstants.ConstantDataType.Guid:
                        if (Guid.TryParse(str, out var qGuid)) { return qGuid; }
                        throw newFormatException();
                    default:
                        return str; //now ignores the type
                }

                ParameterFormatException newFormatException()
                {
                    if (!string.IsNullOrEmpty(str))
                    {
                        ParameterFormatException formatException = new((int)ReturnErrors.ParseConstantParameterValueFailed,
                        $"The literal value '{str}' of constant parameter '{paraName}' can not be converted to data type {dataType}.");
                        formatException.Data.Add("key", paraName);
                        formatException.Data.Add("ptype", "$t(dataset:" + DatasetConstants.QueryParameterTypes.Constant + ")");
                        formatException.Data.Add("dtype", "$t(dataset:"+dataType+")");
                        formatException.Data.Add("value", str);

                        return formatException;
                    }
                    else
                        return new ParameterFormatException(((int)ReturnErrors.UserInputParameterNull));
                    
                }
            }

            /// <summary>
            /// Converts one runtime input value. Strings are parsed only for date and Guid types,
            /// date wrappers are unwrapped, and numbers and booleans pass through as sent. Any
            /// value that is not a string and not a wrapper passes through unchanged for dates and
            /// Guids.
            /// </summary>
            private static object ConvertRuntimeInputParameterValue(string paraName, object value, string dataType)
            {
                switch (dataType)
                {
                    case DatasetConstants.ConstantDataType.DateTime:
                    case DatasetConstants.ConstantDataType.Date:
                        if (value is string vstr)
                        {
                            // The text is parsed with its offset, then .DateTime keeps the clock
                            // time and drops the offset. So input carrying +02:00 keeps its hour
                            // value.
                            if (DateTimeOffset.TryParse(vstr, out var qDateTime)) { return qDateTime.DateTime; }
                            throw newFormatException();
                        }
                        else if (value is DateTimeEx valueInstance)
                        {
                            // A date wrapper sent by the client yields its date value for
                            // date-typed parameters.
                            var date = valueInstance.DateValue;
                            return date;
                        }
                        return value;
                    case DatasetConstants.ConstantDataType.Guid:
                        if (value is string guidStr)
                        {
                            if (Guid.TryParse(guidStr, out var qGuid)) { return qGuid; }
                            throw newFormatException();
                        }
                        return value;
                    case DatasetConstants.ConstantDataType.String:
                        if (value is string)
                        {
                            return value;
                        }
                        else if (value is DateTimeEx v)
                        {
                            // For string parameters, the wrapper yields its string form instead of
                            // its date value.
                            return v.StrValue;
                        }
                        // Other non-string values go through ToString, and null stays null.
                        return value?.ToString();
                    case DatasetConstants.ConstantDataType.Integer:
                    case DatasetConstants.ConstantDataType.Float:
                    case DatasetConstants.ConstantDataType.Number:
                    case DatasetConstants.ConstantDataType.Boolean:
                        return value;
                    default:
                        return value; //now ignores the type
                }
                // This helper always builds the detailed error, even for empty text, and labels
                // the parameter type as Constant.
                ParameterFormatException newFormatException()
                {
                    ParameterFormatException formatException = new((int)ReturnErrors.ParseConstantParameterValueFailed,
                    $"The literal value '{value}' of constant parameter '{paraName}' can not be converted to data type {dataType}.");
                    formatException.Data.Add("key", paraName);
                    formatException.Data.Add("ptype", "$t(dataset:" + DatasetConstants.QueryParameterTypes.Constant + ")");
                    formatException.Data.Add("dtype", "$t(dataset:" + dataType + ")");
                    formatException.Data.Add("value", value);
                    return formatException;
                }
            }

            /// <summary>
            /// Reports failure through the tuple rather than by throwing. An empty id or a failed
            /// lookup gives success false and a message. On success, the attachment is read as the
            /// model type that matches the document's file extension.
            /// </summary>
            public async Task<(bool success, object dataset, Envelope<Storage.Document> envelope, string errorMsg)> GetDataSetDocumentByDocIdAsync(string documentId, IStorageSession documentSession)
            {
                if (string.IsNullOrEmpty(documentId))
                {
                    return (false, null, null, "Invalid parameter.");
                }

                Envelope<Storage.Document> model;
                try
                {
                    // checks the validity of the dataset document
                    // The document actually hold a non-existent one(the dataset table object on the database has delete the dataset document.)
                    model = await documentSession.GetAsync<Storage.Document>(documentId);
                }
                catch (System.Exception ex)
                {
                    // Any exception from the lookup is logged and turned into the failure tuple,
                    // so callers never see it.
                    _logger.LogError(ex, $"Document ID is invalid, DocumentId is {documentId}");
                    return (false, null, null, $"Document ID is invalid, DocumentId is {documentId}");
                }

                object dataModel;

                // Leading dots are trimmed, so ".ext" and "ext" both match the constant.
                // Extensions other than streaming and push are read as a DataSetDocument.
                if (model.Value.FileExt.TrimStart(new char[] { '.' }) == DatasetConstants.StreamingDatasetFileExtension)
                {
                    dataModel = await documentSession.GetAttachmentContentAsync<Storage.Document, StreamingDatasetModel>(
                    documentId);
                }
                else if (model.Value.FileExt.TrimStart(new char[] { '.' }) == DatasetConstants.PushDatasetFileExtension)
                {
                    dataModel = await documentSession.GetAttachmentContentAsync<Storage.Document, PushDatasetModel>(
                    documentId);
                }
                else
                {
                    dataModel = await documentSession.GetAttachmentContentAsync<Storage.Document, DataSetDocument>(
                    documentId);
                }

                return (true, dataModel, model, "");
            }

            /// <summary>
            /// Fills in missing parameters, builds the query parameter, and validates the model. A
            /// non-indexed dataset is then queried directly; an indexed one is read through the
            /// cache provider. Both paths end in GetPreviewData, limited to rowCount rows (default
            /// 100). Parameter, lookup and validation failures all come out as
            /// GetDatasetRecordException.
            /// </summary>
            public async Task<FileWriter.FileContent> GetCacheOrDirectDatasetRecordAsync(string documentId, DataSetDocument dataModel, IReadOnlyList<DatasetParameterValue> parameterValueList, IExecuteSession documentSession, IDatasetManager datasetManager, IHttpContextAccessor httpContextAccessor, IDatasetModelValidatorFactory modelValidatorFactory, ClaimsPrincipal user, bool usePreviewFormatter, CancellationToken cancelToken, int rowCount = 100)
            {
                var parameterValues = parameterValueList?.ToList() ?? new List<DatasetParameterValue>();

                // queryParameters + customer user parameterValues.
                // Case:If relations changed, the details dataset has more parameters than user had provided.
                // We gave them back. And the validation will tell user lacking of user parameters
                dataModel.Query.QueryParameters.ForEach(qParam =>
                {
                    if (qParam.ParameterType != DatasetConstants.QueryParameterTypes.UserInput
                    && qParam.ParameterType != DatasetConstants.QueryParameterTypes.Constant)//parameterValueList exceptions
                    {
                        parameterValues.Add(new DatasetParameterValue() { Name = qParam.Name, Value = null });
                    }
                });
                FennetixQueryParameter parameter = null;
                try
                {
                    // Parameter format and entity-not-found errors are rewrapped below so callers
                    // handle a single exception type.
                    parameter = await FennetixQueryParameterHelper.CreateQueryParameterAsync(user, documentSession, dataModel, true, parameterValues);
                    FennetixQueryParameterHelper.DatasetModelConverterWithDisplayName(parameter, true);
                }
                catch (ParameterFormatException ex)
                {
                    Dictionary<string, object> context = new Dictionary<string, object>();
                    // Copies the exception's Data entries, such as key, ptype, dtype and value,
                    // into the error context under their string keys.
                    foreach (object key in ex.Data.Keys)
                    {
                        context.Add(key.ToString(), ex.Data[key]);
                    }

                    throw new GetDatasetRecordException(ex.ErrorCode, ex.Message, new ErrorResult(ex.ErrorCode, ex.Message, context));
                }
                catch (EntityNotFoundException e)
                {
                    throw new GetDatasetRecordException(e.ErrorCode, e.Message, new ErrorResult(e.ErrorCode, e.Message, null));
                }


                // Runs three checks: field references, parameters and incremental update. Only
                // non-warning results stop the call.
                var validator = modelValidatorFactory.Build(ctx => ctx.AddValidationItem<DatasetModelValidators.CheckFieldReferencesValidator>()
                    .AddValidationItem<DatasetModelValidators.CheckParametersValidator>()
                    .AddValidationItem<DatasetModelValidators.CheckIncrementalUpdateDatasetValidator>());
                var validationResults = validator.Validate(new DatasetModelValidatorContext()
                {
                    DatasetDoc = dataModel,
                    DatasourceInfoList = parameter.DataSourceInfos.ToList()
                });

                if (validationResults.Any(r => !r.IsWarning))
                {
                    // Only the first error is reported, together with its Variables as the error
                    // context.
                    var error = validationResults.First(r => !r.IsWarning);// first
                    throw new GetDatasetRecordException(error.ErrorCode, error.Message, new ErrorResult(error.ErrorCode, error.Message, error.Variables));
                }

                // Only the document's Indexed flag chooses the path. The indexed path reloads the
                // envelope so the cache provider gets the stored document value.
                if (!dataModel.Indexed)
                {
                    // Hot or cold edge not in indexed mode will go here
                    (IResultProvider result, ResourceCleanUp cleanUp) = datasetManager.QueryData(parameter, rowCount);
                    return GetPreviewData(result, cleanUp, usePreviewFormatter);
                }
                else
                {
                    // local datasource indexed mode or other datasource type
                    var env = await documentSession.GetAsync<Storage.Document>(documentId);
                    (IResultProvider result, ResourceCleanUp cleanUp, Exception exception) = await FetchDataFromCacheAsync(env, documentSession, user, cancelToken, rowCount);
                    // The cache fetch returns its failure instead of throwing, and it is raised
                    // here.
                    if (exception != null)
                    {
                        throw exception;
                    }
                    return GetPreviewData(result, cleanUp, usePreviewFormatter);
                }
            }

            /// <summary>
            /// Builds a dataset query for the document, runs it through the provider picked for the
            /// stored document, and adapts the rows to IResultProvider. A failure from the provider
            /// is returned as the third tuple item, with the other two null.
            /// </summary>
            private async Task<(IResultProvider result, ResourceCleanUp cleanUp, Exception queryEndpointException)> FetchDataFromCacheAsync(Envelope<Storage.Document> env, IExecuteSession executeSession, ClaimsPrincipal user, CancellationToken cancelToken, int rowCount)
            {
                QueryResultModel queryResultSet;
                var query = new QueryModel()
                {
                    DocumentId = env.Id,
                    DataProvider = DataProvider.Dataset,
                    StorageSession = executeSession,
                };
                // The provider factory comes from the session's own services, keyed by provider
                // kind and the stored document value.
                IResultSetDataProviderFactory resultSetDataProviderFactory = executeSession.Services.GetRequiredService<IResultSetDataProviderFactory>();
                IResultSetDataProvider dataProvider = resultSetDataProviderFactory.GetDataProvider(query.DataProvider, env.Value);
                // DocumentTitle is always "temp". Parameters, query and options come from a fresh
                // QueryModel, so only the id, session, user claims and rowCount come from the
                // caller.
                GenerateInfo info = new GenerateInfo
                {
                    DocumentId = query.DocumentId,
                    DocumentTitle = "temp",
                    Parameters = query.QueryParameters,
                    QueryType = query.QueryType,
                    Query = query.Query,
                    Session = query.StorageSession,
                    UserClaims = user.Claims,
                    MissParameterHandle = query.Options.MissParameterHandle,
                    RowLimit = rowCount,
                };
                try
                {
                    queryResultSet = await dataProvider.GenerateAsync(info, cancelToken);
                }
                catch (Exception queryEndpointException)
                {
                    return (null, null, queryEndpointException);
                }
                // convert from QueryResultModel to IResultProvider
                var sourceTable = new SourceTable(false);
                // Each row is cast to object[]. The casts are applied lazily as the rows are
                // enumerated.
                sourceTable.Rows = queryResultSet.Rows.Cast<object[]>();
                sourceTable.Columns = queryResultSet.Columns.Select(c => (name: c.ColumnName, c.DataType)).ToArray();
                IResultProvider resultset = sourceTable.ToTableContext();
                var cleanup = new ResourceCleanUp();
                // The cleanup action disposes the query result. A failure there is logged by
                // message and not rethrown.
                cleanup.Add(() =>
                {
                    try
                    {
                        queryResultSet.Dispose();
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex.Message);
                    }
                });
                return (resultset, cleanup, null);
            }

            /// <summary>
            /// Formats the rows with the preview or the export formatter config, then reads the
            /// columns and copies every row into lists. All rows are held in memory at once, so
            /// rowCount bounds the size.
            /// </summary>
            private static FileWriter.FileContent GetPreviewData(IResultProvider result, ResourceCleanUp resourceCleanUp, bool usePreviewFormatter)
            {
                IResultProvider formatData = null;
                if (usePreviewFormatter)
                {
                    formatData = result.FormatData(new BelrovanPreviewDataFormatterConfig());
                }
                else
                {
                    formatData = result.FormatData(new BelrovanExportDataFormatterConfig());
                }
                var cols = new List<ColDefinition>();
                foreach (var (Name, Type) in formatData.GetColumns())
                {
                    // The type name comes from Type.Name; for example, a DateTime column becomes
                    // "DateTime", which ConvertDateToString recognises.
                    cols.Add(new ColDefinition { Name = Name, DataType = Type.Name });
                }

                // The cleanup is handed over together with the rows, so the formatter's rows and
                // the resources behind them travel as one enumerable.
                RowCollectionEnumerable resultRows = new RowCollectionEnumerable(formatData.GetRows(), resourceCleanUp);
                var rows = resultRows.ToList();

                var fileContent = new FileWriter.FileContent
                {
                    Cols = cols,
                    Rows = rows.Select(item => item.ToList()).ToList(),
                };
                return fileContent;
            }

            /// <summary>
            /// Chooses the data source from the extension, compared exactly with no dot trimming.
            /// Streaming and push datasets query their own services, and their date cells become
            /// strings. Other datasets are treated as a DataSetDocument with a user-input parameter
            /// check, and run through GetCacheOrDirectDatasetRecordAsync with the export formatter.
            /// advancedSetting.limit caps the row count on every path.
            /// </summary>
            public async Task<FileWriter.FileContent> GetDatasetRecordAsync(
                string id,
                object dataModel,
                string dataModelFileExtension,
                CancellationToken cancelToken,
                DatasetExportModel model,
                ClaimsPrincipal User,
                IServiceProvider scopedServiceProvider)
            {
                int limitInt = model.advancedSetting.limit;

                FileWriter.FileContent result = new FileWriter.FileContent();

                if (dataModelFileExtension == DatasetConstants.StreamingDatasetFileExtension)
                {
                    IStreamingDatasetService streamingDatasetService = scopedServiceProvider.GetRequiredService<IStreamingDatasetService>();
                    var databaseOperationService = scopedServiceProvider.GetRequiredService<IDatabaseOperationService>();

                    var (streamingRows, streamingColumns) = await streamingDatasetService.
                        GetAllStreamingDatasetDataAsync(id, (StreamingDatasetModel)dataModel, databaseOperationService, limitInt);

                    result.Cols = streamingColumns;
                    // Streaming rows are copied into lists so ConvertDateToString can index each
                    // cell by column position.
                    result.Rows = ConvertDateToString(streamingRows.Select(item => item.ToList()).ToList(), streamingColumns);

                }
                else if (dataModelFileExtension == DatasetConstants.PushDatasetFileExtension)
                {
                    var pushDatasetDatabaseAdapter = scopedServiceProvider.GetRequiredService<IPushDatasetDatabaseAdapter>();

                    var (pushRows, pushColumns) = await pushDatasetDatabaseAdapter.QueryDataAsync(id, (PushDatasetModel)dataModel, limitInt);

                    // Push columns are mapped to definitions with Type.Name, and these definitions
                    // decide which cells are converted.
                    result.Cols = pushColumns.Select(item => new ColDefinition { Name = item.Name, DataType = item.Type.Name }).ToList();
                    result.Rows = ConvertDateToString(pushRows.Select(item => item.ToList()).ToList(), result.Cols);
                }
                else
                {
                    var userInputParameters = ((DataSetDocument)dataModel).Query.QueryParameters.Where(qParam => qParam.ParameterType == DatasetConstants.QueryParameterTypes.UserInput)
                            .ToList();

                    var validParameters = model.parameters == null ? null : model.parameters.ToList();

                    // A supplied parameter list must have exactly as many entries as the document
                    // has user-input parameters. For example, two defined and one sent fails. A
                    // null list skips the check.
                    if (validParameters != null && !(userInputParameters.Count() == validParameters.Count))
                    {
                        var errorResult = new ErrorResult(Utils.DatasetPluginErrors.InvalidParameterError("Invalid User Parameters "));
                        throw new GetDatasetRecordException((int)ReturnErrors.InvalidRuntimeParameter, "Invalid User Parameters ", errorResult);
                    }

                    var datasetManager = scopedServiceProvider.GetRequiredService<IDatasetManager>();
                    // The service is resolved from the scoped provider, so the call goes through
                    // whatever IOperativeDatasetService is registered.
                    var datasetService = scopedServiceProvider.GetRequiredService<Services.IOperativeDatasetService>();
                    var documentSession = scopedServiceProvider.GetRequiredService<IExecuteSession>();
                    var httpContextAccessor = scopedServiceProvider.GetRequiredService<IHttpContextAccessor>();
                    var modelValidatorFactory = scopedServiceProvider.GetRequiredService<IDatasetModelValidatorFactory>();
                    // false selects the export formatter, and limitInt replaces the default
                    // 100-row limit.
                    result = await datasetService.GetCacheOrDirectDatasetRecordAsync(id, (DataSetDocument)dataModel, validParameters, documentSession, datasetManager,
                        httpContextAccessor, modelValidatorFactory, User, false, cancelToken, limitInt);
                }



                return result;
            }

            /// <summary>
            /// Converts each cell to its ToString form when its column's DataType is exactly
            /// "DateTime" or "Date", and leaves other cells alone. Cells are paired with columns by
            /// position, so each row must have no more cells than there are columns. A null date
            /// cell stays null.
            /// </summary>
            private List<List<object>> ConvertDateToString(List<List<object>> rows, List<ColDefinition> columns)
            {
                return rows.Select(item => item.Select((value, index) =>
                {
                    if (columns[index].DataType.Equals("DateTime") || columns[index].DataType.Equals("Date"))
                    {
                        return value?.ToString();
                    }

                    return value;
                }).ToList()).ToList();
            }
        }
    }

}

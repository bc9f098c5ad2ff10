/*
 * Creates, connection-tests and updates data source documents through the storage session and
 * provider manager. AddDataSourceAsync checks its input and collects errors. For web JSON sources
 * it builds a per-endpoint schema, then either hands the source to an extraction task or stores
 * the document at once. TestConnectionAsync first checks that every user-context token in the
 * connection string matches a claim type of the current user, then tries to connect.
 * UpdateDataSourceAsync either rewrites the document in place or schedules a background task. That
 * task moves the extension document's Status through Processing to Finished or Failed and uses the
 * shared FileContentDict cache, keyed by data source file id, to hand file content to the
 * extraction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using GrapeCity.Enterprise.Data.DatasetManager;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Dataset.Tasks;
using Document = Grapecity.Enterprise.Server.Storage.Document;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;

namespace Grapecity.Enterprise.Server.Dataset;

/// <summary>
/// Holds the injected services and uses them across all three operations. The injected session is
/// used for synchronous work, while the background update task opens its own sessions through
/// sessionFactory.
/// </summary>
class DataSourceAPIService : IDataSourceAPIService
{
    private IServiceProvider serviceProvider;
    private IStorageSession session;
    private IHttpContextAccessor httpContextAccessor;
    private IProviderManager providerManager;
    private IOperativeDataSourceService datasourceSvc;
    private IConfiguration config;
    /// <summary>
    /// Used only for the license document-count check, which runs only when ProductEdition is "ZH".
    /// </summary>
    private ILicenseService checkDocumentsCountService;
    /// <summary>
    /// Passed only to CreateDataExtractionTask in the create path; sessionFactory, of the same
    /// interface type, opens the sessions used by the update task.
    /// </summary>
    private IStorageSessionFactory docEngine;
    private IDatasetManager datasetManager;
    private IDatasetTaskManager taskMgr;
    private ISchemaDefinitionService schemaDefinitionService;
    private IStorageSessionFactory sessionFactory;
    private IAuditLogService auditLogService;
    private CorrelationId.Abstractions.ICorrelationContextAccessor correlationContextAccessor;
    private DataExtractionConfig extractionConfig;
    /// <summary>
    /// Used only inside the update task to log why a stage failed before the task rethrows.
    /// </summary>
    private Microsoft.Extensions.Logging.ILogger<DatasetPlugin> logger;
    private IProviderManagerFactory providerManagerFactory;

    /// <summary>
    /// Stores each dependency as given and does no null checks, so a missing service only fails
    /// when a method first uses it.
    /// </summary>
    public DataSourceAPIService(
        IServiceProvider serviceProvider_,
        IStorageSession session_,
        IHttpContextAccessor httpContextAccessor_,
        IProviderManager providerManager_,
        IOperativeDataSourceService datasourceSvc_,
        IConfiguration config_,
        ILicenseService checkDocumentsCountService_,
        IStorageSessionFactory docEngine_,
        IDatasetManager datasetManager_,
        IDatasetTaskManager taskMgr_,
        ISchemaDefinitionService schemaDefinitionService_,
        IStorageSessionFactory sessionFactory_,
        IProviderManagerFactory providerManagerFactory_,
        IAuditLogService auditLogService_,
        CorrelationId.Abstractions.ICorrelationContextAccessor correlationContextAccessor_,
        DataExtractionConfig extractionConfig_,
        Microsoft.Extensions.Logging.ILogger<DatasetPlugin> logger_)
    {
        this.serviceProvider = serviceProvider_;
        this.session = session_;
        this.httpContextAccessor = httpContextAccessor_;
        this.providerManager = providerManager_;
        this.datasourceSvc = datasourceSvc_;
        this.config = config_;
        this.checkDocumentsCountService = checkDocumentsCountService_;
        this.docEngine = docEngine_;
        this.datasetManager = datasetManager_;
        this.taskMgr = taskMgr_;
        this.schemaDefinitionService = schemaDefinitionService_;
        this.sessionFactory = sessionFactory_;
        this.auditLogService = auditLogService_;
        this.correlationContextAccessor = correlationContextAccessor_;
        this.extractionConfig = extractionConfig_;
        this.logger = logger_;
        this.providerManagerFactory = providerManagerFactory_;
    }

    /// <summary>
    /// Validates the request, optionally enriches a web JSON connection string with a schema, then
    /// takes one of two paths. When the provider can import to the local database and extraction
    /// was requested, it starts an extraction task and returns "TaskId=&lt;id&gt;" as the first
    /// element of Data. Otherwise it stores the document and returns its id. Problems are reported
    /// through Errors rather than thrown.
    /// </summary>
    public async Task<AddDataSourceReturnViewModel> AddDataSourceAsync(AddDataSourceViewModel model)
    {
        // Parameter copying
        var name = model.Name;
        var provider = model.Provider;
        var useAdvancedConfig = model.UseAdvancedConfig;
        var extractInDatabase = model.ExtractInDatabase;
        var connectionString = model.ConnectionString;
        var mappingConfigString = model.MappingConfig;
        // A null MappingConfig is replaced by an empty string so the deserializer is never given
        // null.
        var mappingConfigs = JsonConvert.DeserializeObject<List<GrapeCity.Enterprise.Data.Abstraction.TableMappingInfo>>(mappingConfigString ?? "");
        // May be null for an unknown provider; that case is reported below, and the early return
        // prevents providerInfo from being dereferenced later.
        var providerInfo = providerManager.GetProviderInfo(provider);

        // Return balue
        var rtn = new AddDataSourceReturnViewModel();

        // The license check returns at once, so the name, provider and connection string checks
        // that follow are skipped when the licensed count is exceeded.
        if (config["ProductEdition"] == "ZH")
        {
            if (checkDocumentsCountService.DocumentsExceedLicensedCount("data"))
            {
                rtn.Errors.Add(new ExecuteError() { Code = 100011, Message = "You don't have enough license to create data source.", Context = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) });
                return rtn;
            }
        }
        // The checks from here on add their errors without returning, so a caller can receive
        // several errors together, for example an invalid name and an empty connection string in
        // one reply.
        if (!Utils.Utils.IsValidDocumentName(name))
        {
            rtn.Errors.Add(new ExecuteError() { Code = 100013, Message = "Invalid document name. Document name can not be empty and please do not use restricted symbols < > \\ : ? * / | \" and do not use . (dot) as the first symbol in the document name.", Context = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) });
        }
        if (string.IsNullOrEmpty(provider))
        {
            rtn.Errors.Add(new ExecuteError() { Code = 100007, Message = "Data privder can not be empty.", Context = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) });
        }
        if (string.IsNullOrEmpty(connectionString))
        {
            rtn.Errors.Add(new ExecuteError() { Code = 100008, Message = "Connection string can not be empty.", Context = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) });
        }
        if (providerInfo == null)
        {
            rtn.Errors.Add(new ExecuteError() { Code = 100005, Message = "Data provider not found.", Context = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) {
                { "name", provider}
            } });
        }

        //Find the datasource with the same name and type is DataSource itself
        var datasourceDoc = await session.Query<Document>().Where(d => d.Value.DocumentType == DataSourceConstants.DocumentType && d.Value.Title.ToLower() == name.ToLower()).AsAsync(session).AnyAsync();
        // The title comparison lowercases both sides, so "Sales" and "sales" count as the same
        // data source.
        if (datasourceDoc)
        {
            rtn.Errors.Add(new ExecuteError() { Code = 100003, Message = "Data source already exists.", Context = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) {
                {"name", name }
            } });
        }
        // Single exit for every error collected above; nothing has been written to storage yet.
        if (rtn.Errors.Any()) return rtn;

        //For JSON Web type add the corresponding web type json Schema
        if (provider.ToLower() == "json")
        {
            // Applies only to JSON sources whose SourceType is "Web" and that carry no
            // SchemaDefinition yet; a schema is fetched per endpoint and appended to the
            // connection string.
            var builder = new GrapeCity.Enterprise.Data.DataSource.Common.AdoBase.GCConnectionStringBuilder(connectionString);
            var isWebType = "Web".Equals(builder.GetItem("SourceType"), StringComparison.OrdinalIgnoreCase);
            var hasSchemaDefinition = builder.GetItem("SchemaDefinition") != null;
            if (isWebType && !hasSchemaDefinition)
            {
                JsonschemaDefinition schemas = new JsonschemaDefinition();

                GrapeCity.Data.DataSource.Common.Abstraction.WebConfig.WebConfigWithMultiBaseURI baseUriWebConfig = JsonConvert.DeserializeObject<GrapeCity.Data.DataSource.Common.Abstraction.WebConfig.WebConfigWithMultiBaseURI>(builder.GetItem("WebConfigWithMultiBaseURI"));
                var sourceType = builder.GetItem("SourceType");
                var sip = builder.GetItem("SIP");

                // The copy shares authorizations, base URIs and data type with the stored config;
                // its endpoint list is narrowed to one endpoint on each pass of the loop.
                var tempBaseUriWebConfig = new GrapeCity.Data.DataSource.Common.Abstraction.WebConfig.WebConfigWithMultiBaseURI();
                tempBaseUriWebConfig.Authorizations = baseUriWebConfig.Authorizations;
                tempBaseUriWebConfig.BaseURIs = baseUriWebConfig.BaseURIs;
                tempBaseUriWebConfig.DataType = baseUriWebConfig.DataType;
                tempBaseUriWebConfig.Endpoints = baseUriWebConfig.Endpoints;

                // The loop walks a snapshot taken by ToList, so clearing and refilling the
                // endpoint list inside the loop does not disturb the enumeration.
                foreach (var endpoint in baseUriWebConfig.Endpoints.ToList())
                {
                    tempBaseUriWebConfig.Endpoints.Clear();
                    tempBaseUriWebConfig.Endpoints.Add(endpoint);
                    // Wraps the JSON in double quotes and doubles any inner quote, so the value
                    // survives as one quoted connection-string item; for example {"a":1} becomes
                    // "{""a"":1}".
                    var baseUriWebConfigText = "\"" + JsonConvert.SerializeObject(tempBaseUriWebConfig).Replace("\"", "\"\"") + "\"";

                    // Builds a minimal connection string with only SIP, SourceType and the
                    // one-endpoint config, so the schema service describes that single endpoint.
                    var schemaDefinitionViewModel = new GetSchemaDefinitionViewModel
                    {
                        Provider = provider,
                        ConnectionString = $"SIP=\"{sip}\";SourceType=\"{sourceType}\";WebConfigWithMultiBaseURI={baseUriWebConfigText};"
                    };
                    // On any schema error the method returns at once with code 10027, and the
                    // tables gathered for earlier endpoints are discarded.
                    var schemaDefinition = schemaDefinitionService.GetSchemaDefinition(schemaDefinitionViewModel, out var err);
                    if (err != null)
                    {
                        rtn.Errors.Add(new ExecuteError() { Code = 10027, Message = "Get schema failed. Please verify your settings and make sure the server allows remote connections." });
                        return rtn;
                    }
                    // Each schema row is read as column name in position 0 and data type in
                    // position 1, and every column is tagged with the endpoint's name as its
                    // table.
                    var table = new JsonSchemaTable()
                    {
                        Name = endpoint.Name,
                        Columns = schemaDefinition.Rows.Select(r =>
                        {
                            var c = new JsonSchemaColumn();
                            c.ColumnName = r[0] as string;
                            c.DataType = r[1] as string;
                            c.TableName = endpoint.Name;
                            return c;
                        }).ToList()
                    };

                    schemas.Tables.Add(table);
                }


                // Adds a separator only when one is missing; for example "SourceType=Web" becomes
                // "SourceType=Web;SchemaDefinition={...}".
                var cb = new StringBuilder(connectionString);
                if (!connectionString.EndsWith(";"))
                {
                    cb.Append(";");
                }

                // Schema properties are written in camelCase, so Tables is written as "tables"
                // inside SchemaDefinition.
                var setting = new JsonSerializerSettings
                {
                    ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
                };
                cb.Append($"SchemaDefinition={JsonConvert.SerializeObject(schemas, setting)}");
                connectionString = cb.ToString();
            }
        }

        // This branch needs both a provider that can import to the local database and an
        // extraction request; if either is missing, the document is stored directly below.
        if (providerInfo.FuncCanImportToLocalDb(connectionString) && extractInDatabase)
        {
            var task = this.datasourceSvc.CreateDataExtractionTask(session.CurrentUser, docEngine, datasetManager, new DataSourceDocument
            {
                Name = name,
                Provider = provider,
                ConnectionString = connectionString,
                MappingConfigs = mappingConfigs
            }, taskMgr);
            // The audit entry records the task id in place of a document id, with version "1".
            Utils.AuditLogImpl.AddDocumentAuditLog(serviceProvider, "Create", task.TaskId, name, "dsc", "1", "Document created successfully");


            // Data carries "TaskId=<id>" instead of a document id so the caller can track the
            // extraction task.
            rtn.Data = ($"TaskId={task.TaskId}", name, provider);
            return rtn;
        }


        // Direct-store path: any exception here is turned into entries in Errors instead of
        // reaching the caller.
        try
        {
            var content = new DataSourceDocument()
            {
                Provider = provider,
                UseAdvancedConfig = useAdvancedConfig,
                ConnectionString = connectionString,
                MappingConfigs = mappingConfigs,
            };
            // When the connection string references an uploaded data source file, that file's name
            // is looked up and passed along with the new document.
            var dsfId = DataSourceFileHelper.GetDataSourceFileIdFromConnectionString(connectionString);
            var dataSourceFileName = string.Empty;
            if (dsfId != null)
            {
                var dataSourceFile = session.Get<DataSourceFile>(dsfId);
                dataSourceFileName = dataSourceFile.Value.FileName;
            }
            var docEnv = await datasourceSvc.AddDataSourceAsync(session, name, content,false, dataSourceFileName);

            // Web JSON sources that carry a multi-base-URI config are stamped with SchemaVersion
            // "5.1" before the changes are applied, so the stamp goes in with the same commit.
            if (provider.Equals("Json", StringComparison.InvariantCultureIgnoreCase))
            {
                var builder = new GrapeCity.Enterprise.Data.DataSource.Common.AdoBase.GCConnectionStringBuilder(connectionString);
                var isWebType = "Web".Equals(builder.GetItem("SourceType"), StringComparison.OrdinalIgnoreCase);
                var baseUriWebConfig = builder.GetItem("WebConfigWithMultiBaseURI");
                if (isWebType && !string.IsNullOrEmpty(baseUriWebConfig))
                {
                    docEnv.Value.SchemaVersion = "5.1";
                    await session.UpdateAsync(docEnv.Id, docEnv.Value);
                }
            }

            // Nothing is persisted until this call, and the audit entry that follows is written
            // only after the commit succeeds.
            await session.ApplyChangesAsync();
            Utils.AuditLogImpl.AddDocumentAuditLog(serviceProvider, "Create", docEnv.Id, name, "dsc", docEnv.Version.ToString(), "Document created successfully");

            // Success returns a fresh model holding the new document id, not the rtn used for
            // errors.
            return new AddDataSourceReturnViewModel() { Data = (docEnv.Id, name, provider) };
        }
        catch (GcException gcEx)
        {
            // A GcException is reported by its error code and message instead of a numeric Code.
            rtn.Errors.Add(new ExecuteError()
            {
                GcErrorCode = gcEx.ErrorCode.ToString(),
                Message = gcEx.Message,
                Context = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase),
            });
        }
        catch (Exception dr)
        {
            // For other exceptions, only the inner exception is checked for a GcException. The
            // generic "Data extraction failed." entry is added in every case, so a wrapped
            // GcException produces two errors.
            var innerEx = dr;
            dr = innerEx.InnerException;
            if (dr is GcException gcEx)
            {
                rtn.Errors.Add(new ExecuteError()
                {
                    GcErrorCode = gcEx.ErrorCode.ToString(),
                    Message = gcEx.Message,
                    Context = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase),
                });
            }
            rtn.Errors.Add(new ExecuteError()
            {
                Message = "Data extraction failed.",
            });

        }
        return rtn;
    }

    /// <summary>
    /// Rejects connection strings that use user-context tokens the current user has no claim for,
    /// fills in the context values, then tries a real connection through the configured proxy.
    /// </summary>
    public async Task<TestConnectionReturnViewModel> TestConnectionAsync(TestConnectionViewModel model)
    {

        var rtn = new TestConnectionReturnViewModel();
        try
        {
            string provider = model.Provider;
            string connectionString = model.ConnectionString;
            
            // Builds the list of distinct claim types of the current HTTP user; context tokens in
            // the connection string are checked against these names.
            var availableClaims = httpContextAccessor.HttpContext.User.Claims.Select(c => c.Type).Distinct().ToList();
            // Returns the token names that have no matching claim type; all of them are joined
            // with ", " into a single error 100012.
            var invalidUserContexts = Utils.ConnectionStringChecker.CheckContexts(connectionString, availableClaims);
            if (invalidUserContexts.Count > 0)
            {
                var contextError = new Dictionary<string, object> { { "claimName", string.Join(", ", invalidUserContexts.ToArray()) } };
                rtn.Errors.Add(new ExecuteError
                {
                    Code = 100012,
                    Message = "Can not find user context in available claims.",
                    Context = contextError
                });
                return rtn;
            }

            // Substitutes context values into the connection string before connecting, so the test
            // uses the values the current user would get.
            var connectionStringWithContextFilled = providerManager.FillContextWithConnectionString(connectionString);
            // The proxy URI and authentication header come from the provider manager factory; the
            // tester's result is returned as Data.
            rtn.Data = await Utils.ConnectionTester.TryToConnectAsync(provider, connectionStringWithContextFilled, providerManager, providerManagerFactory.ProxyProvider.ProxyUri, providerManagerFactory.ProxyProvider.AuthenticationHeaderValue);
            return rtn;
        }
        catch (Exception e)
        {
            //handle GCException
            if (e is GcException exception)
            {
                // GcException is mapped to its error code and message, with no Context.
                rtn.Errors.Add(new ExecuteError()
                {
                    GcErrorCode = exception.ErrorCode.ToString(),
                    Message = exception.Message
                });
                return rtn;
            }

            //handle CustomGraphQLExecutionError
            if (e is Controllers.GraphQL.CustomGraphQLExecutionError customGraphQLExecutionError)
            {
                // The GraphQL error's own code and context are passed through unchanged.
                rtn.Errors.Add(new ExecuteError()
                {
                    Code = customGraphQLExecutionError.Code,
                    Message = customGraphQLExecutionError.Message,
                    Context = customGraphQLExecutionError.Context
                });
                return rtn;
            }

            //common exception
            rtn.Data = e.Message;
            // Any other exception leaves Errors empty; its message sits in Data, where a
            // connection test result would go.
            return rtn;
        }

    }

    /// <summary>
    /// Validates the request and then chooses between two paths. The in-place path rewrites the
    /// attachment, extension document and file records in one commit. The extraction path returns
    /// "TaskId=&lt;id&gt;" at once, while a background task extracts data into the next version and
    /// commits the new attachment afterwards. Each failed check returns at once with a single
    /// error.
    /// </summary>
    public async Task<UpdateDataSourceReturnViewModel> UpdateDataSourceAsync(UpdateDataSourceViewModel model)
    {
        // Parameter copying
        var id = model.Id;
        var name = model.Name;
        var provider = model.Provider;
        var useAdvancedConfig = model.UseAdvancedConfig;
        var connectionString = model.ConnectionString;
        var extractInDatabase = model.ExtractInDatabase;
        var mappingConfigString = model.MappingConfig;
        var mappingConfigs = JsonConvert.DeserializeObject<List<GrapeCity.Enterprise.Data.Abstraction.TableMappingInfo>>(mappingConfigString ?? "");
        var providerInfo = providerManager.GetProviderInfo(provider);

        var rtn = new UpdateDataSourceReturnViewModel();
        // Missing id, provider or connection string, and an id with no stored document, all yield
        // the same code 100001.
        if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(provider) || string.IsNullOrEmpty(connectionString) || session.Fetch<Document>(id) == null)
        {
            rtn.Errors.Add(new ExecuteError() { Code = 100001, Message = "Invalid parameter.", Context = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) });
            return rtn;
        }
        if (!Utils.Utils.IsValidDocumentName(name))
        {
            rtn.Errors.Add(new ExecuteError() { Code = 100013, Message = "Invalid document name. Document name can not be empty and please do not use restricted symbols < > \\ : ? * / | \" and do not use . (dot) as the first symbol in the document name.", Context = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) });
            return rtn;
        }

        // Unlike the create path, the error context here holds the document name rather than the
        // provider name.
        if (providerInfo == null)
        {
            rtn.Errors.Add(new ExecuteError() { Code = 100005, Message = "Data provider not found.", Context = new Dictionary<string, object>() {
                {"name", name }
            } });
            return rtn;
        }

        //Find the datasource with the same name and type is DataSource itself
        var datasourceDoc = await session.Query<Document>().Where(d => d.Id != id && d.Value.DocumentType == "dsc" && d.Value.Title.ToLower() == name.ToLower()).AsAsync(session).AnyAsync();
        // The duplicate check excludes the document being updated, so keeping the current name or
        // changing only its letter case does not count as a clash.
        if (datasourceDoc)
        {
            rtn.Errors.Add(new ExecuteError() { Code = 100003, Message = "Data source already exists.", Context = new Dictionary<string, object>() {
                {"name", name }
            } });
            return rtn;
        }

        var datasourceDocEnv = await session.Query<Document>().AsAsync(session).FirstOrDefaultAsync(d => d.Id == id);
        // The envelope loaded here is the one later changed and written by both paths.
        if (datasourceDocEnv == null)
        {
            rtn.Errors.Add(new ExecuteError() { Code = 20005, Message = "Datasource document not found.", Context = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) });
            return rtn;
        }

        string jsonPatch = null;
        // A title change is recorded as a "rename" operation comment with the old and new names;
        // jsonPatch stays null when the title is unchanged.
        if (!datasourceDocEnv.Value.Title.Equals(name))
        {
            // The patch is passed along with the document update only in the in-place branch
            // below.
            var oc = new OperationComment()
            {
                actionType = "rename",
                content = new Dictionary<string, string>() {
                    {"originName", datasourceDocEnv.Value.Title},
                    {"newName", name},
                }
            };
            jsonPatch = Newtonsoft.Json.JsonConvert.SerializeObject(oc);
        }
        //Check if you have permission to edit
        var hasPermission = await session.HasPermissionsAsync(datasourceDocEnv, Operations.Update);
        // The permission check runs only after all validation, so a caller without rights still
        // sees validation errors first.
        if (!hasPermission)
        {
            rtn.Errors.Add(new ExecuteError() { Code = 20004, Message = "No permission to update datasource.", Context = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) });
            return rtn;
        }

        bool canImportToDataBase = providerInfo.FuncCanImportToLocalDb(connectionString);
        bool extractDataInDataBase = extractInDatabase;
        var newDsfId = DataSourceFileHelper.GetDataSourceFileIdFromConnectionString(connectionString);
        var hasNewDataSourceFileAttachment = newDsfId != null;

        DataSourceDocument oldAttachmentDSDocument = null;
        // The previous attachment is read only to find the data source file it referenced, which
        // decides below whether that file is deleted.
        var oldDataSourceDoc = await session.GetAttachmentContentAsync<Document, DataSourceDocument>(datasourceDocEnv);
        oldAttachmentDSDocument = oldDataSourceDoc;
        var oldDsfId = DataSourceFileHelper.GetDataSourceFileIdFromConnectionString(oldAttachmentDSDocument.ConnectionString);

        // Excel sources whose new connection string has SourceType "Local" and a SchemaDefinition
        // get DSC_ALLOW_APPEND_DATA set to "True" unless it is already "True". The change is made
        // on the envelope, so it is saved by whichever update runs next.
        if (!"True".Equals(Utils.Utils.TryGetMetaValue(datasourceDocEnv.Value.Meta, "DSC_ALLOW_APPEND_DATA"), StringComparison.OrdinalIgnoreCase) &&
        "Excel".Equals(provider))
        {
            var builder = new GrapeCity.Enterprise.Data.DataSource.Common.AdoBase.GCConnectionStringBuilder(connectionString);
            var isLocalType = "Local".Equals(builder.GetItem("SourceType"), StringComparison.OrdinalIgnoreCase);

            //this datasource has schemaDefinition and SourceType=Local is used to offline mode
            var hasSchemaDefinition = builder.GetItem("SchemaDefinition") != null;
            if (isLocalType && hasSchemaDefinition)
            {
                datasourceDocEnv.Value.Meta = Utils.Utils.AddOrUpdateDocumentMeta(datasourceDocEnv.Value.Meta, "DSC_ALLOW_APPEND_DATA", true.ToString());
            }
        }

        // This condition is true unless the provider can import to the local database and
        // extraction was requested, so only that combination takes the background extraction path.
        if (canImportToDataBase == false || (canImportToDataBase && !extractDataInDataBase))
        {
            // The extension document is found by its DocId; without it the in-place path throws
            // instead of returning an error.
            var dsExtEnv = await session.ReadCacheOrFetchAsync<DataSource>("DocId", datasourceDocEnv.Id);
            if (dsExtEnv == null)
            {
                throw new InvalidOperationException("DataSource extension document not found.");
            }
            // Both flags are recomputed from the tokens in the new connection string on every
            // update.
            dsExtEnv.Value.UseMultiTenant = Utils.ConnectionStringChecker.HasTenantContextTokens(connectionString);
            dsExtEnv.Value.UseUserContext = Utils.ConnectionStringChecker.HasUserContextTokens(connectionString);
            var needUpdateDsf = false;
            Envelope<DataSourceFile> newDsfEnv = null;
            // A newly referenced file is linked to this document by DocId, and its file name is
            // copied to the extension document.
            if (hasNewDataSourceFileAttachment)
            {
                newDsfEnv = await session.GetAsync<DataSourceFile>(newDsfId);
                dsExtEnv.Value.FileName = newDsfEnv.Value.FileName;
                newDsfEnv.Value.DocId = datasourceDocEnv.Id;
                needUpdateDsf = true;
            }
            // True only when an old file existed and differs from the new one. For example, old
            // "f1" and new null deletes f1; old null and new "f2" deletes nothing.
            var attachmentChanged = oldDsfId != null && oldDsfId != newDsfId;

            datasourceDocEnv.Value.Title = name;

            // JSON connection strings are migrated to the multi-base-URI form with parameter
            // definitions before they are stored.
            if ("Json".Equals(providerInfo.ProviderName, StringComparison.InvariantCultureIgnoreCase))
            {
                connectionString = Helper.JsonWebDataSourceMigrationHelper.MigrateJsonWebDSCToMultiBaseURIsWithParameterDefinition(connectionString, out _);
            }

            var updatedAttachment = new DataSourceDocument
            {
                Provider = provider,
                UseAdvancedConfig = useAdvancedConfig,
                ConnectionString = connectionString,
                IsMultiTenant = Utils.ConnectionStringChecker.HasUserContextTokens(connectionString),
                MappingConfigs = mappingConfigs,
            };
            // A new attachment is uploaded and the document is pointed at it. The extension
            // document and the file records are then updated, and all of it is committed together
            // below.
            var newAttachmentId = await session.UploadAttachmentAsync<Document, DataSourceDocument>(updatedAttachment);
            var updated = await session.UpdateAsync(datasourceDocEnv, newAttachmentId, jsonPatch);
            await session.UpdateAsync(dsExtEnv);
            if (needUpdateDsf)
            {
                await session.UpdateAsync(newDsfEnv);
            }
            if (attachmentChanged)
            {
                await session.DeleteAsync<DataSourceFile>(oldDsfId);
            }

            await session.ApplyChangesAsync();
            // The audit entry records the version returned by the document update.
            Utils.AuditLogImpl.AddDocumentAuditLog(serviceProvider, "Update", id, name, "dsc", updated.Version.ToString(), "Document updated successfully");


            rtn.Data = (id, name, updatedAttachment);
            return rtn;
        }

        // The audit details are captured now, while HttpContext is at hand. The task logs them
        // only after a successful commit, with the version filled in then.
        var auditLog = GetUpdateAuditLog();
        // The requesting user is captured so the task can later open a session as that user for
        // the final commit.
        var user = session.CurrentUser;


        // A separate provider manager and dataset manager are built for this extraction,
        // configured with the extraction settings.
        var dataProviderManager = new DataProviderManager(providerManagerFactory, this.extractionConfig);
        var datasetMgr = new GrapeCity.Enterprise.Data.DatasetManager.DatasetManager(dataProviderManager);

        //the extraction to the local db

        // the extracted data will be written into the version after the current ds version
        int extractToVersion = datasourceDocEnv.Version + 1;

        //Generate a TablePrefix according to the ds FileId and DocVersion to be inserted in the update ds connection string
        string tablePrefix = $"{id}V{extractToVersion}";
        // For example, id "abc" at version 3 gives extractToVersion 4, tablePrefix "abcV4" and
        // "TablePrefix=abcV4;" followed by the original connection string.
        var newConnectionString = "TablePrefix=" + tablePrefix + ";" + connectionString;

        // Only this prefixed attachment is stored after extraction, and it is also returned to the
        // caller straight away.
        var updatedAttachmentWithExtractedTablePrefix = new DataSourceDocument
        {
            Provider = provider,
            UseAdvancedConfig = useAdvancedConfig,
            ConnectionString = newConnectionString,
            IsMultiTenant = Utils.ConnectionStringChecker.HasUserContextTokens(newConnectionString),
            MappingConfigs = mappingConfigs,
        };

        //Send a data extraction task
        var taskId = Guid.NewGuid().ToString();

        // Extraction gets the unprefixed connection string; the target version is passed
        // separately to ExtractData.
        void ExtractData()
        {
            var dataSourceInfo = new GrapeCity.Enterprise.Data.DatasetManager.DataSourceInfo
            {
                Id = id,
                Provider = provider,
                Name = name,
                ConnectionString = connectionString
            };
            datasetMgr.ExtractData(dataSourceInfo, extractToVersion);
        }

        // Runs in order: mark the extension document Processing, load any new file into the cache,
        // extract, set the final values on the envelopes, commit, then audit. Each failing stage
        // records an error code on the task, resets state and throws.
        async Task datasourceExtractionFunc(System.Threading.CancellationToken _)
        {
            // 1. read datasource extension doc
            Envelope<DataSource> dsExtEnv = null;
            try
            {
                // With resetTaskStatus false, the reset does not mark the extension document
                // Failed, because it was never found.
                dsExtEnv = await GetUpdateDataSourceExtensionEnvelopeAsync();
            }
            catch (Exception ex)
            {
                logger?.LogError(ex, "Datasource extension document not found.");
                await ResetDatasource(false);
                this.taskMgr.AddInfo(taskId, "UpdateDatasourceErrorCode", "err_20001");
                throw new Exception("Datasource extension document not found.", ex);
            }

            Envelope<DataSourceFile> dsfEnv = null;
            if (newDsfId != null)
            {

                try
                {
                    // On failure the cached content is removed and the status is set to Failed
                    // before rethrowing with err_20002.
                    await LoadDataSourceFileAsync();
                }
                catch (Exception ex)
                {
                    logger?.LogError(ex, "DataSourceFile attachment not found.");
                    RemoveCachedFileContent();
                    await ResetDatasource(true);
                    this.taskMgr.AddInfo(taskId, "UpdateDatasourceErrorCode", "err_20002");
                    throw new Exception("DataSourceFile attachment not found.", ex);
                }
            }

            // 2. data extract 
            try
            {
                // An extraction failure sets Failed and rethrows the original exception. The
                // finally block always drops the cached file content, whether or not extraction
                // succeeded.
                ExtractData();
            }
            catch (Exception ex)
            {
                logger?.LogError(ex, "Datasource extraction failed.");
                await ResetDatasource(true);
                this.taskMgr.AddInfo(taskId, "UpdateDatasourceErrorCode", "err_20003");
                throw;
            }
            finally 
            {
                RemoveCachedFileContent();
            }

            // 3. update docment and docment extension in one session
            await EndDataSourceExtraction();

            // Stays -1 only until a successful commit sets it; if the commit fails, the task
            // throws before the audit line is reached.
            int newVersion = -1;
            try
            {
                // A failed commit marks the extension document Failed and wraps the cause in
                // "Datasource update failed.".
                newVersion = await UpdateDatasourceAttachmentAndVersionAsync();
            }
            catch (Exception ex)
            {
                await ResetDatasource(true);
                throw new Exception("Datasource update failed.", ex);
            }
            // The audit entry is written only after the commit succeeds, with the version that the
            // commit produced.
            auditLog.RequestInfo.DocumentVersion = newVersion.ToString();
            auditLog.AuditLogService.AddRequestLog(auditLog.RequestInfo, auditLog.User);

            // Reads the file envelope into dsfEnv, which is later changed and saved. The content
            // is copied into a MemoryStream and rewound to position 0 so readers start at the
            // beginning, then cached under the file id for the extraction to use.
            async Task LoadDataSourceFileAsync()
            {
                using (var tmpSession = sessionFactory.OpenSession(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin))
                {
                    dsfEnv = await tmpSession.GetAsync<DataSourceFile>(newDsfId);
                    using (var stream = await tmpSession.GetAttachmentContentAsync<DataSourceFile>(newDsfId))
                    {
                        var ms = new MemoryStream();
                        await stream.CopyToAsync(ms);
                        ms.Position = 0;
                        DataSourceFileHelper.FileContentDict.AddOrUpdate(newDsfId, ms);
                    }
                }
            }

            // Commits everything in one session opened as the captured user: the prefixed
            // attachment, the document pointing at it, the extension document (already set to
            // Finished) and the file changes. Returns the document's new version.
            async Task<int> UpdateDatasourceAttachmentAndVersionAsync()
            {
                using (var userSession = sessionFactory.OpenSession(user))
                {
                    var newAttachmentId = await userSession.UploadAttachmentAsync<Document, DataSourceDocument>(updatedAttachmentWithExtractedTablePrefix);
                    var updated = await userSession.UpdateAsync(datasourceDocEnv, newAttachmentId);
                    await userSession.UpdateAsync(dsExtEnv);
                    // File records change only when the ids differ. For example, old "f1" and new
                    // "f2" deletes f1 and saves f2 with its new DocId; old null and new "f2" only
                    // saves f2.
                    if (oldDsfId != newDsfId)
                    {
                        if (oldDsfId != null)
                        {
                            await userSession.DeleteAsync<DataSourceFile>(oldDsfId);
                        }
                        if (newDsfId != null)
                        {
                            await userSession.UpdateAsync(dsfEnv);
                        }
                    }
                    await userSession.ApplyChangesAsync();
                    return updated.Version;
                }
            }

            // Changes only the in-memory envelopes; nothing here is saved until
            // UpdateDatasourceAttachmentAndVersionAsync commits. It must run after
            // LoadDataSourceFileAsync, because dsfEnv is set there.
            async Task EndDataSourceExtraction()
            {
                datasourceDocEnv.Value.Title = name;
                dsExtEnv.Value.Status = ProcessStatus.Finished;
                dsExtEnv.Value.UseUserContext = Utils.ConnectionStringChecker.HasUserContextTokens(newConnectionString);
                dsExtEnv.Value.UseMultiTenant = Utils.ConnectionStringChecker.HasTenantContextTokens(newConnectionString);
                if (newDsfId != null)
                {
                    using (var fileSession = sessionFactory.OpenSession(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin))
                    {
                        var newDsfEnv = await fileSession.GetAsync<DataSourceFile>(newDsfId);
                        dsExtEnv.Value.FileName = newDsfEnv.Value.FileName;
                    }
                    dsfEnv.Value.DocId = id;
                }
            }
        }

        // The task is registered with the local function and tagged with its type, trigger and
        // data source id; the method returns without waiting for it.
        var task = this.taskMgr.CreateTask(datasourceExtractionFunc, taskId);
        this.taskMgr.AddInfo(taskId, "TaskType", "DataExtraction");
        this.taskMgr.AddInfo(taskId, "Trigger", "UpdateDatasource");
        this.taskMgr.AddInfo(taskId, "DatasourceId", id);
        rtn.Data = ($"TaskId={task.TaskId}", name, updatedAttachmentWithExtractedTablePrefix);

        return rtn;

        // With resetTaskStatus false and no new file, nothing is done. Otherwise a LocalAdmin
        // session is opened, and the extension document is marked Failed only when resetTaskStatus
        // is true.
        async Task ResetDatasource(bool resetTaskStatus = true)
        {
            if (!resetTaskStatus && newDsfId == null)
            {
                return;
            }
            using (var tmpSession = sessionFactory.OpenSession(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin))
            {
                if (resetTaskStatus)
                {
                    var extEnv = await tmpSession.ReadCacheOrFetchAsync<DataSource>("DocId", id);
                    if (extEnv == null)
                    {
                        throw new InvalidOperationException("DataSource extension document not found.");
                    }
                    extEnv.Value.Status = ProcessStatus.Failed;
                }
                await tmpSession.ApplyChangesAsync();
            }
        }

        // Sets the status to Processing and commits it at once in its own LocalAdmin session. The
        // returned envelope is later written again by the user session during the final commit.
        async Task<Envelope<DataSource>> GetUpdateDataSourceExtensionEnvelopeAsync()
        {
            using (var tempSession = sessionFactory.OpenSession(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin))
            {
                var tmpDsExtEnv = await tempSession.ReadCacheOrFetchAsync<DataSource>("DocId", id);
                if (tmpDsExtEnv == null)
                {
                    throw new InvalidOperationException("DataSource extension document not found.");
                }
                tmpDsExtEnv.Value.Status = ProcessStatus.Processing;
                await tempSession.ApplyChangesAsync();
                return tmpDsExtEnv;
            }
        }

        // Clears the cached copy of the new file, if there is one, so the MemoryStream does not
        // stay in the shared dictionary.
        void RemoveCachedFileContent()
        {
            if (newDsfId != null)
            {
                DataSourceFileHelper.FileContentDict.TryRemove(newDsfId);
            }
        }

        (RequestInfo RequestInfo, IAuditLogService AuditLogService, ClaimsPrincipal User) GetUpdateAuditLog()
        {
            // A missing header leaves its StringValues empty, because TryGetValue's result is
            // ignored. DocumentVersion starts empty and is set by the task after the commit.
            var httpContext = httpContextAccessor.HttpContext;
            httpContext.Request.Headers.TryGetValue("RemoteIpAddress", out StringValues clientIp);
            httpContext.Request.Headers.TryGetValue("RequestDevice", out StringValues requestDevice);
            httpContext.Request.Headers.TryGetValue("RequestSource", out StringValues requestSource);
            var serverIp = httpContext.Connection.LocalIpAddress.ToString();
            // The correlation id of the current request becomes the audit RequestID, which links
            // the later task log back to this request.
            var requestId = correlationContextAccessor.CorrelationContext.CorrelationId;
            var principal = httpContext.User;
            var requestInfo = new RequestInfo()
            {
                RequestID = requestId,
                ActionType = "Update",
                RequestDevice = requestDevice,
                RequestSource = requestSource,
                DocumentId = id,
                DocumentName = name,
                DocumentType = "dsc",
                DocumentVersion = "",
                ClientIP = clientIp,
                ServerIP = serverIp,
                Description = "Document updated successfully"
            };
            return (requestInfo, auditLogService, principal);
        }
    }
}

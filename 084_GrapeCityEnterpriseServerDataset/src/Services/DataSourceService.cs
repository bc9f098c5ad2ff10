/*
 * Registers a singleton service that adds, deletes and inspects data source documents in a storage
 * session and schedules background data extraction. Adding uploads the provider settings as an
 * attachment, adds a Document pointing at it, then a DataSource record keyed by the new document
 * id; deleting removes file and DataSource records after a reference check. The extraction task
 * caches the uploaded source file in the shared FileContentDict, runs the dataset manager's
 * extraction, adds the document, rewrites its attachment with a table prefix built from its id and
 * version, applies the session changes and only then calls the schema-altering callback.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using GrapeCity.Enterprise.Data.DatasetManager;
using Grapecity.Enterprise.Server.Dataset.Helper;
using Grapecity.Enterprise.Server.Dataset;
using Grapecity.Enterprise.Server.Dataset.Tasks;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Extension;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal static class DataSourceServiceCollectionExtension
    {
        /// <summary>
        /// Singleton lifetime means one instance serves every request, so the service holds nothing
        /// but its logger.
        /// </summary>
        public static IServiceCollection AddDataSourceService(this IServiceCollection services)
        {
            return services.AddSingleton<IOperativeDataSourceService, DataSourceService>();
        }

        class DataSourceService : IOperativeDataSourceService
        {
            private readonly ILogger _logger;
            public DataSourceService(ILoggerFactory loggerFactory)
            {
                // With no factory the logger stays null, and every log call below uses ?. so
                // logging is simply skipped.
                _logger = loggerFactory?.CreateLogger<DataSourceService>();
            }

            /// <summary>
            /// The steps must run in this order: the attachment id is needed by the Document, and
            /// the Document id is needed by the DataSource record. The record's status is
            /// Processing when extractData is set, otherwise Available.
            /// </summary>
            public async Task<Envelope<Document>> AddDataSourceAsync(IStorageSession session, string title,
                DataSourceDocument content, bool extractData, string fileName = null)
            {
                // default allow appending/overwriting data under Excel Local mode
                string meta = null;
                // The append flag is set only when both SourceType is Local (any case) and a
                // SchemaDefinition item exists; otherwise meta stays null and only DSC_PROVIDER is
                // added below.
                if ("Excel".Equals(content.Provider, StringComparison.InvariantCultureIgnoreCase))
                {
                    var cb = new GCConnectionStringBuilder(content.ConnectionString);
                    var isLocalFile = "Local".Equals(cb.GetItem("SourceType"), StringComparison.OrdinalIgnoreCase);
                    var hasSchemaDefinition = cb.GetItem("SchemaDefinition") != null;
                    if (isLocalFile && hasSchemaDefinition)
                    {
                        meta = Utils.Utils.AddOrUpdateDocumentMeta(null, "DSC_ALLOW_APPEND_DATA", true.ToString());
                    }
                }
                if ("Json".Equals(content.Provider, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The migrated string is written back into content itself, so the caller's
                    // object changes and the stored attachment and the token checks below all see
                    // the migrated form.
                    content.ConnectionString = JsonWebDataSourceMigrationHelper.MigrateJsonWebDSCToMultiBaseURIsWithParameterDefinition(content.ConnectionString, out var _);
                }
                var doc = new Document()
                {
                    Title = title,
                    Description = null,
                    DocumentType = DataSourceConstants.DocumentType,
                    FileExt = DataSourceConstants.FileExention,
                    IsResource = false,
                    Meta = Utils.Utils.AddOrUpdateDocumentMeta(meta, "DSC_PROVIDER", content.Provider)
                };
                var attachmentId = await session.UploadAttachmentAsync<Document, DataSourceDocument>(content);
                Envelope<Document> docEnv = await session.AddAsync(doc, attachmentId);

                // The user-context and tenant flags come from tokens found in the connection
                // string, after any Json migration above.
                var dataSource = new DataSource()
                {
                    DocId = docEnv.Id,
                    UseUserContext = ConnectionStringChecker.HasUserContextTokens(content.ConnectionString),
                    UseMultiTenant = ConnectionStringChecker.HasTenantContextTokens(content.ConnectionString),
                    Provider = content.Provider,
                    Extracted = extractData,
                    Status = extractData ? ProcessStatus.Processing : ProcessStatus.Available,
                    FileName = fileName
                };
                await session.AddAsync(dataSource);

                return docEnv;
            }

            /// <summary>
            /// Unless force is set, a data source referenced by any DocumentReference is refused
            /// with the err_DataSourceIntegrityCheck exception carrying the document id. Otherwise
            /// its DataSourceFile records and its DataSource record are deleted; the Document
            /// itself is not deleted here.
            /// </summary>
            public async Task DeleteDataSourceAsync(IStorageSession session, string docId, bool force)
            {
                if (!force && await IsDocumentReferencedAsync(session, docId))
                {
                    var context = new Dictionary<string, string>
                    {
                        { "documentId", docId }
                    };
                    throw new DatasetPluginException("err_DataSourceIntegrityCheck", "The data source is referenced by other documents.", context);
                }
                // Remove all Datasource File.
                var refs = await session.Query<DataSourceFile>()
                    .Where(d => d.Value.DocId == docId)
                    .Select(r => r.Id)
                    .AsAsync(session)
                    .ToListAsync();
                // Distinct makes sure each id is deleted once, even if the query returned it more
                // than once.
                var refIds = refs.Distinct();
                foreach (var id in refIds)
                {
                    await session.DeleteAsync<DataSourceFile>(id);
                }
                var dsExtEnv = await session.ReadCacheOrFetchAsync<DataSource>("DocId", docId);
                // No DataSource record for the document is not an error; the method then just
                // ends.
                if (dsExtEnv != null)
                {
                    await session.DeleteAsync(dsExtEnv);
                }
            }

            /// <summary>
            /// Returns the file id held in the DataSourceUri entry, such as "abc123" for an entry
            /// FilePattern + "abc123". It returns null for an empty string, a missing key or a
            /// value with another prefix.
            /// </summary>
            public string GetDataSourceFileIdFromConnectionString(string connectionString)
            {
                if (!string.IsNullOrEmpty(connectionString))
                {
                    var builder = new DbConnectionStringBuilder
                    {
                        ConnectionString = connectionString.ToLower()
                    };
                    if (builder.TryGetValue(DataSourceConstants.DataSourceUri, out var dsource))
                    {
                        if (dsource is string s)
                        {
                            if (s.StartsWith(DataSourceConstants.FilePattern, StringComparison.OrdinalIgnoreCase))
                            {
                                return s.Substring(DataSourceConstants.FilePattern.Length);
                            }
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// Resolves a possibly display-mapped name to the real schema and table, then reads
            /// that table's columns through SchemaHelper. Any type other than "table" searches
            /// views. It returns null when no table matches.
            /// </summary>
            public async Task<IEnumerable<ColumnViewModel>> GetTableSchemasAsync(IStorageSession session, 
                IProviderManager providerMgr, string datasourceId, string schema, string tablename, string type)
            {
                var collectionName = type == "table" ? "tables" : "views";

                var doc = await session.GetDatasourceAsync(datasourceId);
                var attachment = await session.GetAttachmentContentAsync<Document, DataSourceDocument>(doc);

                TableMappingInfo currentConfig = new TableMappingInfo();
                var mappingConfig = attachment.MappingConfigs;
                // Without mapping configs, currentConfig stays an empty TableMappingInfo, so
                // aliases come out null rather than empty.
                if (mappingConfig != null)
                {
                    var providerInfo = providerMgr.GetProviderInfo(attachment.Provider);
                    var (newSchema, newTableName, config) = GetRealTableNameInfo(schema, tablename, mappingConfig);
                    schema = newSchema;
                    tablename = newTableName;
                    currentConfig = config;
                }
                using (var schemaHelper = new SchemaHelper(providerMgr, attachment.Provider, attachment.ConnectionString))
                {
                    var tables = schemaHelper.GetUnifiedSchema(collectionName);
                    // Names are compared case-insensitively; with an empty schema any schema
                    // matches and the first row found wins.
                    var table = tables.Select().FirstOrDefault(t => (t["TableName"] as string).ToLower() == tablename.ToLower() &&
                        (string.IsNullOrEmpty(schema) || (t["TableSchema"] as string).ToLower() == schema.ToLower()));
                    if (table != null)
                    {
                        // The row's own schema and name are used for the column query, so the
                        // lookup uses the source's real casing.
                        var (Schema, Name) = (table["TableSchema"] as string, table["TableName"] as string);
                        var columns = schemaHelper.GetUnifiedSchema("columns", Schema, Name);

                        return columns.Select().Select(c =>
                            new ColumnViewModel()
                            {
                                Name = c["ColumnName"] as string,
                                DataType = StringComparer.InvariantCultureIgnoreCase.Equals("Date", c["TypeSupplement"])
                                ? "Date" : (c["DataType"] as Type).Name,
                                Description = string.IsNullOrEmpty(c["Description"] as string) ? "" : c["Description"] as string,
                                Alias = currentConfig == null ? "" : currentConfig.Columns?.Find(col => (c["ColumnName"] as string).ToLower() == col.ColumnOriginalName.ToLower())?.ColumnDisplayName,
                                IsContainTimeZone = c["IsContainTimeZone"] != null && c["IsContainTimeZone"] != DBNull.Value ? (bool)c["IsContainTimeZone"] : false,
                            }
                        );
                    }
                }
                return null;
            }
            /// <summary>
            /// Builds one (name, value, type, marker) tuple per parameter from its default value,
            /// with null type in all cases and the "Date" marker only for Date parameters.
            /// Unparseable defaults fall back to 0, an empty string, the current time, today,
            /// false, Guid.Empty, or DBNull for any other type.
            /// </summary>
            public List<(string, object, Type, string)> GenerateFakeParameterValue(List<QueryParameterViewModel> Parameters)
            {
                var list = new List<(string, object, Type, string)>();
                foreach (var param in Parameters)
                {
                    switch (param.DataType.ToString())
                    {
                        case "Integer":
                            var intNum = int.TryParse(param.ParameterDefaultValue, out var ivalue) ? ivalue : 0;
                            list.Add((param.Name, intNum, null, null));
                            break;

                        case "Float":
                        case "Number":
                            // Float and Number both produce a float, not a double.
                            var floatNum = float.TryParse(param.ParameterDefaultValue, out var fvalue) ? fvalue : 0;
                            list.Add((param.Name, floatNum, null, null));
                            break;

                        case "String":

                            var str = param.ParameterDefaultValue ?? string.Empty;
                            // For a multivalue default only the first item is kept: ["a","b"]
                            // loses its brackets, splits into "a" and "b", and "a" loses its
                            // quotes to give a. An empty default stays empty.
                            var value = param.Multivalue ? str.TrimStart('[').TrimEnd(']').Split(',').FirstOrDefault().TrimStart('"').TrimEnd('"') : str;
                            list.Add((param.Name, value, null, null));
                            break;

                        case "DateTime":
                            var dt = DateTime.TryParse(param.ParameterDefaultValue, out var dtvalue) ? dtvalue : DateTime.Now;
                            list.Add((param.Name, dt, null, null));
                            break;
                        case "Date":
                            // The time part is dropped, so a default with a time of day yields
                            // midnight of that day.
                            var date = DateTime.TryParse(param.ParameterDefaultValue, out var datevalue) ? datevalue.Date : DateTime.Today;
                            list.Add((param.Name, date, null, "Date"));
                            break;

                        case "Boolean":
                            var t = bool.TryParse(param.ParameterDefaultValue, out var bvalue) ? bvalue : false;
                            list.Add((param.Name, t, null, null));
                            break;
                        case "Guid":
                            var guid = Guid.TryParse(param.ParameterDefaultValue, out var gvalue) ? gvalue : default(Guid);
                            list.Add((param.Name, guid, null, null));
                            break;
                        default:
                            list.Add((param.Name, DBNull.Value, null, null));
                            break;
                    }
                }
                return list;
            }

            /// <summary>
            /// Creates the task under a fresh id and returns its info right away; the lambda runs
            /// whenever the task manager starts it. Its own session is opened inside the lambda,
            /// and the taskId is captured so the new DatasourceId can be recorded on success.
            /// </summary>
            public IDatasetTaskInfo CreateDataExtractionTask(IUser currentUser, IStorageSessionFactory docEngine,
                IDatasetManager datasetManager, DataSourceDocument datasourceDoc, IDatasetTaskManager taskMgr)
            {
                // Create task
                var taskId = Guid.NewGuid().ToString();
                Func<CancellationToken, Task> taskEntry = async (ct) =>
                    {
                        _logger?.LogInformation("Starting extraction task...");
                        Console.WriteLine("Starting extraction task...");
                        string dsfId = null;
                        try
                        {
                            using (var taskDocSession = docEngine.OpenSession(currentUser))
                            {
                                dsfId = GetDataSourceFileIdFromConnectionString(datasourceDoc.ConnectionString);
                                string fileName = string.Empty;

                                // load data source file into memory chache beforehand
                                Envelope<DataSourceFile> dsfile = null;
                                // Without a file id, or with a file record that has no attachment,
                                // nothing is cached and fileName stays empty.
                                if (!string.IsNullOrEmpty(dsfId))
                                {
                                    dsfile = await taskDocSession.GetAsync<DataSourceFile>(dsfId);
                                    if (dsfile != null && !string.IsNullOrEmpty(dsfile.AttachmentId))
                                    {
                                        await GetDataSourceFileStream(taskDocSession, dsfile);
                                        fileName = dsfile.Value.FileName;
                                    }
                                }

                                // ExtractData returns a callback taking the new document id and
                                // version; it is held back until the document is committed.
                                Action<string, int> funcAlterSchema = datasetManager.ExtractData(datasourceDoc);

                                _logger?.LogInformation("Data extraction succeeded. Updating document...");
                                Console.WriteLine("Data extraction succeeded. Updating document...");

                                // extractData is passed as true, so the new DataSource record
                                // starts in Processing status.
                                var docEnv = await AddDataSourceAsync(taskDocSession, datasourceDoc.Name, datasourceDoc, true, fileName);
                                if (dsfile != null)
                                {
                                    // update data source file with the new document
                                    dsfile.Value.DocId = docEnv.Id;
                                    await taskDocSession.UpdateAsync<DataSourceFile>(dsfile);
                                }
                                // update attachment for ingestion data table name mapping
                                await GetIngestionDataCallback(taskDocSession, docEnv, datasourceDoc, dsfId);
                                // Changes are committed before the schema callback runs; if
                                // committing throws, the callback is never invoked.
                                await taskDocSession.ApplyChangesAsync();

                                // Alter schema of data file with the updated document
                                funcAlterSchema.Invoke(docEnv.Id, docEnv.Version);

                                // DatasourceId is recorded only when every step above succeeded.
                                taskMgr.AddInfo(taskId, "DatasourceId", docEnv.Id);
                            }
                            _logger?.LogInformation("Extraction work done.");
                            Console.WriteLine("Extraction work done.");
                        }
                        catch (Exception e)
                        {
                            _logger?.LogError(e.Message);
                            Console.WriteLine(e.Message);
                            // The exception is rethrown after logging so the task manager sees the
                            // task as failed.
                            throw;
                        }
                        finally
                        {
                            if (!string.IsNullOrEmpty(dsfId))
                            {
                                // Runs on success and failure; GetIngestionDataCallback may
                                // already have removed the entry, which TryRemove tolerates.
                                DataSourceFileHelper.FileContentDict.TryRemove(dsfId);
                            }
                        }
                    };
                // TaskType and Trigger are attached after creation, under the same id the lambda
                // uses.
                var result = taskMgr.CreateTask(taskEntry, taskId);
                taskMgr.AddInfo(taskId, "TaskType", "DataExtraction");
                taskMgr.AddInfo(taskId, "Trigger", "AddDatasource");

                return result;
            }

            /// <summary>
            /// Finds the mapping whose display name, or original name when the display name is
            /// empty, or original name equals the requested name, then splits that original name on
            /// dots. The first part, with brackets trimmed, becomes the schema and the rest is
            /// joined as the table. For example, display "Orders" over original "[dbo].[Orders]"
            /// gives dbo and Orders; with no match, "Orders" gives an empty schema and Orders. The
            /// returned config is null when nothing matched.
            /// </summary>
            private static (string Schema, string Name, TableMappingInfo config) GetRealTableNameInfo(string schema, string tablename, List<TableMappingInfo> mappingConfig)
            {
                var newSchema = string.Empty;
                var newTableName = string.Empty;
                var currentConfig = new TableMappingInfo();
                char[] trimPart = { '[', ']' };
                // With no schema the requested table name alone is compared; otherwise the
                // "schema.table" form is compared. The splitting is the same in both branches.
                if (string.IsNullOrEmpty(schema))
                {
                    currentConfig = mappingConfig.Find(c => ((string.IsNullOrEmpty(c.TableDisplayName) ? c.TableOriginalName : c.TableDisplayName).Equals(tablename)) || c.TableOriginalName.Equals(tablename));
                    var tablefullName = currentConfig == null ? (string.IsNullOrEmpty(schema) ? tablename : schema + "." + tablename).Split(".") : currentConfig.TableOriginalName.Split(".");
                    newSchema = tablefullName.Length > 1 ? tablefullName[0].Trim(trimPart) : "";
                    var tableNameParts = tablefullName.Skip(1).ToArray().Select(ti => ti.Trim(trimPart)).ToArray();
                    // Only the first dot separates the schema, so "a.b.c" gives schema a and table
                    // "b.c".
                    newTableName = tablefullName.Length > 1 ? string.Join('.', tableNameParts) : tablefullName[0].Trim(trimPart);
                }
                else
                {
                    currentConfig = mappingConfig.Find(c => ((string.IsNullOrEmpty(c.TableDisplayName) ? c.TableOriginalName : c.TableDisplayName).Equals(schema + "." + tablename)) || c.TableOriginalName.Equals(schema + "." + tablename));
                    var tablefullName = currentConfig == null ? (string.IsNullOrEmpty(schema) ? tablename : schema + "." + tablename).Split(".") : currentConfig.TableOriginalName.Split(".");
                    newSchema = tablefullName.Length > 1 ? tablefullName[0].Trim(trimPart) : "";
                    var tableNameParts = tablefullName.Skip(1).ToArray().Select(ti => ti.Trim(trimPart)).ToArray();
                    newTableName = tablefullName.Length > 1 ? string.Join('.', tableNameParts) : tablefullName[0].Trim(trimPart);
                }

                return (Schema: newSchema, Name: newTableName, config: currentConfig);
            }

            /// <summary>
            /// Runs the query as the local admin so references held in documents the current user
            /// cannot see still block the delete.
            /// </summary>
            private static async Task<bool> IsDocumentReferencedAsync(IStorageSession session, string documentId)
            {
                using (var adminSession = session.Impersonate(Users.LocalAdmin))
                {
                    return await adminSession.Query<DocumentReference>().Where(docRef => docRef.Value.RefId == documentId)
                        .AsAsync(adminSession).AnyAsync();
                }
            }
            /// <summary>
            /// Reads the file's attachment fully into a MemoryStream rewound to position 0, and
            /// stores it in FileContentDict under the file record's id.
            /// </summary>
            private static async Task GetDataSourceFileStream(IStorageSession session, Envelope<DataSourceFile> dsfile)
            {
                using (var stream = await session.GetAttachmentContentAsync(dsfile))
                {
                    var rtn = new MemoryStream();
                    await stream.CopyToAsync(rtn);
                    rtn.Seek(0, SeekOrigin.Begin);
                    DataSourceFileHelper.FileContentDict.TryAdd(dsfile.Id, rtn);
                }
            }

            /// <summary>
            /// Drops the cached file content, then replaces the document's attachment with a copy
            /// whose connection string starts with a table prefix of the document id, "V" and its
            /// version; id "abc" at version 2 gives "TablePrefix=abcV2;" followed by the original
            /// string.
            /// </summary>
            private static async Task GetIngestionDataCallback(IStorageSession session, Envelope<Document> masterDoc, DataSourceDocument dataSourceDoc, string fileId)
            {
                if (!string.IsNullOrEmpty(fileId))
                {
                    // cleanup file contten from memory cache
                    DataSourceFileHelper.FileContentDict.TryRemove(fileId);
                }
                var prefix = $"{masterDoc.Id}V{masterDoc.Version}";
                var newConnectionString = $"TablePrefix={prefix};{dataSourceDoc.ConnectionString}";
                // Only Provider, UseAdvancedConfig, the new ConnectionString and MappingConfigs
                // are carried into the replacement attachment.
                var updatedAttachment = new DataSourceDocument() { Provider = dataSourceDoc.Provider, UseAdvancedConfig = dataSourceDoc.UseAdvancedConfig, ConnectionString = newConnectionString, MappingConfigs = dataSourceDoc.MappingConfigs };
                var oldAttachmentId = masterDoc.AttachmentId;
                // The new attachment is uploaded and linked before the old one is deleted, so the
                // document never points at a removed attachment.
                var newAttachmentId = await session.UploadAttachmentAsync<Document, DataSourceDocument>(updatedAttachment);
                await session.UpdateAsync(masterDoc.Id, masterDoc.Value, newAttachmentId);
                await session.DeleteAttachmentByIdAsync<Document>(oldAttachmentId);

            }
        }
    }
}

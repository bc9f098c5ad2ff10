/*
 * Handles the dataset plugin's side of deleting, importing and exporting documents, plus its
 * schema migrations. DeleteDocument finds the document, even if soft-deleted, and clears the extra
 * storage that belongs to its type before the base class deletes it. Import swaps in a rewritten
 * content stream before the base import, and closes that stream afterwards only if it replaced the
 * caller's. Export puts extra data into data source and dataset JSON, such as file contents as
 * base64 or current data source titles. The Migrators list takes the database schema up one
 * version at a time, from 0 to 10.
 */
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using GrapeCity.Enterprise.Data.DatasetManager;
using Grapecity.Enterprise.Server.Dataset.Migration;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Dataset.Tasks;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Server.Semantic.Extensibility.Documents;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Dataset
{
    public partial class DatasetPlugin : ServerPlugin
    {
        public override void DeleteDocument(IStorageSession session, string documentId)
        {
            // The soft-deleted query is the fallback, so a document already in the recycle bin can
            // still have its extension data cleaned up when it is purged.
            var doc = session.Fetch<Document>(documentId)
                ?? session.QuerySoftDeleted<Document>().FirstOrDefault(d => d.Id == documentId);

            // An unknown id returns without calling the base delete, so nothing at all happens.
            if (doc == null)
            {
                return;
            }
            if (doc.Value.DocumentType == DatasetConstants.DocumentType)
            {
                var rqsSvc = session.Services.GetRequiredService<IOperativeDatasetService>();
                // The dataset extension record is removed for every dataset kind, before the table
                // cleanup for streaming or push datasets.
                rqsSvc.DeleteDatasetExtensionAsync(session, documentId).Wait();
                //delete data from memory database
                if(doc.Value.FileExt.TrimStart('.') == DatasetConstants.StreamingDatasetFileExtension)
                {
                    var databaseSvc = session.Services.GetRequiredService<IDatabaseOperationService>();
                    try
                    {
                        // The in-memory table name is "table-" plus the document id. For example,
                        // id "abc" drops "table-abc".
                        databaseSvc.DeleteTableAsync("table-" + documentId).Wait();
                    }
                    catch(Exception ex)
                    {
                        // Table drop failures are only logged at information level and not
                        // rethrown, so the document itself is still deleted below.
                        _logger?.LogInformation(ex, "Drop Memory table error");
                    }
                   
                }else if (doc.Value.FileExt.TrimStart('.') == DatasetConstants.PushDatasetFileExtension)
                {
                    var pdd = session.Services.GetRequiredService<IPushDatasetDatabaseAdapter>();
                    try
                    {
                        pdd.DropTableAsync(documentId).Wait();
                    }
                    catch (Exception ex)
                    {
                        _logger?.LogInformation(ex, "Drop Monet table error");
                    }
                }
            }
            else if (doc.Value.DocumentType == DataSourceConstants.DocumentType)
            {
                /* Remove associate DataSource's extension record */
                var oprDsSvc = session.Services.GetRequiredService<IOperativeDataSourceService>();
                // The extension record is removed before the local storage schema is cleared.
                oprDsSvc.DeleteDataSourceAsync(session, documentId, true).Wait();

                var pmFactory = session.Services.GetRequiredService<IProviderManagerFactory>();
                var pmProvider = new DataProviderManager(pmFactory, _dataExtractionConfig);
                var datasetManager = new GrapeCity.Enterprise.Data.DatasetManager.DatasetManager(pmProvider);
                try
                {
                    // Any failure while clearing the cached schema is swallowed silently, so the
                    // base delete below still runs.
                    datasetManager.ClearLocalStorageSchema(documentId);
                }
                catch
                { }
            }
            else if (doc.Value.DocumentType == "smdsc" && doc.Value.FileExt.TrimStart('.') == "smdsc")
            {
                // Every matching draft row is deleted through the session before the draft storage
                // service is told to remove its own copy.
                var modeldraftIds = session.Query<ModelDraft>().Where(d => d.Id == documentId).Select(d => d.Id).ToList();
                foreach (var draftId in modeldraftIds)
                {
                    session.Delete<ModelDraft>(draftId);
                }
                var storage = session.Services.GetRequiredService<IModelDraftStorage>();
                storage.RemoveModelDraft(documentId,session);

            }
            else if (doc.Value.DocumentType == "smdsc" && doc.Value.FileExt.TrimStart('.') == ANALYSIS_DATA_MODEL_DOC_EXT)
            {
                // Only analysis models whose meta value ANALYSIS_MODEL_TYPE is "CacheMode" have a
                // cached schema to drop. Other analysis models go straight to the base delete.
                if (Utils.Utils.TryGetMetaValue(doc.Value.Meta, "ANALYSIS_MODEL_TYPE") == "CacheMode")
                {
                    var cachedTaskManager = session.Services.GetRequiredService<ICachedModelTaskManager>();
                    // Waiting on the continuation, not on the drop task, means a failed drop is
                    // logged but does not throw out of DeleteDocument.
                    cachedTaskManager.DropModelAsync(documentId).ContinueWith(t =>
                    {
                        if (t.IsCompletedSuccessfully)
                        {
                            // The schema name is logged as "N" followed by the document id.
                            _logger?.LogInformation("delete the cached model schema {schema} successfully", "N" + documentId);
                        }
                        else if (t.IsFaulted)
                        {
                            _logger?.LogError(t.Exception?.GetBaseException(), "failed to delete the cached model schema {schema}", "N" + documentId);
                        }

                    }).Wait();
                }
            }

            // Runs last in every branch, so the document record is removed only after its
            // type-specific storage has been handled.
            base.DeleteDocument(session, documentId);
        }


        protected override void PreImportDocument(ImportContext context)
        {
            // ExtraData may arrive null, and the flag below needs a dictionary to go into.
            if (context.ExtraData == null)
            {
                context.ExtraData = new Dictionary<string, object>();
            }
            // UpdateFileContent may return the same stream or a new one, depending on the
            // document's file extension.
            var newStream = UpdateFileContent(context.ImportSession, context.DocumentStream, context.ExportDocumemnt.FileExt);
            // The flag is true only when a replacement stream was made. PostImportDocument reads
            // it to decide whether it owns and must close the stream. Dictionary.Add throws if the
            // "needDispose" key is already present.
            context.ExtraData.Add("needDispose", !object.ReferenceEquals(newStream, context.DocumentStream));
            context.DocumentStream = newStream;
        }

        protected override void PostImportDocument(ImportContext context)
        {
            // The document is stored and the changes are applied before OnUploaded is called, so
            // the upload handling runs against committed data.
            StoreDocument(context.ImportSession, context.DocumentEnvelop.Id, null);
            context.ImportSession.ApplyChanges();
            OnUploaded(context.ImportSession, context.ServiceProvider, context.DocumentEnvelop.Id, null);

            //dispose memory stream after the document has uploded
            object needDisposeObj;
            // A missing flag or a false flag leaves the stream open, because the original stream
            // belongs to the caller.
            if (context.ExtraData != null && context.ExtraData.TryGetValue("needDispose", out needDisposeObj) &&
                (bool)needDisposeObj)
            {
                if (context.DocumentStream != null)
                {
                    if (context.DocumentStream is MemoryStream && context.DocumentStream is MemoryStream ms)
                    {
                        try
                        {
                            //Empty memory stream. 
                            var buffer = ms.GetBuffer();
                            // Zeroes the whole backing buffer, including unused capacity, before
                            // the stream is closed. GetBuffer throws UnauthorizedAccessException
                            // when the buffer is not exposable, and then the clear is skipped.
                            Array.Clear(buffer, 0, buffer.Length);
                        }
                        catch (UnauthorizedAccessException)
                        {
                        }
                    }

                    // Closes only the replacement stream made in PreImportDocument.
                    context.DocumentStream.Close();
                }
            }
        }

        public async override Task<DocumentExportResult> ExportDocument(IStorageSession session, IServiceProvider serviceProvider, Stream stream, Envelope<Document> document, CancellationToken token)
        {
            if (document.Value.DocumentType == DataSourceConstants.DocumentType)
            {
                try
                {
                    // The data source attachment is parsed as JSON. Any parse, lookup or read
                    // failure ends in the catch below as a failed export result, not an exception.
                    var attachment = session.GetAttachmentContent(document);
                    using StreamReader streamReader = new StreamReader(attachment);
                    string streamString = streamReader.ReadToEnd();
                    JObject streamJson = JObject.Parse(streamString);
                    string provider = streamJson["Provider"].ToString();
                    // Only providers listed in FileDatasourceTypes get their data bundled into the
                    // export. Other data sources are written back unchanged.
                    if (FileDatasourceTypes.Contains(provider))
                    {
                        string connectionString = streamJson["ConnectionString"].ToString();
                        // DbConnectionStringBuilder parses the connection string into keys, so
                        // TablePrefix, SchemaDefinition and URI can be looked up.
                        DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder()
                        {
                            ConnectionString = connectionString
                        };
                        if (connectionStringBuilder.TryGetValue("TablePrefix", out object tablePrefix) && connectionStringBuilder.TryGetValue("SchemaDefinition", out object schemaDefinition))
                        {
                            // The prefix is split on 'V' into a name and a number. For example,
                            // "abcV3" gives "abc" and 3. A prefix without a 'V' leaves segs[1]
                            // missing, and the resulting exception becomes a failed result.
                            string[] segs = tablePrefix.ToString().Split('V');
                            var dataPackSvc = new DataSourceDataPackService(session.Services.GetRequiredService<IProviderManager>());
                            using var dataPackStream = await dataPackSvc.ReadDataSourceDataPackAsync(segs[0], int.Parse(segs[1]), schemaDefinition.ToString());
                            // A MemoryStream is converted directly. Any other stream is first
                            // copied into a temporary MemoryStream, so both paths add the same
                            // base64 "DataPack" property.
                            if (dataPackStream is MemoryStream ms)
                            {
                                streamJson.Add("DataPack", Convert.ToBase64String(ms.ToArray()));
                            }
                            else
                            {
                                using MemoryStream ms2 = new MemoryStream();
                                dataPackStream.CopyTo(ms2);
                                streamJson.Add("DataPack", Convert.ToBase64String(ms2.ToArray()));
                            }
                        }
                        else if (connectionStringBuilder.TryGetValue("URI", out object uri))
                        {
                            // A URI starting with "DataSourceFileId" marks file store mode, where
                            // the data lives in a separate DataSourceFile record.
                            if(uri != null && uri.ToString().StartsWith("DataSourceFileId"))
                            {
                                //file store mode
                                var dsfId = DataSourceFileHelper.GetDataSourceFileIdFromConnectionString(connectionString);
                                // The file record and its attachment are read as local admin, not
                                // as the exporting user.
                                using var adminSession = session.Impersonate(Users.LocalAdmin);
                                var dsf = adminSession.Get<DataSourceFile>(dsfId);
                                var fileName = new JValue(dsf.Value.FileName);
                                streamJson.Add("FileName", fileName);
                                using var dsfAttachment = adminSession.GetAttachmentContent<DataSourceFile>(dsf.Id);
                                using MemoryStream ms = new MemoryStream();
                                dsfAttachment.CopyTo(ms);
                                // The file's name and its full content as base64 are added, so an
                                // import can rebuild the file.
                                streamJson.Add("DataSourceFileAttachment", Convert.ToBase64String(ms.ToArray()));
                            }
                        }
                    }

                    // The writer is flushed but not disposed, because disposing a StreamWriter
                    // would also close the caller's stream.
                    StreamWriter writer = new StreamWriter(stream);
                    writer.Write(streamJson);
                    writer.Flush();
                    
                    return new DocumentExportResult() { Success = true };
                }
                catch (Exception ex)
                {
                    return new DocumentExportResult()
                    {
                        Success = false,
                        Error = new ImportError()
                        {
                            ErrorText = ex.Message,
                            Context = ex
                        }
                    };
                }
            }else if (document.Value.DocumentType == DatasetConstants.DocumentType)
            {
                try
                {
                    var attachment = session.GetAttachmentContent(document);
                    string streamString = string.Empty;
                    try
                    {
                        // The attachment is closed in the finally block even if reading fails.
                        streamString = await new StreamReader(attachment).ReadToEndAsync();
                    }
                    finally
                    {
                        attachment?.Close();
                    }

                    JObject streamJson = JObject.Parse(streamString);
                    using var adminSession = session.Impersonate(Users.LocalAdmin);
                    // Streaming and push datasets skip the title refresh. All other datasets have
                    // each referenced data source renamed below.
                    if (document.Value.FileExt.TrimStart('.') != DatasetConstants.StreamingDatasetFileExtension && document.Value.FileExt.TrimStart('.') != DatasetConstants.PushDatasetFileExtension)
                    {
                        // A missing "Query" or "DataSources" key makes this enumeration throw, and
                        // the catch returns that as a failed result.
                        foreach (JToken datasource in streamJson?["Query"]?["DataSources"])
                        {
                            string refDocumentId = datasource.Value<string>("Id");
                            // The title is looked up as local admin, so it is found even if the
                            // exporting user cannot see that data source.
                            string datasourceTitle = adminSession.Query<Document>().Where(d => d.Id == refDocumentId).Select(e => e.Value.Title).FirstOrDefault();
                            // A referenced data source that no longer exists keeps the name
                            // already stored in the dataset JSON.
                            if (datasourceTitle != null)
                                datasource["Name"] = datasourceTitle;
                        }
                    }

                    StreamWriter writer = new StreamWriter(stream);
                    writer.Write(streamJson);
                    writer.Flush();
                    return new DocumentExportResult() { Success = true };
                }
                catch (Exception ex)
                {
                    return new DocumentExportResult()
                    {
                        Success = false,
                        Error = new ImportError() { ErrorText = ex.Message, Context = ex }
                    };
                }
            }
            else
            {
                // Document types other than data sources and datasets use the base export
                // unchanged.
                return await base.ExportDocument(session, serviceProvider, stream, document, token);
            }            
        }

        private void DocMetaMigration1(IStorageSessionFactory sessionFactory)
        {
            _logger?.LogInformation("Migrating META of datasource documents.");
            using var session = sessionFactory.OpenSession(Users.LocalAdmin);

            // Each data source document is joined to its DataSource extension row through DocId,
            // so its provider can be added to the meta.
            var q = from doc in session.Query<Document>().Where(d => d.Value.DocumentType == DataSourceConstants.DocumentType)
                    join dsExt in session.Query<DataSource>() on doc.Id equals dsExt.Value.DocId
                    select new { Doc = doc, Provider = dsExt.Value.Provider };
            // The Meta filter runs in memory after ToList, on the joined results.
            var q2 = q.ToList().Where(a => !string.IsNullOrEmpty(a.Doc.Value.Meta) && a.Doc.Value.Meta.Contains("ALLOW_APPEND_DATA")).ToList();
            if (q2.Any())
            {
                foreach (var item in q2)
                {
                    // Rewrites the old flag and adds the provider. For example, meta
                    // "ALLOW_APPEND_DATA" with provider "Csv" becomes
                    // "DSC_ALLOW_APPEND_DATA=true;DSC_PROVIDER=Csv;".
                    var meta = item.Doc.Value.Meta.Replace("ALLOW_APPEND_DATA", "DSC_ALLOW_APPEND_DATA=true;");
                    meta += "DSC_PROVIDER=" + item.Provider + ";";
                    item.Doc.Value.Meta = meta;
                    session.Update(item.Doc);
                }
                // All updates are applied together, and only when at least one document matched.
                session.ApplyChanges();
            }
            _logger?.LogInformation($"Migrated META of {q2.Count} datasource document(s).");
        }

        public override int DataModelVersion
        {
            // The current model version is the highest target version among the migrators, 10 for
            // the list below.
            get => Migrators.Max(m => m.ToVersion);
        }

        public override IList<ModelMigrator> Migrators
        {
            // Each migrator's ToVersion matches the next one's FromVersion, making an unbroken
            // chain from 0 to 10. The steps 1→2, 4→5 and 9→10 do nothing to the schema but still
            // move the version forward. A new list is built on every get.
            get => new List<ModelMigrator>
            {
                new ModelMigrator(0, 1, (con, dbType) =>
                {
                    //data_Dataset
                    MigrationHelper.AddColumnIfNotExist(con, dbType, "data_Dataset", "SupportIncreUpdate", typeof(bool));
                    // AddColumnIfNotExist makes each step safe to run again on a database that
                    // already has the column.
                    MigrationHelper.AddColumnIfNotExist(con, dbType, "data_Dataset", "TenantContextProperties", typeof(string));

                    // Existing rows get a default for the new bool column, which has just been
                    // added to rows that already existed.
                    MigrationHelper.SetDefaultValueForExistingRecrods(con, dbType, "data_Dataset", "SupportIncreUpdate");
                }),
                new ModelMigrator(1, 2, (_, __) => {} ),
                 new ModelMigrator(2, 3, (con, dbType) =>
                {
                    //data_Dataset
                    MigrationHelper.AddColumnIfNotExist(con, dbType, "data_Dataset", "HasContextualFilters", typeof(bool));
                }),
                new ModelMigrator(3, 4, (con, dbType) =>
                {
                    //data_CotEntry
                    MigrationHelper.AddColumnIfNotExist(con, dbType, "data_CotEntry", "HasSortColumns", typeof(bool));
                }),
                new ModelMigrator(4, 5, (_, __) => {} ),
                new ModelMigrator(5, 6, (con, dbType) =>
                {
                    //data_CotEntry
                    MigrationHelper.AddColumnIfNotExist(con, dbType, "data_CotEntry", "ColumnsBytes", typeof(byte[]));
                }), 
                new ModelMigrator(6, 7, (con, dbType) =>
                {
                    //data_CotEntry
                    MigrationHelper.AddColumnIfNotExist(con, dbType, "data_CotEntry", "LastErrorDataBytes", typeof(byte[]));
                }),
                new ModelMigrator(7, 8, (con, dbType) =>
                {
                    _logger?.LogInformation("Starting migration data_CotEntry Created Env EnvEx columns.");
                    // Logging before and after makes a long-running CotEntry column migration
                    // visible in the logs.
                    MigrationCotEntryColumns(con, dbType);
                    _logger?.LogInformation("End migration data_CotEntry Created Env EnvEx columns.");
                }),
                new ModelMigrator(8, 9, (con, dbType) =>
                {
                    //data_CotEntry
                    MigrationHelper.AddColumnIfNotExist(con, dbType, "data_CotEntry", "NodeId", typeof(long));
                    // NodeId is added to both data_CotEntry and data_GlobalLock in the same
                    // version step.
                    MigrationHelper.AddColumnIfNotExist(con, dbType, "data_GlobalLock", "NodeId", typeof(long));
                }),
                // ModelDraft's unique index is on ModelId and User; new databases are made with it,
                // and an existing one keeps its tables and only takes the new version.
                new ModelMigrator(9, 10, (con, dbType) => { })
            };
        }
    }
}

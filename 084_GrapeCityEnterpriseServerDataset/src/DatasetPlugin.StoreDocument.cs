/*
 * Post-store processing for documents in a storage session, chosen by file extension or document
 * type. Analysis model documents get a model-type meta entry. Data source documents are parsed
 * from their JSON attachment, may have their connection string migrated or re-prefixed, and get a
 * DataSource record added or updated. Streaming and push datasets have their backing tables
 * rebuilt. Every other document is treated as a dataset and registered with incremental-update and
 * tenant information. Whenever an attachment is rewritten, the steps run in this order: upload the
 * new content, delete the old attachment, then update the document to point at the new attachment
 * id.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager;
using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Implmentations;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using Grapecity.Enterprise.Server.Dataset.Helper;

namespace Grapecity.Enterprise.Server.Dataset
{
    public partial class DatasetPlugin : ServerPlugin
    {
        /// <summary>
        /// The branches are tested in order: the "smdsc" and analysis-model extensions come first,
        /// then the data source document type, then the streaming and push extensions. Anything
        /// that matches none of them falls through to DuplicateDataset.
        /// </summary>
        public override void StoreDocument(IStorageSession session, string documentId, object extendedInfo)
        {
            var document = session.Get<Storage.Document>(documentId, null);
            // The leading dot is trimmed, so ".smdsc" and "smdsc" both match. Documents with this
            // extension are left untouched.
            if (document.Value.FileExt.TrimStart('.') == "smdsc")
            {
            }
            else if (document.Value.FileExt.TrimStart('.') == ANALYSIS_DATA_MODEL_DOC_EXT)
            {
                // The model type is filled in only when it is missing, so later stores of the same
                // document skip loading the attachment.
                var type = document.Value.Meta.TryGetMetaValue("ANALYSIS_MODEL_TYPE");
                if (string.IsNullOrEmpty(type))
                {
                    // The attachment is deserialized as IDataAnalysisModel only to read its Type.
                    var model = session.GetAttachmentContent<Storage.Document, IDataAnalysisModel>(documentId);
                    document.Value.Meta = document.Value.Meta.AddOrUpdateDocumentMeta("ANALYSIS_MODEL_TYPE", model.Type.ToString());
                    // Passing the existing AttachmentId keeps the content as it is and changes
                    // only the metadata.
                    session.Update(document.RefId, document.Value, document.AttachmentId, document.Comment);
                }
            }
            else if (document.Value.DocumentType == DataSourceConstants.DocumentType)
            {
                var jsonDoc = string.Empty;
                // The whole attachment is read as text so it can be parsed as a JSON object below.
                using (var stream = session.GetAttachmentContent(document))
                using (var sr = new StreamReader(stream))
                {
                    jsonDoc = sr.ReadToEnd();
                }

                // register  data source document
                JObject dataSourceJson = JObject.Parse(jsonDoc);
                // ConnectionString is read with a null-conditional, so a missing key gives null.
                // Provider is read with a plain indexer.
                string connectionString = dataSourceJson["ConnectionString"]?.ToString();
                string dataProviderName = dataSourceJson["Provider"].ToString();

                // Looks up the existing DataSource record by DocId. Null means the document is not
                // registered yet, so each branch below either adds a new record or updates this
                // one.
                var dsRecord = session.ReadCacheOrFetch<DataSource>("DocId", documentId);
                // These flags come from tokens inside the connection string. They are stored on
                // the DataSource record, where GetTenantContextProperties later reads
                // UseMultiTenant.
                bool useMultiTeananat = connectionString.HasTenantContextTokens();
                bool useUserContext = connectionString.HasUserContextTokens();

                var providerManagerFactory = session.Services.GetRequiredService<IProviderManagerFactory>();
                // This provider manager pairs the injected factory with the plugin's extraction
                // config. The data pack and local-import branches both use it.
                var providerManager = new DataProviderManager(providerManagerFactory, _dataExtractionConfig);

                if (string.Equals(dataProviderName, "json", StringComparison.InvariantCultureIgnoreCase))
                {
                    DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
                    if (builder.TryGetValue("SourceType", out object sourceType) &&
                        string.Equals(sourceType.ToString(), "web", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The helper reports through isMigrate whether it changed anything. The
                        // attachment is rewritten only when it did.
                        connectionString = JsonWebDataSourceMigrationHelper.MigrateJsonWebDSCToMultiBaseURIsWithParameterDefinition(connectionString, out bool isMigrate, _logger);
                        if (isMigrate)
                        {
                            dataSourceJson["ConnectionString"] = connectionString;
                            using var stream = new MemoryStream();
                            using (var sw = new StreamWriter(stream))
                            {
                                sw.Write(dataSourceJson);
                                sw.Flush();
                                // Writing leaves the stream at its end, so it is rewound;
                                // otherwise the upload would read no bytes.
                                stream.Position = 0;
                                var attachId = session.UploadAttachment<Storage.Document>(stream);
                                if (!String.IsNullOrEmpty(document.AttachmentId))
                                {
                                    session.DeleteAttachmentById<Storage.Document>(document.AttachmentId);
                                }
                                // The migrated document is stamped with a new schema version along
                                // with the new attachment.
                                document.Value.SchemaVersion = "5.1.1";
                                session.Update(document.RefId, document.Value, attachId, document.Comment);
                            }
                        }
                    }
                }

                // All of these must hold: the FromDataPack key exists, is non-null, parses as a
                // bool, and is true. Any other value takes the else branch.
                if (dataSourceJson.TryGetValue("FromDataPack", out var fromDataPackInfo) && fromDataPackInfo != null && bool.TryParse(fromDataPackInfo.ToString(), out var fromDataPack) && fromDataPack)
                {
                    DbConnectionStringBuilder targetBuilder = new DbConnectionStringBuilder();
                    // This reads the ConnectionString from the JSON object, so it sees the
                    // migrated value if the JSON web migration ran above.
                    targetBuilder.ConnectionString = dataSourceJson["ConnectionString"].ToString();
                    // TablePrefix is split on 'V' into an id part and a version part. For example,
                    // "abcV3" gives ["abc","3"], and the two parts become the source prefix and
                    // version for the rename.
                    string[] tablePrefix = targetBuilder["TablePrefix"].ToString().Split('V');

                    var dm = new GrapeCity.Enterprise.Data.DatasetManager.DatasetManager(providerManager);
                    IDataExtractor extractor = dm.ProviderManager.GetDataExtractor();
                    // Extracted tables under the source prefix and version are renamed to this
                    // document's RefId and Version, so the packed data now belongs to this
                    // document.
                    extractor.RenameExtractedData(dm.ProviderManager.ExtractionConfig.ConnectionString, tablePrefix[0], int.Parse(tablePrefix[1]), document.RefId, document.Version);

                    // The data already exists after the rename, so the record is marked Finished
                    // and Extracted, with an empty file name.
                    if (dsRecord == null)
                    {
                        session.Add(new DataSource { DocId = documentId, Status = ProcessStatus.Finished, Provider = dataProviderName, FileName = "", UseMultiTenant = useMultiTeananat, UseUserContext = useUserContext, Extracted = true });
                    }
                    else
                    {

                        dsRecord.Value.Status = ProcessStatus.Finished;
                        dsRecord.Value.FileName = "";
                        dsRecord.Value.Provider = dataProviderName;
                        dsRecord.Value.UseMultiTenant = useMultiTeananat;
                        dsRecord.Value.UseUserContext = useUserContext;
                        dsRecord.Value.Extracted = true;
                        session.Update(dsRecord);
                    }

                    // The new prefix uses the same "idVversion" form, so splitting on 'V' reads it
                    // back. For example, RefId "r1" with Version 2 gives "r1V2".
                    targetBuilder["TablePrefix"] = document.RefId + "V" + document.Version.ToString();
                    dataSourceJson["ConnectionString"] = targetBuilder.ConnectionString;
                    using (var stream = new MemoryStream())
                    using (var sw = new StreamWriter(stream))
                    {
                        sw.Write(dataSourceJson);
                        sw.Flush();
                        stream.Position = 0;
                        var attachId = session.UploadAttachment<Storage.Document>(stream);
                        if (!string.IsNullOrEmpty(document.AttachmentId))
                        {
                            session.DeleteAttachmentById<Storage.Document>(document.AttachmentId);
                        }

                        // The append-data flag is added only when SourceType is "Local" (in any
                        // case) and a SchemaDefinition item exists.
                        var builder = new GCConnectionStringBuilder(connectionString);
                        bool isLocalConnectionString = "Local".Equals(builder.GetItem("SourceType"), StringComparison.OrdinalIgnoreCase);
                        bool isExistSchemaDefinition = builder.GetItem("SchemaDefinition") != null;

                        if (isLocalConnectionString && isExistSchemaDefinition)
                        {
                            document.Value.Meta = document.Value.Meta.AddOrUpdateDocumentMeta("DSC_ALLOW_APPEND_DATA",
                                bool.TrueString);
                        }

                        document.Value.Meta = document.Value.Meta.AddOrUpdateDocumentMeta("DSC_PROVIDER", dataProviderName);

                        session.Update(document.RefId, document.Value, attachId, document.Comment);
                    }
                }
                else
                {
                    // read from local template
                    var providerInfo = providerManager.GetProviderInfo(dataProviderName);
                    // When the provider can import this connection string into the local database,
                    // the string is re-pointed at this document and the data is moved. Otherwise
                    // only the record and the provider meta are written.
                    if (providerInfo != null && providerInfo.FuncCanImportToLocalDb(connectionString))
                    {
                        string sourceTablePrefix = string.Empty;
                        string sourceType = string.Empty;
                        // The string is split by hand on ';' and '='. The TablePrefix value is cut
                        // at its first "V" to keep only the id, and quotes are trimmed from
                        // SourceType. For example, TablePrefix=abcV0;SourceType="File System"
                        // gives "abc" and File System.
                        foreach (var item in connectionString.Split(';'))
                        {
                            string[] prefixKeyValue = item.Split('=');
                            if (prefixKeyValue[0] == "TablePrefix")
                            {
                                sourceTablePrefix = prefixKeyValue[1].Remove(prefixKeyValue[1].IndexOf("V"));
                            }
                            else if (prefixKeyValue[0] == "SourceType")
                            {
                                sourceType = prefixKeyValue[1].Trim('"');
                            }
                        }

                        if (!string.IsNullOrEmpty(sourceTablePrefix))
                        {
                            // Every occurrence of the source id in the string is replaced with
                            // this document's RefId, not only the one inside TablePrefix.
                            connectionString = connectionString.Replace(sourceTablePrefix, document.RefId);
                        }

                        dataSourceJson["ConnectionString"] = connectionString;
                        // "File System" sources count as not extracted and are registered straight
                        // away as Finished. Other sources start as Initialized and have their
                        // tables moved at the end of this branch.
                        var importDataExtracted = sourceType != "File System";
                        if (dsRecord == null)
                        {
                            session.Add(new DataSource { DocId = documentId, Provider = dataProviderName, Status = importDataExtracted ? ProcessStatus.Initialized : ProcessStatus.Finished, UseMultiTenant = useMultiTeananat, UseUserContext = useUserContext });
                        }
                        else
                        {
                            dsRecord.Value.Provider = dataProviderName;
                            dsRecord.Value.Status = importDataExtracted ? ProcessStatus.Initialized : ProcessStatus.Finished;
                            dsRecord.Value.UseMultiTenant = useMultiTeananat;
                            dsRecord.Value.UseUserContext = useUserContext;
                            session.Update(dsRecord);
                        }

                        // If the connection string refers to a data source file, that file record
                        // is reassigned to this document.
                        var dataSourceFileId = DataSourceFileHelper.GetDataSourceFileIdFromConnectionString(connectionString);
                        Envelope<DataSourceFile> dataSourceFileRecord = null;
                        if (!String.IsNullOrEmpty(dataSourceFileId))
                        {

                            dataSourceFileRecord = session.Get<DataSourceFile>(dataSourceFileId);
                            dataSourceFileRecord.Value.DocId = document.RefId;
                            session.Update(dataSourceFileRecord, null, null, true);
                        }

                        using (var stream = new MemoryStream())
                        using (var sw = new StreamWriter(stream))
                        {
                            sw.Write(dataSourceJson);
                            sw.Flush();
                            stream.Position = 0;
                            var attachId = session.UploadAttachment<Storage.Document>(stream);
                            if (!string.IsNullOrEmpty(document.AttachmentId))
                            {
                                session.DeleteAttachmentById<Storage.Document>(document.AttachmentId);
                            }

                            // dsProvider
                            document.Value.Meta = document.Value.Meta.AddOrUpdateDocumentMeta("DSC_PROVIDER", dataProviderName);
                            // This default operation comment records an upload by the current
                            // user's friendly name. It is used only when the document has no
                            // comment of its own.
                            var dContent = new OperationComment()
                            {
                                actionType = "upload",
                                content = new System.Collections.Generic.Dictionary<string, string>()
                                {
                                    {
                                        "friendlyName",session.CurrentUser.FriendlyName
                                    }
                                }
                            };
                            session.Update(document.RefId, document.Value, attachId, document.Comment == null ? JsonConvert.SerializeObject(dContent) : document.Comment);
                            // data source record
                            var dsRecord2 = session.ReadCacheOrFetch<DataSource>("DocId", documentId);
                            // Status is set to Finished here even on the import path, after the
                            // new attachment is in place.
                            dsRecord2.Value.Status = ProcessStatus.Finished;
                            dsRecord2.Value.Extracted = importDataExtracted;
                            if (dataSourceFileRecord != null)
                            {
                                dsRecord2.Value.FileName = dataSourceFileRecord.Value.FileName;
                            }
                            dsRecord2.Value.Provider = dataProviderName;
                            session.Update(dsRecord2);
                        }

                        // Any tables already under this RefId are dropped first so the rename does
                        // not collide. The tables under the source prefix at version 0 are then
                        // renamed to RefId version 0.
                        if (importDataExtracted)
                        {
                            var dm = new GrapeCity.Enterprise.Data.DatasetManager.DatasetManager(providerManager);
                            IDataExtractor extractor = dm.ProviderManager.GetDataExtractor();
                            extractor.DropExtractedData(dm.ProviderManager.ExtractionConfig.ConnectionString, document.RefId);
                            extractor.RenameExtractedData(dm.ProviderManager.ExtractionConfig.ConnectionString, sourceTablePrefix, 0, document.RefId, 0);
                        }

                    }
                    else
                    {

                        // If the provider cannot import locally, the data source is registered as
                        // Finished with no file. The document keeps its current attachment and
                        // only gains the provider meta.
                        if (dsRecord == null)
                        {
                            session.Add(new DataSource { DocId = documentId, Status = ProcessStatus.Finished, Provider = dataProviderName, FileName = "", UseMultiTenant = useMultiTeananat, UseUserContext = useUserContext });
                        }
                        else
                        {
                            dsRecord.Value.Status = ProcessStatus.Finished;
                            dsRecord.Value.FileName = "";
                            dsRecord.Value.Provider = dataProviderName;
                            dsRecord.Value.UseMultiTenant = useMultiTeananat;
                            dsRecord.Value.UseUserContext = useUserContext;
                            session.Update(dsRecord);
                        }

                        document.Value.Meta = document.Value.Meta.AddOrUpdateDocumentMeta("DSC_PROVIDER", dataProviderName);
                        // No attachment id is passed here, so only the value and the comment are
                        // updated.
                        session.Update(document.RefId, document.Value, updateComment: document.Comment);
                    }

                }


            }
            else if (document.Value.FileExt.TrimStart('.') == DatasetConstants.StreamingDatasetFileExtension)
            {
                // Streaming datasets only have their backing table reconciled. No DataSource or
                // Dataset record is written for them.
                this.DuplicateStreamingDataset(session, documentId);
            }
            else if (document.Value.FileExt.TrimStart('.') == DatasetConstants.PushDatasetFileExtension)
            {
                this.DuplicatePushDataset(session, documentId);
            }
            else
            {
                this.DuplicateDataset(session, document, documentId);
            }
        }

        /// <summary>
        /// Updates the table named "table-" plus the document id, using the column list and
        /// residence time from the stored streaming model.
        /// </summary>
        private void DuplicateStreamingDataset(IStorageSession session, string documentId)
        {
            var streamingDataset = session.GetAttachmentContent<Storage.Document, StreamingDatasetModel>(documentId);

            var dbAdapter = session.Services.GetRequiredService<IDatabaseOperationService>();
            var modifyAction = new AddTableParam("table-" + documentId, streamingDataset.Columns, streamingDataset.ResidenceTime);
            // Wait blocks until the async update finishes; a failure surfaces as an
            // AggregateException.
            dbAdapter.UpdateTableAsync(modifyAction).Wait();
        }

        /// <summary>
        /// Rebuilds the push dataset's table from scratch: it drops the table keyed by the document
        /// id, then creates it from the stored column list.
        /// </summary>
        private void DuplicatePushDataset(IStorageSession session, string documentId)
        {
            var pushDataset = session.GetAttachmentContent<Storage.Document, PushDatasetModel>(documentId);

            var dbAdatpter = session.Services.GetRequiredService<IPushDatasetDatabaseAdapter>();
            try
            {
                // A failed drop, for example when the table does not exist yet, is logged and
                // ignored, so the create still runs.
                dbAdatpter.DropTableAsync(documentId).Wait();
            }
            catch (Exception e)
            {
                // The null-conditional lets this run when no logger is set.
                _logger?.LogInformation(e, "Drop monetDB table failed!");
            }
            dbAdatpter.CreateTableAsync(documentId, pushDataset.Columns).Wait();
        }


        /// <summary>
        /// Registers an ordinary dataset document. It records incremental-update support in the
        /// document meta, then adds or updates the Dataset record with index, tenant and
        /// contextual-filter information.
        /// </summary>
        private void DuplicateDataset(IStorageSession session, Revision<Storage.Document> document, string documentId)
        {
            var dataset = session.GetAttachmentContent<Storage.Document, DataSetDocument>(documentId);
            // The injected checker decides incremental-update support. The result is stored as
            // "True" or "False" in the meta and as a bool on the record.
            bool supportIncremeTabltaUpdate = session.Services.GetRequiredService<IIncrementalUpdatableDatasetChecker>().SupportIncrementalUpdate(dataset);
            document.Value.Meta = document.Value.Meta.AddOrUpdateDocumentMeta("DATASET_SUPPORT_INCREMENTAL_UPDATE",
                supportIncremeTabltaUpdate.ToString());
            // The existing attachment is kept, so only the meta changes on the document.
            session.Update(document.RefId, document.Value, document.AttachmentId, document.Comment);

            // register Dataset
            var dsRecord = session.ReadCacheOrFetch<Dataset>("DocId", documentId);
            // These are the ids of the data sources referenced by the dataset's query. They feed
            // the tenant lookup below.
            var dsIds = dataset.Query.DataSources.Select(ds => ds.Id).ToArray();

            var tupleResult = GetTenantContextProperties(session, dsIds);
            string[] tenantContextProperties = tupleResult.Item1;
            bool isMultiTenant = tupleResult.Item2;
            if (dsRecord == null)
            {
                // Indexed is true only when the trimmed extension equals the COT dataset
                // extension. The tenant properties are joined with ';', so an empty list gives an
                // empty string.
                session.Add(new Dataset
                {
                    DocId = documentId,
                    Indexed = (document.Value.FileExt).Trim('.') == DatasetConstants.FileExtensionWithCOT,
                    IsMultiTenant = isMultiTenant,
                    SupportIncreUpdate = supportIncremeTabltaUpdate,
                    HasContextualFilters = new ContextualFilterDetector().HasContextualFilters(dataset),
                    TenantContextProperties = string.Join(";", tenantContextProperties)
                });
            }
            else
            {
                // The update path sets the same fields as a new record, so both end in the same
                // state.
                dsRecord.Value.Indexed = (document.Value.FileExt).Trim('.') == DatasetConstants.FileExtensionWithCOT;
                dsRecord.Value.IsMultiTenant = isMultiTenant;
                dsRecord.Value.SupportIncreUpdate = supportIncremeTabltaUpdate;
                dsRecord.Value.HasContextualFilters = new ContextualFilterDetector().HasContextualFilters(dataset);
                dsRecord.Value.TenantContextProperties = string.Join(";", tenantContextProperties);
                session.Update(dsRecord);
            }
        }

        /// <summary>
        /// Returns the sorted, distinct tenant-context tokens from the referenced data sources'
        /// connection strings, plus whether any referenced data source is flagged multi-tenant. A
        /// null or empty id list gives an empty array and false.
        /// </summary>
        private (string[], bool) GetTenantContextProperties(IStorageSession session, string[] datasourceIds)
        {
            if (datasourceIds == null || datasourceIds.Length == 0)
            {
                return (new string[0], false);
            }

            // Ids whose storage document cannot be fetched are dropped, so they add no tokens and
            // cannot set the multi-tenant flag.
            var dsIds = datasourceIds.Where(dsId => session.Fetch<Storage.Document>(dsId) != null).ToArray();

            bool isMultiTanent = false;
            // The loop stops at the first DataSource record with UseMultiTenant set. A missing
            // record counts as not multi-tenant.
            foreach (var id in dsIds)
            {
                var contextToken = session.ReadCacheOrFetch<DataSource>("DocId", id);
                if (contextToken != null && contextToken.Value.UseMultiTenant)
                {
                    isMultiTanent = true;
                    break;
                }
            }

            // Tokens from every remaining source are flattened, de-duplicated and ordered with the
            // default string comparer. For example, ["b","a"] and ["a"] give ["a","b"].
            var result = dsIds.SelectMany(dsId =>
            {
                var content = session.GetAttachmentContent<Storage.Document, DataSourceDocument>(dsId);
                var connectionString = content.ConnectionString;
                var tenantTokens = connectionString.GetTenantContextTokens();

                return tenantTokens;
            }).Distinct().OrderBy(s => s).ToArray();

            return (result, isMultiTanent);
        }
    }
}

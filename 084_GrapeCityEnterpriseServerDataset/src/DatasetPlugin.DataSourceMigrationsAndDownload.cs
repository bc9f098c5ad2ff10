/*
 * Migrates stored JSON data source and streaming dataset documents, writes data source, dataset
 * and analysis-model documents to a download stream, decides when analysis models are versioned
 * automatically, and imports data packs bundled in uploaded file-based data sources. Both JSON
 * migrations open a local-admin session and join data source documents to their Json-provider
 * records by document id. For each match they rewrite the connection string, upload it as a new
 * attachment, point the document at it, delete the old attachment and commit that document on its
 * own. The streaming retention update instead commits every changed document once at the end.
 * CheckIfFileBasedDataSource tests an upload for the fields TryToImportDataPack reads, and
 * TryToImportDataPack rewrites the shared upload context in place.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using Grapecity.Enterprise.Server.Dataset.Helper;
using GrapeCity.Enterprise.Storage.Facade;

using GrapeCity.Enterprise.Data.Abstraction;

using Grapecity.Enterprise.Server.Dataset.COT;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.Server.Dataset.Services;
using GrapeCity.Enterprise.Data.DatasetManager;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using static Grapecity.Enterprise.Server.Model.DocumentDownload;

namespace Grapecity.Enterprise.Server.Dataset
{
    public partial class DatasetPlugin : ServerPlugin
    {
        /// <summary>
        /// Turns inline URI placeholders of Json-provider data sources into declared parameters;
        /// documents whose connection string comes back unchanged are left untouched.
        /// </summary>
        private void JsonDataSourceMigration1(IStorageSessionFactory sessionFactory)
        {
            _logger?.LogInformation("Starting json data source migration.");
            using (var session = sessionFactory.OpenSession(Users.LocalAdmin))
            {
                var docEnvQuery = session.Query<Grapecity.Enterprise.Server.Storage.Document>()
                                      .Where(d => d.Value.DocumentType == Services.DataSourceConstants.DocumentType);
                var dsExtEnvQuery = session.Query<Grapecity.Enterprise.Server.Dataset.DataSource>()
                                      .Where(d => d.Value.Provider == "Json");
                // Only data source documents that have a Json-provider record with a matching
                // DocId survive the join, and ToList fixes the list before any document is
                // rewritten.
                var matchedDocEnvQuery = docEnvQuery
                                          .Join(dsExtEnvQuery, doc => doc.Id, dsExt => dsExt.Value.DocId, (doc, dsExt) => new 
                                          {
                                              Title = doc.Value.Title,
                                              DocId = doc.Id,
                                              AttachmentId = doc.AttachmentId
                                          }).ToList();
                foreach (var item in matchedDocEnvQuery)
                {
                    try
                    {
                        var dataSourceDocument = session.GetAttachmentContent<Grapecity.Enterprise.Server.Storage.Document, GrapeCity.Enterprise.Data.Abstraction.DataSourceDocument>(item.DocId);

                        // The result equals the input when the URI has no placeholder, so the
                        // comparison below skips documents that need no change.
                        string replace = JsonConnectionStringMigration(dataSourceDocument.ConnectionString);
                        if (dataSourceDocument.ConnectionString != replace)
                        {
                            dataSourceDocument.ConnectionString = replace;
                            // The new attachment is uploaded and linked before the old one is
                            // deleted, so the document never points at a removed attachment.
                            var newAttachmentId = session.UploadAttachment<Grapecity.Enterprise.Server.Storage.Document, GrapeCity.Enterprise.Data.Abstraction.DataSourceDocument>(dataSourceDocument);
                            var oldAttachmentId = item.AttachmentId;
                            session.Update<Grapecity.Enterprise.Server.Storage.Document>(item.DocId, null, newAttachmentId);
                            session.DeleteAttachmentById<Grapecity.Enterprise.Server.Storage.Document>(oldAttachmentId);
                            // Committing inside the loop means each successfully migrated document
                            // is saved even if a later one fails.
                            session.ApplyChanges();
                            _logger?.LogInformation($"Json data source {item.Title} migration is successful.");
                        }
                    }
                    catch
                    {
                        // Any exception from reading, converting or saving this document lands
                        // here; only the title is logged and the loop continues with the next
                        // document.
                        _logger?.LogError($"Json data source {item.Title} migration is failed.");
                    }
                }
                _logger?.LogInformation("Ending json data source migration.");
            }
        }

        private static string JsonConnectionStringMigration(string input)
        {
            // DbConnectionStringBuilder keys are case-insensitive, so URI, Uri and uri all match;
            // an unparsable string throws, which the migration loop logs as a failed document.
            var builder = new DbConnectionStringBuilder() { ConnectionString = input };
            if (builder.TryGetValue("URI", out object urlObj) && urlObj != null && _paraRegex.IsMatch(urlObj.ToString()))
            {
                var urlStr = urlObj.ToString();
                var datasourceParameters = new List<DataSourceParameterDefinition>();
                var uriResult = _paraRegex.Replace(urlStr, r =>
                {
                    var paraName = r.Groups["paraName"].Value;
                    var paraDefaultValue = r.Groups["paraDefaultValue"].Value;
                    // A placeholder written after another pair carries its leading &, which is
                    // kept so pairs stay separated; the first one after ? has none.
                    var prefSym = r.Value.StartsWith("&") ? "&" : "";
                    datasourceParameters.Add(new DataSourceParameterDefinition
                    {
                        Name = paraName,
                        DataType = "String",
                        DefaultValue = paraDefaultValue
                    });
                    return $"{prefSym}{paraName}=@{paraName}";
                });
                // The replacement is done on the raw connection string rather than through the
                // builder, so the rest of the string keeps its original formatting.
                input = input.Replace(urlStr, uriResult);
                // Camel-case property names are used, and each double quote is doubled so the JSON
                // can sit inside a double-quoted connection-string value.
                var paraJStr = JsonConvert.SerializeObject(datasourceParameters, new JsonSerializerSettings() { ContractResolver = new CamelCasePropertyNamesContractResolver() }).ToString().Replace("\"", "\"\"");
                // A separating semicolon is added only when the string does not already end with
                // one, and a trailing one is always appended.
                input += $"{(input.EndsWith(";") ? "" : ";")}DataSourceParameters=\"{paraJStr}\";";
                var newBuilder = new DbConnectionStringBuilder() { ConnectionString = input };
            }
            return input;
        }

        /// <summary>
        /// Picks a writer by document type: data sources and datasets are rendered to text by
        /// DownloadHelper, analysis models are written straight to the stream, and anything else
        /// goes to the base plugin.
        /// </summary>
        public override async Task<DocumentDownloadResult> DownloadDocument(IStorageSession session, IServiceProvider serviceProvider, Stream writeStream, Envelope<Storage.Document> document, CancellationToken token)
        {
            try
            {
                if (document.Value.DocumentType == Services.DataSourceConstants.DocumentType)
                {

                    // The writer is flushed but not disposed, because disposing a StreamWriter
                    // also closes writeStream, which the caller owns; without Flush the buffered
                    // text would never reach the stream.
                    StreamWriter wr = new StreamWriter(writeStream);
                    wr.Write(
                        await DownloadHelper.GetDataSourceDownloadArtifactsAsync(session,
                            session.Services.GetRequiredService<IProviderManager>(),
                            session.GetAttachmentContent(document)));

                    wr.Flush();
                    return new DocumentDownloadResult
                    {
                        Success = true
                    };
                }
                else if (document.Value.DocumentType == Services.DatasetConstants.DocumentType)
                {
                    StreamWriter wr = new StreamWriter(writeStream);
                    wr.Write(
                        await DownloadHelper.GetDataSetDownloadArtifactsAsync(session,
                            session.GetAttachmentContent(document)));
                    wr.Flush();
                    return new DocumentDownloadResult
                    {
                        Success = true
                    };
                }
                else if (document.Value.DocumentType == "smdsc" && document.Value.FileExt.TrimStart('.') == ANALYSIS_DATA_MODEL_DOC_EXT)
                {
                    await DownloadHelper.GetModelDownloadWithPatchAsync(session, document, writeStream);
                    return new DocumentDownloadResult
                    {
                        Success = true
                    };
                }
                // Exceptions from the base implementation are caught by the same handler below.
                return await base.DownloadDocument(session, serviceProvider, writeStream, document, token);
            }
            catch (Exception e)
            {
                // Failures are reported through the result, carrying the message and the exception
                // itself, rather than thrown to the caller.
                return new DocumentDownloadResult
                {
                    Success = false,
                    DownloadError = new DownloadError
                    {
                        ErrorText = e.Message,
                        Context = e
                    }
                };
            }
        }
        /// <summary>
        /// Provider names that count as file-based; List.Contains compares them case-sensitively,
        /// so "json" would not match "Json".
        /// </summary>
        public static IReadOnlyList<string> FileDatasourceTypes { get; } = new List<string>
        {
           "CSV" , "Excel" , "Json" , "Xml"
        };

        /// <summary>
        /// Matches an optional &amp; then {name:default}; the name must be non-empty, the default
        /// may be empty, and neither may contain :, =, { or }.
        /// </summary>
        private static readonly Regex _paraRegex = new Regex("&?{(?<paraName>[^:={}]+):(?<paraDefaultValue>[^:={}]*)}", RegexOptions.Compiled);
        /// <summary>
        /// Lazily matches a "DataAnalysisModel" key followed, possibly across lines, by "ModelType"
        /// set to "CacheMode".
        /// </summary>
        private static readonly Regex _matchCachedModelCotent = new Regex("\"DataAnalysisModel\"[\\s\\S]*?\"ModelType\"[\\s]*\\:[\\s]*\"CacheMode\"", RegexOptions.Compiled);

        /// <summary>
        /// Analysis models in cache mode are never versioned automatically; other analysis models
        /// and all other documents fall back to the base rule unless the type has to be read from
        /// the model itself.
        /// </summary>
        public override async Task<bool> AutoIncreaseVersion(IStorageSession session, Envelope<Storage.Document> document, Dictionary<string, object> extraData = null)
        {
            if (document.Value.DocumentType == "smdsc" && document.Value.FileExt.TrimStart('.') == ANALYSIS_DATA_MODEL_DOC_EXT)
            {
                // The metadata type is checked first so the attachment only has to be loaded when
                // the metadata lacks it.
                var modelType = Utils.Utils.TryGetMetaValue(document.Value.Meta, "ANALYSIS_MODEL_TYPE");
                if (string.IsNullOrEmpty(modelType))
                {
                    var model = await session.GetAttachmentContentAsync<Storage.Document, IDataAnalysisModel>(document.Id);
                    // With no metadata type, the stored model decides: cache mode gives false, any
                    // other type gives true without consulting the base.
                    return model.Type != ModelType.CacheMode;
                }
                else if (modelType == "CacheMode")
                {
                    return false;
                }
            }
            // A non-empty metadata type other than CacheMode reaches the base rule here.
            return await base.AutoIncreaseVersion(session, document, extraData);
        }
        public override void OnServerStarted(IServiceProvider serviceProvider)
        {
            // The null-conditional call tolerates a provider with no ICotStateManager registered.
            serviceProvider.GetService<ICotStateManager>()?.Initialize();
        }

        /// <summary>
        /// Moves Json web data sources to the multi-URI format and stamps each migrated document
        /// with schema version 5.1.1.
        /// </summary>
        private void WebJsonDataSourceMigration(IStorageSessionFactory sessionFactory)
        {
            _logger?.LogInformation("Starting web json data source migration. This migration will migrate all the web json datasource to the multi-URI version.");
            using (var session = sessionFactory.OpenSession(Users.LocalAdmin))
            {
                var docEnvQuery = session.Query<Grapecity.Enterprise.Server.Storage.Document>()
                                      .Where(d => d.Value.DocumentType == Services.DataSourceConstants.DocumentType && d.Value.SchemaVersion != "5.1.1");
                var dsExtEnvQuery = session.Query<Grapecity.Enterprise.Server.Dataset.DataSource>()
                                      .Where(d => d.Value.Provider == "Json");
                var matchedDocEnvQuery = docEnvQuery
                                          .Join(dsExtEnvQuery, doc => doc.Id, dsExt => dsExt.Value.DocId, (doc, dsExt) => new
                                          {
                                              Title = doc.Value.Title,
                                              DocId = doc.Id,
                                              AttachmentId = doc.AttachmentId,
                                              Doc = doc
                                          }).ToList();
                foreach (var item in matchedDocEnvQuery)
                {
                    try
                    {
                        var dataSourceDocument = session.GetAttachmentContent<Grapecity.Enterprise.Server.Storage.Document, GrapeCity.Enterprise.Data.Abstraction.DataSourceDocument>(item.DocId);
                        // The helper reports success through its out flag; when it is false the
                        // document is not rewritten and keeps its old schema version, so it is
                        // picked up again next time.
                        string replace = JsonWebDataSourceMigrationHelper.MigrateJsonWebDSCToMultiBaseURIsWithParameterDefinition(dataSourceDocument.ConnectionString, out var migrationSuccessful, _logger);
                        if (migrationSuccessful)
                        {
                            var doc = item.Doc;
                            dataSourceDocument.ConnectionString = replace;
                            var newAttachmentId = session.UploadAttachment<Grapecity.Enterprise.Server.Storage.Document, GrapeCity.Enterprise.Data.Abstraction.DataSourceDocument>(dataSourceDocument);
                            var oldAttachmentId = item.AttachmentId;
                            doc.Value.SchemaVersion = "5.1.1";
                            // Unlike the first migration, the modified document value is passed
                            // along so the new schema version is stored with the new attachment.
                            session.Update<Grapecity.Enterprise.Server.Storage.Document>(item.DocId, doc.Value, newAttachmentId);
                            session.DeleteAttachmentById<Grapecity.Enterprise.Server.Storage.Document>(oldAttachmentId);
                            session.ApplyChanges();
                            _logger?.LogInformation($"Json data source {item.Title} migration is successful.");
                        }
                    }
                    catch
                    {
                        _logger?.LogError($"Web Json data source {item.Title} migration is failed.");
                    }
                }
                _logger?.LogInformation("Ending Web json data source migration.");
            }
        }


        /// <summary>
        /// Scales the ResidenceTime of every streaming dataset document found by either extension
        /// and saves all of them in one commit.
        /// </summary>
        private void UpdataStreamingDatasetRetentionTime(IStorageSessionFactory sessionFactory)
        {
            using (var session = sessionFactory.OpenSession(Users.LocalAdmin))
            {

                var sdscbSdsEnvQuery = session.Query<Grapecity.Enterprise.Server.Storage.Document>()
                                      .Where(item => item.Value.FileExt == DATASET_STREAMING_EXT || item.Value.FileExt == ".sdst").ToList();

                foreach (Envelope<Grapecity.Enterprise.Server.Storage.Document> item in sdscbSdsEnvQuery)
                {
                    StreamingDatasetModel StreamingDatasetModel = session.GetAttachmentContent<Grapecity.Enterprise.Server.Storage.Document, StreamingDatasetModel>(item);
                    // The value is multiplied by 60000; for example 5 becomes 300000.
                    StreamingDatasetModel.ResidenceTime = StreamingDatasetModel.ResidenceTime * 60 * 1000;
                    var newAttachmentId = session.UploadAttachment<Grapecity.Enterprise.Server.Storage.Document, StreamingDatasetModel>(StreamingDatasetModel);
                    session.Update(item.Id, item.Value, newAttachmentId, "update retention time.", true);
                }
                // Nothing here catches exceptions, so a failure on any document escapes before
                // this commit and none of the updates is applied.
                session.ApplyChanges();
                _logger?.LogInformation($"Update streaming dataset retention time is successful.");
            }
        }

        /// <summary>
        /// Returns true only for a .dsc upload whose provider is file-based, that carries a
        /// DataPack property and whose connection string defines SchemaDefinition; checks stop at
        /// the first failure.
        /// </summary>
        private bool CheckIfFileBasedDataSource(ref FileContentContext context)
        {
            if (context.fileExtension.TrimStart('.') != "dsc")
            {
                return false;
            }
            if (!FileDatasourceTypes.Contains(context.fileContentJson.GetValue("Provider").ToString()))
            {
                return false;
            }
            // The DataPack name is matched case-insensitively, whereas TryToImportDataPack reads
            // it with the exact-case indexer.
            if (!context.fileContentJson.TryGetValue("DataPack", StringComparison.OrdinalIgnoreCase, out JToken _))
            {
                return false;
            }
            var connectionString = context.fileContentJson["ConnectionString"].ToString();
            var builder = new DbConnectionStringBuilder() { ConnectionString = connectionString };
            return builder.TryGetValue("SchemaDefinition", out object _);
        }

        /// <summary>
        /// Loads the embedded data pack into the extraction database, then rewrites the upload so
        /// the data source reads from the imported tables instead of its original URI.
        /// </summary>
        private void TryToImportDataPack(ref FileContentContext context)
        {
            _logger?.LogDebug("Importing data source data pack from uploaded file...");
            var dataPack = context.fileContentJson["DataPack"].ToObject<string>();
            var providerManagerFactory = context.session.Services.GetRequiredService<IProviderManagerFactory>();
            var providerManager = new DataProviderManager(providerManagerFactory, _dataExtractionConfig);
            var dataPackService = new DataSourceDataPackService(providerManager);
            // The import runs before DataPack is removed, so an import failure leaves the uploaded
            // JSON unchanged.
            var (schemaName, schemaVersion) = dataPackService.ImportDataSourceDataPack(dataPack);
            context.fileContentJson.Remove("DataPack");
            var builder = new DbConnectionStringBuilder() { ConnectionString = context.fileContentJson["ConnectionString"].ToString() };
            // The prefix joins the schema name and version with V, for example schema sales at
            // version 3 gives salesV3.
            builder["TablePrefix"] = $"{schemaName}V{schemaVersion}";
            // Removing Uri is case-insensitive in DbConnectionStringBuilder, so a URI key written
            // in any casing is dropped.
            builder.Remove("Uri");
            context.fileContentJson["FromDataPack"] = true;
            context.fileContentJson["ConnectionString"] = builder.ConnectionString;
            // fileContent is regenerated from the edited JSON, so the DataPack removal and the new
            // connection string reach whatever consumes the context next.
            context.fileContent = context.fileContentJson.ToString();
            _logger?.LogDebug($"Data source data pack written to extraction database schema {builder["TablePrefix"]}");
        }
    }
}

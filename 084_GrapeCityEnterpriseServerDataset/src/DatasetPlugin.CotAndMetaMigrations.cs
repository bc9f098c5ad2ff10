/*
 * Runs one-off migrations for the dataset plugin's stored data. The first migration works directly
 * on a DbConnection: it folds the legacy creation-time columns of data_CotEntry into CotCreatedAt
 * (DateTimeOffset) and Created (DateTime), then drops the legacy columns. The other migrations
 * each open their own storage session as the local admin and commit through ApplyChanges. They
 * seed the disabled data provider settings, normalise data source meta strings, create a use
 * record for each cot search entry, and fill missing tenant context properties on datasets.
 * Failures are logged, not rethrown: some migrations catch once around the whole run, others catch
 * per item.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.Enterprise.Data.Abstraction;
using Grapecity.Enterprise.Server.Dataset.Analyzer;
using Grapecity.Enterprise.Server.Dataset.COT;
using Grapecity.Enterprise.Server.Dataset.Migration;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade;
using GraphQL.Types;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using static Grapecity.Enterprise.Server.Dataset.Dataset;
using static Grapecity.Enterprise.Server.Dataset.DataSource;

namespace Grapecity.Enterprise.Server.Dataset
{
    public partial class DatasetPlugin : ServerPlugin
    {
        /// <summary>
        /// All four existence checks run before any change, so every later branch sees the original
        /// schema, not columns added or dropped earlier in this method. Example: a table with
        /// Created and Envelope&lt;CotEntry&gt;_Created but no CotCreatedAt first gets CotCreatedAt
        /// filled from Created. Created is then dropped and rebuilt as DateTime from the envelope
        /// column, and finally the envelope column is removed.
        /// </summary>
        private void MigrationCotEntryColumns(DbConnection con, string dbType)
        {
            var hasColumnCreated = MigrationHelper.CheckColumnExists(con, dbType, "data_CotEntry", "Created");
            var hasColumnCotCreatedAt = MigrationHelper.CheckColumnExists(con, dbType, "data_CotEntry", "CotCreatedAt");
            var hasColumnEnvelopeCreated = MigrationHelper.CheckColumnExists(con, dbType, "data_CotEntry", "Envelope<CotEntry>_Created");
            var hasColumnEnvelopeExCreated = MigrationHelper.CheckColumnExists(con, dbType, "data_CotEntry", "EnvelopeEx<CotEntry>_Created");

            // When CotCreatedAt already exists it is the source of truth, and Created is only
            // refreshed or created from it.
            if (hasColumnCotCreatedAt)
            {
                _logger?.LogInformation("Column CotCreatedAt exist");

                if (hasColumnCreated)
                {
                    _logger?.LogInformation("Column Created exist");
                    MigrationHelper.UpdateCreatedColumnValues(con, dbType, "data_CotEntry", "Created", "CotCreatedAt");
                }
                else
                {
                    _logger?.LogInformation("Column Created not exist");
                    MigrationHelper.AddColumnAndUpdateCreatedColumnValues(con, dbType, "data_CotEntry", "Created", "CotCreatedAt", typeof(DateTime));
                }
            }
            else
            {
                _logger?.LogInformation("Column CotCreatedAt not exist");
                if (hasColumnCreated)
                {
                    _logger?.LogInformation("Column Created exist");

                    // CotCreatedAt is sourced in priority order: Created, then
                    // EnvelopeEx<CotEntry>_Created, then Envelope<CotEntry>_Created.
                    MigrationHelper.AddColumnAndUpdateCreatedColumnValues(con, dbType, "data_CotEntry", "CotCreatedAt", "Created", typeof(DateTimeOffset));
                }
                else if (hasColumnEnvelopeExCreated)
                {
                    _logger?.LogInformation("Column EnvelopeEx<CotEntry>_Created exist");

                    MigrationHelper.AddColumnAndUpdateCreatedColumnValues(con, dbType, "data_CotEntry", "CotCreatedAt", "EnvelopeEx<CotEntry>_Created", typeof(DateTimeOffset));
                }
                else if (hasColumnEnvelopeCreated)
                {
                    _logger?.LogInformation("Column Envelope<CotEntry>_Created exist");

                    MigrationHelper.AddColumnAndUpdateCreatedColumnValues(con, dbType, "data_CotEntry", "CotCreatedAt", "Envelope<CotEntry>_Created", typeof(DateTimeOffset));
                }
                else
                {
                    _logger?.LogInformation("Column CotCreatedAt, EnvelopeEx<CotEntry>_Created, Envelope<CotEntry>_Created, Created all not exist");

                    // None of the candidate source columns exist, so the column is added with no
                    // source column to copy from.
                    MigrationHelper.AddColumnAndUpdateCreatedColumnValues(con, dbType, "data_CotEntry", "CotCreatedAt", null, typeof(DateTimeOffset));
                }

                // A Created column that existed is dropped and rebuilt as DateTime, preferring the
                // envelope columns as source. Without them it is rebuilt from the CotCreatedAt
                // that was just filled from the old Created.
                if (hasColumnCreated)
                {
                    MigrationHelper.RemoveColumn(con, dbType, "data_CotEntry", "Created");

                    if (hasColumnEnvelopeExCreated)
                    {
                        MigrationHelper.AddColumnAndUpdateCreatedColumnValues(con, dbType, "data_CotEntry", "Created", "EnvelopeEx<CotEntry>_Created", typeof(DateTime));
                    }
                    else if (hasColumnEnvelopeCreated)
                    {
                        MigrationHelper.AddColumnAndUpdateCreatedColumnValues(con, dbType, "data_CotEntry", "Created", "Envelope<CotEntry>_Created", typeof(DateTime));
                    }
                    else
                    {
                        MigrationHelper.AddColumnAndUpdateCreatedColumnValues(con, dbType, "data_CotEntry", "Created", "CotCreatedAt", typeof(DateTime));
                    }
                }
                else
                {
                    _logger?.LogInformation("Column Created not exist");
                    MigrationHelper.AddColumnAndUpdateCreatedColumnValues(con, dbType, "data_CotEntry", "Created", "CotCreatedAt", typeof(DateTime));
                }
            }

            // The legacy envelope columns are removed only at the end, after both target columns
            // have been filled from them. This runs in either branch, and both are removed if both
            // existed.
            if (hasColumnEnvelopeCreated)
            {
                MigrationHelper.RemoveColumn(con, dbType, "data_CotEntry", "Envelope<CotEntry>_Created");
            }

            if (hasColumnEnvelopeExCreated)
            {
                MigrationHelper.RemoveColumn(con, dbType, "data_CotEntry", "EnvelopeEx<CotEntry>_Created");
            }
        }

        /// <summary>
        /// Stores the disabled provider list in this plugin's "dataProviders" settings group and
        /// mirrors it into configuration.
        /// </summary>
        private void InitDisabledProviders(IStorageSessionFactory sessionFactory, IConfiguration config)
        {
            _logger?.LogInformation($"Starting 'init disabled providers' migration.");
            var pluginKey = Key;
            const string settingsGroupKey = "dataProviders";
            const string providerKey = "disabledDataProviders";
            var providers = new List<string>
            {
                "ElasticSearch",
                "Hana",
                "Hive"
            };
            // The list is serialised twice: once here, and again as the value inside the
            // dictionary. The stored attachment is therefore
            // {"disabledDataProviders":"[\"ElasticSearch\",\"Hana\",\"Hive\"]"}, with the list as
            // an escaped string.
            var jsonProviders = JsonConvert.SerializeObject(providers);
            var disabledProviders = new Dictionary<string, string>()
            {
                { providerKey , jsonProviders }
            };
            try
            {
                using (var session = sessionFactory.OpenSession(Users.LocalAdmin))
                {
                    // Looks up an existing settings group by both plugin key and group key, so
                    // other plugins' groups are not touched.
                    var settingsGroup = session.Query<PluginSettingsGroupEntry>()
                        .Where(env => env.Value.PluginKey.Equals(pluginKey) &&
                                      env.Value.SettingsGroupKey.Equals(settingsGroupKey)).FirstOrDefault();

                    var jsonData = JsonConvert.SerializeObject(disabledProviders);
                    var bytesData = Encoding.UTF8.GetBytes(jsonData);

                    if (settingsGroup == null)
                    {
                        // The settings content lives in the uploaded attachment; the entry itself
                        // gets an empty Settings string and a null TenantId.
                        using (var stream = new MemoryStream(bytesData))
                        {
                            var attachmentId = session.UploadAttachment<PluginSettingsGroupEntry>(stream);
                            session.Add(new PluginSettingsGroupEntry()
                            {
                                PluginKey = pluginKey,
                                SettingsGroupKey = settingsGroupKey,
                                Settings = string.Empty,
                                TenantId = null,
                                UseParentSettings = false
                            }, attachmentId, "Settings added");
                        }
                    }
                    else
                    {
                        // The old attachment is deleted before the replacement is uploaded, so the
                        // entry does not keep a reference to stale content.
                        if (!string.IsNullOrEmpty(settingsGroup.AttachmentId))
                        {
                            session.DeleteAttachmentById<PluginSettingsGroupEntry>(settingsGroup.AttachmentId);
                        }

                        // Forcing UseParentSettings off makes this group's own attachment take
                        // effect.
                        settingsGroup.Value.UseParentSettings = false;

                        using (var stream = new MemoryStream(bytesData))
                        {
                            var attachmentId = session.UploadAttachment<PluginSettingsGroupEntry>(stream);
                            session.Update(settingsGroup, attachmentId, "Settings modified", true);
                        }
                    }

                    session.ApplyChanges();
                }

                // Builds a colon-separated key, e.g.
                // "<pluginKey>:dataProviders:disabledDataProviders", so the running configuration
                // matches the stored settings without a reload. Because it sits inside the try
                // after the commit, a storage failure leaves the configuration unchanged.
                var key = $"{pluginKey}:{settingsGroupKey}:{providerKey}";
                config[key] = jsonProviders;
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, and the "Finished" message is written whether
                // or not the migration succeeded.
                _logger?.LogError(e, $"'init disabled providers' migration failed.");
            }
            _logger?.LogInformation($"Finished 'init disabled providers' migration.");
        }

        /// <summary>
        /// Normalises the Meta string of every document of type "dsc" by splitting it, reordering
        /// its parts and joining them again.
        /// </summary>
        private void DataSoruceMetaMigration(IStorageSessionFactory sessionFactory)
        {
            _logger?.LogInformation("Starting 'DataSourceMeta' migration.");
            try
            {
                using (var session = sessionFactory.OpenSession(Users.LocalAdmin))
                {
                    var docs = session.Query<Document>()
                        .Where(d => d.Value.DocumentType == "dsc").ToList();

                    foreach (var doc in docs)
                    {
                        // Documents with null or empty Meta are left untouched.
                        if (string.IsNullOrEmpty(doc.Value.Meta))
                        {
                            continue;
                        }

                        // Empty segments are dropped, so "a;;b;" becomes [a, b]. After
                        // CorrectMetaPartsOrder reorders the list in place, the rejoined string
                        // has no empty or trailing segments.
                        var parts = doc.Value.Meta.Split(';', StringSplitOptions.RemoveEmptyEntries).ToList();
                        Utils.Utils.CorrectMetaPartsOrder(parts);
                        var newMeta = String.Join(";", parts);
                        doc.Value.Meta = newMeta;
                        // Every document with a non-empty Meta is updated, even when its order was
                        // already correct.
                        session.Update(doc);
                    }

                    // All updates are committed in one ApplyChanges. An exception anywhere in the
                    // loop jumps to the catch before this point, so none of the documents are
                    // committed.
                    if (docs.Any())
                    {
                        session.ApplyChanges();
                    }
                }
            }
            catch (Exception e)
            {
                _logger?.LogError(e, $"Data source meta migration failed.");
            }

            _logger?.LogInformation("Finished 'DataSourceMeta' migration.");
        }

        /// <summary>
        /// Creates one CotUseRecord for each CotSearchEntry, keyed by its CotKey. The query and the
        /// session sit outside any try, so a failure there propagates to the caller.
        /// </summary>
        private void CotUseRecordMigration(IStorageSessionFactory sessionFactory)
        {
            _logger?.LogInformation("Starting 'CotUseRecord' migration.");
            using (var session = sessionFactory.OpenSession(Users.LocalAdmin))
            {
                // Only CotKey and DatasetId are projected; DatasetId is used just for log
                // messages.
                var cotKeyFromCotSearch = session.Query<CotSearchEntry>().Select(p => new { CotKey = p.Value.CotKey, DatasetId = p.Value.DatasetId }).ToList();
                if (!cotKeyFromCotSearch.Any())
                {
                    _logger?.LogInformation("No existing cot key, do nothing here.");
                    // Returning here skips the "Finished" log line.
                    return;
                }
                foreach (var item in cotKeyFromCotSearch)
                {
                    var cotUseRecordEntry = new CotUseRecord
                    {
                        CotKey = item.CotKey,
                    };
                    try
                    {
                        // Each record is added and committed on its own, so one failing record
                        // does not stop the rest of the loop.
                        session.Add(cotUseRecordEntry);
                        session.ApplyChanges();
                        _logger?.LogInformation($"cot '{item.CotKey}' on dataset '{item.DatasetId}' has been added to cot use record");
                    }
                    catch (Exception)
                    {
                        // The failure is logged at information level without the exception
                        // details, and the loop moves on to the next key.
                        _logger?.LogInformation($"cot '{item.CotKey}' on dataset '{item.DatasetId}' migration failed.");
                    }
                }
            }
            _logger?.LogInformation("Finished 'CotUseRecord' migration.");
        }

        /// <summary>
        /// Fills TenantContextProperties for every dataset where it is null. Each dataset's data
        /// source ids are read from its DataSetDocument attachment, and the properties are stored
        /// as a ';'-joined string.
        /// </summary>
        private void TenantContextPropertiesMigration1(IStorageSessionFactory sessionFactory)
        {
            _logger?.LogInformation("Starting 'TenantContextProperties' property migration.");
            using (var session = sessionFactory.OpenSession(Users.LocalAdmin))
            {
                var datasetDocs = session.Query<Grapecity.Enterprise.Server.Dataset.Dataset>().Where(s => s.Value.TenantContextProperties == null).ToArray();

                // Returning early here also skips the "Finished" log line.
                if (!datasetDocs.Any())
                {
                    _logger?.LogInformation("No documents' 'TenantContextProperties' is null, do nothing here.");
                    return;
                }

                foreach (var doc in datasetDocs)
                {
                    try
                    {
                        // Loads the dataset's document attachment through its DocId to reach the
                        // data sources its query uses.
                        var dataSetDocument = session.GetAttachmentContent<Document, DataSetDocument>(doc.Value.DocId);
                        var ids = dataSetDocument.Query.DataSources.Select(s => s.Id).ToArray();
                        // Only the first item of the returned tuple is used.
                        var props = GetTenantContextProperties(session, ids).Item1;
                        doc.Value.TenantContextProperties = string.Join(";", props);
                        // Each dataset is updated and committed individually, so an exception
                        // leaves earlier datasets committed and is logged with that dataset's
                        // DocId.
                        session.Update(doc, null, null, true);
                        session.ApplyChanges();

                        _logger?.LogInformation($"'TenantContextProperties' migration finished on Dataset '{doc.Value.DocId}'({dataSetDocument.Name})");
                    }
                    catch (Exception e)
                    {
                        _logger?.LogError(e, $"'TenantContextProperties' migration failed on Dataset '{doc.Value.DocId}'");
                    }
                }
            }

            _logger?.LogInformation("Finished 'TenantContextProperties' property migration.");
        }
    }
}

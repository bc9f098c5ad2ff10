/*
 * Converts stored indexed dataset documents into tables in the analysis database, and does so once
 * per installation. The public entry starts an async pass that reports progress under a status
 * key. That pass skips everything if a plugin flag says the work is done, loads tenants, and walks
 * every stored document. For each document it opens a task with the state manager and deserializes
 * the attachment. It then writes each column, optional sort columns and a row-id column to
 * temporary binary files, drops and recreates the table, bulk-copies the files in, and ends the
 * task with success or failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Dataset.COT;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.CotManager;
using GrapeCity.Enterprise.CotManager.Abstractions;
using GrapeCity.Enterprise.CotManager.Internal;
using GrapeCity.Enterprise.CotManager.Internal.Servicing;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ITempDirectoryProvider = Grapecity.Enterprise.Server.Dataset.Services.ITempDirectoryProvider;

namespace Grapecity.Enterprise.Server.Dataset.Migration
{
    /// <summary>
    /// All collaborators are resolved once in the constructor, so one instance migrates every
    /// document with the same database info, writer factory and temp directory.
    /// </summary>
    public class CotMigrations
    {
        private readonly ILogger<CotMigrations> _logger;

        private readonly IColumnWriterFactory _writerFactory;
        private readonly DirectoryInfo _tempDataFileDirectory;
        private readonly ITenantService _tenantService;
        private readonly MonetDbSqlBuilder _monetDbSqlBuilder;
        private readonly ICUDSQLRedirector _cudSqlExecutor;
        private readonly ICotManagerConf _cotManagerConf;
        private readonly AnalysisDbInfo _dbInfo;

        private readonly IPluginMeta<DatasetPlugin> _pluginMeta;
        private readonly IStorageSessionFactory _storageSessionFactory;

        private readonly ICotStateManager _cotStateManager;
        private readonly IInitializationStatusService _initializationStatusService;

        /// <summary>
        /// Status entry key; it exists only while a migration pass is running, because it is added
        /// at the start and removed in a finally block.
        /// </summary>
        private const string MigrationKey = "IndexedCotMigrations";
        
        /// <summary>
        /// GetRequiredService throws if any listed service is not registered, so construction fails
        /// before any migration work starts.
        /// </summary>
        public CotMigrations(IServiceProvider serviceProvider)
        {
            _logger = serviceProvider.GetRequiredService<ILogger<CotMigrations>>();
            
            _writerFactory = serviceProvider.GetRequiredService<IColumnWriterFactory>();
            // Every temporary column file of every document is created in this directory.
            _tempDataFileDirectory = serviceProvider.GetRequiredService<ITempDirectoryProvider>().TempDataFileDirectory;
            _tenantService = serviceProvider.GetRequiredService<ITenantService>();
            _monetDbSqlBuilder = serviceProvider.GetRequiredService<MonetDbSqlBuilder>();
            _cudSqlExecutor = serviceProvider.GetRequiredService<ICUDSQLRedirector>();
            _cotManagerConf = serviceProvider.GetRequiredService<ICotManagerConf>();
            // The database info is read once here and reused for the schema, drop, create and copy
            // statements.
            _dbInfo = serviceProvider.GetRequiredService<IAnalysisDbInfoProvider>().GetDbInfo();
            _pluginMeta = serviceProvider.GetRequiredService<IPluginMeta<DatasetPlugin>>();
            _storageSessionFactory = serviceProvider.GetRequiredService<IStorageSessionFactory>();
            _cotStateManager = serviceProvider.GetRequiredService<ICotStateManager>();
            _initializationStatusService = serviceProvider.GetRequiredService<IInitializationStatusService>();
        }

        /// <summary>
        /// Passes the injected plugin metadata and session factory to the private overload, which
        /// does the actual work.
        /// </summary>
        public void ExecuteCotMigration()
        {
            ExecuteCotMigration(_pluginMeta, _storageSessionFactory);
        }

        /// <summary>
        /// Wraps the pass so that any exception escaping it is logged as critical and turned into
        /// false, and so that the status entry is always removed afterwards.
        /// </summary>
        private async Task<bool> ExecuteCotMigration(IPluginMeta<DatasetPlugin> pluginMeta,
            IStorageSessionFactory storageSessionFactory)
        {
            try
            {
                // An empty percent value marks the pass as started before any document has been
                // counted.
                _initializationStatusService.AddOrUpdate(MigrationKey, new Dictionary<string, string> { ["percent"] = string.Empty });

                return await ExecuteCotMigrationImpl(pluginMeta, storageSessionFactory);
            }
            catch (Exception e)
            {
                _logger.LogCritical(e, $"Cot migration failed.");

                return false;
            }
            finally
            {
                _initializationStatusService.Remove(MigrationKey);
            }
        }

        private async Task<bool> ExecuteCotMigrationImpl(IPluginMeta<DatasetPlugin> pluginMeta,
            IStorageSessionFactory storageSessionFactory)
        {
            // The pass is skipped only when the flag exists, is non-empty and parses to true; a
            // missing, empty or unparsable flag lets the migration run again.
            if (pluginMeta.TryGet("IndexedDataDocumentCotMigrated", out var flag) && !string.IsNullOrEmpty(flag) &&
                bool.TryParse(flag, out var done) && done)
            {
                _logger.LogInformation("COT migration has been done, nothing to do here.");

                return false;
            }

            var tenants = await _tenantService.GetTenantsAsync();

            // Without tenants the pass stops before touching storage and the flag stays unset, so
            // the next run retries.
            if (tenants is null)
            {
                _logger.LogError("Could not get organization info, COT migration failed.");

                return false;
            }

            // The session is opened as the local admin so the query can read indexed documents of
            // all tenants.
            using (var storageSession = storageSessionFactory.OpenSession(Users.LocalAdmin))
            {
                _logger.LogInformation("COT migration started.");

                var indexedDocumentsList = storageSession.Query<IndexedDataDocument>().ToList();

                // The schema is created only when there is at least one document to migrate; a
                // failure there is logged inside TryCreateSchema and the loop still runs.
                if (indexedDocumentsList.Any())
                {
                    _logger.LogInformation("begin TryCreateSchema.");

                    TryCreateSchema(_dbInfo);

                    _logger.LogInformation("Finished TryCreateSchema.");
                }

                for (int i = 0; i < indexedDocumentsList.Count; i++)
                {
                    var document = indexedDocumentsList[i];

                    // The tenant is null when the document has no tenant id or no loaded tenant
                    // matches it; the task is still begun with that null tenant.
                    var tenant = string.IsNullOrEmpty(document.Value.TenantId) ? null : tenants.FirstOrDefault(s => s.Id == document.Value.TenantId);

                    _logger.LogInformation(
                        $"Start task for dataset {document.Value.DatasetDocId},SerializeType: {document.Value.SerializeType} , TenantId:{document.Value.TenantId}, TenantFound:{tenant != null}");

                    CotWorkerPayloadDetail payloadDetail;
                    try
                    {
                        // The task is forced to update and to overwrite incremental state, so
                        // documents that already have state are migrated again. The payload
                        // returned here supplies the table key and the sort-column switch used
                        // later.
                        payloadDetail = _cotStateManager.BeginTaskAsync(document.Value.DatasetDocId, tenant, forceUpdate: true, forceOverwriteForIncrementalUpdate: true).GetAwaiter().GetResult();
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Begin task failed.");

                        // A document whose task cannot be begun is skipped without ending a task,
                        // and its progress line is not written.
                        continue;
                    }

                    // Progress is the zero-based index over the total count. With 5 documents it
                    // shows 0/5 for the first and 4/5 for the last, never 5/5.
                    _initializationStatusService.AddOrUpdate(MigrationKey, new Dictionary<string, string> { ["percent"] = $"{i}/{indexedDocumentsList.Count}" });

                    try
                    {
                        MigrateSingleDocument(storageSession, document, payloadDetail);
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "COT document migration failed.");
                        // This catch only sees exceptions that escape the per-document method,
                        // such as a deserialization or file-write failure, and ends the task as
                        // failed so it is not left open.
                        EndCotTask(payloadDetail, new CotWorkerResponseDetail
                        {
                            Succeeded = false,
                            ErrorMessage = e.Message
                        });
                    }
                }

                _logger.LogInformation("COT migration finished.");
            }

            // The flag is written once the loop completes, even when single documents failed,
            // because those failures are caught inside the loop. An exception before or outside
            // the loop skips this line.
            pluginMeta.AddOrUpdate("IndexedDataDocumentCotMigrated", (true).ToString());

            return true;
        }

        /// <summary>
        /// Errors are logged and swallowed, so a failed schema creation never stops the migration;
        /// later table statements would then surface any problem.
        /// </summary>
        public void TryCreateSchema(AnalysisDbInfo dbInfo)
        {
            try
            {
                var createSchemaSql = _monetDbSqlBuilder.CreateSchema();

                // The statement goes through the same redirector and concurrency retry limit as
                // the per-document table statements.
                _cudSqlExecutor.Redirect(dbInfo, createSchemaSql, _cotManagerConf.MaxRetryTimesOnConcurrency);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "TryCreateSchema failed.");
            }
        }

        private void MigrateSingleDocument(IStorageSession storageSession, Envelope<IndexedDataDocument> document, CotWorkerPayloadDetail payloadDetail)
        {
            _logger.LogInformation(
                $"COT of document {document.Value.DatasetDocId} on {document.Value.TenantId} migration started.");

            MigrateSingleDocumentImpl(storageSession, document, payloadDetail);

            _logger.LogInformation(
                $"COT of document {document.Value.DatasetDocId} on {document.Value.TenantId} migration finished.");
        }

        /// <summary>
        /// Files are built in this order: one file per column, one sort file per text column, then
        /// the row-id file. After the drop and create, they are copied into the table in a single
        /// statement.
        /// </summary>
        private void MigrateSingleDocumentImpl(IStorageSession storageSession, Envelope<IndexedDataDocument> document, CotWorkerPayloadDetail payloadDetail)
        {
            using (var attachmentContent = storageSession.GetAttachmentContent(document))
            {
                var cotKey = payloadDetail.CotKey;

                // A fresh GUID prefix keeps this document's temp files from colliding with files
                // of other documents in the shared directory.
                var binaryFilePrefix = Guid.NewGuid().ToString();

                var cot = COTSerializer.Deserialize(attachmentContent, document.Value.SerializeType);

                var i = 0;
                // The writer array is sized to the column count.
                var binaryFileWriters = new IColumnWriter[cot.Columns.Count];
                var dataTypes = new List<(string colName, CotColumnLogicalDataType dataType)>();
                var columnDataFiles = new List<string>();
                foreach (var column in cot.Columns)
                {
                    _logger.LogInformation(
                        $"Creating Column {column.Key} file of document {document.Value.DatasetDocId} on {document.Value.TenantId}.");

                    // The column index makes each name unique within the prefix, for example
                    // "<prefix>_0.bin" and "<prefix>_1.bin" for two columns.
                    var columnFilePath = Path.Combine(_tempDataFileDirectory.FullName, $"{binaryFilePrefix}_{i}.bin");

                    columnDataFiles.Add(columnFilePath);

                    using (var fs = File.Create(columnFilePath))
                    using (var binaryWriter = new BinaryWriter(fs))
                    {
                        var dataType = GetNewDataType(column.Value);

                        // Logical types are collected in column order and later drive both the
                        // CREATE TABLE statement and the Columns JSON in the success response.
                        dataTypes.Add((column.Key, dataType));

                        var writer = _writerFactory.Create(dataType);
                        // Values holds one lookup index per row. With LookUps ["a","b"] and Values
                        // [1,0,1], the file receives "b","a","b".
                        foreach (var idx in column.Value.Values)
                        {
                            object data = column.Value.LookUps[idx];
                            writer.Write(binaryWriter, data);
                        }

                        binaryWriter.Flush();
                    }

                    i++;

                    _logger.LogInformation(
                        $"Column {column.Key} file of document {document.Value.DatasetDocId} on {document.Value.TenantId} created.");
                }

                var sortColumnDataFiles = new List<string>();
                // Sort columns are produced only for columns whose logical type is Text, numbered
                // separately from the data columns, for example "<prefix>_sort_0.bin".
                if (payloadDetail.AddSortColumns)
                {
                    _logger.LogInformation(
                        $"Generating sort columns for document {document.Value.DatasetDocId} on {document.Value.TenantId}.");

                    var idx = 0;

                    foreach (var column in cot.Columns.Where(c => GetNewDataType(c.Value) == CotColumnLogicalDataType.Text))
                    {
                        var sortColumnFilePath = Path.Combine(_tempDataFileDirectory.FullName,
                            $"{binaryFilePrefix}_sort_{idx++}.bin");

                        sortColumnDataFiles.Add(sortColumnFilePath);

                        using (var fs = File.Create(sortColumnFilePath))
                        using (var binaryWriter = new BinaryWriter(fs))
                        {
                            var writer = _writerFactory.CreateSortColumnWriter();
                            foreach (var index in column.Value.Values)
                            {
                                object data = column.Value.LookUps[index];
                                writer.Write(binaryWriter, data);
                            }

                            binaryWriter.Flush();
                        }
                    }

                    _logger.LogInformation(
                        $"Generated {idx} sort column(s) for document {document.Value.DatasetDocId} on {document.Value.TenantId}.");
                }

                //create or re-create monet table
                try
                {
                    var sql = _monetDbSqlBuilder.DropTableIfExist(cotKey);
                    _cudSqlExecutor.Redirect(_dbInfo, sql, maxRetryTimes: _cotManagerConf.MaxRetryTimesOnConcurrency);

                    _logger.LogInformation(
                        $"Creating monet table of document {document.Value.DatasetDocId} on {document.Value.TenantId} created.");

                    // The sort-column switch from the payload is passed on, so the table gains
                    // sort columns exactly when sort files were written above.
                    var sql2 = _monetDbSqlBuilder.CreateTable(cotKey, dataTypes, payloadDetail.AddSortColumns);
                    _cudSqlExecutor.Redirect(_dbInfo, sql2, maxRetryTimes: _cotManagerConf.MaxRetryTimesOnConcurrency);

                    _logger.LogInformation(
                        $"Copying monet data of document {document.Value.DatasetDocId} on {document.Value.TenantId} created.");
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "COT table creation failed.");
                    EndCotTask(payloadDetail, new CotWorkerResponseDetail
                    {
                        Succeeded = false,
                        ErrorMessage = e.Message
                    });
                    // If dropping or creating the table fails, this document is ended as failed,
                    // and the loop continues with the next document.
                    return;
                }

                //construct rowid
                var rowIdColumnFile = Path.Combine(_tempDataFileDirectory.FullName, $"{binaryFilePrefix}__rowid.bin");

                // The row-id file holds consecutive integers 0 to RowCount - 1. A document with 3
                // rows yields 0, 1, 2, and an empty document yields an empty file.
                using (var fs = File.Create(rowIdColumnFile))
                using (var binaryWriter = new BinaryWriter(fs))
                {
                    var writer = _writerFactory.CreateRowIdWriter();
                    for (var rowId = 0; rowId < cot.RowCount; rowId++)
                    {
                        writer.Write(binaryWriter, rowId);
                    }

                    binaryWriter.Flush();
                }

                // Files are passed to the copy in this order: row id first, then data columns in
                // enumeration order, then sort columns.
                var filesToWrite = new[] { rowIdColumnFile }
                    .Concat(columnDataFiles)
                    .Concat(sortColumnDataFiles)
                    .ToArray();
                try
                {
                    //copy column files to monet table
                    var sql3 = _monetDbSqlBuilder.CopyBinaryFilesIntoTable(cotKey, filesToWrite);
                    _cudSqlExecutor.Redirect(_dbInfo, sql3, maxRetryTimes: _cotManagerConf.MaxRetryTimesOnConcurrency);
                    // Success reports the table key, the JSON of the column names with their
                    // logical types, and the row count taken from the deserialized document.
                    EndCotTask(payloadDetail, new CotWorkerResponseDetail
                    {
                        Columns = Newtonsoft.Json.JsonConvert.SerializeObject(dataTypes),
                        CotKey = payloadDetail.CotKey,
                        Succeeded = true,
                        InsertedRows = cot.RowCount
                    });
                }
                catch (Exception e)
                {
                    EndCotTask(payloadDetail, new CotWorkerResponseDetail
                    {
                        Succeeded = false,
                        ErrorMessage = e.Message
                    });
                    _logger.LogError(e, "Failed to write binary data to analysis database.");
                }
                finally
                {
                    // Every temp file of this document is deleted whether the copy succeeded or
                    // failed, and a failed delete is ignored.
                    foreach (var file in filesToWrite)
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Blocks on the state manager and logs any failure instead of throwing, so ending a task
        /// never breaks the migration loop.
        /// </summary>
        private void EndCotTask(CotWorkerPayloadDetail payload, CotWorkerResponseDetail response)
        {
            try
            {
                _cotStateManager.EndTaskAsync(payload, response).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "End COT task failed.");
            }
        }

        /// <summary>
        /// Maps the stored CLR type name to a logical column type. An unresolvable name gives a
        /// null type, whose type code is Empty, so it ends in the exception.
        /// </summary>
        private CotColumnLogicalDataType GetNewDataType(DataColumn dataColumn)
        {
            var type = Type.GetType(dataColumn.ClrTypeName);

            // Guid is checked before the switch because its type code is Object, which would
            // otherwise fall to the exception.
            if (type == typeof(Guid))
            {
                return CotColumnLogicalDataType.Guid;
            }

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    return CotColumnLogicalDataType.Boolean;

                case TypeCode.String:
                    return CotColumnLogicalDataType.Text;

                // Integral types from 16 to 64 bits, signed or unsigned, and Single, Double and
                // Decimal all map to Number. Byte, SByte and Char are not listed and throw.
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return CotColumnLogicalDataType.Number;

                case TypeCode.DateTime:
                    // A DateTime column becomes Date only when its DateTimeType is "Date" in any
                    // letter case; every other value, including null, gives DateTime.
                    return StringComparer.InvariantCultureIgnoreCase.Equals(dataColumn.DateTimeType, "Date")
                        ? CotColumnLogicalDataType.Date
                        : CotColumnLogicalDataType.DateTime;

                default:
                    throw new InvalidCastException($"invalid {dataColumn.ClrTypeName} on stroage type name.");
            }
        }
    }
}

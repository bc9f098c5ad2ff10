using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belrovan.CotManager.Facade;
using GrapeCity.Enterprise.CotManager.Abstractions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.CotManager.Internal.Servicing
{
    /// <summary>
    /// Creates, fills and deletes COT tables: rows are written into bulk-load files, brought to the
    /// node that holds the table and copied in there.
    /// </summary>
    internal class CotManagerImpl : ICotDbManager
    {
        private readonly ICotManagerConf _conf;
        private readonly IInputFileGenerator _fileGenerator;
        private readonly MonetDbSqlBuilder _sqlBuilder;
        private readonly ITempDataFileProcessor _fileProcessor;
        private readonly ICUDSQLRedirector _redirector;
        private readonly IMonetDbClusterAdapter _adapter;
        private readonly ILogger _logger;

        public CotManagerImpl(ICotManagerConf conf, IInputFileGenerator fileGenerator, MonetDbSqlBuilder sqlBuilder,
            ITempDataFileProcessor fileProcessor, ICUDSQLRedirector redirector, IMonetDbClusterAdapter adapter, ILoggerFactory loggerFactory = null)
        {
            _conf = conf;
            _fileGenerator = fileGenerator;
            _sqlBuilder = sqlBuilder;
            _fileProcessor = fileProcessor;
            _redirector = redirector;
            _adapter = adapter;
            _logger = loggerFactory?.CreateLogger<CotManagerImpl>() ?? NullLogger<CotManagerImpl>.Instance;
        }

        public async Task<(Guid cotKey, long totalRowCountBeforeAppend)> Create(RowBasedData data, bool addSortColumns)
        {
            var cotKey = Guid.NewGuid();
            return (cotKey, await Create(cotKey, data, addSortColumns));
        }

        public async Task<long> Create(Guid newCotKey, RowBasedData data, bool addSortColumns)
        {
            try
            {
                var key = newCotKey.ToString("n");
                var dbInfo = await _adapter.Create(MonetDbSqlBuilder.SchemaName, key);
                await Run(dbInfo, _sqlBuilder.CreateSchema());
                await Run(dbInfo, _sqlBuilder.CreateTable(key, data?.Columns?.Select(c => (c.columnName, c.dataType)).ToList() ?? throw Exceptions.InvalidRowBasedData(), addSortColumns));
                return await Write(dbInfo, key, data, 0, addSortColumns);
            }
            catch (CotManagerException ex)
            {
                throw Exceptions.FailedToCreateEntry(ex);
            }
        }

        public async Task AppendData(Guid cotKey, RowBasedData data, long inclusiveStartRowId, bool addSortColumns)
        {
            try
            {
                var key = cotKey.ToString("n");
                var dbInfo = await _adapter.Get(MonetDbSqlBuilder.SchemaName, key);
                await Write(dbInfo, key, data, inclusiveStartRowId, addSortColumns);
            }
            catch (CotManagerException ex)
            {
                throw Exceptions.FailedToAppendData(ex);
            }
        }

        public async Task DeleteIfExists(Guid cotKey)
        {
            var key = cotKey.ToString("n");
            AnalysisDbInfo dbInfo;
            try
            {
                dbInfo = await _adapter.Get(MonetDbSqlBuilder.SchemaName, key);
            }
            catch (CotManagerException ex) when (ex.ErrorCode == 10144)
            {
                _logger.LogDebug("COT {key} is on no node, nothing to delete.", key);
                return;
            }
            await Run(dbInfo, _sqlBuilder.DropTableIfExist(key));
        }

        public async Task DeleteRows(Guid cotKey, long exclusiveStartRowId)
        {
            var key = cotKey.ToString("n");
            try
            {
                var dbInfo = await _adapter.Get(MonetDbSqlBuilder.SchemaName, key);
                await Run(dbInfo, _sqlBuilder.DeleteRows(key, exclusiveStartRowId));
            }
            catch (CotManagerException ex)
            {
                throw Exceptions.FailedToDeleteInsertedRows(ex);
            }
        }

        public async Task RemoveNullValueMarkers(Guid cotKey, IReadOnlyList<(string columnName, CotColumnLogicalDataType dataType)> columns)
        {
            var key = cotKey.ToString("n");
            var dbInfo = await _adapter.Get(MonetDbSqlBuilder.SchemaName, key);
            foreach (var (columnName, dataType) in columns)
            {
                await Run(dbInfo, _sqlBuilder.RemoveNullValueMarker(key, columnName, dataType));
            }
        }

        private async Task<long> Write(AnalysisDbInfo dbInfo, string key, RowBasedData data, long startRowId, bool addSortColumns)
        {
            var (rowCount, files) = _fileGenerator.GenerateBinaryFiles(data, startRowId, addSortColumns, out var purgeLocalFiles);
            if (rowCount == 0)
            {
                return 0;
            }
            string transportId = null;
            try
            {
                string[] targetFiles;
                (targetFiles, transportId) = await _fileProcessor.ProcessTempDataFile(dbInfo, files);
                await Run(dbInfo, _sqlBuilder.CopyBinaryFilesIntoTable(key, targetFiles));
                _logger.LogDebug("{rows} rows copied into COT {key}.", rowCount, key);
                return rowCount;
            }
            finally
            {
                purgeLocalFiles?.Invoke();
                if (transportId != null)
                {
                    try
                    {
                        await _fileProcessor.OnPurgeTempDataFiles(dbInfo, transportId);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogWarning(ex, "Failed to purge the transported files of COT {key}.", key);
                    }
                }
            }
        }

        private async Task Run(AnalysisDbInfo dbInfo, string sql)
        {
            try
            {
                await _redirector.Redirect(dbInfo, sql, _conf.MaxRetryTimesOnConcurrency);
            }
            catch (CotManagerException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw Exceptions.UnknownRuntimeError(ex).AddInfo("SQL", sql);
            }
        }
    }
}

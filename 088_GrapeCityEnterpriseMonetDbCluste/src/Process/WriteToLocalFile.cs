/*
 * Writes each entity's rows to local binary files through the input file generator, and records
 * the files and the row count on the context before calling the next stage. A failure for one
 * entity is stored as that entity's fail result, and the loop moves on to the next entity. Cleanup
 * actions returned by the generator are collected and run in the finally block, after the next
 * stage has finished. Later stages can therefore use the files, and cleanup still runs if a stage
 * throws.
 */
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Features;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Helpers;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Servicing;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Pipelines;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Process
{
    /// <summary>
    /// 写入本地二进制文件的处理流水线
    /// </summary>
    internal class WriteToLocalFile : IPipelineStage
    {
        private readonly StageCallDelegate _next;
        private readonly IInputFileGenerator _inputFileGenerator;
        private readonly ILogger _logger;

        public WriteToLocalFile(StageCallDelegate next, IInputFileGenerator inputFileGenerator, ILoggerFactory loggerFactory)
        {
            _next = next;
            _inputFileGenerator = inputFileGenerator;
            // With no factory a no-op logger is used; the cast gives both operands of ?? a common
            // type.
            _logger = (ILogger)loggerFactory?.CreateLogger<WriteToLocalFile>() ?? NullLogger<WriteToLocalFile>.Instance;
        }

        public async Task ProcessAsync(GetDataContext context)
        {
            var enumerable = context.GetPrevState<IEnumerable<RowBasedData>>();
            var resourceCleanups = new List<Action>();
            var incrementalStatFeature = context.Features.Get<IDataStatisticsFeature>();
            try
            {
                // Enumerating here drives the lazy upstream stages. Row conversion errors surface
                // while the generator reads rows inside Create, so they become per-entity
                // failures. An exception raised while advancing this outer sequence is not caught
                // here and leaves the method after the cleanups.
                foreach (var singleResult in enumerable)
                {
                    try
                    {
                        // For incremental loads, row ids continue from the feature's current row
                        // number; without the feature they start at 1.
                        var startRowId = incrementalStatFeature?.GetCurrentRowNo(singleResult.Entity) ?? 1L;
                        var files = Create(singleResult, startRowId, out var action, out var recordCount);
                        if (action != null)
                        {
                            resourceCleanups.Add(action);
                        }

                        context.AddLocalFiles(singleResult.Entity, files);
                        context.RegisterRowCount(singleResult.Entity, recordCount);
                    }
                    catch (Exception ex)
                    {
                        context.AddFailResult(singleResult.Entity, ex, typeof(WriteToLocalFile));
                    }
                }

                await _next.Invoke(context).ConfigureAwait(false);
            }
            finally
            {
                foreach (var action in resourceCleanups)
                {
                    action.Invoke();
                }
            }
        }

        /// <summary>
        /// On failure, the generator's cleanup, if it was assigned before the throw, runs at once,
        /// because the caller never receives it. Cancellation is rethrown unchanged, while other
        /// errors are wrapped. A validation failure throws before the generator is called.
        /// </summary>
        private string[] Create(RowBasedData data, long startRowId, out Action purgeFile, out long recordCount)
        {
            ValidateRowBasedData(data);
            purgeFile = null;
            try
            {
                (recordCount, var files) = _inputFileGenerator.GenerateBinaryFiles(data, startRowId, out purgeFile);
                return files;
            }
            catch (OperationCanceledException)
            {
                purgeFile?.Invoke();
                throw;
            }
            catch (Exception ex)
            {
                purgeFile?.Invoke();
                throw Exceptions.FailedToCreateLocalFiles(ex);
            }
        }

        private static void ValidateRowBasedData(RowBasedData data)
        {
            // Rejects a null object, null or empty columns, or null rows; an empty row sequence
            // passes.
            if (data == null || data.Columns == null || !data.Columns.Any() || data.Rows == null)
            {
                throw Exceptions.InvalidRowBasedData();
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GrapeCity.Enterprise.CotManager.Abstractions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.CotManager.Internal.Servicing
{
    internal interface IInputFileGenerator
    {
        /// <summary>
        /// Files in load order: the row id file, one file per column, then one sort file per text
        /// column when addSortColumns is set. No rows give no files.
        /// </summary>
        (long rowCount, string[] fileFullNames) GenerateBinaryFiles(RowBasedData data, long startRowId, bool addSortColumns, out Action safePurgeFile);
    }

    /// <summary>
    /// Writes the bulk-load files of a COT into the temp data file directory.
    /// </summary>
    internal class InputFileGenerator : IInputFileGenerator
    {
        private readonly DirectoryInfo _tempDataFileDirectory;
        private readonly ILogger _logger;
        private readonly IColumnWriterFactory _writerFactory;
        private readonly int _bufferSize;

        public InputFileGenerator(ITempDirectoryProvider tempDirectoryProvider, IColumnWriterFactory writerFactory, ICotManagerConf conf, ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory?.CreateLogger<InputFileGenerator>() ?? NullLogger<InputFileGenerator>.Instance;
            _writerFactory = writerFactory;
            _bufferSize = conf.WriteFileBufferSize;
            _tempDataFileDirectory = tempDirectoryProvider.TempDataFileDirectory;
        }

        public (long rowCount, string[] fileFullNames) GenerateBinaryFiles(RowBasedData data, long startRowId, bool addSortColumns, out Action safePurgeFile)
        {
            if (data?.Columns == null || data.Rows == null)
            {
                throw Exceptions.InvalidRowBasedData();
            }

            var filePrefix = Guid.NewGuid().ToString();
            _logger.LogDebug("Creating temp binary data files with prefix [{prefix}] ...", filePrefix);

            // Target column index of each file: the data columns, then the sort copies of the text columns.
            var sources = Enumerable.Range(0, data.Columns.Count)
                .Select(i => (index: i, writer: _writerFactory.Create(data.Columns[i].dataType)))
                .Concat(addSortColumns
                    ? Enumerable.Range(0, data.Columns.Count).Where(i => data.Columns[i].dataType == CotColumnLogicalDataType.Text)
                        .Select(i => (index: i, writer: _writerFactory.CreateSortColumnWriter()))
                    : Enumerable.Empty<(int index, IColumnWriter writer)>())
                .ToArray();
            var files = new List<string> { Path.Combine(_tempDataFileDirectory.FullName, filePrefix + "__id.bin") };
            files.AddRange(sources.Select((_, i) => Path.Combine(_tempDataFileDirectory.FullName, $"{filePrefix}_{i}.bin")));
            safePurgeFile = () =>
            {
                foreach (var file in files)
                {
                    try { File.Delete(file); } catch { }
                }
            };

            var writers = new List<BinaryWriter>();
            long rowCount = 0;
            var colIdx = -1;
            try
            {
                foreach (var file in files)
                {
                    writers.Add(new BinaryWriter(new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None, _bufferSize)));
                }
                var rowIdWriter = _writerFactory.CreateRowIdWriter();
                foreach (var row in data.Rows)
                {
                    rowIdWriter.Write(writers[0], startRowId + rowCount);
                    for (var i = 0; i < sources.Length; i++)
                    {
                        colIdx = sources[i].index;
                        sources[i].writer.Write(writers[i + 1], row[colIdx]);
                    }
                    rowCount++;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException)
            {
                Close();
                safePurgeFile();
                throw Exceptions.InvalidCast(ex).AddInfo("RowIndex", rowCount).AddInfo("ColumnIndex", colIdx);
            }
            catch (Exception ex) when (!(ex is CotManagerException || ex is OperationCanceledException))
            {
                Close();
                safePurgeFile();
                throw Exceptions.UnknownRuntimeError(ex);
            }
            catch
            {
                Close();
                safePurgeFile();
                throw;
            }
            Close();

            if (rowCount == 0)
            {
                safePurgeFile();
                return (0, Array.Empty<string>());
            }
            return (rowCount, files.ToArray());

            void Close()
            {
                foreach (var writer in writers)
                {
                    try { writer.Dispose(); } catch { }
                }
                writers.Clear();
            }
        }
    }
}

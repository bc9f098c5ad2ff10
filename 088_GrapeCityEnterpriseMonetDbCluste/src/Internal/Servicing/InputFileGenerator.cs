/*
 * Turns row-based entity data into one binary file per column in a temp directory, in the byte
 * layouts the column writers produce, plus a file of sequential row ids. GenerateBinaryFiles picks
 * a writer for each column from its logical type and streams every row through those writers. It
 * then closes the files and returns their paths with the row id file first, along with a purge
 * action that deletes every file sharing the call's GUID prefix. On failure the files are closed
 * and purged before the exception leaves, and cast or format errors report the row and column
 * where they occurred.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using GCE = GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Helpers.Exceptions;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Servicing
{
    internal class InputFileGenerator : IInputFileGenerator
    {
        private readonly DirectoryInfo _tempDataFileDirectory;
        private readonly ILogger _logger;
        private readonly IColumnWriterFactory _writerFactory;
        private readonly int _bufferSize;

        public InputFileGenerator(ITempDirectoryProvider tempDirectorySetting, IColumnWriterFactory writerFactory, IFileGeneratorConf conf, ILoggerFactory loggerFactory)
        {
            // A null logger factory falls back to a no-op logger, so the logging calls below never
            // need a null check.
            this._logger = loggerFactory?.CreateLogger<InputFileGenerator>() ?? Microsoft.Extensions.Logging.Abstractions.NullLogger<InputFileGenerator>.Instance;
            this._writerFactory = writerFactory;
            this._bufferSize = conf.WriteFileBufferSize;
            this._tempDataFileDirectory = tempDirectorySetting.TempDataFileDirectory;
            
            _logger.LogInformation($"WRITE_FILE_BUFFER_SIZE set to {_bufferSize / 1024} Kb.");
            _logger.LogDebug("Try to delete left temp binary data files");
            // Leftover .bin files in the temp directory are cleared at startup, and a failure here
            // is only logged, so construction still succeeds.
            try
            {
                DeleteAllFiles();
                _logger.LogDebug("delete left temp binary data files done");
            }
            catch (Exception ex)
            {
                
                _logger.LogWarning(ex, "delete left temp binary data files failed");
            }
        }

        /// <summary>
        /// Tries to delete every .bin file directly in the temp directory, not in subdirectories,
        /// and keeps going past failures. Afterwards a single failure is rethrown as itself, two or
        /// more become an AggregateException, and with no failures nothing is thrown.
        /// </summary>
        public void DeleteAllFiles()
        {
            var errors = new List<Exception>();
            var enumerationOptions = new System.IO.EnumerationOptions { IgnoreInaccessible = true, RecurseSubdirectories = false };
            foreach (var fileInfo in this._tempDataFileDirectory.EnumerateFiles("*.bin", enumerationOptions))
            {
                try
                {
                    fileInfo.Delete();
                }
                catch (Exception ex)
                {
                    errors.Add(ex);
                }
            }

            if(errors.Any())
            {
                if(errors.Count == 1)
                {
                    throw errors[0];
                }
                else
                {
                    throw new AggregateException(errors);
                }
            }
        }
        
        /// <summary>
        /// Returns the number of rows written and the file paths, with startRowId as the first id
        /// in the row id file. safePurgeFile is set only when rows were written; it deletes all
        /// files of this call, and the caller runs it once the files are no longer needed.
        /// </summary>
        public (long fetchRowCount, string[] fileFullNames) GenerateBinaryFiles(RowBasedData data, long startRowId, out Action safePurgeFile)
        {
            var filePrefix = Guid.NewGuid().ToString(); // each file will be named as prefix_columnIdx.bin, so use this as prefix
            _logger.LogDebug("Creating temp binary data file with prefix [" + filePrefix + "] ...");

            var rowCount = 0L;
            // colIdx lives outside the loops so the catch handlers can report which column was
            // being created or written when a failure hit; after a finished row loop it equals the
            // column count.
            int colIdx = 0;
            int colCount = data.Columns.Count;
            var filePathList = new string[colCount];
            var fileStreams = new FileStream[colCount];
            var binaryWriters = new BinaryWriter[colCount];
            var writerList = new IColumnWriter[colCount];

            try
            {
                // If creating file k fails, the files for columns 0 to k-1 already exist and the
                // handler closes and purges them; the entries past k stay null, and CloseFiles
                // skips them.
                for(colIdx = 0; colIdx < data.Columns.Count; colIdx++)
                {
                    filePathList[colIdx] = Path.Combine(this._tempDataFileDirectory.FullName, $"{filePrefix}_{colIdx}.bin");
                    fileStreams[colIdx] = File.Create(filePathList[colIdx], this._bufferSize, FileOptions.WriteThrough | FileOptions.SequentialScan | FileOptions.Asynchronous);
                    binaryWriters[colIdx] = new BinaryWriter(fileStreams[colIdx]);
                    writerList[colIdx] = _writerFactory.Create(data.Columns[colIdx].logicalDataType);                    
                }

                // Rows are enumerated once, so if the enumerable is lazy, errors while producing a
                // row surface here and go through the same handlers.
                foreach (var row in data.Rows)
                {
                    // rowCount is still 0 only before the first row, so the begin event fires once
                    // and never fires for an empty table.
                    if (rowCount == 0)
                        GetDataContext.Current?.LogBeginWriteToFiles(data.Entity);
                    
                    for (colIdx = 0; colIdx < data.Columns.Count; colIdx++)
                    {
                        // Values are matched to columns by position, so a row array shorter than
                        // Columns fails here and ends as an unknown runtime error.
                        writerList[colIdx].Write(binaryWriters[colIdx], row[colIdx]);
                    }
                    // rowCount counts only rows that were fully written, so when a value fails it
                    // equals the zero-based index of the failing row: a failure in the third row
                    // reports RowIndex 2.
                    rowCount ++;                    
                }

                if(rowCount > 0)
                    GetDataContext.Current?.LogEndWriteToFiles(data.Entity, filePathList, rowCount);
                    
                // Flush pushes each writer's buffered bytes to its stream before the streams are
                // closed.
                foreach (var writer in binaryWriters)
                {
                    writer.Flush();
                }

                CloseFiles();
                if (rowCount > 0)
                {
                    safePurgeFile = PurgeFile;
                    // create rowid file


                    var rowIdFilename = Path.Combine(this._tempDataFileDirectory.FullName, filePrefix + "__id.bin");
                    // The row id file uses the default buffer, not the configured size, and is
                    // named prefix__id.bin. That name also matches PurgeFile's prefix_*.bin
                    // pattern, so purging removes it together with the column files.
                    using (var stream = File.Create(rowIdFilename))
                    {
                        using (var rowIdWriter = new BinaryWriter(stream))
                        {
                            var valWriter = _writerFactory.CreateRowIdWriter();
                            // Ids run from startRowId to startRowId + rowCount - 1, so with
                            // startRowId 100 and 3 rows the file holds 100, 101 and 102 as 8-byte
                            // values.
                            for (var i = startRowId; i < startRowId + rowCount; i++)
                            {
                                valWriter.Write(rowIdWriter, i);
                            }
                            rowIdWriter.Flush();
                        }
                    }
                    // The row id path is placed first, so with 2 columns the result is [id file,
                    // column 0 file, column 1 file].
                    filePathList = new[] { rowIdFilename }.Concat(filePathList).ToArray();
                }
                else
                {
                    // With no rows the column files are deleted right away, and the caller gets no
                    // purge action and an empty path list.
                    _logger.LogInformation("The current table {name} has no data, the file will be ignored", data.Entity.Name);
                    safePurgeFile = null;
                    PurgeFile();
                    filePathList = new string[] { };
                }

                return (rowCount, filePathList);
            }
            catch(OperationCanceledException)
            {
                HandleExceptionOnRoutine();
                throw;
            }
            catch (FormatException fex)
            {
                HandleExceptionOnRoutine();
                throw InvalidCast(fex, rowCount, colIdx);
            }
            catch (InvalidCastException icex)
            {
                HandleExceptionOnRoutine();
                throw InvalidCast(icex, rowCount, colIdx);
            }
            catch (ClusterFunctionalitiesException)
            {
                HandleExceptionOnRoutine();
                throw;
            }
            catch (Exception ex)
            {
                HandleExceptionOnRoutine();
                throw GCE.UnknownRuntimeError(ex);
            }
            
            // Closes every writer and then every stream that was created. Close errors are ignored
            // so cleanup continues, and nulls left by an aborted setup are skipped.
            void CloseFiles()
            {
                foreach (var writer in binaryWriters)
                {
                    if (writer != null)
                    {
                        try
                        {
                            writer.Close();
                        }
                        catch { }
                    }
                }

                foreach (var stream in fileStreams)
                {
                    if (stream != null)
                    {
                        try
                        {
                            stream.Close();
                        }
                        catch { }
                    }
                }
            }

            void HandleExceptionOnRoutine()
            {
                CloseFiles();
                PurgeFile();
            }

            // Finds files by the call's GUID prefix rather than through filePathList, so it also
            // catches the row id file and works before all paths were built. Delete failures are
            // ignored.
            void PurgeFile()
            {
                foreach (var fileInfo in _tempDataFileDirectory.GetFiles(filePrefix + "_*.bin"))
                {
                    try
                    {
                        _logger.LogDebug("delete temp binary data file {file}", fileInfo.FullName);
                        fileInfo.Delete();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Builds the library's cast error carrying RowIndex, and adds ColumnIndex unless colIdx is
        /// left at -1.
        /// </summary>
        internal static Exception InvalidCast(Exception ex, long rowIdx, int colIdx = -1)
        {
            var newEx = GCE.InvalidCast(ex).AddInfo("RowIndex", rowIdx);
            if (colIdx != -1)
            {
                newEx.AddInfo("ColumnIndex", colIdx);
            }

            return newEx;
        }
    }
}

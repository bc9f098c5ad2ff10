/*
 * Command for a JSON connection whose main job is to finish loading the single table that the
 * connection's open left partly read. Prepare does nothing and non-query execution throws. It
 * reads column schemas and tokens from the connection, so it works only when the connection is in
 * legacy (non-pre-query) mode.
 */
using System.Collections.Generic;
using System.Data.Common;
using Serilog;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.AdoBase.FileDataSource;
using GrapeCity.Enterprise.Data.DataSource.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Json;

namespace GrapeCity.Enterprise.Data.DataSource.Json.Internal
{
    public class JsonCommandImpl : FileDataSourceCommand<JsonCommandImpl>
    {
        private JsonConnectionImpl _connection;
        private string _sourceDescription;
        private string _jsonPath;

        public JsonCommandImpl() { }

        public JsonCommandImpl(JsonConnectionImpl connection,string sourceDescription,string? jsonPath)
        {
            _connection = connection;
            _sourceDescription = sourceDescription;
            _jsonPath = jsonPath;
        }

        /// <summary>
        /// Assigning a connection that is not a JsonConnectionImpl stores null.
        /// </summary>
        protected override DbConnection? DbConnection { get { return _connection; } set { _connection = value as JsonConnectionImpl; } }

        protected override DbParameter CreateDbParameter() => new GCDbParameter();

        public override void Prepare() { }

        protected override int ExecuteNonQueryCore() { throw new GcException(GcErrorCode.NotSupport); }

        /// <summary>
        /// Takes the first table from open and extracts rows with the connection's column schemas
        /// and tokens, passing how many rows the table already holds. It appends those rows without
        /// re-inferring types and marks the table finished.
        /// </summary>
        protected override List<FileDataTable> GetFullyLoadedFileDataTables(List<FileDataTable> fileDataTablesInitByOpen)
        {
            // Pre-query tables are already complete at open, and ColumnSchemas and JTokens throw
            // in that mode, so this path is rejected up front.
            if (_connection.UsingPreQuery)
            {
                throw new GcException(GcErrorCode.NotSupportedOperation);
            }

            var decoder = new JsonDataExtractor(_connection.ColumnSchemas, _connection.JTokens);
            FileDataTable fdt = fileDataTablesInitByOpen[0];
            var rows = decoder.Extract(fdt.Rows.Count);
            fdt.AppendRowsWithoutTypeInference(rows);
            fdt.Finished = true;
            Logger?.Debug("Json file data loaded completely.");
            return fileDataTablesInitByOpen;
        }
    }
}
